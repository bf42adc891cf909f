/*
 * Lets Lua scripts send a component change over the network; the component, effector and change
 * value pass unchanged to TransmitNetworkGame.SendComponentChange.
 */
using NLua;
using Yargis.Components;
using Yargis.Network;
using IOPath = System.IO.Path;
using XEL;

namespace Yargis
{
    public static class LuaNet
    {
        public static void Register(Lua Lua)
        {
            Lua.RegisterFunction("NetSendComponentChange", typeof(LuaNet).GetMethod("NetSendComponentChange"));
        }

        public static void NetSendComponentChange(INetworkChangableComponent component, Entity effector, object dx)
        {
            TransmitNetworkGame.SendComponentChange(component, effector, dx);
        }
    }
}
