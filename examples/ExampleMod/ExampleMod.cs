using System;
using NLua;
using Yargis;

[assembly: YargisModAssembly]

namespace ExampleMod
{
    // A game mod: the game calls Load once it has loaded, LoadLua whenever it builds its Lua state,
    // then Update and Draw every frame.
    public class ExampleMod : YargisMod
    {
        public override string Name { get { return "Example Mod"; } }

        public override string Description { get { return "Says hello from Lua."; } }

        public override void Load()
        {
            Console.WriteLine(Name + " loaded.");
        }

        public override void LoadLua(Lua lua)
        {
            lua.RegisterFunction("ExampleModHello", this, GetType().GetMethod("Hello"));
        }

        public string Hello(string who)
        {
            return "Hello " + who + " from " + Name;
        }
    }
}
