using UnityEngine;

/// <summary>
/// Gray (line-tracking) probe: Hit tells whether the track line ("checktrack" layer) lies below it
/// within Dis, refreshed every frame.
/// </summary>
public class GrayCheck : MonoBehaviour
{
    private bool isHit;
    private RaycastHit hit;
    /// <summary>
    /// Ray length; RouteCar sets it from its GDis in Awake.
    /// </summary>
    public float Dis = 5;
    void Update()
    {
        // The ray points along the probe's own down, so it tilts with the car.
        isHit = Physics.Raycast(transform.position, -transform.up, out hit, Dis, LayerMask.GetMask("checktrack"));
        Debug.DrawLine(transform.position, transform.position - transform.up * Dis, Color.green);
    }
    public bool Hit
    {
        get
        {
            return isHit;
        }
    }
}
