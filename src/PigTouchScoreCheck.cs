/*
 * A touch-scored check that also makes a model patrol a ring of waypoints. StartRun hides the
 * waypoint markers, plays idle for three seconds, then starts a loop of legs. On each leg the
 * model randomly runs or walks to the next waypoint, waits for the tween to finish, idles for two
 * to five seconds and moves on, wrapping back to the first waypoint. Each step of the loop starts
 * the next one and stores it in m_AniCo, so Reset can halt the chain with one StopCoroutine. Reset
 * also stops the clip and kills both tweens.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


public class PigTouchScoreCheck : TouchScoreCheck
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
        // Model must be assigned; the Animation component is optional, and every clip call below
        // is guarded on it.
        m_Ani = Model.GetComponent<Animation>();
        if (m_Ani != null)
        {
            m_Ani.wrapMode = WrapMode.Loop;
        }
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
        // Waypoint markers are shown only when check points are shown; StartRun hides them again.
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
        // The patrol always begins at waypoint 0, after the idle pause in StartPatrol.
        m_AniCo = StartCoroutine(StartPatrol(0));
    }

    string randType()
    {
        // The integer Range excludes its maximum, so value is 1 to 9. The values 2, 3, 4, 6, 8 and
        // 9 give "run" and 1, 5 and 7 give "wake", so a run is twice as likely.
        int value = UnityEngine.Random.Range(1, 10);
        if(value%2==0 || value % 3 == 0)
        {
            return "run";
        }
        return "wake";
    }

    public IEnumerator StartPatrol(int index)
    {
        Idle();
        yield return new WaitForSeconds(3);
        // Replacing m_AniCo with the new coroutine keeps it pointing at the live step of the
        // chain.
        m_AniCo = StartCoroutine(StartLoopRun(index));
    }

    public IEnumerator StartLoopRun(int index)
    {
        Debug.Log("index " + index);
        // The index wraps instead of being taken modulo, so MoveTrs must hold at least one entry.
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
        }else if (type == "run")
        {
            float time = Run(nextTr);
            yield return new WaitForSeconds(time);
        }
        Idle();
        yield return new WaitForSeconds(UnityEngine.Random.Range(2f,5f));
        index++;
        // Recursion through StartCoroutine rather than a while loop; each step hands its successor
        // to m_AniCo.
        m_AniCo = StartCoroutine(StartLoopRun(index));
    }

    public void Idle()
    {
        if (m_Ani != null)
        {
            m_Ani.Play("idle");
        }
    }

    public float Run(Transform next)
    {
        float speed = 1;
        //计算距离
        float dis = Vector3.Distance(Model.transform.localPosition, next.transform.localPosition);
        //NPC按照速度运动的时间
        float time = dis / speed*0.9f;
        if (m_Ani != null)
        {
            m_Ani["run"].speed = speed;
            m_Ani.Play("run");
        }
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
        if (m_Ani != null)
        {
            m_Ani["wake"].speed = speed;
            m_Ani.Play("wake");
        }
        //运动过程中朝向下一个点
        Model.transform.LookAt(next.transform);
        //向下一个点移动
        wakeTwe = Model.transform.DOLocalMove(new Vector3(next.transform.localPosition.x, Model.transform.localPosition.y, next.transform.localPosition.z), time).SetEase(Ease.Linear);
        return time;
    }
}
