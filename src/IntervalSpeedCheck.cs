/*
 * Checks a car's speed over a stretch marked by IntervalSpeedItem triggers. Every CheckFrameCount
 * frames it polls the items. Once all of them are crossed, it awards success and finishes. While
 * some but not all are crossed, it compares the scaled wheel speed against Speed and fails the car
 * for going too slow (CheckType 2) or too fast (CheckType 1). Reset clears the items' flags so the
 * stretch can be run again.
 */
using DG.Tweening;
using UnityEngine;

public class IntervalSpeedCheck : ScoreCheck
{
    public int Speed;

    public IntervalSpeedItem[] ISpeedArry;
    //速度检查，类型1,2   1：最大速度，2：最小速度
    public int CheckType = 2;
    //最小速度   1、2、3、4大空墩  2、3、4小空墩     1.28867125 X大空墩  0.51546854 Y小空墩   Z1连续
    //0.514668643 X大空墩          0.206127196 Y小空墩      Z0.5连续
    //一个拉力归一化后为0.257334253
    //一个拉力线速度为 0.082532
    //每 单位线速度0.2米/s   这里取1个单位。相当与1m/s
    //0.206 m/2

    //换算成，线速度Vb = 1m/s
    //每个线速度。都要乘以速度系数
    public int SpeedScale = 2;
    /// <summary>
    /// Must be positive, because Update uses it as the divisor of a modulo. For example, 30 at 60
    /// fps checks twice a second.
    /// </summary>
    public int CheckFrameCount = 30;

    public override void Start()
    {
        base.Start();
    }

    public override void Reset(bool showCheck = false)
    {
        base.Reset(showCheck);
        Debug.Log("IntervalSpeedCheck Reset");

        for (int i = 0; i < ISpeedArry.Length; i++)
        {
            ISpeedArry[i].Cross = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.frameCount % CheckFrameCount == 0)
        {
            CheckCrossAndFinish();
        }
    }

    /// <summary>
    /// True when at least one item is crossed and at least one is not. With three items and one
    /// crossed it returns true; with none or all crossed it returns false.
    /// </summary>
    public bool Check_Start()
    {
        bool crossS = false;
        bool no_crossS = false;
        for (int i = 0; i < ISpeedArry.Length; i++)
        {
            if (ISpeedArry[i].Cross)
            {
                crossS = true;
            }
            else
            {
                no_crossS = true;
            }
        }

        return crossS && no_crossS;
    }

    /// <summary>
    /// True only when at least one item is crossed and none is left uncrossed, so an empty array
    /// can never finish.
    /// </summary>
    public bool Check_Finish()
    {
        bool crossF = false;
        bool no_crossF = false;
        for (int i = 0; i < ISpeedArry.Length; i++)
        {
            if (ISpeedArry[i].Cross)
            {
                crossF = true;
            }
            else
            {
                no_crossF = true;
            }
        }

        return crossF && no_crossF == false;
    }
   

    public void CheckCrossAndFinish()
    {
        if (m_IsFinish)
        {
            return;
        }

        if (!SingletonMono<PltManager>.I.IsRun)
        {
            return;

        }

        //必须开始过
        if (Check_Finish())
        {
            if (!m_IsFinish)
            {
                RouteCar.ReceiveScore(Score, CheckName.NowName, true, ModelIndex);
            }
            SetFinish();
        }
        else if (Check_Start())
        {
            //判断是否开始了
            int[] speeds = RouteCar.GetWheelData();
            // The arithmetic is integer: wheel readings 3 and 4 give (7)/2 = 3, times 2 = 6,
            // because the halving truncates before scaling. The car must supply at least two wheel
            // readings.
            int speed = (speeds[0] + speeds[1]) / 2 * SpeedScale;

            // For a minimum check, a speed equal to Speed passes; for a maximum check, an equal
            // speed also passes. Any other CheckType value never fails the car.
            if (CheckType == 2)
            {
                if (speed >= Speed)
                {
                }
                else
                {
                    //小于最低速度当前的得分是失败的，但依然要走完全程，不影响后面的车
                    RouteCar.ReceiveScore(Score, CheckName.NowName,false, ModelIndex);
                    SetFinish();
                }
            }
            else if (CheckType == 1)
            {
                if (speed > Speed)
                {
                    RouteCar.ReceiveScore(Score, CheckName.NowName,false, ModelIndex);
                    SetFinish();
                }
                else
                {

                }
            }
        }

    }

    /// <summary>
    /// Assumes CheckName is set, unlike the null-checked uses in other checks.
    /// </summary>
    public void SetFinish()
    {
        m_IsFinish = true;
        CheckName.SetShowText(false);

        HideenActionMeshRender();
    }

}
