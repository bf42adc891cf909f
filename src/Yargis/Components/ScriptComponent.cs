/*
 * Runs a Lua chunk on every update with this component pushed as the script context, and disposes
 * the runner when the component is destroyed. Each instance holds its own LuaRunner, either
 * created fresh or copied from a given chunk.
 */
using System.ComponentModel;
using NLua;

namespace Yargis.Components
{
    /// <summary>
    /// This component is used to execute a lua script.
    /// </summary>
    [ComponentDescriptor(ComponentCategory = ComponentCategory.Gameplay, FriendlyName = "Script", Description = "Runs a Lua script.")]
    public class ScriptComponent : EntityComponent
    {
        public ScriptComponent()
            : base(CompNames.SCRIPT)
        {
            Code = new LuaRunner();
        }

        public ScriptComponent(LuaRunner chunk)
            : base(CompNames.SCRIPT)
        {
            Code = new LuaRunner(chunk);
        }

        public ScriptComponent(ScriptComponent toCopy)
            : base(toCopy)
        {
            // The copy gets its own runner instance, so destroying either component leaves the
            // other's script intact.
            Code = toCopy.Code != null ? new LuaRunner(toCopy.Code) : null;
        }

        [Description("The script to execute each update. this() is set to the Script Component.")]
        public LuaRunner Code { get; set; }

        public override void Update()
        {
            if (Enabled && Code != null && Code.CanRun)
            {
                // The context label names this component and its owner entity, so Owner must be
                // set by the time Update runs.
                LuaRunner.PushContext(this, null, Name + " Component on Entity " + Owner.Name + "");
                try
                {
                    // PrepareRun is called before every Run, not once.
                    Code.PrepareRun();
                    Code.Run();
                }
                finally
                {
                    // Popping in finally keeps the context stack balanced even when the script
                    // throws.
                    LuaRunner.PopContext();
                }
            }
        }

        public override void Destroy()
        {
            // Base destruction runs before the runner is disposed.
            base.Destroy();
            if (Code != null)
                Code.Dispose();
        }

        public override IEntityComponent Copy()
        {
            return new ScriptComponent(this);
        }
    }
}
