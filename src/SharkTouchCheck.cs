/*
 * A touch-scored check whose model patrols a ring of waypoints, much like the pig check. After
 * three seconds on the "run" clip, it moves leg after leg to the next waypoint, wrapping to the
 * first. Each leg is timed by its distance, and the next one starts as soon as the tween's time
 * has passed, with no idle wait between legs. The coroutine chain lives in m_AniCo, so Reset can
 * stop it and also kill the tweens and stop the clip.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SharkTouchCheck : TouchScoreCheck
{
    public GameObject Model;
    public Transform[] MoveTrs;
    Animation m_Ani;
    Coroutine m_AniCo;
    Tweener runTwe;
    Tweener wakeTwe;

    public override void Start()
    {
        base.Start();
        m_Ani = Model.GetComponent<Animation>();
        // m_Ani is used here and in Idle, Run and Wake without a null check, so Model must carry
        // an Animation with a "run" clip.
        m_Ani.wrapMode = WrapMode.Loop;
    }

    public override void Reset(bool showCheck = false)
    {
        base.Reset(showCheck);
        if(m_AniCo != null)
        {
            StopCoroutine(m_AniCo);
        }
        if(m_Ani != null)
        {
            m_Ani.Stop();
        }
        for (int i = 0; i < MoveTrs.Length; i++)
        {
            if(MoveTrs[i]!=null) MoveTrs[i].gameObject.SetActive(showCheck);
        }
        if(runTwe != null)
        {
            Util.KillTweener(runTwe);
        }
        if(wakeTwe != null)
        {
            Util.KillTweener(wakeTwe);
        }
    }

    public override void StartRun()
    {
        base.StartRun();
        for (int i = 0; i < MoveTrs.Length; i++) 
        {
            if (MoveTrs[i] != null) MoveTrs[i].gameObject.SetActive(false);
        }
        // The patrol always begins at waypoint 0, after the three-second wait in StartPatrol.
        m_AniCo = StartCoroutine(StartPatrol(0));
    }

    string randType()
    {
        int value = UnityEngine.Random.Range(1, 10);
        if(value%2==0 || value % 3 == 0)
        {
            return "run";
        }
        return "run";
    }

    #region 动画部分
    public IEnumerator StartPatrol(int index)
    {
        Idle();
        yield return new WaitForSeconds(3);
        m_AniCo = StartCoroutine(StartLoopRun(index));
    }

    public IEnumerator StartLoopRun(int index)
    {
        Debug.Log("index " + index);
        // The index wraps to 0 past the last waypoint, so MoveTrs must hold at least one entry.
        if (index>= MoveTrs.Length)
        {
            index = 0;
        }
        var type = randType();
        Debug.Log("type " + type);
        var nextTr = MoveTrs[index];
        if (type == "wake")
        {
            float time = Wake(nextTr);
            yield return new WaitForSeconds(time);
        }
        else if (type == "run")
        {
            float time = Run(nextTr);
            yield return new WaitForSeconds(time);
        }
        index++;
        // Each step starts its successor and stores it in m_AniCo, keeping the handle that Reset
        // stops current.
        m_AniCo = StartCoroutine(StartLoopRun(index));
    }

    public void Idle()
    {
        m_Ani.Play("run");
    }

    public float Run(Transform next)
    {
        float speed = 1;
        //计算距离
        float dis = Vector3.Distance(Model.transform.localPosition, next.transform.localPosition);
        //NPC按照速度运动的时间
        float time = dis / speed * 0.9f;
        m_Ani["run"].speed = speed;
        m_Ani.Play("run");
        //运动过程中朝向下一个点
        Model.transform.LookAt(next.transform);
        //向下一个点移动
        runTwe = Model.transform.DOLocalMove(new Vector3(next.transform.localPosition.x, Model.transform.localPosition.y, next.transform.localPosition.z), time).SetEase(Ease.Linear);
        return time;
    }

    public float Wake(Transform next)
    {
        float speed = 1;
        //计算距离
        float dis = Vector3.Distance(Model.transform.localPosition, next.transform.localPosition);
        //NPC按照速度运动的时间
        float time = dis / speed * 3;
        m_Ani["run"].speed = speed;
        m_Ani.Play("run");
        //运动过程中朝向下一个点
        Model.transform.LookAt(next.transform);
        //向下一个点移动
        wakeTwe = Model.transform.DOLocalMove(new Vector3(next.transform.localPosition.x, Model.transform.localPosition.y, next.transform.localPosition.z), time).SetEase(Ease.Linear);
        return time;
    }
    #endregion
}
