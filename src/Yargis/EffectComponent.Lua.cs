// The game's own text pieces from which EffectComponent builds small Lua scripts (luaBasicAffectValue, luaBasicExpression).
namespace Yargis.Components
{
    public partial class EffectComponent<ValueType>
    {
        // luaBasicAffectValue gives, for example:
        //   local comp = LuaRunner.PeekLuaTarget():GetComp('HP')
        //   if comp ~= nil then
        //     comp.Value = comp.Value - LuaRunner.PeekLuaThis().Value * Xel.DeltaTime
        //   end
        private const string LuaPrefix = "local comp = LuaRunner.PeekLuaTarget():GetComp('";
        private const string LuaCompPostLetters = "')\n";
        /// <summary>The HP component is checked for being alive before it is changed.</summary>
        private const string LuaCompHPPostLetters = "if comp ~= nil and comp.Current <= 0 then comp = nil end\n";
        private const string LuaMiddleLetters = "if comp ~= nil then\n";
        private const string LuaCompMemberPrefix = "comp.";
        private const string LuaOperatorLetters = "LuaRunner.PeekLuaThis().Value";
        private const string LuaTimePostLetters = " * Xel.DeltaTime";
        /// <summary>{0} the value, {1} the operator, {2} the effect's value: the value as it is now (after interceptors).</summary>
        private const string LuaModifiedValueSnippet = "  {0} = {0} {1} {2}\n";
        /// <summary>Like LuaModifiedValueSnippet, from the stored value before interceptors.</summary>
        private const string LuaUnModifiedValueSnippet = "  {0} = comp.UnModifiedValue {1} {2}\n";
        private const string LuaPostLetters = "\nend\n";

        // luaBasicExpression gives, for example:
        //   local src = LuaRunner.PeekLuaTarget():GetComp('World')
        //   if src ~= nil then
        //     local value = src.Rotation
        //     LuaRunner.PeekLuaTarget():GetComp('World').Rotation = <expression>
        //   end
        private const string LuaExprSnippet = "local name = '";
        private const string LuaLoadCompSnippet = "'\nlocal src = LuaRunner.PeekLuaTarget():GetComp('";
        private const string LuaLoadCompSnippet2 = "')\nif src ~= nil then\n  local value = src['";
        private const string LuaExprMiddleSnippet = "']\n  src[name] = ";
    }
}
