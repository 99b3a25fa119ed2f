/*
 * VideoPlayerManager, VideoBgPlayer and VideoPlayerLuaManager are tested against a VideoPlayer
 * whose Url clip the assertions treat as 10 seconds long at 30 frames per second. For example, 8 s
 * is frame 240, and frame 60 out of 300 is slider value 0.2. Tests build each component inactive
 * and assign every reference before activating it, so no component code runs before its references
 * are set. Callbacks are recorded in m_Got as strings and checked in order.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class VideoTests : SceneTest
{
    const string Url = "http://127.0.0.1/clip.mp4";
    /// <summary>
    /// This path under the temp folder is expected not to exist, so reading it must fail.
    /// </summary>
    static readonly string Missing = Path.Combine(Path.GetTempPath(), "no-such-clip.mp4");
    readonly List<string> m_Got = new List<string>();

    static VideoPlayerManager Manager()
    {
        var go = new GameObject("video");
        go.SetActive(false);
        var m = go.AddComponent<VideoPlayerManager>();
        m.Player = go.AddComponent<VideoPlayer>();
        m.ThumbImage = Child<RawImage>(m, "thumb");
        m.VideoRawImage = Child<RawImage>(m, "video");
        m.VideoRect = Child<RectTransform>(m, "rect");
        m.SButton = Child<SButtonUGUI>(m, "tap");
        m.PlayButton = Child<SButtonUGUI>(m, "play");
        m.PauseButton = Child<SButtonUGUI>(m, "pause");
        m.PlayImg = Child<Image>(m, "play icon");
        m.PauseImg = Child<Image>(m, "pause icon");
        m.LoadingTr = Child<RectTransform>(m, "loading");
        m.UICGroup = Child<CanvasGroup>(m, "controls");
        m.TimeSlider = Child<UGUISlider>(m, "time");
        m.NowTimeText = Child<Text>(m, "now");
        m.EndTimeText = Child<Text>(m, "end");
        go.SetActive(true);
        return m;
    }

    /// <summary>
    /// Starts the Url with callbacks that record "loaded", "playing" and error strings, and then
    /// runs for the given number of seconds.
    /// </summary>
    VideoPlayerManager Playing(float seconds)
    {
        var m = Manager();
        m.PlayVideoWithURL(s => m_Got.Add("loaded " + s), s => m_Got.Add("playing " + s), e => m_Got.Add(e), Url);
        Engine.Run(seconds);
        return m;
    }

    [Fact]
    public void PlayVideoWithURLPreparesShowsTheLengthPlaysReportsEachFrameAndStopsAtTheEnd()
    {
        var m = Playing(0);
        Assert.True(m.LoadingTr.gameObject.activeSelf && m.ThumbImage.enabled);
        // One step later preparation is complete: the length shows as 00:10, loaded reports 10,
        // playing starts at 0, and the spinner and thumbnail are hidden.
        Engine.Step();
        Assert.Equal("00:10", m.EndTimeText.text);
        Assert.Equal(new[] { "loaded 10", "playing 0" }, m_Got);
        Assert.False(m.LoadingTr.gameObject.activeSelf || m.ThumbImage.enabled);

        Engine.Run(3);
        Assert.Equal("00:03", m.NowTimeText.text);
        Assert.Equal(0.3f, m.TimeSlider.value, 2);
        Assert.Equal("playing 3", m_Got.Last());

        // By 10.5 s the last report is "playing 9" and the video has returned to frame 0 with the
        // play icon showing. Running longer adds no reports.
        Engine.Run(7.5f);
        Assert.Equal("playing 9", m_Got.Last());
        Assert.Equal(0, m.TimeSlider.value);
        Assert.Equal(0, m.Player.frame);
        Assert.True(m.PlayImg.enabled && !m.PauseImg.enabled);
        int n = m_Got.Count;
        Engine.Run(1);
        Assert.Equal(n, m_Got.Count);
    }

    [Fact]
    public void ASecondUrlShowsTheThumbnailAndSpinnerOnlyUntilItsFirstFrame()
    {
        var m = Playing(1);
        // Null callbacks are accepted when a second URL is started.
        m.PlayVideoWithURL(null, null, null, Url);
        Assert.True(m.LoadingTr.gameObject.activeSelf && m.ThumbImage.enabled);
        Engine.Run(0.5f);
        Assert.False(m.LoadingTr.gameObject.activeSelf || m.ThumbImage.enabled);
    }

    [Fact]
    public void ThePauseButtonPauseAndPlayStopAndResumeTheVideoAndPlayStopRewinds()
    {
        var m = Playing(1);
        Pointer(m.PauseButton, PointerAction.Click);
        long f = m.Player.frame;
        Engine.Run(0.5f);
        Assert.Equal(f, m.Player.frame);
        Assert.True(m.PlayImg.enabled && !m.PauseImg.enabled);
        Pointer(m.PlayButton, PointerAction.Click);
        Engine.Run(0.5f);
        Assert.True(m.Player.frame > f && !m.PlayImg.enabled && m.PauseImg.enabled);

        // Pausing twice in a row keeps the video paused, and Play still resumes it.
        m.Pause();
        m.Pause();
        f = m.Player.frame;
        Engine.Run(0.5f);
        Assert.Equal(f, m.Player.frame);
        Assert.True(m.PlayImg.enabled);
        m.Play();
        Engine.Run(0.5f);
        Assert.True(m.Player.frame > f && m.PauseImg.enabled);

        // PlayStop rewinds to frame 0, resets the slider to 0 and shows the play icon.
        m.PlayStop();
        Engine.Run(0.5f);
        Assert.Equal(0, m.Player.frame);
        Assert.Equal(0, m.TimeSlider.value);
        Assert.True(m.PlayImg.enabled);
    }

    [Fact]
    public void SeekingByTheSliderOrByFrameOrTimeShowsTheSpinnerUntilTheSeekCompletes()
    {
        var m = Manager();
        // Seeking before anything has been prepared leaves the frame at -1.
        m.SeekVideo(60);
        m.SeekVideoWithTime(8);
        Assert.Equal(-1, m.Player.frame);
        m = Playing(1.9f);

        // Pressing the slider sets its value to 0.75, but the shown time stays 00:01 while it is
        // held. The release seeks to frame 150 and shows the spinner for one step.
        Pointer(m.TimeSlider, PointerAction.Down, new PointerEventData(null) { position = new Vector2(25, 0) });
        Engine.Run(0.2f);
        Assert.Equal(0.75f, m.TimeSlider.value);
        Assert.Equal("00:01", m.NowTimeText.text);
        Pointer(m.TimeSlider, PointerAction.Drag);
        Pointer(m.TimeSlider, PointerAction.Up);
        Assert.Equal(150, m.Player.frame);
        Assert.True(m.LoadingTr.gameObject.activeSelf);
        Engine.Step();
        Assert.False(m.LoadingTr.gameObject.activeSelf);
        Engine.Run(0.1f);
        Assert.Equal("00:05", m.NowTimeText.text);

        // SeekVideo takes a frame number (60 gives 0.2) and SeekVideoWithTime takes seconds (8
        // gives frame 240 and 0.8). Each seek shows the spinner until it completes.
        m.SeekVideo(60);
        Assert.Equal(0.2f, m.TimeSlider.value);
        Assert.True(m.LoadingTr.gameObject.activeSelf);
        Engine.Step();
        Assert.False(m.LoadingTr.gameObject.activeSelf);
        m.SeekVideoWithTime(8);
        Assert.Equal(240, m.Player.frame);
        Assert.Equal(0.8f, m.TimeSlider.value);
        Assert.True(m.LoadingTr.gameObject.activeSelf);
    }

    [Fact]
    public void ATapShowsTheControlsAndTheyFadeOutFiveSecondsAfterTheLastTap()
    {
        var m = Manager();
        // The controls start hidden and fully transparent.
        m.UICGroup.alpha = 0;
        m.UICGroup.gameObject.SetActive(false);
        Pointer(m.SButton, PointerAction.Click);
        Assert.True(m.UICGroup.gameObject.activeSelf);
        Engine.Run(3);
        Assert.Equal(1, m.UICGroup.alpha);
        // The second tap restarts the five-second timer. The controls are still shown 5 s after
        // that tap and are hidden with alpha 0 by 5.5 s.
        Pointer(m.SButton, PointerAction.Click);
        Engine.Run(5);
        Assert.True(m.UICGroup.gameObject.activeSelf);
        Engine.Run(0.5f);
        Assert.False(m.UICGroup.gameObject.activeSelf);
        Assert.Equal(0, m.UICGroup.alpha);
    }

    [Fact]
    public void AVideoThatCannotBeReadReachesTheErrorCallback()
    {
        var m = Manager();
        // The error text is "Cannot read file " followed by the path, and the loaded callback
        // never runs.
        m.PlayVideoWithURL(s => m_Got.Add("loaded"), null, e => m_Got.Add(e), Missing);
        Engine.Run(0.1f);
        Assert.Equal(new[] { "Cannot read file " + Missing }, m_Got);
    }

    [Fact]
    public void VideoBgPlayerLoopsItsClipIntoItsRawImage()
    {
        var go = new GameObject("bg");
        go.SetActive(false);
        var b = go.AddComponent<VideoBgPlayer>();
        b.Player = go.AddComponent<VideoPlayer>();
        b.Player.url = Url;
        b.ShowRawImage = go.AddComponent<RawImage>();
        go.SetActive(true);
        // Eleven seconds is longer than the 10 s clip, so a frame between 20 and 40 shows that the
        // clip looped. The RawImage displays the player's 1920-wide target texture.
        Engine.Run(11);
        Assert.Same(b.Player.targetTexture, b.ShowRawImage.texture);
        Assert.Equal(1920, b.ShowRawImage.texture.width);
        Assert.InRange(b.Player.frame, 20, 40);
    }

    [Fact]
    public void VideoPlayerLuaManagerForwardsThePlayersEventsAndRendersIntoItsRawImage()
    {
        var go = new GameObject("lua");
        var raw = go.AddComponent<RawImage>();
        var p = go.AddComponent<VideoPlayer>();
        p.sendFrameReadyEvents = true;
        // The last two arguments size the target texture, whose height of 32 is checked. The
        // events arrive in the order prepared, started, frame, seek, error.
        go.AddComponent<VideoPlayerLuaManager>().SetEvents(p, (v, f) => m_Got.Add("frame " + f), v => m_Got.Add("prepared"),
            v => m_Got.Add("seek"), v => m_Got.Add("started"), v => m_Got.Add("dropped"), (v, e) => m_Got.Add("error"), 64, 32);
        Assert.Same(p.targetTexture, raw.texture);
        Assert.Equal(32, raw.texture.height);

        p.url = Url;
        p.Play();
        Engine.Step();
        p.frame = 30;
        Engine.Step();
        p.url = Missing;
        p.Prepare();
        Engine.Step();
        Assert.Equal(new[] { "prepared", "started", "frame 0", "seek", "error" }, m_Got);

        var bare = new GameObject("bare").AddComponent<VideoPlayer>();
        // With no size arguments and no RawImage, the player is given no target texture.
        new GameObject("lua2").AddComponent<VideoPlayerLuaManager>().SetEvents(bare, null, null, null, null, null, null);
        Assert.Null(bare.targetTexture);
    }
}
