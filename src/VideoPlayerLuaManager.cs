/*
 * Bridges a Unity VideoPlayer's events to delegates supplied from script, and can route the
 * player's output into a RawImage. SetEvents stores the player and six callbacks. It then hooks
 * private forwarders onto the player's events. When a RawImage sits on the same GameObject, it
 * also creates a render texture that both the player and the image use. OnDestroy detaches those
 * forwarders and releases the texture.
 */
using System;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

public class VideoPlayerLuaManager : MonoBehaviour
{
    private Action<VideoPlayer, string> errorReceived;
    private Action<VideoPlayer, long> frameReady;
    private Action<VideoPlayer> prepareCompleted;
    private Action<VideoPlayer> seekCompleted;
    private Action<VideoPlayer> started;
    private Action<VideoPlayer> frameDropped;

    private RenderTexture videoRender;
    private VideoPlayer player;

    /// <summary>
    /// Each forwarder invokes its stored delegate directly, so all six callbacks are expected to be
    /// supplied. Width and height only size the render texture, which has a 24-bit depth buffer and
    /// is 960 by 540 by default.
    /// </summary>
    public void SetEvents(VideoPlayer player, Action<VideoPlayer, long> frameReady, Action<VideoPlayer> prepareCompleted, Action<VideoPlayer> seekCompleted, Action<VideoPlayer> started, Action<VideoPlayer> frameDropped, Action<VideoPlayer, string> errorReceived, int width = 960, int height = 540)
    {
        this.player = player;
        this.errorReceived = errorReceived;
        this.frameReady = frameReady;
        this.prepareCompleted = prepareCompleted;
        this.seekCompleted = seekCompleted;
        this.started = started;
        this.frameDropped = frameDropped;

        player.errorReceived += SetErrorReceived;
        player.frameReady += SetFrameReady;
        player.prepareCompleted += SetPrepareCompleted;
        player.started += SetStarted;
        player.frameDropped += SetFrameDropped;
        player.seekCompleted += SetSeekCompleted;

        var render = GetComponent<RawImage>();

        // Without a RawImage on this GameObject, no texture is created and the player's target
        // texture is left as it was.
        if (render != null)
        {
            videoRender = new RenderTexture(width, height, 24, RenderTextureFormat.Default, RenderTextureReadWrite.Default);
            videoRender.useMipMap = false;
            videoRender.autoGenerateMips = false;
            this.player.targetTexture = videoRender;
            render.texture = videoRender;
        }
    }

    void SetErrorReceived(VideoPlayer player, string message)
    {
        errorReceived(player, message);
    }

    void SetFrameReady(VideoPlayer player, long frameCount)
    {
        frameReady(player, frameCount);
    }

    void SetPrepareCompleted(VideoPlayer player)
    {
        prepareCompleted(player);
    }

    void SetStarted(VideoPlayer player)
    {
        started(player);
    }

    void SetFrameDropped(VideoPlayer player)
    {
        frameDropped(player);
    }

    void SetSeekCompleted(VideoPlayer player)
    {
        seekCompleted(player);
    }

    void OnDestroy()
    {
        // The player is only set by SetEvents, so this guard covers a component destroyed before
        // SetEvents was called.
        if (player != null)
        {
            player.errorReceived -= SetErrorReceived;
            player.frameReady -= SetFrameReady;
            player.prepareCompleted -= SetPrepareCompleted;
            player.started -= SetStarted;
            player.frameDropped -= SetFrameDropped;
            player.seekCompleted -= SetSeekCompleted;
        }

        if (videoRender != null)
        {
            videoRender.Release();
            videoRender = null;
        }
    }
}
