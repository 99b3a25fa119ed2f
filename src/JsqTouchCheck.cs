/*
 * A rotating target that scores a car on contact, and the contact counts as a success only in the
 * first of four repeating phases. Start caches the door's mesh colliders and the base check name,
 * then InitData starts a chain of coroutines. Every 3 seconds StartRouteAni moves to the next
 * phase index 0–3 (wrapping), turns m_CheckTr another 90 degrees over 0.5 s, and adds a suffix _A
 * to _D to the check name. A car entering during the run receives the score with the current
 * success flag; on success the finish action runs and the door colliders are disabled. The
 * rotation then stops, and Reset restarts everything from phase 0.
 */
using System.Collections;
using System.Collections.Generic;
using System.Timers;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 探矿重力枪的碰撞接触检测
/// </summary>
public class JsqTouchCheck : ScoreCheck
{
    /// <summary>
    /// 播放检测的动画
    /// </summary>
    public Transform m_CheckTr;

    public GameObject m_Door;

    private bool m_Success;

    private float m_NowAngle;

    private Coroutine m_NowCoroutine;

    /// <summary>
    /// The base name is captured once in Start so the phase suffixes replace each other instead of
    /// piling up; InitData restores it.
    /// </summary>
    private string m_CheckName = string.Empty;

    private MeshCollider[] m_DoorColliders;


    public override void Reset(bool showCheck = false)
    {
        base.Reset(showCheck);
        InitData();
    }

    /// <summary>
    /// Stops any running step and tween before starting a new chain. Each step stores its successor
    /// in m_NowCoroutine, so stopping that coroutine ends the whole chain.
    /// </summary>
    void InitData()
    {
        m_Success = false;
        m_NowAngle = 0;
        if (m_NowCoroutine != null)
        {
            Util.StopTask(m_NowCoroutine);
        }

        if (m_DoorColliders != null)
        {
            for (int i = 0; i < m_DoorColliders.Length; i++)
            {
                m_DoorColliders[i].enabled = true;
            }
        }

        startAngIndex = 0;

        if (nowTw != null)
        {
            nowTw.Kill();
            nowTw = null;
        }
    
        CheckName.NowName = m_CheckName;
        m_NowCoroutine = Util.StartTask(StartRouteAni());
    }

	// Use this for initialization
    public override void Start () {
        base.Start();
        m_DoorColliders = m_Door.GetComponents<MeshCollider>();
        m_CheckName = CheckName.NowName;

        InitData();
	}

    private Tweener nowTw;
    int startAngIndex = 0;
    public IEnumerator StartRouteAni(int index = 0)
    {
       
        //播放动画
        if (index > 3)
        {
            index = 0;
        }

        if (index == 0)
        {
         m_Success = true;
        }
        else
        { 
        m_Success = false; 
        }
       
        // With m_NowAngle 0: step 0 gives end 0 and start -90, which is clamped to 0, so there is
        // no turn. Step 1 turns 0→90 and step 2 turns 90→180. startAngIndex does not wrap, so
        // later steps keep turning forward (270→360, 360→450).
        float endXAngle = (int)System.Math.Floor(m_NowAngle + 90 * startAngIndex);
        float startXAngle = (int)System.Math.Floor(m_NowAngle + 90 * (startAngIndex - 1));

        if (startXAngle < 0)
        {
            startXAngle = 0;
        }

        // Adding 65 turns indices 0–3 into the letters A–D, so the name shows which phase the car
        // hit.
        CheckName.NowName = m_CheckName + "_" +  System.Convert.ToChar(index+65);
        nowTw =  DOTween.To(() => startXAngle, x => startXAngle = x, endXAngle, 0.5f).OnUpdate(()=>
        {
            m_CheckTr.transform.localEulerAngles = new Vector3(startXAngle, 0, 0);
        });
        
        // The tween takes 0.5 s of the 3 s wait, so the target rests for about 2.5 s at each
        // angle.
        yield return new WaitForSeconds(3);
        startAngIndex++;
        
       
        // The pre-increment passes the next index on, and the next call wraps it back to 0 once it
        // goes past 3.
        m_NowCoroutine = Util.StartTask(StartRouteAni(++index));
        
    }
    // Update is called once per frame
    void Update () {
		
	}

    void OnTriggerEnter(Collider other)
    {

        if (m_IsFinish)
        {
            return;
        }

        if (!SingletonMono<PltManager>.I.IsRun)
        {
            return;

        }

        if (other.gameObject.layer == LayerMask.NameToLayer("car"))
        {

            if (ShowCheck != null)
            {
                ShowCheck.enabled = true;
            }

            if(CheckName != null)
            {
                CheckName.SetShowText(false);
            }

            // m_Success is read at the moment of contact, so only a hit during phase A counts as a
            // success.
            RouteCar.ReceiveScore(Score, CheckName.NowName, m_Success, ModelIndex);

            if (m_FinishAction != null)
            {
                if (m_Success)
                {
                    m_FinishAction.Exe();
                }
            }

            if (m_DoorColliders != null)
            {
                if (m_Success)
                {
                    for (int i = 0; i < m_DoorColliders.Length; i++)
                    {
                        m_DoorColliders[i].enabled = false;
                    }
                }
            }

            Util.StopTask(m_NowCoroutine);
            Util.KillTweener(nowTw);
            m_IsFinish = true;

            HideenActionMeshRender();

        }
    }

    /// <summary>
    /// Opens the door and runs the finish action without scoring the car or setting m_IsFinish.
    /// </summary>
    public override void DebugFinish()
    {
        if (m_DoorColliders != null)
        {
            for (int i = 0; i < m_DoorColliders.Length; i++)
            {
                m_DoorColliders[i].enabled = false;
            }
        }
        if (m_FinishAction != null)
        {
            m_FinishAction.Exe();
        }
    }
}
