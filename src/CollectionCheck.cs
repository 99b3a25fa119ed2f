/*
 * A collectable score object whose rigidbody is kinematic and ignores gravity while at rest. Reset
 * restores the local position and rotation recorded at Start, or at the last RefreshOriginPosition
 * call, and makes the body kinematic again. SetFinish marks the object as scored, hides its label
 * and mesh and freezes its physics. If the object hits the wall or checkscore layer while gravity
 * is on, it is frozen again after delayTime seconds.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectionCheck : ScoreCheck { 
    /// <summary>
    /// 拾取后掉下来
    /// </summary>
    public Rigidbody Rg;
    public BoxCollider Cld;
    public Vector3 originPos;    //初始坐标
    public Vector3 originRot;    // 初始旋转
    //打飞过程延迟
    public float delayTime = 0.2f;
    //打飞重置延迟
    public float delayResetTime = 0.1f;

    public override void Start()
    {
        base.Start();
        RefreshOriginPosition();
    }

    /// <summary>
    /// Local values are recorded because Reset first calls BackToOriginalParent, so the pose is
    /// restored relative to that parent. Call this again after moving the object to a new resting
    /// place.
    /// </summary>
    public void RefreshOriginPosition()
    {
        originPos = gameObject.transform.localPosition;
        originRot = gameObject.transform.localEulerAngles;
    }

    public override void Reset(bool showCheck = false)
    {
        base.Reset(showCheck);
        BackToOriginalParent();
        //把位置放回到初始坐标，涉及到局部坐标和世界坐标的问题。这里使用局部坐标
        transform.localScale = Vector3.one;
        transform.localEulerAngles = originRot;
        transform.localPosition = originPos;
        Rg.isKinematic = true;
        Rg.useGravity = false;
        Cld.enabled = true;

    }

    void OnCollisionEnter(Collision other)
    {

        // Once the object is finished, further collisions are ignored and do not re-freeze it.
        if (m_IsFinish) {
            return;
        }


        if (other.gameObject.layer == LayerMask.NameToLayer("wall") || other.gameObject.layer == LayerMask.NameToLayer("checkscore"))
        {
            //如果时之前的车撞的。就重置 
           
            if (Rg.useGravity)
            {
                StartCoroutine(delayReset());
            }

        } 
    }
    
    /// <summary>
    /// CollectionGroundCheck calls this when the collectable lands on it. The m_IsFinish flag set
    /// here also stops the collision handling above.
    /// </summary>
    public void SetFinish(){
        m_IsFinish = true;

        if(CheckName != null)
        {
            CheckName.SetShowText(false); 
        }

        Rg.isKinematic = true;
        Rg.useGravity = false;

        HideenActionMeshRender();
    }

    IEnumerator delayReset()
    {
        yield return new WaitForSeconds(delayTime); 
        Rg.isKinematic = true;
        Rg.useGravity = false;
    }
}
