/*
 * A pass-through gate that can fail on touch or succeed on exit while the run is active. Every
 * frame it polls its TouchCheck parts: the first one reporting a touch with a car awards that car
 * a failed score and locks the gate. If no touch failed it first, a car leaving the trigger
 * credits the route car with success when an enter was recorded, or with failure otherwise. It
 * then hides the tick, label and mesh and locks the gate. m_IsEnter links the enter and exit
 * events.
 */
using UnityEngine;

public class CrossOverScoreCheck : ScoreCheck
{

    //碰撞类型，全白，全黑，有白有黑     
    public TouchCheck[] TouchCheck;
    //判断是否碰撞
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


    /// <summary>
    /// 检查碰撞到哪个配置碰撞的时候自定义判断
    /// </summary>
    /// <returns></returns>
    TouchCheck CheckIsTouch()
    {
        // Returns the first touched part in array order, or null when none reports a touch.
        for (int i = 0; i < TouchCheck.Length; i++)
        {
            if (TouchCheck[i].IsTouch)
            {
                return TouchCheck[i];
            }
        }
        return null;
    }

    void Update()
    {
        if (!SingletonMono<PltManager>.I.IsRun)
        {
            return;

        }

        TouchCheck touch = CheckIsTouch();

        if (touch != null)
        {
            if (touch.Car != null)
            {
                if (!m_IsFinish)
                {
            
                    m_IsFinish = true;
                    // The failure goes to the car held by the touch part rather than to RouteCar.
                    // Setting m_IsFinish here makes the later exit return early, so a touched gate
                    // is never also credited as a success.
                    touch.Car.ReceiveScore(Score, CheckName.NowName, false, ModelIndex);
                }
                //触发之后立即得分
            }
        }

    }

    void OnTriggerExit(Collider other)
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
            //获取之后参赛者穿过金属圈后的得分
            if (m_IsEnter)
            {
                // An exit with no enter recorded since the last reset is scored as a failure.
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


    public override void Reset(bool showCheck = false)
    {
        base.Reset(showCheck);
        // Clears each non-null part so touches from the previous run cannot fail the gate again.
        if (TouchCheck != null)
        {
            for (int i = 0; i < TouchCheck.Length; i++)
            {
                if (TouchCheck[i] != null)
                {
                    TouchCheck[i].Reset();
                }

            }
        }


    }
}
