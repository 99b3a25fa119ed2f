/*
 * Drives a video panel in which a VideoPlayer renders into a 960 by 540 texture shown in a
 * RawImage, with play/pause buttons, a time slider, time labels, a spinning loading icon and a
 * fading control bar. PlayVideoWithURL sets the URL and prepares the player. PrepareCompleted
 * records the frame count and rate, reports the duration and starts playback. FrameRead then hides
 * the thumbnail and loading icon on the first frame, advances the slider and clock, and stops at
 * the last frame. Seeking does nothing until a prepare has set a frame count.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class VideoPlayerManager:MonoBehaviour
{
    public RawImage ThumbImage;
    public RawImage VideoRawImage;
    public AudioSource VideoSource;
    public RectTransform VideoRect;

    public VideoPlayer Player;

    public SButtonUGUI SButton;
    public SButtonUGUI PlayButton;
    public SButtonUGUI PauseButton;

    public Image PlayImg;
    public Image PauseImg;

    public Transform LoadingTr;

    public CanvasGroup UICGroup;
    public UGUISlider TimeSlider;

    public Text NowTimeText;
    public Text EndTimeText;

    public RenderTexture VideoRender;

    /// <summary>
    /// Total frames and frames per second of the prepared clip, both set in PrepareCompleted and
    /// zero until then.
    /// </summary>
    private long m_FrameCount;
    private float m_FrameRatio;
    /// <summary>
    /// True while the play icon is shown; PlayOrPause toggles it, while Pause, Play and PlayStop
    /// force it.
    /// </summary>
    private bool m_IsPause;

    private Tweener m_RootTw;

    private Action<int> m_LoadedAction;
    private Action<int> m_PlayingAction;
    private Action<string> m_ErrorAction;

    /// <summary>
    /// Set on the first handled frame after a prepare so that the one-time reveal in FrameRead runs
    /// once; PlayVideoWithURL and PlayStop clear it.
    /// </summary>
    private bool isReady;

    private Tweener showTw;
    private Tweener hideTw;
    private bool sliderState=true;
    // Use this for initialization
    void Awake()
    {
        SButton.SetClick(ShowOrHideSlider,false,false);
        PlayButton.SetClick(OnClick,false,false);
        PauseButton.SetClick(OnClick,false,false);

        // Frame-ready events drive the slider and clock in FrameRead; TimeValueStart switches them
        // off during a drag and TimeValueFinish switches them back on.
        Player.sendFrameReadyEvents=true;

        //具体的事件代码
        Player.errorReceived+=ErrorCallBack;
        Player.frameReady+=FrameRead;
        Player.prepareCompleted+=PrepareCompleted;
        Player.seekCompleted+=SeekCompleted;
        Player.started+=StartCallBack;
        Player.frameDropped+=FrameDropped;

        m_IsPause=false;
        PlayImg.enabled=m_IsPause;
        PauseImg.enabled=!m_IsPause;

        TimeSlider.SetSliderChangeActionAndFinishAction(TimeValueChange,TimeValueFinish);
        TimeSlider.SetStartAction(TimeValueStart);
        

        VideoRender=new RenderTexture(960,540,24,RenderTextureFormat.Default,RenderTextureReadWrite.Default);
        VideoRender.useMipMap=false;
        VideoRender.autoGenerateMips=false;
        Player.targetTexture=VideoRender;
        VideoRawImage.texture=VideoRender;
    }
    void Start()
    {
    }
    void OnEnable()
    {
        // The aspect ratio picks the rect height: 2340 by 1080, at about 2.17, is above 1.8 and
        // gets 720, while 1920 by 1080, at about 1.78, gets 750.
        float w=Screen.width/(float)Screen.height;
        if(w>9/5f)
        {
            VideoRect.sizeDelta=new Vector2(0,720);
        }else
        {
            VideoRect.sizeDelta=new Vector2(0,750);
        }
        if(ThumbImage!=null)
        {
            ThumbImage.enabled=true;
        }
    }
    // Update is called once per frame
    void Update()
    {

    }

    public void OnClick(GameObject go)
    {
        PlayOrPause();
    }

    /// <summary>
    /// Kills any running fades, reactivates the bar, then starts a fade from 1 to 0 whose callback
    /// deactivates the bar. The fade from 0 to 1 is added only when alpha is below 0.8, so an
    /// already visible bar is not faded in again.
    /// </summary>
    public void ShowOrHideSlider(GameObject go)
    {
        if(hideTw!=null)
        {
            Util.KillTweener(hideTw);
            hideTw=null;
        }
        if(showTw!=null)
        {
            Util.KillTweener(showTw);
            showTw=null;
        }
        UICGroup.gameObject.SetActive(true);

         if(hideTw==null)
            hideTw=AnimationUtil.Fade(UICGroup,1,0,0.4f,()=>{UICGroup.gameObject.SetActive(false);},5);
        if(showTw==null&&UICGroup.alpha<0.8f)
            showTw = AnimationUtil.Fade(UICGroup, 0, 1, 0.4f, null,0);
        
    }

    public void TimeValueStart()
    {
        // Stops frame updates so FrameRead does not move the slider under the drag, and kills the
        // fades so the bar is not hidden mid-drag.
        Player.sendFrameReadyEvents=false;

        if(hideTw!=null)
        {
            Util.KillTweener(hideTw);
            hideTw=null;
        }
        if(showTw!=null)
        {
            Util.KillTweener(showTw);
            showTw=null;
        }
    }

    public void TimeValueChange(float value)
    {
    }

    public void TimeValueFinish()
    {
        Player.sendFrameReadyEvents=true;
        // The slider's 0 to 1 value maps to a frame: 0.5 over 3000 frames seeks to frame 1500. The
        // loading icon stays up until SeekCompleted hides it.
        if(m_FrameCount>0)
        {
            ShowLoading();
            Player.frame=(int)(TimeSlider.value*m_FrameCount);
        }
        ShowOrHideSlider(null);
    }

    public void SeekVideo(int frame)
    {
        if(m_FrameCount>0)
        {
            ShowLoading();
            Player.frame=frame;
            TimeSlider.value=frame/(float)m_FrameCount;
        }
    }

    public void SeekVideoWithTime(int time)
    {
        if(m_FrameCount>0)
        {
            ShowLoading();
            // Seconds convert to a frame through the frame rate, so 40 seconds at 25 fps is frame
            // 1000.
            Player.frame=(int)(time*m_FrameRatio);
            TimeSlider.value=Player.frame/(float)m_FrameCount;
        }
    }

    public void SetUrl(string url)
    {
        Player.url=url;
        Player.isLooping=false;
    }

    public void PlayOrPause()
    {
        if(m_IsPause)
        {
            Player.Play();
        }else
        {
            Player.Pause();
        }
        m_IsPause=!m_IsPause;
        PlayImg.enabled=m_IsPause;
        PauseImg.enabled=!m_IsPause;
    }
    /// <summary>
    ///暂停
    /// </summary>
    public void Pause()
    {
        // Setting false and then toggling leaves m_IsPause true whatever it was before, so the
        // paused icons always show; Play mirrors this and ends false.
        m_IsPause = false;
        Player.Pause();
        m_IsPause = !m_IsPause;
        PlayImg.enabled = m_IsPause;
        PauseImg.enabled = !m_IsPause;
    }
    /// <summary>
    ///开始播放
    /// </summary>
    public void Play()
    {
        m_IsPause = true;
        Player.Play();
        m_IsPause = !m_IsPause;
        PlayImg.enabled = m_IsPause;
        PauseImg.enabled = !m_IsPause;
    }
    /// <summary>
    ///停止播放
    /// </summary>
    public void PlayStop()
    {
        Player.Stop();
        Player.frame = 0;

        m_IsPause = true;
        PlayImg.enabled = m_IsPause;
        PauseImg.enabled = !m_IsPause;
        TimeSlider.value=0f;

        isReady=false;
    }
    /// <summary>
    ///使用指定URL播放视频
    /// </summary>
    /// <param name="loadFinishAction">设置视频已经准备就绪执行函数</param>
    /// <param name="url">需要播放的视频文件地址</param>
    public void PlayVideoWithURL(Action<int> loadFinishAction,Action<int> playingAction,Action<string> errorAction,string url,bool isAuto=true)
    {
        if(ThumbImage!=null)
        {
            ThumbImage.enabled = true;
        }
        // Resets state for a new clip; the thumbnail and loading icon stay up until FrameRead
        // handles the first frame after PrepareCompleted starts playback.
        isReady=false;
        m_IsPause = false;
        PlayImg.enabled=m_IsPause;
        PauseImg.enabled=!m_IsPause;
        m_LoadedAction = loadFinishAction;
        m_ErrorAction=errorAction;
        m_PlayingAction=playingAction;
        SetUrl(url);
        ShowLoading();
        Player.Prepare();
    }

    public void ErrorCallBack(VideoPlayer source, string message)
    {
        Debug.LogError(" Error "+message);
        if(m_ErrorAction!=null)
        {
            m_ErrorAction(message);
        }
    }
    /// <summary>
    ///当前播放视图总帧数
    /// </summary>
    /// <param name="source">视频播放器</param>
    /// <param name="frameIdx">当前第几帧</param>
    public void FrameRead(VideoPlayer source,long frameIdx)
    {
        // Frames arriving before PrepareCompleted has set a frame count are ignored.
        if(m_FrameCount>0)
        {
            if(!isReady)
            {
                isReady=true;
                ShowOrHideSlider(null);
                if(ThumbImage!=null)
                {
                    ThumbImage.enabled = false;
                }
                DissLoading();
            }
            
            // Elapsed whole seconds: frame 1800 at 30 fps gives 60, shown as 01:00 and passed to
            // the playing callback.
            int time=(int)(frameIdx/m_FrameRatio);
            
            int minute=time/60;
            int second=time%60;

            // At the last index, frame count minus one, playback stops and rewinds instead of
            // updating the slider.
            if(frameIdx>=m_FrameCount-1)
            {
                PlayStop();
            }else
            {
                 TimeSlider.value=(float)frameIdx/m_FrameCount;
            }

            if(m_PlayingAction!=null)
            {
                m_PlayingAction(time);
            }

            NowTimeText.text=string.Format("{0}:{1}",minute.ToString("00"),second.ToString("00"));
        }
    }

    /// <summary>
    ///显示加载动画
    /// </summary>
    public void ShowLoading()
    {
        if (m_RootTw != null)
        {
            Util.KillTweener(m_RootTw);
            m_RootTw = null;
        }
        LoadingTr.gameObject.SetActive(true);
        // Adds 361 degrees of local Z rotation each second and loops without end; killing the old
        // tween first keeps a single spin running.
        m_RootTw = LoadingTr.DOLocalRotate(new Vector3(0,0,361),1,RotateMode.LocalAxisAdd).SetLoops(-1);
    }

    /// <summary>
    ///隐藏加载动画
    /// </summary>
    public void DissLoading()
    {
        if (m_RootTw != null)
        {
            Util.KillTweener(m_RootTw);
            m_RootTw = null;
        }
        LoadingTr.gameObject.SetActive(false);
    }
    /// <summary>
    ///准备完成自动播放
    /// </summary>
    /// <param name="source">视频播放器</param>
    public void PrepareCompleted(VideoPlayer source)
    {
        // Duration is frames over rate: 5400 frames at 30 fps is 180 seconds, shown as 03:00 and
        // passed to the loaded callback before Play.
        m_FrameCount=(long)source.frameCount;
        m_FrameRatio=source.frameRate;
        Debug.Log("PrepareCompleted Ratio "+m_FrameRatio);
        int time=(int)(m_FrameCount/m_FrameRatio);
        int minute=time/60;
        int second=time%60;
        EndTimeText.text=string.Format("{0}:{1}",minute.ToString("00"),second.ToString("00"));
        if(m_LoadedAction!=null)
        {
            m_LoadedAction(time);
        }
        Debug.Log("PrepareCompleted");
        Player.Play();
    }

    public void SeekCompleted(VideoPlayer source)
    {
        // Closes the loading icon opened by the seek methods.
        DissLoading();
        Debug.Log("SeekCompleted");
    }

    public void StartCallBack(VideoPlayer source)
    {
        
        Debug.Log("StartCallBack");
    }

    public void FrameDropped(VideoPlayer source)
    {
        Debug.Log("FrameDropped");
    }

    void OnDestroy()
    {
        Player.errorReceived-=ErrorCallBack;
        Player.frameReady-=FrameRead;
        Player.prepareCompleted-=PrepareCompleted;
        Player.seekCompleted-=SeekCompleted;
        Player.started-=StartCallBack;
        Player.frameDropped-=FrameDropped;
        
        // Releases the texture's GPU memory, then destroys the texture object itself.
        if(VideoRender!=null)
        {
            VideoRender.Release();
            Destroy(VideoRender);
        }
    }
}
