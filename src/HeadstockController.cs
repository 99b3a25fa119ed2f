/*
 * Holds one object in a receiver. When HeadstockCheck reports an object on the pickup layer,
 * AddPickUp snaps it to AddPosTr under the checker and makes it kinematic. Open blocks new objects
 * and, after AniTime, lets the held one fall with gravity. Close reactivates the checker and
 * accepts objects after AniTime. Clear accepts objects at once and detaches the held one without
 * gravity.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 机器人辅助接受装载物件的脚本
/// </summary>
public class HeadstockController : MonoBehaviour
{
    /// <summary>
    /// 接受窗体动画状态机
    /// </summary>
    public Animator animator;
    /// <summary>
    /// 接受辅助脚本
    /// </summary>
    public HeadstockCheck HstockCheck;
    /// <summary>
    /// 接受物体的压根点
    /// </summary>
    public Transform AddPosTr;
    /// <summary>
    /// 接手开关动画的动画播放时长
    /// </summary>
    public float AniTime = 1;
    void Start()
    {
        // Until Start registers this callback, triggers only fill the checker's fields and the
        // object is not placed.
        HstockCheck.SetAddPickUpAction(AddPickUp);
    }
    /// <summary>
    /// 快递盒辅助脚本发来的添加回调方法
    /// </summary>
    /// <param name="add"></param>
    void AddPickUp(bool add)
    {
        if (add)
        {
            // The object must have a Rigidbody, because NowPickUpRg is used here without a null
            // check.
            HstockCheck.NowPickUpObj.transform.SetParent(HstockCheck.transform);
            HstockCheck.NowPickUpObj.transform.position = AddPosTr.position;
            HstockCheck.NowPickUpObj.transform.localEulerAngles = Vector3.zero;
            HstockCheck.NowPickUpRg.isKinematic = true;
        }
    }
    /// <summary>
    /// 打开接手动画
    /// </summary>
    public void Open()
    {
        animator.Play("open");
        // Blocking adds before the delay keeps the released object from being captured again while
        // the receiver stands open.
        HstockCheck.CanAdd = false;
        StartCoroutine(DelayRelease());
    }

    /// <summary>
    /// 清空此快递盒内的物体
    /// </summary>
    public void Clear()
    {
        HstockCheck.CanAdd = true;
        if (HstockCheck.NowPickUpObj != null)
        {
            HstockCheck.NowPickUpRg.isKinematic = true;
            HstockCheck.NowPickUpRg.useGravity = false;
            HstockCheck.NowPickUpObj.transform.GetComponent<ScoreCheck>().BackToOriginalParent();
            HstockCheck.NowPickUpObj.transform.localScale = Vector3.one;
            HstockCheck.NowPickUpObj = null;
            HstockCheck.NowPickUpRg = null;
        }
    }
    /// <summary>
    /// 因为接手打开中，关闭会闭合闪蹦，需要延迟释放物体，开始下落
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayRelease()
    {
        yield return new WaitForSeconds(AniTime);
        if (HstockCheck.NowPickUpObj != null)
        {
            HstockCheck.NowPickUpRg.isKinematic = false;
            HstockCheck.NowPickUpRg.useGravity = true;
            HstockCheck.NowPickUpObj.transform.GetComponent<ScoreCheck>().BackToOriginalParent();
            HstockCheck.NowPickUpObj.transform.localScale = Vector3.one;
            HstockCheck.NowPickUpObj = null;
            HstockCheck.NowPickUpRg = null;
        }
    }
    /// <summary>
    /// 关闭接手+延迟开放碰撞体
    /// </summary>
    public void Close()
    {
        animator.Play("close");
        StartCoroutine(DelayClose());
    }
    //等接手合上
    IEnumerator DelayClose()
    {
        yield return new WaitForSeconds(AniTime);
        HstockCheck.gameObject.SetActive(true);
        HstockCheck.CanAdd = true;
    }

}
