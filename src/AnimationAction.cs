/*
 * Drives a legacy Animation as a reversible action. Exe plays or stops it depending on m_AniMode
 * and hides the listed objects. Reset shows the objects again, reverses the playback choice and
 * poses the clip at its first frame.
 */
using UnityEngine;

public class AnimationAction : BaseAction
{
    [SerializeField] Animation m_Animation;
    /// <summary>
    /// Wrap mode applied to the Animation at the end of both Exe and Reset.
    /// </summary>
    [SerializeField] WrapMode mode;
    /// <summary>
    /// 动画播放方式，1正，2反
    /// </summary>
    [SerializeField] int m_AniMode = 1;
    /// <summary>
    /// 播放动画后影藏的物体
    /// </summary>
    [SerializeField] GameObject[] m_ExeHideObjs = new GameObject[0];
    // Start is called before the first frame update
    void Start()
    {

    }

    public override void Exe()
    {
        if (m_Animation != null)
        {
            // Any m_AniMode other than 1 or 2 leaves playback untouched, but the objects are still
            // hidden and the wrap mode is still set.
            if (m_AniMode == 1)
            {
                m_Animation.Play();
            }
            else if (m_AniMode == 2)
            {
                m_Animation.Stop();
            }
            if (m_ExeHideObjs.Length > 0)
            {
                for (int i = 0; i < m_ExeHideObjs.Length; i++)
                {
                    m_ExeHideObjs[i].SetActive(false);
                }
            }
            m_Animation.wrapMode = mode;
        }
    }

    public override void Reset()
    {
        if (m_Animation != null)
        {
            if (m_ExeHideObjs.Length > 0)
            {
                for (int i = 0; i < m_ExeHideObjs.Length; i++)
                {
                    m_ExeHideObjs[i].SetActive(true);
                }
            }
            if (m_AniMode == 1)
            {
                m_Animation.Stop();
            }
            else if (m_AniMode == 2)
            {
                m_Animation.Play();
            }
            m_Animation.wrapMode = mode;
            // Samples the default clip at time 0, so the object is posed at its first frame rather
            // than where playback stopped.
            m_Animation.clip.SampleAnimation(m_Animation.gameObject, 0);
        }
    }
}
