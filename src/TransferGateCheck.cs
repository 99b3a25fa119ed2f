using UnityEngine;

/// <summary>
/// A gate that scores only after TransferKeyScoreCheck has finished. Until then every contact is
/// ignored. The first car contact after it reports success, runs the finish action and finishes
/// this check. SetSuccessAction attaches a callback to the finish action.
/// </summary>
public class TransferGateCheck : ScoreCheck
{
    public ScoreCheck TransferKeyScoreCheck; // 进度点的过关点
    public string GroundName; // 道具落到哪个 ground
    public GameObject Born;  // 道具从哪个点诞生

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
        // TransferKeyScoreCheck must be assigned, because it is read before the layer test.
        if (TransferKeyScoreCheck.IsFinish == false) // 没有到钥匙点
        {
            return;
        }
        if (other.gameObject.layer == LayerMask.NameToLayer("car"))
        {
            if (ShowCheck != null)
            {
                ShowCheck.enabled = true;
            }

            if (CheckName != null)
            {
                CheckName.SetShowText(false);
            }

            RouteCar.ReceiveScore(Score, CheckName != null ? CheckName.NowName : string.Empty, true, ModelIndex);  // 可直接取得成绩的方法
            if (m_FinishAction != null)
            {
                m_FinishAction.Exe();
            }
            m_IsFinish = true;
            HideenActionMeshRender(); // 隐藏自己
        }
    }

    public void SetSuccessAction(System.Action finish)
    {
        // m_FinishAction must be an EventAction; any other type makes the cast yield null.
        if (m_FinishAction != null)
        {
            (m_FinishAction as EventAction).SetFinishAction(finish);
        }
    }
}
