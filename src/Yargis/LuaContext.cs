using NLua;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using XEL;
using XEL.GUI;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Yargis
{
    /// <summary>
    /// Values handed to a script. Setters are private, so a context never changes after it is
    /// built.
    /// </summary>
    public struct LuaContext
    {
        private object luaThis;
        private object luaTarget;
        private object luaVar1;
        private object luaVar2;
        private string luaName;
        

        public LuaContext(object _this, object _target, object _var1, object _var2, string _name)
            : this()
        {
            LuaThis = _this;
            LuaTarget = _target;
            LuaVar1 = _var1;
            LuaVar2 = _var2;
            LuaName = _name;
        }


        /// <summary>
        /// A pointer to the object that is using this, or the (this) lua variable.
        /// </summary>
        public object LuaThis
        {
            get { return luaThis; }
            private set { luaThis = value; }
        }

        /// <summary>
        /// A pointer to the target referred to in the expression, or (target) lua variable.
        /// </summary>
        public object LuaTarget
        {
            get { return luaTarget; }
            private set { luaTarget = value; }
        }

        /// <summary>
        /// Basic (extra scratch-pad) variable container.
        /// Lua Name: (var1)
        /// </summary>
        public object LuaVar1
        {
            get { return luaVar1; }
            private set { luaVar1 = value; }
        }

        /// <summary>
        /// Basic (extra scratch-pad) variable container.
        /// Lua Name: (var2)
        /// </summary>
        public object LuaVar2
        {
            get { return luaVar2; }
            private set { luaVar2 = value; }
        }

        /// <summary>
        /// A string containing the path for this script.  
        /// Lua Name: (name)
        /// </summary>
        public string LuaName
        {
            get { return luaName; }
            private set { luaName = value; }
        }
    }



    /// <summary>
    /// This is a criteria which does an action using Lua.
    /// This criteria is largely undefined, and matches as {false} when the script fails to compile or
    /// when a non-bool value is returned.
    /// </summary>
    [CriteriaDescriptor("Lua Script", "Matches based on the results of a Lua script.")]
    public class LuaCriteria<SelectionType> : ICriteria<SelectionType>
    {
        private LuaRunner condition;

        /// <summary>
        /// Constructs an empty LuaCriteria.
        /// </summary>
        public LuaCriteria()
        {
        }

        /// <summary>
        /// Copy constructor for LuaCriteria
        /// </summary>
        /// <param name="toCopy"></param>
        public LuaCriteria(LuaCriteria<SelectionType> toCopy)
            : base(toCopy)
        {
            // The copy gets its own LuaRunner built from the original's condition.
            Condition = new LuaRunner(toCopy.Condition);
        }

        public LuaCriteria(LuaRunner condition)
        {
            Condition = condition;

            // Compiled once here, and a null condition throws. Matches only runs the script while
            // CanRun is true.
            Condition.Compile();
        }


        [Description("A Lua script that returns a boolean based on this (selector owner) and target (selector target.)")]
        public LuaRunner Condition
        {
            get { return condition; }
            set { condition = value; }
        }


        /// <summary>
        /// Copies this filter to an identical filter, but doesn't worry about references.
        /// </summary>
        /// <returns></returns>
        public override ICriteria<SelectionType> Copy()
        {
            // Goes through the copy constructor, so the clone holds its own LuaRunner.
            return new LuaCriteria<SelectionType>(this);
        }

        protected override bool Matches(SelectionType obj)
        {
            // A null object or condition gives false without running anything. For a value-type
            // SelectionType, obj is never null.
            if (obj != null && Condition != null && Condition.CanRun)
            {
                // Pushed before the run and popped in finally, so a throwing script leaves no
                // stale context behind. Exceptions from Run still propagate.
                LuaRunner.PushContext(User, obj, "SelectorFilter");
                try
                {
                    object[] luaResult = Condition.Run();
                    // The first result is a boolean?
                    if (luaResult != null && luaResult.Length > 0 &&
                        luaResult[0] is bool)
                    {
                        return (bool) luaResult[0];
                    }
                }
                finally
                {
                    LuaRunner.PopContext();
                }
            }
            return false;
        }
    }
}
