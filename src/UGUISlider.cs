using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Slider that reports a user's drag: the start action on press, the change action with each
/// value the drag sets, and the finish action on release. Values set from code report nothing.
/// </summary>
public class UGUISlider : Slider
{
    Action<float> m_ChangeAction;
    Action m_FinishAction;
    Action m_StartAction;

    public void SetSliderChangeActionAndFinishAction(Action<float> changeAction, Action finishAction)
    {
        m_ChangeAction = changeAction;
        m_FinishAction = finishAction;
    }

    public void SetStartAction(Action startAction)
    {
        m_StartAction = startAction;
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        // Runs before the base moves the handle to the press, so the owner can stop writing the
        // value first.
        m_StartAction?.Invoke();
        base.OnPointerDown(eventData);
    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        m_ChangeAction?.Invoke(value);
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        m_FinishAction?.Invoke();
    }
}
