using System;
using DG.Tweening;
using UnityEngine;
/// <summary>
/// 接手脚本辅助脚本
/// </summary>
public class HeadstockCheck : MonoBehaviour

{
    /// <summary>
    /// 接手碰撞体窗体
    /// </summary>
    GameObject pickupObj;
    /// <summary>
    /// 接手碰撞体窗体刚体
    /// </summary>
    Rigidbody pickupRg;
    /// <summary>
    /// 接手碰撞体盒
    /// </summary>
    Collider pickupCollider;
    /// <summary>
    /// 接手回调
    /// </summary>
    Action<bool> addPickUpAction;
    /// <summary>
    /// 接手是否可以接收碰撞体
    /// </summary>
    public bool CanAdd = true;


    /// <summary>
    /// Holds one caught part at a time; a new pickup entering replaces the stored references.
    /// </summary>
    void Start()
    {
    }
    /// <summary>
    /// 获取可pick层中碰撞体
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
    /// 获取可pick层碰撞体盒
    /// </summary>
    public Collider NowPickUpCollider
    {
        get => pickupCollider;
        set => pickupCollider = value;
    }
    /// <summary>
    /// 设置回调函数
    /// </summary>
    /// <param name="addPickUpAction"></param>
    public void SetAddPickUpAction(Action<bool> addPickUpAction)
    {
        this.addPickUpAction = addPickUpAction;
    }
    void OnTriggerEnter(Collider other)
    {
        // Layer and CanAdd are checked only on entry, so a part already inside when CanAdd turns
        // true is not taken.
        if (other.gameObject.layer == LayerMask.NameToLayer("pickup") && CanAdd)
        {

            pickupObj = other.gameObject;
            pickupRg = pickupObj.gameObject.GetComponent<Rigidbody>();
            pickupCollider = pickupObj.gameObject.GetComponent<Collider>();
            if (addPickUpAction != null)
            {
                // Always reports true; the callback is only used as a notification of a new part.
                addPickUpAction(true);
            }

        }
    }
}
