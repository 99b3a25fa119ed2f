/*
 * Runs a traffic light cycle and scores crossing only on green. Start picks random red, green and
 * yellow durations and shows red. Update advances the lights from elapsed real time and restarts
 * the cycle after yellow. Entering on green arms success for the exit; entering on red or yellow
 * fails at once. The shown light also drives the label code reported with the score.
 */
using UnityEngine;

public class TrafficLightsCrossScoreCheck : ScoreCheck
{
    public GameObject RedObj;    //红灯
    public GameObject YellowObj;    //黄灯
    public GameObject GreenObj;    //绿灯

    float m_StartTime;
    float m_RedTime = 10;
    float m_GreenTime = 20;
    float m_YellowTime = 3;

    public override void Start()
    {
        base.Start();
        // When any light is missing, Start returns before the timings, the label code and the
        // start time are set.
        if (RedObj == null || YellowObj == null || GreenObj == null)
        {
            Debug.LogError("红绿灯设置错误");
            return;
        }
        CheckName.NowName = "61";
        RedObj.SetActive(true);
        YellowObj.SetActive(false);
        GreenObj.SetActive(false);
        m_StartTime = Time.realtimeSinceStartup;
        //设置红绿灯显示时间 随机
        m_RedTime = UnityEngine.Random.Range(6,11);
        m_GreenTime = UnityEngine.Random.Range(25,21);
        m_YellowTime = UnityEngine.Random.Range(3,5);
    }

    private void Update()
    {
        //红绿灯转换
        float dt = Time.realtimeSinceStartup - m_StartTime;
        // With red 8, green 22 and yellow 3, dt = 5 stays red, 15 is green, 31 is yellow, and 34
        // returns to red and restarts the timer. Before dt passes the red time, no branch runs and
        // the red set in Start stays.
        if(dt > m_RedTime && dt < m_RedTime + m_GreenTime)
        {
            CheckName.NowName = "62";
            RedObj.SetActive(false);
            YellowObj.SetActive(false);
            GreenObj.SetActive(true);
        }
        else if (dt > m_RedTime + m_GreenTime && dt < m_RedTime + m_GreenTime + m_YellowTime)
        {
            CheckName.NowName = "63";
            RedObj.SetActive(false);
            YellowObj.SetActive(true);
            GreenObj.SetActive(false);
        }
        else if (dt > m_RedTime + m_GreenTime + m_YellowTime)
        {
            CheckName.NowName = "61";
            RedObj.SetActive(true);
            YellowObj.SetActive(false);
            GreenObj.SetActive(false);
            m_StartTime = Time.realtimeSinceStartup;
        }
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
        if (other.gameObject.layer == LayerMask.NameToLayer("car"))
        {
            if (ShowCheck != null)
            {
                ShowCheck.enabled = true;
            }
            // Only the light shown at entry matters; a car that enters on green succeeds on exit
            // whatever the light is then.
            if (GreenObj.activeInHierarchy == true)
            {
                m_IsEnter = true;
            }
            else
            {
                RouteCar.ReceiveScore(Score, CheckName.NowName, false, ModelIndex);
                m_IsFinish = true;
                HideenActionMeshRender();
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
            if (m_IsEnter)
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
