/*
 * Controls a two-axis gun. BottomRot turns the base about local Y, and GunRot turns the barrel
 * about local Z within AniAngelRange; each turn happens at once or through a linear DOTween tween
 * with an id. BulletStartTr and BulletEndTr give the bullet spawn point and default direction. A
 * bullet-count Text is created from a loaded prefab under the UI camera's Canvas/ShowTextRoot;
 * every frame it is placed over the gun and refreshed from m_GunBulletNum. The gun camera can
 * render into a RenderTexture created here, and both the texture and the text are destroyed with
 * this component.
 */
using UnityEngine;
using  UnityEngine.UI;
using DG.Tweening;

public class GunController : MonoBehaviour
{
    /// <summary>
    /// 子弹prefab,调用时的源prefab
    /// </summary>
    public GameObject BulletObj;
    /// <summary>
    /// 枪底部旋转动画的transform
    /// </summary>
    public Transform BottomRotTr;
    /// <summary>
    /// 枪部旋转动画的transform
    /// </summary>
    public Transform GunRotTr;
    /// <summary>
    /// 子弹发射起点
    /// </summary>
    public Transform BulletStartTr;
    /// <summary>
    /// 子弹射击方向的终点
    /// </summary>
    public Transform BulletEndTr;
    /// <summary>
    /// 枪的相机
    /// </summary>
    public Camera GunCamera;
    /// <summary>
    /// 枪口旋转角度范围，[0]为下限，[1]为上限
    /// </summary>
    public float[] AniAngelRange;
    /// <summary>
    /// 子弹容量
    /// </summary>
    public int HaveBulletNum;

    /// <summary>
    /// 模型camra
    /// </summary>
    Camera m_ModelCamera;
    /// <summary>
    /// UI camra
    /// </summary>
    Camera m_UICamera;
    /// <summary>
    /// 提示文字的显示节点
    /// </summary>
    Transform m_ShowTextRootTr;
    /// <summary>
    /// 显示子弹信息的Text窗体
    /// </summary>
    public Text GunBulletNumText;
    /// <summary>
    /// 子弹数量
    /// </summary>
    int m_GunBulletNum = 0;
    RenderTexture m_RenderTex;
    /// <summary>
    /// Start must run before Update or the InitGunText callback, which use the cameras and text
    /// root found here; an object tagged modelcamera must exist.
    /// </summary>
    void Start()
    {
        m_ModelCamera = GameObject.FindGameObjectWithTag("modelcamera").GetComponent<Camera>();
        m_UICamera = Camera.main;
        m_ShowTextRootTr = m_UICamera.transform.Find("Canvas/ShowTextRoot");
    }

    public void SetGunBulletNum(int num)
    {
        m_GunBulletNum = num;
    }

    public void SetCarCameraTex(Texture tex)
    {
        // The texture must be a RenderTexture, such as the one from GunCameraTex, or the cast
        // throws.
        GunCamera.targetTexture = (RenderTexture)tex;
        GunCamera.enabled = true;
    }
    public void ReleaseCameraTex()
    {
        // Only a texture created by GunCameraTex is released and destroyed; a texture passed in
        // from elsewhere is left alone, though the camera is still turned off.
        if(m_RenderTex!=null)
        {
            m_RenderTex.Release();
            Destroy(m_RenderTex);
            m_RenderTex=null;
        }
        GunCamera.enabled = false;
    }

    public Texture GunCameraTex(int w=256,int h=256,int d=24)
    {
        // The texture is created once; later calls return the same texture and ignore new sizes
        // until ReleaseCameraTex clears it.
        if(m_RenderTex==null)
        {
            m_RenderTex=new RenderTexture(w,h,d,RenderTextureFormat.ARGB32,RenderTextureReadWrite.Default);
        }
        return m_RenderTex;
    }

    public int GetGunBulletNum()
    {
        return m_GunBulletNum;
    }

    public void Update()
    {
        if (GunBulletNumText != null)
        {
            // Projects a point 1.2 units above the gun through the model camera to screen
            // coordinates, then back into the UI camera's world space, so the label tracks the gun
            // on screen; the depth from the model camera is reused as the distance from the UI
            // camera.
            var pos = m_ModelCamera.WorldToScreenPoint(transform.position + Vector3.up * 1.2f);
            pos = m_UICamera.ScreenToWorldPoint(pos);
            GunBulletNumText.transform.position = pos;
            GunBulletNumText.text = StringUtil.AppendFormat("{0}", m_GunBulletNum);
        }
    }


    public void InitGunText(int bulletNum=0)
    {
        // Runs only while no label exists, so a second call leaves both the label and the count
        // unchanged.
        if (GunBulletNumText == null)
        {
            m_GunBulletNum = bulletNum;
            SingletonMono<ResourcesManager>.I.Load("prefab/UI/GameViewUI", "gunnumtext", (obj) =>
            {
                GameObject go = Instantiate(obj as GameObject);
                GunBulletNumText = go.GetComponent<Text>();
                GunBulletNumText.transform.SetParent(m_ShowTextRootTr);
                GunBulletNumText.transform.localScale = Vector3.one;
                // As first sibling, the label is drawn behind the other children of the text root.
                GunBulletNumText.transform.SetAsFirstSibling();
                GunBulletNumText.text = StringUtil.AppendFormat("{0}", m_GunBulletNum);
            }, AssetType.GameObjct, true, false, false);

        }
    }
    /// <summary>
    /// 返回射击的最远方向
    /// </summary>
    /// <returns></returns>
    public Vector3 BulletDefaultDir()
    {
        return (BulletEndTr.position - BulletStartTr.position).normalized;
    }
    /// <summary>
    /// 返回发射子弹出生点
    /// </summary>
    /// <returns></returns>
    public Vector3 BullletBornPos()
    {
        return BulletStartTr.position;
    }
    /// <summary>
    /// 枪的底部旋转动画
    /// </summary>
    /// <param name="angle"></param>
    /// <param name="enableAni"></param>
    /// <param name="time"></param>
    public void BottomRot(float angle, bool enableAni = true, float time = 0.3f)
    {
        if (enableAni)
        {
            // Id 5501 lets callers stop base tweens with DOTween.Kill(5501); barrel tweens use
            // 5502.
            BottomRotTr.DOLocalRotate(new Vector3(0, angle, 0), time).SetEase(Ease.Linear).SetId(5501);
        }
        else
        {
            BottomRotTr.localEulerAngles = new Vector3(0, angle, 0);
        }

    }
    /// <summary>
    /// 枪口的旋转动画
    /// </summary>
    /// <param name="angle"></param>
    /// <param name="enableAni"></param>
    /// <param name="time"></param>
    public void GunRot(float angle, bool enableAni = true, float time = 0.3f)
    {
        // The upper bound is applied before the lower one, so with AniAngelRange [-10, 30] an
        // angle of 45 becomes 30 and -20 becomes -10; with a reversed range the lower bound wins.
        if (angle > this.AniAngelRange[1])
        {
            angle = this.AniAngelRange[1];
        }
        if (angle < this.AniAngelRange[0])
        {
            angle = this.AniAngelRange[0];
        }
        if (enableAni)
        {
            GunRotTr.DOLocalRotate(new Vector3(0, 0, angle), time).SetEase(Ease.Linear).SetId(5502);
        }
        else
        {
            GunRotTr.localEulerAngles = new Vector3(0, 0, angle);
        }
    }

    void OnDestroy()
    {
        ReleaseCameraTex();
        if (GunBulletNumText != null)
        {
            Destroy(GunBulletNumText.gameObject);
            GunBulletNumText = null;
        }
    }

}
