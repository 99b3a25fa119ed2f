using UnityEngine;

public class EventAction : BaseAction
{
    System.Action FinishAction;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetFinishAction(System.Action finishAction)
    {
        FinishAction = finishAction;
    }

    /// <summary>
    /// Only signals completion; does nothing if no finish action was set, and Reset has no state to
    /// undo.
    /// </summary>
    public override void Exe()
    {
        FinishAction?.Invoke();
    }

    public override void Reset()
    {
        
    }
}
