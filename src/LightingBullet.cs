using System;
using UnityEngine;

/// <summary>
/// 子弹飞行与命中的脚本
/// </summary>
public class LightingBullet : MonoBehaviour
{
    /// <summary>
    /// 子弹飞行方向
    /// </summary>
    public Vector3 MoveDir;
    /// <summary>
    /// 子弹的渲染器
    /// </summary>
    public MeshRenderer BulletRenderer;
    /// <summary>
    /// 子弹特效
    /// </summary>
    public GameObject BulletEffect;
    /// <summary>
    /// 子弹运行速度
    /// </summary>
    public float MoveSpeed;
    /// <summary>
    /// 实时计算当前的位置
    /// </summary>
    float nowDis;
    /// <summary>
    /// 子弹运行轨迹长度
    /// </summary>
    public float EffectDis=30;
    /// <summary>
    /// 激活状态
    /// </summary>
    public bool Active;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Active)
        {
            var dis = MoveSpeed * Time.deltaTime;
            transform.Translate(MoveDir * dis, Space.World);
            // Travel is counted by absolute step, so a negative speed still ends the shot after
            // EffectDis.
            nowDis += Math.Abs(dis);
            if (nowDis >= EffectDis)
            {
                Bloom();
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        Debug.Log("bullet" + other.gameObject.name);
        // Any trigger ends the flight, including ones touched at the spawn point.
        Bloom();
    }
    Action bloomCallBack;

    public void SetBloomCallBack(Action bloomCallBack)
    {
        this.bloomCallBack = bloomCallBack;
    }

    public void Bloom()
    {
        BulletRenderer.enabled = false;
        Active = false;
        BulletEffect.SetActive(false);
        if (bloomCallBack != null)
        {
            bloomCallBack();
            // The callback is dropped after one call, so a later Bloom from the distance check or
            // another hit does not fire it again.
            bloomCallBack = null;
        }
    }
    public void Shoot(float speed, Vector3 MoveDir, float dis = 10)
    {
        MoveSpeed = speed;
        // Only the Inspector value of EffectDis is 30; the default of this parameter, 10, replaces
        // it on every shot.
        EffectDis = dis;
        this.MoveDir = MoveDir;
        Debug.Log("MoveDir:"+MoveDir);
        nowDis = 0;
        BulletEffect.SetActive(true);
        BulletRenderer.enabled = true;
        Active = true;
    }
    public void Reset()
    {
        // Makes the bullet visible but still and leaves the effect off; Shoot is needed to move
        // it.
        nowDis = 0;
        BulletRenderer.enabled = true;
        Active = false;
    }
}
