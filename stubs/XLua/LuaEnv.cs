// Stand-in replacement for xLua's LuaEnv and LuaTable: hands on to the NuGet package MoonSharp.
// Values come out plain: Lua numbers as double, strings, booleans, nil as null, tables as LuaTable.
using System;
using System.IO;
using MoonSharp.Interpreter;
using MoonSharp.Interpreter.Loaders;
using MoonSharp.Interpreter.Platforms;

namespace XLua
{
    /// <summary>A Lua environment: one MoonSharp script with its globals.</summary>
    public class LuaEnv : IDisposable
    {
        readonly Script m_script = new Script();

        // MoonSharp takes any UnityEngine.* type for Unity itself: it would then print a loader error
        // and let `print` write nowhere. Quiet that first start and use the plain platform instead.
        static LuaEnv()
        {
            TextWriter output = Console.Out;
            Console.SetOut(TextWriter.Null);
            try { System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Script).TypeHandle); }
            finally { Console.SetOut(output); }
            Script.GlobalOptions.Platform = new StandardPlatformAccessor();
            Script.DefaultOptions.ScriptLoader = new FileSystemScriptLoader();
        }

        /// <summary>Runs a chunk and returns what it returns, one element a value.</summary>
        public object[] DoString(string chunk)
        {
            DynValue result = m_script.DoString(chunk);
            if (result.Type == DataType.Tuple)
                return Array.ConvertAll(result.Tuple, LuaTable.ToPlain);
            if (result.Type == DataType.Void)
                return new object[0];
            return new[] { LuaTable.ToPlain(result) };
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A Lua table, read pair by pair.</summary>
    public class LuaTable
    {
        readonly Table m_table;

        internal LuaTable(Table table)
        {
            m_table = table;
        }

        /// <summary>Calls the action for each pair whose key and value are of the asked types.</summary>
        public void ForEach<TKey, TValue>(Action<TKey, TValue> action)
        {
            foreach (TablePair pair in m_table.Pairs)
            {
                TKey key;
                TValue value;
                if (As(ToPlain(pair.Key), out key) && As(ToPlain(pair.Value), out value))
                    action(key, value);
            }
        }

        internal static object ToPlain(DynValue v)
        {
            switch (v.Type)
            {
                case DataType.Number: return v.Number;
                case DataType.String: return v.String;
                case DataType.Boolean: return v.Boolean;
                case DataType.Table: return new LuaTable(v.Table);
                case DataType.Nil:
                case DataType.Void: return null;
                default: return v.ToObject();
            }
        }

        static bool As<T>(object v, out T result)
        {
            result = default(T);
            if (v == null)
                return !typeof(T).IsValueType;
            if (v is T)
            {
                result = (T)v;
                return true;
            }
            if (v is double && typeof(T).IsPrimitive && typeof(T) != typeof(bool))
            {
                result = (T)Convert.ChangeType(v, typeof(T));
                return true;
            }
            return false;
        }
    }
}
