/*
 * A combination gate. Car contact with SecretTouch pads must arrive in the order given by
 * RealSecretValues. Start subscribes SecretTouchCallback to every pad. Each correct pad lights the
 * matching RightSecretObjs entry. When all are lit, the score is paid, the obstacle colliders are
 * turned off and the finish action runs. A wrong pad reports a failed zero score and Clear resets
 * the pads, obstacles, lights and progress for a retry.
 */
using UnityEngine;

public class SecretDoorCheck : ScoreCheck
{
    public Transform[] ShowSecretTrs;      //机关按钮
    public GameObject[] RightSecretObjs;   //机关检测点
    public SecretTouch[] SecretTouchs;     //机关设置
    public int[] RealSecretValues;         //通关机关设置
    public Collider[] ObstacleColliders;

    Vector3[] originPosArry;
    /// <summary>
    /// Count of pads matched so far in the sequence; it also indexes both RealSecretValues and
    /// RightSecretObjs.
    /// </summary>
    int RightNum = 0;

    public override void Start()
    {
        base.Start();
        for (int i = 0; i < SecretTouchs.Length; i++)
        {
            SecretTouchs[i].SecretTouchAction = SecretTouchCallback;
        }
        originPosArry = new Vector3[ShowSecretTrs.Length];
        for (int i = 0; i < ShowSecretTrs.Length; i++)
        {
            originPosArry[i] = ShowSecretTrs[i].localPosition;
        }

    }

    //过关机关回调
    void SecretTouchCallback(SecretTouch touch)
    {
        if (!SingletonMono<PltManager>.I.IsRun)
        {
            return;
        }
        if (m_IsFinish)
        {
            return;
        }
        if (touch.IsTouch)
        {
            // With RealSecretValues {2, 5, 1}, pads valued 2, 5 and 1 in turn complete the gate,
            // while touching 5 first fails at once. RealSecretValues needs at least as many
            // entries as RightSecretObjs.
            if (touch.Value == RealSecretValues[RightNum])
            {
                RightSecretObjs[RightNum].SetActive(true);
                RightNum++;
                if (RightNum == RightSecretObjs.Length)
                {
                    RouteCar.ReceiveScore(Score, CheckName != null ? CheckName.NowName : string.Empty, true,ModelIndex);
                    for (int i = 0; i < ObstacleColliders.Length; i++)
                    {
                        // Turning off the obstacle colliders lets the car pass once the sequence
                        // is complete.
                        ObstacleColliders[i].enabled = false;
                    }
                    if (m_FinishAction != null)
                    {
                        m_FinishAction.Exe();
                    }
                    if (CheckName != null)
                    {
                        CheckName.SetShowText(false);
                    }
                    m_IsFinish = true;
                    HideenActionMeshRender();
                }
                if (RightNum > RightSecretObjs.Length)
                {
                    RouteCar.ReceiveScore(0, CheckName != null ? CheckName.NowName : string.Empty, false,ModelIndex);
                    // Clear rearms every pad, so the whole sequence must be entered again from the
                    // start.
                    Clear();
                    return;
                }
            }
            else
            {
                RouteCar.ReceiveScore(0, CheckName != null ? CheckName.NowName : string.Empty, false, ModelIndex);
                Clear();
                return;
            }
        }
    }

    //重置
    public void Clear()
    {
        for (int i = 0; i < SecretTouchs.Length; i++)
        {
            SecretTouchs[i].Reset();
        }
        for (int i = 0; i < ObstacleColliders.Length; i++)
        {
            ObstacleColliders[i].enabled = true;
        }
        for (int i = 0; i < RightSecretObjs.Length; i++)
        {
            RightSecretObjs[i].SetActive(false);
        }
        RightNum = 0;
        // A completed gate becomes open to new input again after Clear.
        m_IsFinish = false;
    }

    public override void Reset(bool showCheck = false)
    {
        base.Reset(showCheck);
        Clear();
    }

    public override void DebugFinish()
    {
        // Opens the gate and runs the finish action without paying a score or marking the check
        // finished.
        for (int i = 0; i < ObstacleColliders.Length; i++)
        {
            ObstacleColliders[i].enabled = false;
        }
        if (m_FinishAction != null)
        {
            m_FinishAction.Exe();
        }
    }

}
