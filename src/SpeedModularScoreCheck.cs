/*
 * Scores how fast the car is going through a zone. On entry the scaled wheel speed is compared
 * with Speed, and m_IsEnter is set only if it passes. On exit the speed is tested again, and
 * success is reported only when both readings pass. CheckType 1 means the speed must be below
 * Speed and 2 means above. Any exit from the car reports a result and finishes the check.
 */
using UnityEngine;

public class SpeedModularScoreCheck : ScoreCheck
{
    public int Speed;
    public int CheckType = 1;    //1为小于 2为大于
    public int SpeedScale = 2;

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
        if (other.gameObject.layer == LayerMask.NameToLayer("car"))
        {
            if(ShowCheck != null)
            {
                ShowCheck.enabled = true;
            }
            var speeds = RouteCar.GetWheelData();
            // Average of the first two wheel readings times SpeedScale, as on exit; GetWheelData
            // must return at least two values.
            var roadSpeed = (speeds[0] + speeds[1]) / 2 * SpeedScale;
            // With Speed 10 and CheckType 1, an entry reading of 8 passes; with CheckType 2 it
            // fails and m_IsEnter stays false.
            if(CheckType == 1)
            {
                if (roadSpeed < Speed)
                {
                    m_IsEnter = true;
                }
            }else if(CheckType == 2)
            {
                if (roadSpeed > Speed)
                {
                    m_IsEnter = true;
                }
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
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
            if (ShowCheck != null)
            {
                ShowCheck.enabled = false;
            }
            CheckName.SetShowText(false);
            var speeds = RouteCar.GetWheelData();
            // Scaled as on entry, e.g. wheels 3 and 5 give 8 with scale 2.
            var roadSpeed = (speeds[0] + speeds[1]) / 2 * SpeedScale;
            // Success needs both readings to pass. With Speed 10 and CheckType 1, entering at 8
            // and leaving at 12 reports failure.
            if (m_IsEnter)
            {
                if (CheckType == 1)
                {
                    if (roadSpeed < Speed)
                    {
                        RouteCar.ReceiveScore(Score, CheckName.NowName, true,ModelIndex);
                    }
                    else
                    {
                        RouteCar.ReceiveScore(Score, CheckName.NowName, false, ModelIndex);
                    }
                }else if (CheckType == 2)
                {
                    if (roadSpeed > Speed)
                    {
                        RouteCar.ReceiveScore(Score, CheckName.NowName, true, ModelIndex);
                    }
                    else
                    {
                        RouteCar.ReceiveScore(Score, CheckName.NowName, false, ModelIndex);
                    }
                }
            }
            else
            {
                RouteCar.ReceiveScore(Score, CheckName.NowName, false, ModelIndex);
            }
            m_IsEnter = false;
            // Finishing on the first exit means one pass gives one result, until Reset.
            m_IsFinish = true;
            HideenActionMeshRender();
        }
    }
}
