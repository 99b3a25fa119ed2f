/*
 * When executed, moves each transform in m_MoveTrs from its Start position to the matching target
 * local position over 0.5 s; Reset snaps them back to the Start positions.
 */
using DG.Tweening;
using UnityEngine;

public class MoveAction : BaseAction
{
    public Transform[] m_MoveTrs;
    public Vector3[] m_MoveTargetLocalPos;

    private Vector3[] m_StartLocalPos;

    private void Start()
    {
        // Both arrays must be the same length. A mismatch is only logged here, and Exe still
        // indexes both arrays together.
        if (m_MoveTrs.Length != m_MoveTargetLocalPos.Length)
        {
            Debug.LogError("物体和移动的位置不匹配");
        }

        m_StartLocalPos = new Vector3[m_MoveTrs.Length];

        for (int i = 0; i < m_StartLocalPos.Length; i++)
        {
            m_StartLocalPos[i] = m_MoveTrs[i].localPosition;
        }
    }


    public override void Exe()
    { 
        for (int i = 0; i < m_MoveTrs.Length; i++)
        {
            AnimationUtil.SimpleMove(m_MoveTrs[i], m_StartLocalPos[i], m_MoveTargetLocalPos[i], 0.5f, 0, true, Ease.Linear);
        }
    }

    public override void Reset()
    {
        // Calling Reset before Start has recorded the positions does nothing.
        if (m_StartLocalPos != null)
        {
            for (int i = 0; i < m_MoveTrs.Length; i++)
            {
                 m_MoveTrs[i].localPosition = m_StartLocalPos[i];
            }

        }
    }
}
