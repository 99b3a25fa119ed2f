/*
 * Checks UIManager's view lifecycle with the editor UI. The tests cover the asynchronous first
 * load and the reuse of a loaded view. They also cover the difference between a plain close and a
 * close that deactivates and stacks the view, recovery through BackView, unloading, and the error
 * logged for an unregistered id.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ScreenTests : SceneTest
{
    /// <summary>
    /// Collects every controller that an open passes to its callback, in the order the callbacks
    /// arrive.
    /// </summary>
    readonly List<BaseController> m_Opened = new List<BaseController>();

    void Open(UIID id = UIID.EditorUI) => UIManager.I.OpenViewAsync(id, "prefab/ui/editorui", "editorui", m_Opened.Add);

    /// <summary>
    /// The true argument makes the search include inactive children, so a deactivated view is still
    /// found.
    /// </summary>
    static BaseView View() => UIManager.I.GetComponentInChildren<BaseView>(true);

    static CanvasGroup Group() => View().GetComponent<CanvasGroup>();

    [Fact]
    public void OpenViewAsyncLoadsTheEditorUIUnderUIManagerAndOpensItWiredToItsController()
    {
        Open();
        // The first open calls back only after loading, which takes frames.
        Assert.Empty(m_Opened);
        Engine.Run(0.1f);

        BaseController c = Assert.Single(m_Opened);
        Assert.Equal("prefab/ui/editorui", c.ABName);
        Assert.Equal("editorui", c.AssetName);
        Assert.Equal("editorui(Clone)", View().name);
        Assert.True(View().gameObject.activeInHierarchy);
        Assert.Equal(1, Group().alpha);
        Assert.True(Group().blocksRaycasts);
    }

    [Fact]
    public void ReopenReusesTheViewCloseHidesAndStacksItAndBackViewRecoversIt()
    {
        Open();
        Engine.Run(0.1f);
        BaseView first = View();
        // Once loaded, a second open calls back at once without stepping and reuses the same view
        // object.
        Open();
        Assert.Equal(2, m_Opened.Count);
        Assert.Same(first, View());
        Assert.Equal(1, UIManager.I.transform.childCount);

        // A plain close only fades the view out through its CanvasGroup. Passing both flags as
        // true also deactivates it.
        UIManager.I.CloseView(UIID.EditorUI);
        Assert.Equal(0, Group().alpha);
        Assert.False(Group().blocksRaycasts);
        Assert.True(first.gameObject.activeSelf);
        UIManager.I.CloseView(UIID.EditorUI, true, true);
        Assert.False(first.gameObject.activeSelf);

        UIManager.I.BackView();
        Assert.True(first.gameObject.activeSelf);
        Assert.Equal(1, Group().alpha);
        // The first two BackView calls leave the view shown, and the third hides it.
        UIManager.I.BackView();
        Assert.Equal(1, Group().alpha);
        UIManager.I.BackView();
        Assert.Equal(0, Group().alpha);
    }

    [Fact]
    public void UnloadViewDestroysTheViewAndTheNextOpenLoadsAFreshOne()
    {
        Open();
        Engine.Run(0.1f);
        BaseView first = View();
        UIManager.I.UnloadView(UIID.EditorUI);
        Engine.Step();
        // Unity's overloaded == reports a destroyed object as null once the frame has run.
        Assert.True(first == null);

        // After an unload, opening is asynchronous again, so the callback count does not change
        // until frames run.
        Open();
        Assert.Single(m_Opened);
        Engine.Run(0.1f);
        Assert.Equal(2, m_Opened.Count);
        Assert.NotSame(first, View());
        Assert.Equal(1, View().GetComponent<CanvasGroup>().alpha);
    }

    [Fact]
    public void AnUnregisteredIdLogsItsErrorAndOpensNothing()
    {
        var errors = new List<string>();
        Application.LogCallback log = (m, s, t) => { if (t == LogType.Error) errors.Add(m); };
        Application.logMessageReceived += log;
        try
        {
            // Each of the two calls with UIID.None logs one error that starts with "None".
            Open(UIID.None);
            UIManager.I.UnloadView(UIID.None);
            Engine.Run(0.1f);
        }
        finally
        {
            Application.logMessageReceived -= log;
        }
        Assert.Empty(m_Opened);
        Assert.Equal(0, UIManager.I.transform.childCount);
        Assert.Equal(2, errors.Count);
        Assert.All(errors, e => Assert.StartsWith("None", e));
    }
}
