/*
 * A Toggle subclass that adds a value-changed callback through SetChangeAction and drops it with
 * Clear.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class UGUIToggle : Toggle
{
    UnityAction<bool> OnChangeAction;

    // Use this for initialization
    void Start()
    {

    }

    public void SetChangeAction(UnityAction<bool> changaction)
    {
        OnChangeAction = changaction;
        onValueChanged.AddListener(OnChangeAction);
    }

    public void Clear()
    {
        OnChangeAction = null;
        // Removes every runtime listener, not only the one added by SetChangeAction.
        onValueChanged.RemoveAllListeners();
    }
}
