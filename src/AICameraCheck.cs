using UnityEngine;

/// <summary>
/// One side of the car's AI camera. The left and right probes mirror each other across their
/// parent's local X (RouteCar.SetAICheckDepth); each casts a ray toward the other and measures how
/// far the track line ("checktrack" layer) is from it, refreshed every frame.
/// </summary>
public class AICameraCheck : MonoBehaviour
{
    private bool isHit;
    private bool isInHit;
    private float dis;
    void Update()
    {
        Vector3 p = transform.localPosition;
        Vector3 other = transform.parent.TransformPoint(new Vector3(-p.x, p.y, p.z));
        Vector3 dir = other - transform.position;
        // A ray starting inside the line does not hit it, so a probe on the line reads no hit and
        // distance 0; InHit tells that case apart from a lost line.
        RaycastHit hit;
        isHit = Physics.Raycast(transform.position, dir, out hit, dir.magnitude, LayerMask.GetMask("checktrack"));
        dis = isHit ? Vector3.Distance(transform.position, hit.point) : 0;
        // Half extents 0.05 test a 0.1-unit cube around the probe.
        isInHit = Physics.CheckBox(transform.position, new Vector3(0.05f, 0.05f, 0.05f), Quaternion.identity, LayerMask.GetMask("checktrack"));
        Debug.DrawLine(transform.position, other, Color.green);
    }
    /// <summary>
    /// Distance from the probe to the line along the ray, 0 when the ray hits nothing.
    /// </summary>
    public float GetDis
    {
        get
        {
            return dis;
        }
    }
    /// <summary>
    /// The ray reaches the line between the two probes.
    /// </summary>
    public bool Hit
    {
        get
        {
            return isHit;
        }
    }
    /// <summary>
    /// The probe itself is on the line.
    /// </summary>
    public bool InHit
    {
        get
        {
            return isInHit;
        }
    }
}
