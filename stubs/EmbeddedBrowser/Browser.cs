// Plain stand-in for the embedded browser (ZenFulcrum.EmbeddedBrowser): a browser is a host program
// and is not rebuilt. "The page" is a small object the stand-in keeps: LoadURL records the url and
// on a later frame the page becomes ready, then loaded (WhenReady, WhenLoaded callbacks run).
// Stand-in-only members let a driver play the page: PageFunctions are the functions the page
// defines (CallFunction runs them; a missing one rejects the promise), and CallRegistered calls a
// function the scripts registered (RegisterFunction) with its args as one JSON array.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ZenFulcrum.EmbeddedBrowser
{
    public class JSONNode
    {
        internal readonly JToken m_Token;

        public JSONNode(string value) : this(new JValue(value)) { }
        internal JSONNode(JToken token) => m_Token = token;

        /// <summary>The JSON text of the value.</summary>
        public string AsJSON => m_Token.ToString(Formatting.None);
    }

    /// <summary>The outcome of a page function call: Done calls one of the two handlers.</summary>
    public class Promise<T>
    {
        readonly T m_Value;
        readonly Exception m_Error;

        internal Promise(T value, Exception error)
        {
            m_Value = value;
            m_Error = error;
        }

        public void Done(Action<T> onResolved, Action<Exception> onRejected)
        {
            if (m_Error == null)
            {
                onResolved(m_Value);
            }
            else
            {
                onRejected(m_Error);
            }
        }
    }

    public class Browser : MonoBehaviour
    {
        public static Texture2D CommonCursorTex;

        /// <summary>Stand-in only: the functions the page defines, by name.</summary>
        public readonly Dictionary<string, Func<JSONNode[], JSONNode>> PageFunctions = new Dictionary<string, Func<JSONNode[], JSONNode>>();
        readonly Dictionary<string, Action<JSONNode>> m_Registered = new Dictionary<string, Action<JSONNode>>();
        readonly List<Action> m_WhenReady = new List<Action>(), m_WhenLoaded = new List<Action>();
        int m_LoadFrame = -1;
        bool m_Loaded;

        /// <summary>The url last loaded.</summary>
        public string Url { get; private set; }

        public void LoadURL(string url, bool force)
        {
            Url = url;
            m_Loaded = false;
            m_LoadFrame = Time.frameCount;
            BrowserNative.SymbolsLoaded = true;
        }

        void Update()
        {
            if (m_LoadFrame < 0 || m_LoadFrame == Time.frameCount)
            {
                return;
            }
            m_LoadFrame = -1;
            m_Loaded = true;
            foreach (var list in new[] { m_WhenReady, m_WhenLoaded })
            {
                var actions = list.ToArray();
                list.Clear();
                foreach (var a in actions)
                {
                    a();
                }
            }
        }

        public void WhenReady(Action callback) => When(m_WhenReady, callback);

        public void WhenLoaded(Action callback) => When(m_WhenLoaded, callback);

        void When(List<Action> list, Action callback)
        {
            if (m_Loaded)
            {
                callback();
            }
            else
            {
                list.Add(callback);
            }
        }

        /// <summary>Runs the page function now; a missing one rejects the promise.</summary>
        public Promise<JSONNode> CallFunction(string name, params JSONNode[] args)
        {
            if (!PageFunctions.TryGetValue(name, out var f))
            {
                return new Promise<JSONNode>(null, new Exception("the page has no function " + name));
            }
            return new Promise<JSONNode>(f(args), null);
        }

        public void RegisterFunction(string name, Action<JSONNode> callback) => m_Registered[name] = callback;

        public void ClearRegisterFunction() => m_Registered.Clear();

        /// <summary>Stand-in only: the page calls the registered function name with args, as one JSON array.</summary>
        public void CallRegistered(string name, params JSONNode[] args) =>
            m_Registered[name](new JSONNode(new JArray(args.Select(a => a.m_Token))));

        /// <summary>Stops a page load still under way.</summary>
        public void Stop() => m_LoadFrame = -1;

        /// <summary>Opens the browser again on the last url; openReady gets the url once the page is ready.</summary>
        public void ReOpen(Action<string> openReady)
        {
            LoadURL(Url, true);
            WhenReady(() => openReady?.Invoke(Url));
        }
    }

    public static class BrowserNative
    {
        /// <summary>Set when a browser loads a page, cleared by UnloadNative.</summary>
        public static bool SymbolsLoaded;
        public static List<string> commandLineSwitches = new List<string>();

        public static void UnloadNative() => SymbolsLoaded = false;
    }
}
