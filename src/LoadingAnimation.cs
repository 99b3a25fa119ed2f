/*
 * Runs a loading overlay with three display calls: ShowLoading, with optional progress, title,
 * background and spinner; ShowNetLoading, with a translucent background and the spinner; and
 * HideLoading. Enabling the object starts an endless spin of m_LoadingRootr and a block loop
 * driven by m_Step. Step 0 shrinks all blocks, step 1 moves them to the center, and step 2 moves
 * them back to their cached positions at full scale, after which the loop restarts. Disabling
 * kills only the spin tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoadingAnimation:MonoBehaviour
{
    /// <summary>
    /// 传送百分比
    /// </summary>
    public Slider m_Progress_Slider;
    /// <summary>
    /// 背景底
    /// </summary>
    public GameObject m_Imagebg;
    /// <summary>
    /// 背景的
    /// </summary>
    public RawImage m_BgImage;
    /// <summary>
    /// 积木组
    /// </summary>
    public Transform[] m_Loadingtrs;
    /// <summary>
    /// 进度条组
    /// </summary>
    public Transform m_LoadingRootr;
    /// <summary>
    /// 进度logo
    /// </summary>
    public Transform m_LogoRootr;
    /// <summary>
    /// 说明文字
    /// </summary>
    public Text m_TitleText;
    /// <summary>
    /// 进度条动画的积木最原始位置
    /// </summary>
    Vector3[] m_Loadingposs;
    /// <summary>
    /// 颜色组
    /// </summary>
    Image[] m_Images;
    /// <summary>
    /// 长度
    /// </summary>
    int LoadingLength;
    /// <summary>
    /// 目前的状态
    /// </summary>
    int m_Step=0;
    /// <summary>
    /// 动画控制用的
    /// </summary>
    Tweener m_RootTw;
    void Awake()
    {
        // Awake runs before the first OnEnable, so the positions MoveoutAction returns the blocks
        // to are cached before the loop starts.
        LoadingLength = m_Loadingtrs.Length;
        m_Loadingposs=new Vector3[LoadingLength];
        m_Images=new Image[LoadingLength];
        for(int i=0;i< LoadingLength;i++)
        {
            m_Loadingposs[i]=m_Loadingtrs[i].localPosition;
            m_Images[i]=m_Loadingtrs[i].GetComponent<Image>();
        }
    }
    void Start()
    {       
        
    }

    void OnEnable()
    {
        DoAnimation();
    }
    void OnDisable()
    {
        // HideLoading's SetActive(false) lands here, so a later OnEnable starts a fresh spin
        // instead of stacking a second one.
        m_RootTw.Kill();
        m_RootTw=null;
    }
    /// <summary>
    /// 底部的底
    /// </summary>
    /// <value></value>
    public GameObject ImageBg
    {
        get=>m_Imagebg;
    }
    /// <summary>
    /// 显示进度条
    /// </summary>
    /// <param name="isshowprogress"></param>
    /// <param name="p"></param>
    /// <param name="title"></param>
    /// <param name="showbg"></param>
    /// <param name="showLoading"></param>
    public void ShowLoading(bool isshowprogress=false,float p=0,string title="",bool showbg=true,bool showLoading=false)
    {
        gameObject.SetActive(true);
        m_LoadingRootr.gameObject.SetActive(showLoading);
        // Resets the background alpha that ShowNetLoading may have lowered.
        m_BgImage.color=Color.white;
        if (isshowprogress)
        {
            // Progress eases to p over 0.2 seconds from the slider's current value; HideLoading
            // resets the value to 0, so the next show starts from empty.
            DOTween.To(()=> m_Progress_Slider.value,(x)=> m_Progress_Slider.value=x,p,0.2f).SetEase(Ease.Linear);
            m_Progress_Slider.gameObject.SetActive(true);
        }
        else
        {
            m_Progress_Slider.gameObject.SetActive(false);
        }
        m_Imagebg.SetActive(showbg);
        if (!string.IsNullOrEmpty(title))
        {
            m_TitleText.text=title;
            m_TitleText.gameObject.SetActive(true);
        }
        else
        {
            m_TitleText.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// 网络加载用的加载条
    /// </summary>
    /// <param name="ap"></param>
    public void ShowNetLoading(float ap=0.5f)
    {
        gameObject.SetActive(true);
        m_LoadingRootr.gameObject.SetActive(true);
        // ap is the background alpha, so the default 0.5 makes it half transparent.
        m_BgImage.color=new Color(1,1,1,ap);
        m_Progress_Slider.gameObject.SetActive(false);
        m_TitleText.gameObject.SetActive(false);
    }

    void ValueChange()
    {

    }
    /// <summary>
    /// 隐藏进度条
    /// </summary>
    public void HideLoading()
    {
        m_BgImage.color=Color.white;
        gameObject.SetActive(false);
        m_Progress_Slider.value=0;
       m_TitleText.gameObject.SetActive(false);
    }
    /// <summary>
    /// 进度条动画的播放用
    /// </summary>
    void DoAnimation()
    {
        // Adds 361 degrees about local Z each second, and a loop count of -1 repeats this without
        // end in DOTween.
        m_RootTw= m_LoadingRootr.DOLocalRotate(new Vector3(0,0,361), 1,RotateMode.LocalAxisAdd).SetLoops(-1);
        ScaleinAction();
    }
    void MoveoutAction()
    {
        for (int i = 0; i < LoadingLength; i++)
        {
            // Every block's tween calls this on completion, but only the first one that finds
            // m_Step at 2 advances, so the next phase starts once rather than once per block; with
            // no blocks, nothing completes and the loop never advances.
            m_Loadingtrs[i].DOLocalMove(m_Loadingposs[i],0.3f,false).OnComplete(() =>
            {
                if (m_Step ==2)
                {
                    m_Step=0;
                    ScaleinAction();
                }
            });
            m_Loadingtrs[i].DOScale(Vector3.one,0.3f);
        }
    }
    void MoveinAction()
    {
        for (int i = 0; i < LoadingLength; i++)
        {
            m_Loadingtrs[i].DOLocalMove(Vector3.zero,0.3f,false).OnComplete(() =>
            {
                if(m_Step ==1)
                {
                    m_Step=2;
                    MoveoutAction();
                }
            });
        }
    }
    void ScaleinAction()
    {
        // Stops the cycle once the overlay has been hidden, because OnDisable does not kill the
        // block tweens.
        if(!gameObject.activeSelf)
        {
            return;
        }
        for (int i = 0; i < LoadingLength; i++)
        {
            m_Loadingtrs[i].DOScale(Vector3.one*0.2f,0.4f).OnComplete(() =>
            {
                if(m_Step ==0)
                {
                    m_Step=1;
                    MoveinAction();
                }
            });
        }
    }
}
