/*
 * SButtonUGUI, UGUIArcSlider, UGUIScrollLoadMore, UGUIToggle and LoadingAnimation are tested by
 * sending pointer events through Pointer and stepping the engine, then checking callbacks and
 * visible state. Arc and Loading assemble their components with child parts before use. Gathers
 * measures the LoadingAnimation block loop by counting the steps where all the blocks first meet
 * at the centre.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WidgetTests : SceneTest
{
    /// <summary>
    /// Places the slider under a canvas with a GraphicRaycaster and puts the handle at (0, 100), so
    /// the ring has radius 100 with the handle starting at the top.
    /// </summary>
    static UGUIArcSlider Arc()
    {
        var go = new GameObject("arc");
        go.SetActive(false);
        go.transform.SetParent(new GameObject("canvas", typeof(GraphicRaycaster)).transform, false);
        go.AddComponent<RectTransform>();
        var s = go.AddComponent<UGUIArcSlider>();
        s.baseCircle = go.AddComponent<Image>();
        s.filledImage = Child<Image>(s, "fill");
        s.handleButtonRtr = Child<RectTransform>(s, "handle", V(0, 100));
        s.subSbut = Child<SButtonUGUI>(s, "sub");
        s.plusSbut = Child<SButtonUGUI>(s, "plus");
        s.delSbut = Child<SButtonUGUI>(s, "del");
        go.SetActive(true);
        return s;
    }

    [Fact]
    public void SButtonCallsBackOnClickAndReportsPressAndRelease()
    {
        var b = new GameObject("b").AddComponent<SButtonUGUI>();
        var got = new List<string>();
        b.SetClick(g => got.Add("click " + g.name));
        // Pressing down scales the button to 0.9, and releasing restores scale 1. The press
        // callback gets true on down and false on up, followed by the click.
        b.SetPress((g, down) => got.Add(g.name + down));
        Pointer(b, PointerAction.Down);
        Assert.Equal(Vector3.one * 0.9f, b.transform.localScale);
        Pointer(b, PointerAction.Up);
        Pointer(b, PointerAction.Click);
        Assert.Equal(new[] { "bTrue", "bFalse", "click b" }, got);
        Assert.Equal(Vector3.one, b.transform.localScale);
    }

    [Fact]
    public void ArcSliderButtonsStepWithinItsRangeAndSetRealValuePlacesHandleAndFill()
    {
        var s = Arc();
        var exits = new List<float>();
        int dels = 0;
        s.SetCallBack(null, () => dels++, exits.Add);
        // After InitSlider(10, 4) each button click moves the value by 4, clamped to 0..10: plus
        // gives 4, 8, 10 and minus gives 6, 2, 0.
        s.InitSlider(10, 4);
        for (int i = 0; i < 3; i++) Pointer(s.plusSbut, PointerAction.Click);
        for (int i = 0; i < 3; i++) Pointer(s.subSbut, PointerAction.Click);
        Assert.Equal(new float[] { 4, 8, 10, 6, 2, 0 }, exits);

        // Value 5 gives fillAmount 0.3472 and puts the handle at radius 100, at about 50 degrees
        // above the x axis (cos 50 × 100 is 64.28).
        s.SetRealValue(5);
        Assert.Equal(5, exits.Last());
        Assert.Equal(0.3472f, s.filledImage.fillAmount, 4);
        Near(V(64.28f, 76.60f), s.handleButtonRtr.localPosition, 0.01f);
        Pointer(s.delSbut, PointerAction.Click);
        Assert.Equal(1, dels);
    }

    [Fact]
    public void HoldingPlusOrMinusRepeatsEveryTenthOfASecondUntilRelease()
    {
        var s = Arc();
        var exits = new List<float>();
        s.SetCallBack(null, null, exits.Add);
        // Holding plus for 0.5 s adds one per 0.1 s, giving 1 to 5. Nothing is added after
        // release, and holding minus for 0.2 s gives 4 and 3.
        Pointer(s.plusSbut, PointerAction.Down);
        Engine.Run(0.5f, 0.05f);
        Assert.Equal(new float[] { 1, 2, 3, 4, 5 }, exits);
        Pointer(s.plusSbut, PointerAction.Up);
        Engine.Run(0.5f, 0.05f);
        Pointer(s.subSbut, PointerAction.Down);
        Engine.Run(0.2f, 0.05f);
        Pointer(s.subSbut, PointerAction.Up);
        Engine.Run(0.5f, 0.05f);
        Assert.Equal(new float[] { 1, 2, 3, 4, 5, 4, 3 }, exits);
    }

    [Fact]
    public void DraggingOnTheRingReportsValuesOutsideTheInnerRadiusAndTheReleaseTheLast()
    {
        var s = Arc();
        var degrees = new List<float>();
        var exits = new List<float>();
        s.SetCallBack(degrees.Add, null, exits.Add);
        // Dragging reports only while the pointer is outside the inner radius, so nothing is
        // reported at (0, 50). Back at (0, 100), the first report is 50 and after a second the
        // last is 80.
        Pointer(s, PointerAction.Enter);
        Pointer(s, PointerAction.Exit);
        Pointer(s, PointerAction.Enter);
        Input.mousePosition = V(0, 100);
        Engine.Run(0.1f);
        Pointer(s, PointerAction.Down);
        Input.mousePosition = V(0, 50);
        Engine.Run(0.1f);
        Assert.Empty(degrees);

        Input.mousePosition = V(0, 100);
        Engine.Step();
        Assert.Single(degrees);
        Engine.Run(1f);
        Assert.Equal(50, degrees[0], 2);
        Assert.Equal(80, degrees.Last(), 2);
        // Release passes the last degree value to the exit callback, and reporting stops
        // afterwards.
        Pointer(s, PointerAction.Up);
        Assert.Equal(new[] { degrees.Last() }, exits);
        int n = degrees.Count;
        Engine.Run(0.1f);
        Assert.Equal(n, degrees.Count);
    }

    [Fact]
    public void ScrollLoadMoreCallsRefreshOrLoadMoreNearTheEndsOnlyAfterADragEndsOrAScroll()
    {
        var go = new GameObject("list");
        go.SetActive(false);
        var rect = go.AddComponent<ScrollRect>();
        rect.content = Child<RectTransform>(rect, "content");
        rect.content.sizeDelta = new Vector2(100, 400);
        rect.verticalScrollbar = Child<Scrollbar>(rect, "bar");
        var more = go.AddComponent<UGUIScrollLoadMore>();
        more.Scrollview = rect;
        more.Scrollbar = rect.verticalScrollbar;
        go.SetActive(true);
        var got = new List<string>();
        more.SetScrollEvent(() => got.Add("more"), () => got.Add("refresh"));
        Engine.Step();
        // A scroll toward the end calls "more" once. During the drag the scrollbar reaches 1
        // without any callback, and "refresh" is called only after EndDrag.
        Pointer(more, PointerAction.Scroll, new PointerEventData(null) { scrollDelta = new Vector2(0, -400) });
        Engine.Run(0.5f);
        Assert.Equal(new[] { "more" }, got);

        Pointer(more, PointerAction.BeginDrag);
        Pointer(more, PointerAction.Drag, new PointerEventData(null) { delta = new Vector2(0, -100) });
        Engine.Step();
        Pointer(more, PointerAction.Drag, new PointerEventData(null) { delta = new Vector2(0, -300) });
        Engine.Step();
        Assert.Equal(1, rect.verticalScrollbar.value);
        Assert.Single(got);
        Pointer(more, PointerAction.Drag, new PointerEventData(null) { delta = new Vector2(0, 30) });
        Engine.Step();
        Pointer(more, PointerAction.Drag, new PointerEventData(null) { delta = new Vector2(0, -10) });
        Engine.Step();
        Assert.Single(got);
        Pointer(more, PointerAction.EndDrag);
        Engine.Run(3f);
        Assert.Equal(new[] { "more", "refresh" }, got);
    }

    [Fact]
    public void ToggleChangeActionFollowsTheToggleUntilClear()
    {
        var t = new GameObject("t").AddComponent<UGUIToggle>();
        var got = new List<bool>();
        t.SetChangeAction(got.Add);
        Pointer(t, PointerAction.Click);
        Pointer(t, PointerAction.Click);
        // Clear removes the change action, but the toggle still flips: a third click leaves isOn
        // true and adds nothing.
        t.Clear();
        Pointer(t, PointerAction.Click);
        Assert.Equal(new[] { true, false }, got);
        Assert.True(t.isOn);
    }

    static LoadingAnimation Loading()
    {
        var go = new GameObject("loading");
        go.SetActive(false);
        var l = go.AddComponent<LoadingAnimation>();
        l.m_Progress_Slider = Child<Slider>(l, "slider");
        l.m_Imagebg = Child<Image>(l, "bg").gameObject;
        l.m_BgImage = Child<RawImage>(l, "raw");
        l.m_TitleText = Child<Text>(l, "title");
        l.m_LoadingRootr = Child<RectTransform>(l, "root");
        l.m_Loadingtrs = new[] { Child<Image>(l.m_LoadingRootr, "a", V(30)).transform, Child<Image>(l.m_LoadingRootr, "b", V(-30)).transform };
        return l;
    }

    [Fact]
    public void ShowLoadingAndShowNetLoadingShowWhatTheyAreAskedAndHideLoadingResets()
    {
        var l = Loading();
        // These arguments show the root, the slider at 0.6 and the title "wait", with the bg image
        // hidden. A bare ShowLoading instead hides the root, slider and title and shows the bg
        // image.
        l.ShowLoading(true, 0.6f, "wait", false, true);
        Engine.Run(0.3f);
        Assert.True(l.gameObject.activeSelf && l.m_LoadingRootr.gameObject.activeSelf && l.m_Progress_Slider.gameObject.activeSelf);
        Assert.Equal(0.6f, l.m_Progress_Slider.value, 4);
        Assert.False(l.m_Imagebg.activeSelf);
        Assert.Equal("wait", l.m_TitleText.text);
        Assert.True(l.m_TitleText.gameObject.activeSelf);

        l.ShowLoading();
        Assert.False(l.m_LoadingRootr.gameObject.activeSelf || l.m_Progress_Slider.gameObject.activeSelf || l.m_TitleText.gameObject.activeSelf);
        Assert.True(l.m_Imagebg.activeSelf);

        // ShowNetLoading(0.3) sets the raw image's alpha to 0.3 and shows only the spinning root.
        l.ShowNetLoading(0.3f);
        Assert.Equal(new Color(1, 1, 1, 0.3f), l.m_BgImage.color);
        Assert.True(l.m_LoadingRootr.gameObject.activeSelf);
        Assert.False(l.m_Progress_Slider.gameObject.activeSelf || l.m_TitleText.gameObject.activeSelf);

        // HideLoading deactivates the object and restores a white colour and a slider value of 0.
        l.HideLoading();
        Assert.False(l.gameObject.activeSelf);
        Assert.Equal(Color.white, l.m_BgImage.color);
        Assert.Equal(0, l.m_Progress_Slider.value);
    }

    /// <summary>
    /// Steps seconds / 0.02 times and counts each step where all blocks first sit at the origin at
    /// scale 0.2, so a gather that spans several steps counts once.
    /// </summary>
    static int Gathers(LoadingAnimation l, float seconds)
    {
        int n = 0;
        bool at = false;
        for (int i = 0; i < seconds / 0.02f; i++)
        {
            Engine.Step();
            bool now = l.m_Loadingtrs.All(b => b.localPosition == Vector3.zero && b.localScale == Vector3.one * 0.2f);
            n += now && !at ? 1 : 0;
            at = now;
        }
        return n;
    }

    [Fact]
    public void TheBlocksLoopWhileShownStopWhenHiddenAndStartAgainWhenShown()
    {
        var l = Loading();
        l.ShowNetLoading();
        Quaternion spin = l.m_LoadingRootr.localRotation;
        // While the loading is shown, three gathers happen in 3.3 s and the root keeps rotating.
        Assert.Equal(3, Gathers(l, 3.3f));
        Assert.NotEqual(spin, l.m_LoadingRootr.localRotation);

        l.HideLoading();
        // Once hidden, the blocks rest at their start position, for example (30, 0) at scale 1,
        // and never gather. Showing again restarts the loop, with one gather within a second.
        Engine.Run(1.5f);
        Assert.Equal(0, Gathers(l, 2));
        Assert.Equal(V(30, 0), l.m_Loadingtrs[0].localPosition);
        Assert.Equal(Vector3.one, l.m_Loadingtrs[0].localScale);
        l.ShowNetLoading();
        Assert.Equal(1, Gathers(l, 1));
    }
}
