/*
 * Tests for BrowserManager driven through a Browser it does not create itself. Each test builds
 * one with Make and then advances the engine a frame at a time. The tests check that a page load
 * reports back only after a step, and how held keys reach the key callback. They also cover frame
 * actions, functions the page can call, calls into the page, GPU switches, and unload, reopen and
 * quit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using ZenFulcrum.EmbeddedBrowser;

public class BrowserTests : SceneTest
{
    const string Page = "localGame://index.html";
    Browser m_Browser;

    /// <summary>
    /// Puts a Browser and a BrowserManager on one object and writes the Browser into the manager's
    /// private "browser" field by reflection. m_Browser is assigned here, so every test calls this
    /// before using m_Browser.
    /// </summary>
    BrowserManager Make()
    {
        var go = new GameObject("Browser");
        m_Browser = go.AddComponent<Browser>();
        var manager = go.AddComponent<BrowserManager>();
        PrivateField<BrowserManager>("browser").SetValue(manager, m_Browser);
        return manager;
    }

    /// <summary>
    /// Sets every listed key to the same state before a single step, so the whole batch counts as
    /// one simultaneous change.
    /// </summary>
    static void Keys(bool pressed, params KeyCode[] keys)
    {
        foreach (var k in keys)
        {
            Input.SetKey(k, pressed);
        }
        Engine.Step();
    }

    [Fact]
    public void SetBrowserUrlLoadsThePageAndKeyPressesReachItsKeyCallback()
    {
        var calls = new List<string>();
        Make().SetBrowserUrl(Page, () => calls.Add("ready"), () => calls.Add("loaded"), k => calls.Add(k.ToString()));
        Assert.Equal(Page, m_Browser.Url);
        // Nothing is reported until a frame passes: ready and loaded arrive on the step, then A
        // down sends 97 and releasing it sends 0.
        Assert.Empty(calls);
        Engine.Step();
        Keys(true, KeyCode.A);
        Keys(false, KeyCode.A);
        Assert.Equal(new[] { "ready", "loaded", "97", "0" }, calls);
    }

    [Fact]
    public void EachKeyDownIsSentOnceAndZeroOnlyWhenAllKeysAreUpUntilANullCallbackStopsIt()
    {
        var manager = Make();
        var codes = new List<int>();
        manager.SetBrowserUrl(Page, null, null, codes.Add);
        // Trace: UpArrow and Space down together send 32 then 273. The extra step sends nothing,
        // since a held key is sent once.
        Keys(true, KeyCode.UpArrow, KeyCode.Space);
        Engine.Step();
        // Releasing Space while UpArrow is still held sends no 0. A sends 97, and 0 only follows
        // once A and UpArrow are both up.
        Keys(false, KeyCode.Space);
        Keys(true, KeyCode.A);
        Keys(false, KeyCode.A, KeyCode.UpArrow);
        Engine.Step();
        Assert.Equal(new[] { 32, 273, 97, 0 }, codes);
        // Loading again without a key callback stops key reports, so the count stays at 4.
        manager.SetBrowserUrl(Page);
        Keys(true, KeyCode.B);
        Keys(false, KeyCode.B);
        Assert.Equal(4, codes.Count);
    }

    [Fact]
    public void FrameActionsRunEveryFrameUntilClearFrameActionStopsThePageProgram()
    {
        var manager = Make();
        int stops = 0;
        // Counts calls the page receives to stop its program.
        m_Browser.PageFunctions["vbot_vm_stop"] = a => { stops++; return null; };
        var runs = new List<string>();
        Action a = () => runs.Add("a");
        // Adding the same delegate twice makes it run twice per frame.
        manager.SetFrameAction(a);
        manager.SetFrameAction(a);
        // When runs reaches 3, b adds c during the first frame, and c already runs in that frame,
        // giving "aabc" per frame and 8 runs over two steps.
        manager.SetFrameAction(() => { runs.Add("b"); if (runs.Count == 3) manager.SetFrameAction(() => runs.Add("c")); });
        Engine.Step();
        Engine.Step();
        Assert.Equal("aabcaabc", string.Concat(runs));
        // Clearing asks the page to stop once, and no action runs on the next step.
        manager.ClearFrameAction();
        Engine.Step();
        Assert.Equal(1, stops);
        Assert.Equal(8, runs.Count);
    }

    [Fact]
    public void RegisteredFunctionsGetThePageArgumentsAsJsonUntilCleared()
    {
        var manager = Make();
        string got = null;
        manager.RegisterBrowserFun("vbot_print", s => got = s);
        // A null handler can be registered, and calling it from the page does not throw.
        manager.RegisterBrowserFun("vbot_quiet", null);
        m_Browser.CallRegistered("vbot_print", new JSONNode("hi"), new JSONNode("2"));
        m_Browser.CallRegistered("vbot_quiet");
        // The page's arguments reach the handler as one JSON array string.
        Assert.Equal("[\"hi\",\"2\"]", got);
        manager.ClearRegisterFun();
        Assert.ThrowsAny<Exception>(() => m_Browser.CallRegistered("vbot_print"));
    }

    [Fact]
    public void CallBrowseFunPassesStringsToThePageFunctionAndLogsItsAnswerOrFailure()
    {
        var manager = Make();
        string[] seen = null;
        m_Browser.PageFunctions["vbot_run"] = args => { seen = args.Select(x => x.AsJSON).ToArray(); return new JSONNode("ok"); };
        var logs = new List<string>();
        // Captures every log message text so the two answers can be counted.
        Application.LogCallback log = (text, trace, type) => logs.Add(text);
        Application.logMessageReceived += log;
        manager.CallBrowseFun("vbot_run", "print(1)", "x");
        manager.CallBrowseFun("vbot_missing");
        Application.logMessageReceived -= log;
        // Each string argument reaches the page JSON-quoted. The answer is logged with "back:" and
        // an unknown function with "fail:", one line each.
        Assert.Equal(new[] { "\"print(1)\"", "\"x\"" }, seen);
        Assert.Equal(2, logs.Count);
        Assert.StartsWith("vbot_run back:", logs[0]);
        Assert.StartsWith("vbot_missing fail:", logs[1]);
    }

    [Fact]
    public void UnLoadBrowserStopsAndUnloadsReOpenReloadsAndQuitUnloadsOnlyWhenCanQuit()
    {
        var manager = Make();
        manager.SetQuickGPU(true);
        Assert.Contains("--enable-gpu-rasterization", BrowserNative.commandLineSwitches);
        manager.SetQuickGPU(false);
        Assert.Contains("--disable-gpu", BrowserNative.commandLineSwitches);
        Assert.DoesNotContain("--gpu", BrowserNative.commandLineSwitches);

        bool ready = false;
        manager.SetBrowserUrl(Page, () => ready = true);
        // Unloading before the step means the ready callback never fires and the native symbols
        // are unloaded.
        manager.UnLoadBrowser();
        Engine.Step();
        Assert.False(ready);
        Assert.False(BrowserNative.SymbolsLoaded);
        string reopened = null;
        // ReOpenBrowser hands back the URL that was last loaded.
        manager.ReOpenBrowser(url => reopened = url);
        Engine.Step();
        Assert.Equal(Page, reopened);

        GameSettingUtil.CanQuit = false;
        Engine.Quit();
        bool kept = BrowserNative.SymbolsLoaded;
        // The static flag is restored before the assert, so a failure here does not leave quitting
        // blocked for later tests.
        GameSettingUtil.CanQuit = true;
        Assert.True(kept);
        Engine.Quit();
        Assert.False(BrowserNative.SymbolsLoaded);
    }
}
