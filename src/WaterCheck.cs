using UnityEngine;

/// <summary>
/// InArry[i] tells whether InTrArry[i] touches the "sea" layer, refreshed every frame.
/// </summary>
public class WaterCheck : CheckBase
{
    public Transform[] InTrArry;
    public bool[] InArry;
    // Start is called before the first frame update
    void Start()
    {
        // InTrArry must be assigned before Start, and the two arrays stay the same length.
        InArry = new bool[InTrArry.Length];
    }

    // Update is called once per frame
    void Update()
    {
        CheckInWater();
    }

    void CheckInWater()
    {
        for (int i = 0; i < InTrArry.Length; i++)
        {
            // Half extents 0.05 test a 0.1-unit cube around each point.
            var state = Physics.CheckBox(InTrArry[i].position, new Vector3(0.05f, 0.05f, 0.05f), Quaternion.identity, LayerMask.GetMask("sea"));
            InArry[i] = state;
        }
    }
}
