/*
 * A score object that its children finish: each ChildFinish call during the run counts one
 * success. When the count reaches ChildCount, it shows the tick, hides the label, locks itself,
 * runs the finish action and credits the route car with success. Reset sets the count back to
 * zero.
 */
using UnityEngine;

public class NetScoreCheck : ScoreCheck
{
    //子物体传过来的成功状态
    private int successCount;
    //子物体的数量
    public int ChildCount;

    public override void Start()
    {
        base.Start();
    }

    public override void ChildFinish()
    {

        if (m_IsFinish)
        {
            return;
        }


        if (!SingletonMono<PltManager>.I.IsRun)
        {
            return;

        }

        base.ChildFinish();

        //执行子成功
        successCount++;
        // With ChildCount 3, the third call finishes the object and later calls return early. A
        // ChildCount of 0 or less never finishes it.
        if (ChildCount>0&&successCount >= ChildCount)
        {
            //成功
            //显示对勾
            if (ShowCheck != null)
            {
                ShowCheck.enabled = true;
            }

            if(CheckName != null)
            {
                CheckName.SetShowText(false);
            }
            m_IsFinish = true;
            if (m_FinishAction != null)
            {
                m_FinishAction.Exe();
            }
            RouteCar.ReceiveScore(Score, CheckName != null ? CheckName.NowName : string.Empty,true, ModelIndex);
        }
      
        

      
    }

    public override void Reset(bool showCheck = false)
    {
        base.Reset(showCheck);
        successCount = 0;
    }
}
