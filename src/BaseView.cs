using UnityEngine;

/// <summary>
/// Root component of a screen's prefab. A closed view is hidden, or also deactivated, and
/// RecoverfromClose shows it again.
/// </summary>
public class BaseView : MonoBehaviour
{
    private CanvasGroup m_Group;

    /// <summary>
    /// False once the view's object has been destroyed.
    /// </summary>
    public bool IsVaild()
    {
        return this != null;
    }

    /// <summary>
    /// Runs once, on the first instantiation: finds or adds the CanvasGroup that hides the view.
    /// </summary>
    public virtual void Init()
    {
        m_Group = GetComponent<CanvasGroup>();
        if (m_Group == null)
        {
            m_Group = gameObject.AddComponent<CanvasGroup>();
        }
    }

    public virtual void OpenView()
    {
        gameObject.SetActive(true);
        m_Group.alpha = 1;
        m_Group.blocksRaycasts = true;
    }

    /// <summary>
    /// isHide makes the view unseen and lets clicks pass through it while its object stays active;
    /// isFalseActive deactivates the object, which also stops its scripts.
    /// </summary>
    public virtual void CloseView(bool isFalseActive, bool isHide)
    {
        if (isHide)
        {
            m_Group.alpha = 0;
            m_Group.blocksRaycasts = false;
        }
        if (isFalseActive)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reopens a closed view without running Init again.
    /// </summary>
    public virtual void RecoverfromClose()
    {
        OpenView();
    }
}
