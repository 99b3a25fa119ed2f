/*
 * Wraps one embedded ZenFulcrum Browser for the game. It loads pages, registers C# handlers that
 * the page's JavaScript can call, calls JavaScript functions with string arguments, and shuts the
 * native browser down. Every frame, Update reports keyboard presses to a single key callback and
 * then runs a list of per-frame actions that other code adds and clears. SetQuickGPU chooses the
 * native command-line switches, and shutdown on quit depends on GameSettingUtil.CanQuit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;

public class BrowserManager : SingletonMono<BrowserManager>
{
    public Browser NowBrowser => browser;
    [SerializeField]
    private Browser browser;
    private Action<int> m_KeyPressCallBack;
    private Action m_StartCallBack;
    private Action m_FinishCallBack;
    private bool KeyListener;
    private float lastTime;
    private List<Action> m_FrameActions = new List<Action>();
    private bool m_CanCallNext=true;
    private void Start()
    {
    }

    private void OnEnable()
    {
        // Cleared on enable so that a 0 release is reported only after a key press seen while this
        // component is enabled.
        KeyListener = false;
    }

    public void Init()
    {
    }

    public void SetBrowserUrl(string url, Action startCallBack = null, Action finishCallBack = null, Action<int> keyPressCallBack = null)
    {
        // Both callbacks are queued on the browser after the load starts, and a null for either
        // skips it. The key callback is replaced even when null, which clears any earlier one.
        NowBrowser.LoadURL(url, true);
        if (finishCallBack != null)
        {
            NowBrowser.WhenLoaded(finishCallBack);
        }
        if (startCallBack != null)
        {
            NowBrowser.WhenReady(startCallBack);
        }

        m_StartCallBack = startCallBack;
        m_FinishCallBack = finishCallBack;
        m_KeyPressCallBack = keyPressCallBack;
    }

    public void SetKeyPressCallBack(Action<int> keyPressCallBack)
    {
        m_KeyPressCallBack = keyPressCallBack;
    }

    void Update()
    {
        if (Input.anyKeyDown)
        {
            // Every KeyCode value is scanned, so several keys pressed in the same frame each
            // produce a callback with their integer code.
            foreach (KeyCode value in Enum.GetValues(typeof(KeyCode)))
            {
                if (Input.GetKeyDown(value))
                {
                    if (m_KeyPressCallBack != null)
                    {
                        m_KeyPressCallBack((int)value);
                    }
                    KeyListener = true;
                }
            }
        }
        // Once no key is held after a press, the callback receives 0 a single time as a release
        // signal.
        if (!Input.anyKey && KeyListener)
        {
            if (m_KeyPressCallBack != null)
            {
                m_KeyPressCallBack(0);
            }
            KeyListener = false;
        }

        // Actions run in the order they were added, every frame, until ClearFrameAction empties
        // the list.
        for (int i = 0; i < m_FrameActions.Count; i++)
        {
            m_FrameActions[i]();
        }
    }

    public void SetFrameAction(Action action)
    {
        m_FrameActions.Add(action);
    }

    public void ClearFrameAction()
    {
        // Tells the page to run its vbot_vm_stop function before the frame actions are dropped.
        NowBrowser.CallFunction("vbot_vm_stop");
        m_FrameActions.Clear();

    }

    public void ClearRegisterFun()
    {
        NowBrowser.ClearRegisterFunction();
    }

    public void RegisterBrowserFun(string funname, Action<string> callback)
    {
        // The page's arguments reach the callback serialized as one JSON string. A null callback
        // registers a handler that does nothing.
        NowBrowser.RegisterFunction(funname, (args) =>
        {
            if (callback != null)
                callback(args.AsJSON);
        });
    }

    public void CallBrowseFun(string funname, params string[] args)
    {
        // Each argument is wrapped as a JSONNode string value. The call's result is used only to
        // log how many seconds it took, on success or on failure.
        var newargs = new JSONNode[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            newargs[i] = new JSONNode(args[i]);
        }

        float time =Time.realtimeSinceStartup;
        NowBrowser.CallFunction(funname, newargs).Done(res =>
        {
            Debug.Log(funname+" back:"+(Time.realtimeSinceStartup - time));

        }, rej =>
        {
            Debug.Log(funname + " fail:" + (Time.realtimeSinceStartup - time)+" "+rej);
        });

    }

    private void OnApplicationQuit()
    {
        Debug.Log("brower OnApplicationQuit"+ GameSettingUtil.CanQuit);
        // When CanQuit is false, the native browser is not stopped or unloaded here.
        if(!GameSettingUtil.CanQuit)
            return;
        if (NowBrowser != null && BrowserNative.SymbolsLoaded)
        {
            NowBrowser.Stop();
        }
        BrowserNative.UnloadNative();
    }

    public void SetQuickGPU(bool enable)
    {
        if (enable)
        {
            BrowserNative.commandLineSwitches = new List<string>
            { "--disable-smooth-scrolling"
                , "--enable-system-flash"
                , "--disable-gpu-vsync"
                , "--gpu"
                , "--enable-gpu-rasterization"
                , "--enable-zero-copy"
            };
        }
        else
        {
            BrowserNative.commandLineSwitches = new List<string>
            { "--disable-smooth-scrolling"
                , "--enable-system-flash"
                , "--disable-gpu-vsync"
                , "--disable-accelerated-2d-canvas"
                , "--disable-gpu"
                , "--disable-gpu-program-cache"
            };
        }
    }

    public void ReOpenBrowser(Action<string> openReady)
    {
        NowBrowser.ReOpen(openReady);
    }

    public void UnLoadBrowser()
    {
        if (NowBrowser != null && BrowserNative.SymbolsLoaded)
        {
            NowBrowser.Stop();
        }
        BrowserNative.UnloadNative();
    }

    public static string NodeToString(JSONNode node)
    {
        return node.AsJSON;
    }
}
