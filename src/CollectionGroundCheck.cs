/*
 * A ground trigger that scores collectables landing on it while the run is active. For each object
 * on the "pickup" layer it shows the tick and hides its own label. If that collectable is not yet
 * finished, it credits the route car with the collectable's score as a success. It then finishes
 * the collectable and runs the finish action. The ground check itself never sets m_IsFinish, so it
 * keeps accepting further pickups.
 */
using UnityEngine;

public class CollectionGroundCheck :ScoreCheck
{
    public override void Reset(bool showCheck = false)
    {
        base.Reset(showCheck);
    }
    void OnTriggerEnter(Collider other)
    {
        if (!SingletonMono<PltManager>.I.IsRun)
        {
            return;
        }


        if (other.gameObject.layer == LayerMask.NameToLayer("pickup"))
        {
            if(ShowCheck != null)
            {
                ShowCheck.enabled = true;
            }

            if (CheckName != null)
            {
                CheckName.SetShowText(false);
            }

            if(RouteCar == null)
            {
                Debug.LogError("CollectionGroundCheck 没有设置载具");
            }
            else
            {
                // Every object on the pickup layer is expected to carry a CollectionCheck. The
                // IsFinish test ensures a collectable is scored at most once even if it re-enters.
                CollectionCheck check = other.gameObject.GetComponent<CollectionCheck>();
                if (!check.IsFinish)
                {
                    RouteCar.ReceiveScore(check.Score, check.CheckName != null ? check.CheckName.NowName : string.Empty, true, ModelIndex);

                }
                check.SetFinish();
                
            }

            if (m_FinishAction != null)
            {
                m_FinishAction.Exe();
            }

        }

    }
    
}
