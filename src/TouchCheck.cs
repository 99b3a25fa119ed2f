/*
 * Latches the first contact from the "car" layer during a run, keeping the RouteCar found on the
 * colliding object's parent. Reset drops both the latch and the car.
 */
using UnityEngine;

public class TouchCheck : MonoBehaviour
{
    public bool IsTouch;
    public RouteCar Car;

    private void OnTriggerEnter(Collider other)
    {
        if (!SingletonMono<PltManager>.I.IsRun)
        {
            return;
        }
        if (other.gameObject.layer == LayerMask.NameToLayer("car"))
        {
            // The colliding object must have a parent carrying the RouteCar.
            Car = other.transform.parent.GetComponent<RouteCar>();
            IsTouch = true;
        }
    }

    public void Reset()
    {
        IsTouch = false;
        Car = null;
    }
}
