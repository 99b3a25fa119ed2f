/*
 * A score object that only counts after every check in OtherScoreGroup has finished. When a car
 * enters during the run and all the others are finished, it shows the tick, hides its label, runs
 * the finish action, locks itself and credits the route car with success. If any other check is
 * still open, the car gets a failure and this object stays open, so a later entry can still
 * succeed.
 */
using UnityEngine;
using DG.Tweening;

public class GemstoneCheck : ScoreCheck
{

    //所有对应关联的物体，当其他的计分海都真完成，此物体才计分
    public ScoreCheck[] OtherScoreGroup;

    public override void Reset(bool showCheck = false)
    {
        base.Reset(showCheck);
    }

    /// <summary>
    /// An empty group counts as finished, so the gem scores on the first entry.
    /// </summary>
    bool CheckOtherFinish()
    {
        for (int i = 0; i < OtherScoreGroup.Length; i++)
        {
            if (OtherScoreGroup[i].IsFinish == false)
            {
                return false;
            }
        }
        return true;
    }

	void OnTriggerEnter(Collider other){

        if (m_IsFinish)
        {
            return;
        }

        if (!SingletonMono<PltManager>.I.IsRun)
        {
            return;

        }

        if (other.gameObject.layer == LayerMask.NameToLayer("car"))
        {

            if (CheckOtherFinish())
            {

                if (ShowCheck != null)
                {
                    ShowCheck.enabled = true;
                }

                if (CheckName != null)
                {
                    CheckName.SetShowText(false);
                }


                if (m_FinishAction != null)
                {
                    m_FinishAction.Exe();
                }

                m_IsFinish = true;

                HideenActionMeshRender();
                RouteCar.ReceiveScore(Score, CheckName != null ? CheckName.NowName : string.Empty, true, ModelIndex);
            }
            else{
                RouteCar.ReceiveScore(Score, CheckName != null ? CheckName.NowName : string.Empty, false, ModelIndex);
            }
			
 	    }

	}
}
