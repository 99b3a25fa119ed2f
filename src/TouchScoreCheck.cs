using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pays its score the first time an object on one of the CheckLayer layers touches it during a run.
/// On that contact it runs the finish action, marks itself finished, tells ParentScoreCheck via
/// ChildFinish, hides its extra meshes and reports success to RouteCar.
/// </summary>
public class TouchScoreCheck : ScoreCheck
{
    public ScoreCheck ParentScoreCheck;
    public string CheckLayer = "car";

    public override void Reset(bool showCheck = false)
    {
        base.Reset(showCheck);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (m_IsFinish)
        {
            return;
        }
        if (!SingletonMono<PltManager>.I.IsRun)
        {
            return;
        }
        var layers = new List<int>();
        // CheckLayer may list several layer names joined by '|', such as "a|b". A name that does
        // not exist maps to -1 and matches no object.
        if (CheckLayer.IndexOf("|") > -1)
        {
            var layerNames = CheckLayer.Split('|');
            for (int i = 0; i < layerNames.Length; i++)
            {
                layers.Add(LayerMask.NameToLayer(layerNames[i]));
            }
        }
        else
        {
            layers.Add(LayerMask.NameToLayer(CheckLayer));
        }
        if (layers.IndexOf(other.gameObject.layer) > -1)
        {
            if (ShowCheck != null)
            {
                ShowCheck.enabled = true;
            }
            if(CheckName != null)
            {
                CheckName.SetShowText(false);
            }
            if (m_FinishAction != null)
            {
                m_FinishAction.Exe();
            }
            // The flag is set before ChildFinish so the parent sees this child as finished.
            m_IsFinish = true;
            if(ParentScoreCheck != null)
            {
                ParentScoreCheck.ChildFinish();
            }
            HideenActionMeshRender();
            RouteCar.ReceiveScore(Score, CheckName != null ? CheckName.NowName : string.Empty, true, ModelIndex);
        }
    }
}
