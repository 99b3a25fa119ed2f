/*
 * Watches a set of physics-driven tenon pieces and finishes when any one of them reaches local z
 * near zero. Start caches each piece's starting local position and Rigidbody. Update polls the
 * pieces while the run is active and pays the score once. Reset puts every piece back and makes
 * its body non-kinematic again.
 */
using System;
using UnityEngine;
using yFrame;

public class TenonCheck : ScoreCheck
{
    public Transform[] TenonChecks;
    Vector3[] DefaultTenonPoses;
    Rigidbody[] TenonRigids;
    public override void Start()
    {
        base.Start();
        DefaultTenonPoses = new Vector3[TenonChecks.Length];
        TenonRigids = new Rigidbody[TenonChecks.Length];
        for (int i = 0; i < TenonChecks.Length; i++)
        {
            DefaultTenonPoses[i] = TenonChecks[i].localPosition;
            TenonRigids[i] = TenonChecks[i].GetComponent<Rigidbody>();
        }
    }

    private void Update()
    {
        if (!SingletonMono<PltManager>.I.IsRun)
        {
            return;
        }
        if (m_IsFinish)
        {
            return;
        }
        for (int i = 0; i < TenonChecks.Length; i++)
        {
            var obj = TenonChecks[i];
            float pos = obj.localPosition.z;
            // The first piece within 0.05 of zero finishes the check: z = 0.04 counts and z = 0.05
            // does not.
            if (Math.Abs(pos) < 0.05f)
            {
                m_IsFinish = true;
                if (RouteCar != null)
                {
                    // CheckName is read without a guard here, so it must be assigned whenever
                    // RouteCar is.
                    RouteCar.ReceiveScore(Score, CheckName.NowName, true, ModelIndex);
                }
                if(m_FinishAction != null)
                {
                    m_FinishAction.Exe();
                }
                return;
            }
        }
    }

    void ResetPos()
    {
        for (int i = 0; i < TenonChecks.Length; i++)
        {
            TenonChecks[i].transform.localPosition = DefaultTenonPoses[i];
            if(TenonRigids[i] != null)
            {
                // Clearing isKinematic hands each piece back to physics after it is repositioned.
                TenonRigids[i].isKinematic = false;
            }
        }
    }

    public override void Reset(bool showCheck = false)
    {
        base.Reset(showCheck);
        ResetPos();
    }
}
