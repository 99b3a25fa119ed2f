using UnityEngine;
/// <summary>
/// 夹子碰到的
/// </summary>
public class GripperItem : MonoBehaviour
{
    /// <summary>
    ///状态是否没有复位false
    /// </summary>
    public bool StayState;
    /// <summary>
    /// 找到PickUp物体
    /// </summary>
    GameObject pickupObj;
    /// <summary>
    /// pickupObj的刚体组件
    /// </summary>
    Rigidbody pickupRg;
    /// <summary>
    /// pickupObj的碰撞盒
    /// </summary>
    Collider pickupCollider;
    /// <summary>
    /// 是否可夹起
    /// </summary>
    public bool CanGripper;
    /// <summary>
    /// The fields below are written by this item's triggers and read or cleared by
    /// GripperController.
    /// </summary>
    void Start()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// 获取可pick层中碰撞的物体
    /// </summary>
    public GameObject NowPickUpObj
    {
        get => pickupObj;
        set => pickupObj = value;
    }
    /// <summary>
    /// 获取可pick层刚体
    /// </summary>
    public Rigidbody NowPickUpRg
    {
        get => pickupRg;
        set => pickupRg = value;
    }
    /// <summary>
    /// 获取可pick层碰撞盒
    /// </summary>
    public Collider NowPickUpCollider
    {
        get => pickupCollider;
        set => pickupCollider = value;
    }
    void OnTriggerEnter(Collider other)
    {
        checkTrigger(other);
    }
    /// <summary>
    /// 判断碰撞物体是否是pickup层
    /// </summary>
    /// <param name="other"></param>
    void checkTrigger(Collider other)
    {
        // Only parts on the "pickup" layer count, and only while the gripper has armed this item;
        // the most recent matching collider replaces the earlier one.
        if (other.gameObject.layer == LayerMask.NameToLayer("pickup")&&CanGripper)
        {
            pickupObj = other.gameObject;
            pickupRg = pickupObj.gameObject.GetComponent<Rigidbody>();
            pickupCollider = pickupObj.gameObject.GetComponent<Collider>();
            StayState = true;
        }
    }
    /// <summary>
    /// Stay is checked as well so a part that was already inside when CanGripper became true still
    /// registers.
    /// </summary>
    void OnTriggerStay(Collider other)
    {
        checkTrigger(other);
    }
    void OnTriggerExit(Collider other)
    {
        // Any collider leaving, of any layer, clears contact even if a pickup is still inside; the
        // pickup references are kept.
        StayState = false;
    }
}
