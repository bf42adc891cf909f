/*
 * Exposes a set of C# helpers to Lua scripts through NLua's RegisterFunction, and adds extensions
 * for reading the arrays NLua returns. Register binds Lua global names to public static methods
 * that it looks up by their C# name through reflection. ForEach and RunScript execute script code
 * against the shared Global.Lua state. ForEach also pushes each element onto LuaRunner's context
 * stack while its script runs. WriteLine and Write send script output either to the console or to
 * the writer stored in LuaDebugOutput.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using NLua;
using Yargis.Components;
using IOPath = System.IO.Path;
using System.IO;
using System.Reflection;
using XEL;

namespace Yargis
{
    public static class LuaHelp
    {
        /// <summary>
        /// Backing field for LuaDebugOutput; while it is null, WriteLine and Write go to Console
        /// instead.
        /// </summary>
        private static StreamWriter _luaWriter = null;
        public static void Register(Lua Lua)
        {
            // The Lua name can differ from the C# name: scripts call FindDifferenceMilliseconds,
            // but the lookup uses TimeDiffMs. GetMethod(string) throws AmbiguousMatchException on
            // overloads, so each registered method must keep a single overload.
            Lua.RegisterFunction("FindDifferenceMilliseconds", typeof(LuaHelp).GetMethod("TimeDiffMs"));
            Lua.RegisterFunction("RunScript", typeof(LuaHelp).GetMethod("RunScript"));
            Lua.RegisterFunction("ForEach", typeof(LuaHelp).GetMethod("ForEach"));
            Lua.RegisterFunction("WriteLine", typeof(LuaHelp).GetMethod("WriteLine"));
            Lua.RegisterFunction("Write", typeof(LuaHelp).GetMethod("Write"));
            Lua.RegisterFunction("ListObjectMembers", typeof(LuaHelp).GetMethod("ListObjectMembers"));
        }
        /// <summary>
        /// Works only for objects implementing IList; an out-of-range index fails inside the list's
        /// own indexer.
        /// </summary>
        public static object GetAtIndex(object list, int idx)
        {
            IList asList = list as IList;
            if(asList != null)
                return asList[idx];
            throw new ArgumentException("GetAtIndex", "List is not a valid type.");
        }
        /// <summary>
        /// Takes the first Lua return value only if it is already of the expected type, with no
        /// conversion: {5.0} read as double gives 5.0, {"x"} read as double gives 0.0, and a null
        /// or empty array gives default.
        /// </summary>
        public static ExpectedReturnType GetReturn<ExpectedReturnType>(this object[] values)
        {
            ExpectedReturnType ret = default(ExpectedReturnType);
            if (values != null && values.Length > 0 && values[0] is ExpectedReturnType)
                ret = (ExpectedReturnType)values[0];
            return ret;
        }

        public static void RunScript(string file)
        {
            // The path is checked before it is joined to the content root, so scripts can only
            // name files relative to that directory.
            MiscUtils.ThrowOnIllegalPath(file);
            // Any values the script returns are discarded.
            Global.Lua.DoFile(Xel.Assets.Content.RootDirectory + "/" + file);
        }
        /// <summary>
        /// The game's own setup script (when the file is there) runs first with the full library;
        /// then the functions that reach files, processes, the environment or native code are
        /// removed, so later scripts (levels, mods' scripts) can't use them.
        /// </summary>
        public static void RemoveDangerousLuaMethods(Lua lua, string setupScript)
        {
            // A missing setup file is skipped without error; the chunk name is the bare file name,
            // so errors cite it without its directory.
            if (File.Exists(setupScript))
                lua.DoString(File.ReadAllText(setupScript), IOPath.GetFileName(setupScript));
            // Only the global names are cleared, so functions the setup script saved in its own
            // locals or tables before this point keep working.
            lua.DoString(@"
                os.execute = nil
                os.exit = nil
                os.remove = nil
                os.rename = nil
                os.tmpname = nil
                os.getenv = nil
                io = nil
                dofile = nil
                loadfile = nil
                require = nil
                package.loadlib = nil
                debug = nil
            ", "RemoveDangerousLuaMethods");
        }
        /// <summary>
        /// Runs the path as given, without the ThrowOnIllegalPath check that RunScript applies.
        /// </summary>
        internal static object[] RunFile(this Lua lua, string path)
        {
            return lua.DoFile(path);
        }
        /// <summary>
        /// Both arguments must be boxed DateTime values; the result is a minus b, so it is positive
        /// when a is later: 12:00:01 minus 12:00:00 gives 1000.
        /// </summary>
        public static double TimeDiffMs(object a, object b)
        {
            if (a is DateTime && b is DateTime)
            {
                return ((DateTime)a - (DateTime)b).TotalMilliseconds;
            }
            throw new ArgumentException("FindDifference");
        }
        
        /// <summary>
        /// A string script goes through the implicit LuaRunner conversion and is never compiled, so
        /// Run re-parses it through DoString on every element; a LuaFunction is wrapped as an
        /// already compiled runner.
        /// </summary>
        public static void ForEach(object e, object script)
        {
            IEnumerable<object> objects = e as IEnumerable<object>;
            if(objects == null)
                throw new ArgumentException("Invalid first argument to LuaHelp.ForEach - should be an IEnumerable<object> in Lua.", "CycleThrough");
            LuaRunner runner = null;
            if(script is string)
                runner = (string)script;
            else if(script is LuaFunction)
                runner = new LuaRunner() { Compiled = (LuaFunction)script };
            else
                throw new ArgumentException("Invalid second argument to LuaHelp.ForEach - should be a string or LuaFunction in Lua.", "CycleThrough");

            // Each element becomes the context "this", which the script reads through PeekLuaThis.
            foreach(object ob in objects)
            {
                LuaRunner.PushContext(ob, null, "LuaHelp.ForEach");
                try
                {
                    object[] result = runner.Run();
                    // The loop stops only on exactly one returned value equal to true; returning
                    // nothing, false, 1 or two values continues.
                    if(result != null && result.Length == 1 && result[0] is bool && (bool)result[0])
                        break;
                }
                finally
                {
                    // Popping in finally keeps the context stack balanced even when Run rethrows a
                    // GameplayException.
                    LuaRunner.PopContext();
                }
            }
        }

        /// <summary>The StreamWriter to recieve Lua output. If this is set, instead of writing to Console.Out, output will be directed to wherever this StreamWriter points.</summary>
        public static StreamWriter LuaDebugOutput { get { return _luaWriter; } set { _luaWriter = value; } }

        // Helper function to write to Lua debug output. If LuaDebugOutput is set, output will go there instead. This is - for example - useful in a development environment like when using SciTE-Lua with its console output.
        public static void WriteLine(object o)
        {
            // Only the console path adds the "Lua: " prefix; a custom writer receives the raw
            // text.
            if(LuaDebugOutput == null)
            {
                if(o != null)
                    Console.WriteLine("Lua: " + o.ToString());
                else
                    Console.WriteLine("Lua: <nil>");
                return;
            }

            if(o != null)
                LuaDebugOutput.WriteLine(o.ToString());
            else
                LuaDebugOutput.WriteLine("<nil>");

        }
        /// <summary>
        /// Same routing as WriteLine, but with no prefix on either path and no newline.
        /// </summary>
        public static void Write(object o)
        {
            if(LuaDebugOutput == null)
            {
                if(o != null)
                    Console.Write(o.ToString());
                else
                    Console.Write("<nil>");
                return;
            }
            
            if(o != null)
                LuaDebugOutput.Write(o.ToString());
            else
                LuaDebugOutput.Write("<nil>");
        }

        /// <summary>
        /// Lists public members by reflection. A ProxyType, which wraps a type passed from Lua, is
        /// unwrapped so the listing shows the real type's members.
        /// </summary>
        public static string ListObjectMembers(object o)
        {
            StringBuilder sb = new StringBuilder();
            if (o == null)
                sb.AppendLine("LuaHelp.ListObjectMembers received null object.");
            else
            {
                System.Type tp;
                ProxyType pt = o as ProxyType;
                if (pt != null)
                    tp = pt.UnderlyingSystemType;
                else
                    tp = o.GetType();
                sb.AppendLine($"Member names for object of type {tp} {((pt != null) ? "(ProxyType)" : string.Empty)}:");
                sb.AppendLine("Properties:");
                foreach (PropertyInfo prop in tp.GetProperties())
                {
                    sb.AppendLine(" " + prop.Name);
                }
                sb.AppendLine("Fields:");
                foreach (FieldInfo field in tp.GetFields())
                {
                    sb.AppendLine(" " + field.Name);
                }
                sb.AppendLine("Methods:");
                foreach (MethodInfo method in tp.GetMethods())
                {
                    // Skips special-name methods such as property accessors, operators and event
                    // adders, then compiler-generated ones, so only hand-written methods are
                    // listed.
                    if (method.IsSpecialName)
                        continue;
                    var compilerGenerated = method.GetCustomAttributes(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), true);
                    if (compilerGenerated != null && compilerGenerated.Length > 0)
                        continue;
                    sb.AppendLine(" " + method.Name);
                }
            }
            // The listing is both printed through WriteLine, which calls the StringBuilder's
            // ToString, and returned to the script.
            WriteLine(sb);
            return sb.ToString();
        }
        
    }
}
