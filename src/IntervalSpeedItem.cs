/*
 * Marks itself crossed when a car leaves its trigger while the run is active. The flag stays set
 * until IntervalSpeedCheck.Reset clears it.
 */
using UnityEngine;

public class IntervalSpeedItem : MonoBehaviour
{
    public bool Cross;
    // Use this for initialization
    void Start()
    {

    }
  

    void OnTriggerExit(Collider other)
    {

        if (!SingletonMono<PltManager>.I.IsRun)
        {
            return;

        }


        if (other.gameObject.layer == LayerMask.NameToLayer("car"))
        {
            Cross = true;
        }


    }
}
