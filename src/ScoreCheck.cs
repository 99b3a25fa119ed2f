/*
 * The base class of every score point. It holds the shared state for one check: the inspector-set
 * score and labels, the entered and finished flags, the finish action and the car that receives
 * scores. Start pushes the score text to CheckName. Each frame, Update writes the check's position
 * relative to a water or sky reference into the label. Reset clears the flags, shows or hides the
 * check marker, resets the finish action and reactivates the extra meshes, which
 * HideenActionMeshRender hides again when a subclass completes. Subclasses decide when to score
 * and override the empty virtual hooks.
 */
using System.Linq;
using UnityEngine;

public class ScoreCheck : MonoBehaviour
{
    public MeshRenderer ShowCheck;
    public CheckName CheckName;
    protected bool m_IsFinish;
    protected bool m_IsEnter;
    public int Score = 100;
    public string Name = string.Empty;
    public string Desc = string.Empty;
    public bool ShowTextUI = true;
    public BaseAction m_FinishAction;
    public RouteCar RouteCar;
    public Transform ScoreParent;
    public string GDName;
    public GameObject Root;
    public SkyCheck SkyCheck;
    public Transform SkyCheckTr;
    public Transform SKyTr;
    public WaterCheck WaterCheck;
    public Transform WaterCheckTr;
    public Transform WaterTr;
    public int ModelIndex;
    public int ActiveHidden;
    public GameObject[] MeshRenders;
    public float ScoreTextOffsetY;

    public virtual void Start()
    {
        if (CheckName != null)
        {
            CheckName.InitShowText(Score, Name, Desc, ShowTextUI, ScoreTextOffsetY);
        }
    }

    public void Update()
    {
        // The water readout wins whenever any WaterCheck.InArry entry is true. Otherwise the sky
        // readout is used if a sky reference exists, and with neither the label is cleared.
        if (WaterCheck != null && WaterCheck.InArry.Contains(true) && WaterTr != null)
        {
            if (CheckName != null)
            {
                Transform tran = transform;
                if(WaterCheckTr != null)
                {
                    tran = WaterCheckTr;
                }
                // The offset is in WaterTr's local space, measured from WaterCheckTr when it is
                // set and from this object otherwise.
                var posOffset = WaterTr.InverseTransformPoint(tran.position);
                // Each axis is multiplied by 10 and cast to int, which truncates toward zero, so
                // 0.37 shows as 3 and -0.37 as -3.
                string strOffset = StringUtil.AppendFormat("X：{0} Y：{1} Z：{2}", (int)(posOffset.x * 10), (int)(posOffset.y * 10), (int)(posOffset.z * 10));
                CheckName.SetPosState(true, strOffset);
            }
        }
        else if (SkyCheck != null && SKyTr != null)
        {
            if (CheckName != null)
            {
                Transform tran = transform;
                if (SkyCheckTr != null)
                {
                    tran = SkyCheckTr;
                }
                var posOffset = SKyTr.InverseTransformPoint(tran.position);
                string strOffset = StringUtil.AppendFormat("X：{0} Y：{1} Z：{2}", (int)(posOffset.x * 10), (int)(posOffset.y * 10), (int)(posOffset.z * 10));
                CheckName.SetPosState(true, strOffset);
            }
        }
        else
        {
            if (CheckName != null)
            {
                CheckName.SetPosState(false, string.Empty);
            }
        }
    }

    public void SetWaterTr(Transform tr)
    {
        WaterTr = tr;
    }

    public void SetSkyTr(Transform tr)
    {
        SKyTr = tr;
    }

    public void SetNameAndDescState(bool state)
    {
        // No null guard here, unlike Start and Update, so CheckName must be assigned before this
        // is called.
        CheckName.SetNameAndDescState(state);
    }

    public void SetGroundName(string gd)
    {
        GDName = gd;
    }

    public void SetRoot(GameObject r)
    {
        // Only the first root given is kept; later calls leave it unchanged.
        if(Root == null)
        {
            Root = r;
        }
    }

    public void GetScoreParent()
    {
        // Must run before BackToOriginalParent, which reparents to whatever was recorded here, or
        // to null if nothing was.
        ScoreParent = transform.parent;
    }

    public void BackToOriginalParent()
    {
        transform.SetParent(ScoreParent);
    }

    public void SetShowCheckState(bool state)
    {
        if (ShowCheck != null)
        {
            ShowCheck.enabled = state;
        }
    }

    public virtual void StartRun()
    {

    }

    public virtual void DebugFinish()
    {

    }

    /// <summary>
    /// Other checks read this flag to gate on completion, as TransferGateCheck does with its key
    /// check.
    /// </summary>
    public bool IsFinish { get { return m_IsFinish; } set { m_IsFinish = value; } }


    public void HideenActionMeshRender()
    {
        if (MeshRenders != null)
        {
            for (int i = 0; i < MeshRenders.Length; i++)
            {
                // Every entry must be non-null when the array is set.
                MeshRenders[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// 重置状态
    /// </summary>
    /// <param name="showCheck">是否显示检测点</param>
    public virtual void Reset(bool showCheck = false)
    {
        m_IsEnter = false;
        m_IsFinish = false;
        SetShowCheckState(showCheck);
        if (m_FinishAction != null)
        {
            m_FinishAction.Reset();
        }
        if (MeshRenders != null)
        {
            for (int i = 0; i < MeshRenders.Length; i++)
            {
                // Undoes HideenActionMeshRender so the extra meshes return on each reset.
                MeshRenders[i].SetActive(true);
            }
        }
    }

    public virtual void ChildFinish()
    {

    }
}
