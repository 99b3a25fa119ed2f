/*
 * Each frame, casts a ray against three named layers and keeps the result for Hit, HitInfo and
 * HitName.
 */
using UnityEngine;

public class ForwardUAVCheck : MonoBehaviour
{
    public Transform UavCameraTr;
    private bool isHit;
    private RaycastHit hit;
    public float Dis = 15;
    void Start()
    {
    }
    void Update()
    {
        // The ray starts at this object's position but points where UavCameraTr faces, reaching 15
        // units by default.
        isHit = Physics.Raycast(transform.position, UavCameraTr.forward, out hit, Dis, LayerMask.GetMask("modelname", "light", "pickup"));
        Debug.DrawLine(transform.position, transform.position + UavCameraTr.forward * Dis, Color.green);
    }
    public RaycastHit HitInfo
    {
        get
        {
            return hit;
        }
    }
    public string HitName
    {
        get
        {
            // Null when the last ray missed or the hit object has no CheckName component.
            if (Hit && hit.transform != null)
            {
                var checkName = hit.transform.GetComponent<CheckName>();
                if (checkName == null)
                {
                    return null;
                }
                return checkName.NowName;
            }
            else return null;
        }
    }
    public bool Hit
    {
        get
        {
            return isHit;
        }
    }
}
