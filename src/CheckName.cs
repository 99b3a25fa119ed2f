/*
 * Places a floating score label from a UI prefab above a world object and keeps it following that
 * object every frame. InitShowText requests the prefab through the resources manager. Its callback
 * parents the label under a text root on the main camera's canvas and caches the label's name,
 * description and position children. Update projects the object's position through the model
 * camera into the UI camera's space. SetNameAndDescState toggles the child parts together, and the
 * label's button calls it on press when a non-zero score was given. The label fields stay null
 * until that callback has run, so every method that uses them checks for null first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class CheckName : MonoBehaviour
{
    public string NowName;
    protected Text m_ShowText;
    protected  Text m_ShowNameText;
    protected  Text m_ShowNewPosText; 
    protected  Text m_ShowPosText;
    protected  GameObject m_Pos;
    protected GameObject m_ShowName;
    protected  Text m_ShowDescText;
    protected  GameObject m_ShowDesc;

    //摄像机
    private Camera m_ModelCamera;
    private Camera m_UICamera;

    private Transform m_ShowTextRootTr;

   
    protected bool m_InWater;
    
    /// <summary>
    /// Invoked after the label toggles its own parts, and only for labels created with a non-zero
    /// score.
    /// </summary>
    public Action<bool> PressAction { get; set; }

    private void Start()
    {
        // The model camera is found by the "modelcamera" tag and the UI camera is Camera.main.
        // InitShowText parents labels under the text root found here, so that root must exist
        // under the main camera.
        m_ModelCamera = GameObject.FindGameObjectWithTag("modelcamera").GetComponent<Camera>();
        m_UICamera = Camera.main;
        m_ShowTextRootTr = m_UICamera.transform.Find("Canvas/ShowTextRoot");
        
    }

    public virtual void Update()
    {
        if (m_ShowText != null)
        {
            // The world point 2.5 units above the pivot plus offsetY is projected to screen space
            // by the model camera, then converted back to world space by the UI camera, so the
            // label sits over the object on the canvas.
            Vector3 pos = m_ModelCamera.WorldToScreenPoint(transform.position + Vector3.up * 2.5f + new Vector3(0,offsetY,0));
            pos = m_UICamera.ScreenToWorldPoint(pos);
            m_ShowText.transform.position = pos;

        }
    }

    /// <summary>
    /// Extra label height, taken from scoreTextOffsetY only when the label is first created.
    /// </summary>
    float offsetY;
    /// <summary>
    /// 这些数据用来补充新手教程那里没有的但是需要显示的数据
    /// </summary>
    /// <param name="score"></param>
    /// <param name="name"></param>
    public void InitShowText(int score, string name, string desc, bool showText = true,float scoreTextOffsetY = 0)
    {
        // At most one label is created: calls made after m_ShowText is set, or with showText
        // false, do nothing. m_ShowText is assigned inside the load callback, so it stays null
        // until the callback runs.
        if (m_ShowText == null && showText)
        {
            offsetY = scoreTextOffsetY;
            ResourcesManager.I.Load("prefab/UI/GameViewUI", "showScore",((obj)=> {
                GameObject data = GameObject.Instantiate(obj as GameObject); 
                
               
                SerilizeInfo info = data.GetComponent<SerilizeInfo>();
                if (info != null)
                {
                    info.LoadSerizeInfoAsset();
                }
                 m_ShowText = data.GetComponent<Text>();
                 m_ShowText.transform.SetParent(m_ShowTextRootTr);
                 m_ShowText.transform.localScale = Vector3.one;
                 // As the first sibling under the root, the label is drawn before, and so behind,
                 // the other labels.
                 m_ShowText.transform.SetAsFirstSibling();
                 m_ShowName = m_ShowText.transform.Find("name").gameObject;
                 m_ShowNewPosText = m_ShowText.transform.Find("newpos").gameObject.GetComponent<Text>();
                 m_ShowNameText = m_ShowText.transform.Find("name/name").GetComponent<Text>();
                 m_ShowDesc = m_ShowText.transform.Find("desc").gameObject;
                 m_ShowDescText = m_ShowText.transform.Find("desc/desc").GetComponent<Text>();
                 m_Pos = m_ShowText.transform.Find("pos").gameObject;
                 m_ShowPosText = m_ShowText.transform.Find("pos/pos").GetComponent<Text>();

                 var btnTrigger = m_ShowText.transform.GetComponent<SButtonUGUI>();

                 // With a non-zero score the name and description visibility is left to the press
                 // callback. With a zero score each part is shown if its text is non-empty and
                 // hidden otherwise.
                 if (score!=0)
                 {
                     btnTrigger.SetPress((o, press) =>
                     {
                         SetNameAndDescState(press);
                         PressAction?.Invoke(press);
                     });
                     // The score label text comes from CreateScoreText, so for example 10 shows as
                     // " +10 " inside a colour tag.
                     m_ShowText.text = CreateScoreText(score);
                     if (!Util.IsEmpty(name))
                     {
                         m_ShowNameText.text = name;
                     }

                     if (!Util.IsEmpty(desc))
                     {
                         m_ShowDescText.text =desc;
                     }
                 }
                 else
                 {
                     if (!Util.IsEmpty(name))
                     {
                         m_ShowName.SetActive(true);
                         m_ShowNameText.text = name;
                     }
                     else { m_ShowName.SetActive(false); }

                     if (!Util.IsEmpty(desc))
                     {
                         m_ShowDesc.SetActive(true);
                         m_ShowDescText.text = desc;
                     }
                     else { m_ShowDesc.SetActive(false); }
                 }


            }),AssetType.GameObjct);
        }
    }

    /// <summary>
    /// Stores whether the position line may be shown; the change only takes effect on the next
    /// SetNameAndDescState call. The call is ignored until the label has loaded, because m_Pos is
    /// still null before then.
    /// </summary>
    public void SetPosState(bool state, string pos)
    {
        if (m_Pos != null)
        {
            m_InWater = state;
            m_ShowPosText.text = pos;

        }

    }

    /// <summary>
    /// A score of 0 returns an empty string, so the label shows nothing. A score of -5 gives " -5 "
    /// and a score of 10 gives " +10 ", each wrapped in its own bold colour tag.
    /// </summary>
    public string CreateScoreText(int score)
    {
        if (score == 0)
        {
            //无分数
            return string.Empty;
        }
        else if (score < 0)
        {
            //存在扣分
            return StringUtil.AppendFormat("<color=#FF0064FF><b> {0} </b></color>", score);
        }
        else
        {
            //获取
            return StringUtil.AppendFormat("<color=#00FFFFFF><b> +{0} </b></color>", score);
        }
    }

    public Text NameText
    {
        get
        {
            return m_ShowNameText;
        }
    }

    public Text DescText
    {
        get
        {
            return m_ShowDescText;
        }
    }
    public Text PosText
    {
        get
        {
            return m_ShowPosText;
        }
    }

    /// <summary>
    /// Each part is toggled only once its text component has been found. The position line needs
    /// both state and m_InWater, so a press while m_InWater is false shows the name and description
    /// but keeps the position hidden.
    /// </summary>
    public void SetNameAndDescState(bool state)
    {
        if (NameText != null)
        {
            m_ShowName.SetActive(state);
        }

        if (DescText != null)
        {
            m_ShowDesc.SetActive(state);
        }

        if (PosText != null)
        {
            m_Pos.SetActive(state && m_InWater);
        }

    }
    /// <summary>
    /// When PltManager's ActiveHeadText is off, the label is hidden whatever stat says.
    /// </summary>
    public void SetShowText(bool stat)
    {
        if (m_ShowText != null)
        {
            if (SingletonMono<PltManager>.I.ActiveHeadText)
            {
                m_ShowText.gameObject.SetActive(stat);
            }
            else
            {
                m_ShowText.gameObject.SetActive(false);
            }


        } 
    }

    private void OnDestroy()
    {
        DeleteText();
    }

    /// <summary>
    /// The label lives under the UI root rather than under this object, so it has to be destroyed
    /// explicitly, which OnDestroy does through this method.
    /// </summary>
    public void DeleteText()
    {
        if (m_ShowText != null)
        {

            GameObject.Destroy(m_ShowText.gameObject);
        }
    }
}
