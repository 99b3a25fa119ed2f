/*
 * Scores how long the car stays in the zone. Entry records the real time, and on exit the car
 * succeeds only if more than InterTime seconds have passed. Any exit from the car reports a result
 * and finishes the check.
 */
using UnityEngine;

public class StayScoreCheck : ScoreCheck
{
    float m_EnterTime;
    public float InterTime = 3;

    private void OnTriggerEnter(Collider other)
    {
        if (m_IsFinish)
        {
            return;
        }
        if(!SingletonMono<PltManager>.I.IsRun)
        {
            return;
        }
        if (other.gameObject.layer == LayerMask.NameToLayer("car"))
        {
            if (ShowCheck != null)
            {
                ShowCheck.enabled = true;
            }
            m_IsEnter = true;
            // realtimeSinceStartup is not affected by Time.timeScale, so the stay is measured in
            // wall-clock seconds.
            m_EnterTime = Time.realtimeSinceStartup;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (!SingletonMono<PltManager>.I.IsRun)
        {
            return;
        }
        if (m_IsFinish)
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
            float dt = Time.realtimeSinceStartup - m_EnterTime;
            // The test is strict. Entering at 10.0 and leaving at 12.5 gives 2.5 seconds, which
            // fails against the default 3; an exit with no recorded entry also fails.
            if (m_IsEnter && dt > InterTime)
            {
                RouteCar.ReceiveScore(Score, CheckName.NowName, true, ModelIndex);
            }
            else
            {
                RouteCar.ReceiveScore(Score, CheckName.NowName, false, ModelIndex);
            }
            m_IsEnter = false;
            m_IsFinish = true;
            HideenActionMeshRender();
        }
    }
}
