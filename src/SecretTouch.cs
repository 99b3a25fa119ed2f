/*
 * A trigger pad that latches on first contact from the "car" layer, passes itself to
 * SecretTouchAction, and ignores further contacts until Reset clears the latch.
 */
using UnityEngine;

public class SecretTouch : MonoBehaviour
{
    public bool IsTouch;
    public int Value;
    public System.Action<SecretTouch> SecretTouchAction;

    private void OnTriggerEnter(Collider other)
    {
        if (IsTouch)
        {
            return;
        }
        if (other.gameObject.layer == LayerMask.NameToLayer("car"))
        {
            IsTouch = true;
            if(SecretTouchAction != null)
            {
                SecretTouchAction(this);
            }
        }
    }

    public void Reset()
    {
        IsTouch = false;
    }
}
