/*
 * Moves a projectile in a straight line each frame after Shoot. It detonates through Bloom when
 * its counted travel reaches EffectDis or when it enters a trigger. Bloom swaps the flight visuals
 * for the explosion object and fires a one-shot callback. Reset readies the projectile for reuse
 * without moving it.
 */
using System;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public Vector3 MoveDir;
    public MeshRenderer BulletRenderer;
    public float MoveSpeed;
    public bool Active;
    public float EffectDis = 10f;
    private float nowDis;
    
    public GameObject Effect;
    public GameObject EffectBoom;

    private Action bloomCallBack;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Active)
        {
            float disOne = MoveSpeed*Time.deltaTime;
            transform.Translate(MoveDir* disOne);

            // Distance is counted as speed times time, not as actual displacement. For example,
            // speed 20 at 0.02 s per frame adds 0.4 per frame, so the default 10 is reached after
            // 25 frames.
            nowDis += Math.Abs(disOne);
            if (nowDis >= EffectDis)
            {
                Bloom();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("bullet"+other.gameObject.name);
        Bloom();
    }

    public void SetBloomCallBack(Action bloomCallBack)
    {
        this.bloomCallBack = bloomCallBack;
    }
    public void Bloom()
    {
        BulletRenderer.enabled = false;
        Effect.gameObject.SetActive(false);
        EffectBoom.gameObject.SetActive(true);
        Active = false;
        if (bloomCallBack != null)
        {
            bloomCallBack.Invoke();
            // Cleared after firing, so the callback must be set again before the next shot.
            bloomCallBack = null;
        }
    }
    public void Shoot(float speed,Vector3 MoveDir,float dis = 10f)
    {
        MoveSpeed =speed;
        EffectDis = dis;
        this.MoveDir = MoveDir;
        nowDis = 0;

        BulletRenderer.enabled = true;
        Effect.gameObject.SetActive(true);
        EffectBoom.gameObject.SetActive(false);
        Active = true;
    }

    public void Reset()
    {
        nowDis = 0;

        BulletRenderer.enabled = true;
        Effect.gameObject.SetActive(true);
        EffectBoom.gameObject.SetActive(false);
        Active = false;
    }
}
