/*
 * A gate scored when a car passes through its trigger during the run. Entering shows the tick and
 * records m_IsEnter. Leaving hides the tick and label and then credits the route car. It is a
 * success if the enter was recorded, in which case m_ShowRender is also hidden, and a failure
 * otherwise. Afterwards it runs the finish action and locks the gate until Reset, which turns the
 * renderer back on.
 */
using UnityEngine;
using UnityEngine.Device;

public class CrossScoreCheck : ScoreCheck {

    [SerializeField]
    private Renderer m_ShowRender;

	public override void Reset (bool showCheck = false) {
        base.Reset(showCheck);
        if(m_ShowRender!=null)
            m_ShowRender.enabled = true;
    }
	

    void OnTriggerEnter(Collider other)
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
            //获取之后参赛者穿过金属圈后的得分
            //触发之后立即得分
            if (ShowCheck != null)
            {
                ShowCheck.enabled = true;
            }
            m_IsEnter = true;
        }


    }
	
	void OnTriggerExit(Collider other)
    {

        if (!SingletonMono<PltManager>.I.IsRun)
        {
            return;
        }

        if (m_IsFinish)
        {
            return;
        }


        if (other.gameObject.layer == LayerMask.NameToLayer("car")){
           
            if (ShowCheck != null)
            {
                ShowCheck.enabled = false;
            }

            CheckName.SetShowText(false);
            //获取之后参赛者穿过金属圈后的得分
            if (m_IsEnter)
            {
                if (m_ShowRender != null)
                    m_ShowRender.enabled = false;
                RouteCar.ReceiveScore(Score, CheckName.NowName, true, ModelIndex);
            }
            else
            {
                RouteCar.ReceiveScore(Score, CheckName.NowName, false, ModelIndex);
            }

           
            if (m_FinishAction != null)
            {
                m_FinishAction.Exe();
            }
            // Because m_IsFinish is set here, later exits are ignored until Reset.
            m_IsEnter = false;
            m_IsFinish = true;

            HideenActionMeshRender();
		}
    }
}
