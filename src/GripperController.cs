/*
 * Drives a two-sided gripper. Update calls CheckJZ every frame. A catch is registered only while
 * CloseJz has set willCatch and enough GripperItem sensors on both the right and the left report
 * StayState. On a catch, the close animation is replaced by the "empty" state, every object the
 * sensors reference is made kinematic, its collider is disabled, it is parented to LoadPointTr,
 * and the sensors stop accepting new objects. CloseJz reports isCatch to its callback after Anilen
 * seconds, while OpenJz plays "open", releases held objects after GripperDelayTime and reports
 * true after Anilen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
/// <summary>
/// 机器人的夹爪状态管理
/// </summary>
public class GripperController : MonoBehaviour
{
    /// <summary>
    /// 管理机器人夹子动画的Animator
    /// </summary>
    public Animator animator;
    /// <summary>
    /// 右夹子检测
    /// </summary>
    public GripperItem[] GripperRightItems;
    /// <summary>
    /// 左夹子检测
    /// </summary>
    public GripperItem[] GripperLeftItems;

    /// <summary>
    /// load时物体的偏移
    /// </summary>
    public Transform LoadPointTr;
    /// <summary>
    /// 夹子关闭延迟时间
    /// </summary>
    public float GripperDelayTime = 0.2f;
    /// <summary>
    /// 夹子的动画长度
    /// </summary>
    public float Anilen = 1.2f;

    /// <summary>
    /// 左夹子几个射线生效
    /// </summary>
    public int SuccessLNum = 2;
    /// <summary>
    /// 右夹子几个射线生效
    /// </summary>
    public int SuccessRNum = 2;

    /// <summary>
    /// Right sensors followed by left sensors, filled in Start; UnLoad and SetAllPickup walk this
    /// list so every sensor's references are handled in one pass.
    /// </summary>
    List<GripperItem> GripperItems = new List<GripperItem>();

    int gripperLen;
    int gripperLeftLen;
    int gripperRightLen;
    bool isCatch = false;
    //动画最后的normalizedTime
    float lastNormalizedTime;
    //检测动画即将进行
    bool willCatch = false;
    //夹子开-关延迟
    Coroutine _delayOpenExe;
    Coroutine _delayAniOpenExe;
    /// <summary>
    /// The callbacks are kept in fields so the delayed coroutines call whichever callback the
    /// latest OpenJz or CloseJz stored.
    /// </summary>
    System.Action<bool> _openCallback;
    System.Action<bool> _catchCallback;
    //夹子关-关延迟
    Coroutine _delayCloseExe;
    void Start()
    {
        // Start must run before CalcNowGripperState, UnLoad or SetAllPickup do any work, because
        // their loops use these cached lengths, which stay zero until then.
        gripperRightLen = GripperRightItems.Count();
        gripperLeftLen = GripperLeftItems.Count();
        GripperItems.AddRange(GripperRightItems);
        GripperItems.AddRange(GripperLeftItems);
        gripperLen = GripperItems.Count;
        // Replaces any Animator assigned in the Inspector with the one on this GameObject.
        animator = this.gameObject.GetComponent<Animator>();
    }
    /// <summary>
    /// 查询是否已经夹住物体
    /// </summary>
    public bool IsCatch
    {
        get => isCatch;
    }
    void Update()
    {
        //夹子检测判定
        CheckJZ();
    }
    /// <summary>
    /// 置换夹爪可夹状态
    /// </summary>
    /// <param name="canGripper"></param>
    public void ChangeGripperItemsState(bool canGripper)
    {
        // With CanGripper false a GripperItem ignores triggers, so its StayState and object
        // references keep the values from the last trigger it accepted.
        for (int i = 0; i < GripperRightItems.Length; i++)
        {
            GripperRightItems[i].CanGripper = canGripper;
        }
        for (int i = 0; i < GripperLeftItems.Length; i++)
        {
            GripperLeftItems[i].CanGripper = canGripper;
        }
    }
    /// <summary>
    /// 做夹子打开动作
    /// </summary>
    /// <param name="callback"></param>
    public void OpenJz(System.Action<bool> callback = null)
    {
        _openCallback = callback;
        // When something is held, the open state starts at the normalized time saved at the catch
        // instead of from its beginning, and the release waits in releaseCatch; any pending
        // release is stopped first so only one exists.
        if (isCatch)
        {
            animator.Play("open", 0, lastNormalizedTime);
            if (_delayOpenExe != null)
            {
                StopCoroutine(_delayOpenExe);
                _delayOpenExe = null;
            }
            _delayOpenExe = StartCoroutine(releaseCatch());

        }
        else
        {
            animator.Play("open");
        }
        // Restarting this timer means only the latest OpenJz fires the open callback, Anilen
        // seconds after that call.
        if (_delayAniOpenExe != null)
        {
            StopCoroutine(_delayAniOpenExe);
            _delayAniOpenExe = null;
        }
        _delayAniOpenExe = StartCoroutine(openCallBack(Anilen));
        // Clearing willCatch keeps CheckJZ from registering a catch while the gripper opens.
        willCatch = false;
    }
    /// <summary>
    /// 夹子打开动画结束后回调
    /// </summary>
    /// <param name="time"></param>
    /// <returns></returns>
    IEnumerator openCallBack(float time)
    {
        yield return new WaitForSeconds(time);
        if (_openCallback != null)
        {
            _openCallback(true);
        }
    }
    /// <summary>
    /// 延迟置换动画状态
    /// </summary>
    /// <returns></returns>
    IEnumerator releaseCatch()
    {
        // Held objects stay attached for GripperDelayTime seconds after opening starts; then
        // SetAllPickup(false) returns them to physics and clears every sensor's references, and
        // the saved normalized time goes back to zero.
        yield return new WaitForSeconds(GripperDelayTime);
        isCatch = false;
        SetAllPickup(isCatch);
        lastNormalizedTime = 0;
        Debug.Log("releaseCatch");
    }
    /// <summary>
    /// 启动反馈夹物体
    /// </summary>
    /// <param name="callback"></param>
    public void CloseJz(System.Action<bool> callback)
    {
        _catchCallback = callback;
        // Sensors are armed before the animation starts so contacts during the close can be
        // recorded.
        willCatch = true;
        ChangeGripperItemsState(true);
        // If an object is already held, nothing is played and checkState is not started, so the
        // callback just stored is not called from here.
        if (!isCatch)
        {
            Debug.Log("play close");
            animator.Play("close");
            if (_delayCloseExe != null)
            {
                StopCoroutine(_delayCloseExe);
                _delayCloseExe = null;
            }
            _delayCloseExe = StartCoroutine(checkState());
        }

    }
    /// <summary>
    /// 检测关闭动画关闭状态
    /// </summary>
    /// <returns></returns>
    IEnumerator checkState()
    {
        // After the close animation's length the catch window ends and the callback receives
        // whether a catch happened during it; a close with nothing between the sensors reports
        // false.
        yield return new WaitForSeconds(Anilen);
        willCatch = false;
        if (_catchCallback != null)
        {
            _catchCallback(isCatch);
        }
    }
    /// <summary>
    /// 检测夹子状态
    /// </summary>
    public void CheckJZ()
    {
        if (!isCatch && CalcNowGripperState() && willCatch)
        {
            // Switching to the "empty" state interrupts the close animation at the frame of the
            // catch.
            animator.Play("empty");
            isCatch = true;
            SetAllPickup(isCatch);
            // Animator.Play takes effect at the next animator update, so this still reads the
            // close state's progress, which OpenJz later uses as the start time of "open".
            lastNormalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
            // Disarming the sensors freezes their references to the held objects until the next
            // CloseJz.
            ChangeGripperItemsState(false);
        }
    }
    /// <summary>
    /// 遍历计算夹子状态
    /// </summary>
    /// <returns></returns>
    public bool CalcNowGripperState()
    {
        var haveLeftSP = false;
        var haveRightSP = false;
        var haveLeftNum = 0;
        var haveRightNum = 0;
        // Counts staying sensors per side: with SuccessRNum 2 and right sensors reporting true,
        // false, true, the count reaches 2 and the right side passes. Both sides must pass. A
        // threshold of 0 or less still needs at least one staying sensor, since the flag is set
        // only inside the StayState branch.
        for (var i = 0; i < gripperRightLen; i++)
        {
            if (GripperRightItems[i].StayState)
            {
                haveRightNum++;
                if (haveRightNum >= SuccessRNum)
                {
                    haveRightSP = true;
                }
            }
        }
        for (var i = 0; i < gripperLeftLen; i++)
        {
            if (GripperLeftItems[i].StayState)
            {
                haveLeftNum++;
                if (haveLeftNum >= SuccessLNum)
                {
                    haveLeftSP = true;
                }
            }
        }
        return haveRightSP && haveLeftSP;
    }
    /// <summary>
    /// 强制卸载物体
    /// </summary>
    public void UnLoad()
    {
        // Unlike SetAllPickup(false), this leaves gravity off and does not change isCatch; each
        // referenced object must carry a ScoreCheck component.
        for (var i = 0; i < gripperLen; i++)
        {
            if (GripperItems[i].NowPickUpRg != null)
            {
                GripperItems[i].NowPickUpRg.isKinematic = false;
                GripperItems[i].NowPickUpRg.useGravity = false;
            }
            if (GripperItems[i].NowPickUpCollider != null)
            {
                GripperItems[i].NowPickUpCollider.enabled = true;
            }
            if (GripperItems[i].NowPickUpObj != null)
            {

                GripperItems[i].NowPickUpObj.transform.GetComponent<ScoreCheck>().BackToOriginalParent();
                GripperItems[i].NowPickUpObj.transform.localScale = Vector3.one;
            }
            GripperItems[i].NowPickUpObj = null;
            GripperItems[i].NowPickUpRg = null;
            GripperItems[i].NowPickUpCollider = null;
        }
    }
    /// <summary>
    /// 设置所有的夹子状态
    /// </summary>
    /// <param name="catchup"></param>
    public void SetAllPickup(bool catchup)
    {
        // Several sensors may reference the same object, so the same settings can be applied to it
        // more than once.
        for (var i = 0; i < gripperLen; i++)
        {
            if (GripperItems[i].NowPickUpRg != null)
            {
                if (catchup)
                {
                    GripperItems[i].NowPickUpRg.isKinematic = true;
                    GripperItems[i].NowPickUpRg.useGravity = false;
                }
                else
                {
                    GripperItems[i].NowPickUpRg.isKinematic = false;
                    GripperItems[i].NowPickUpRg.useGravity = true;
                }
            }
            if (GripperItems[i].NowPickUpCollider != null)
            {
                if (catchup)
                {
                    GripperItems[i].NowPickUpCollider.enabled = false;
                }
                else
                {
                    GripperItems[i].NowPickUpCollider.enabled = true;
                }
            }
            if (GripperItems[i].NowPickUpObj != null)
            {
                if (catchup)
                {
                    // SetParent keeps the world position by default, so the object follows
                    // LoadPointTr from where it was caught.
                    GripperItems[i].NowPickUpObj.transform.SetParent(LoadPointTr);
                }
                else
                {
                    GripperItems[i].NowPickUpObj.transform.GetComponent<ScoreCheck>().BackToOriginalParent();
                    GripperItems[i].NowPickUpObj.transform.localScale = Vector3.one;
                }
            }
            // References are cleared only on release; on catch they stay so the later release can
            // find the objects.
            if (!catchup)
            {
                GripperItems[i].NowPickUpObj = null;
                GripperItems[i].NowPickUpRg = null;
                GripperItems[i].NowPickUpCollider = null;
            }
        }
    }

}
