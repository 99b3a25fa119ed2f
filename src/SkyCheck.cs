using UnityEngine;

/// <summary>
/// Adds no behaviour beyond what CheckBase provides.
/// </summary>
public class SkyCheck : CheckBase
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
