/*
 * Drives a rigidbody drone, covering take-off, landing, movement forces, yaw torque, a clamped
 * shooting angle, a bullet counter that follows it on screen, a render texture for its camera, and
 * click-to-drag placement. flyState runs 0 (landed), then 1 (taking off for 1.9 s), then 2
 * (flying). StartUav and SetUavForce move it up these states, and Stop returns it to 0 and makes
 * the body kinematic. The setters only store clamped values; FixedUpdate applies them each physics
 * step and then calls the refresh callback. SetMainCamera and SetRouterCar must be called before
 * clicks are handled, because SelectUAV uses both.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class UAVController : MonoBehaviour
{
    public Animation Ani;
    public Transform BulletTr;
    public Transform ShootTr;
    public Rigidbody Rg;
    public LightingBullet LBullet;
    public int BulletCount;
    /// <summary>
    /// Bounds in degrees for SetUavShootAngle: index 0 is the minimum and index 1 the maximum.
    /// </summary>
    public float[] ShootRange = new float[2] { 0, 30 };

    /// <summary>
    /// MaxAngSpeed and MinAngSpeed clamp SetUavAngleSpeed. MaxForce and MinForce clamp all three
    /// forces in delaySetUavForce.
    /// </summary>
    public float MaxAngSpeed = 100;
    public float MinAngSpeed = -100;
    public float MaxForce = 100;
    public float MinForce = -100;

    /// <summary>
    /// 0 means landed, 1 taking off and 2 flying. Any other value makes SetUavForce return false.
    /// </summary>
    public int flyState = 0;
    public BoxCollider UavBoxCollider;

    /// <summary>
    /// Starts at 50, so FixedUpdate applies an upward force of 50 until Stop or delaySetUavForce
    /// replaces it.
    /// </summary>
    private float upAndDownForce = 50;
    private float forwardAndBackForce = 0;
    public float AngularSpeed = 0;
    /// <summary>
    /// LastPos, LastAngle and LastParent are captured in Start and restored by ResetUav when
    /// DebugMode is 0.
    /// </summary>
    public Vector3 LastPos = Vector3.zero;
    public Vector3 LastAngle = Vector3.zero;
    private float lrForce = 0;
    public float RouteSpeed = 20;
    public float UpOrDownSpeed = 5;
    public Transform LastParent;

    public Transform LightingStartTr;
    public Transform LightingEndTr;

    public UnityEngine.UI.Text LightingNumText;
    public Camera LightingCamera;
    public ForwardUAVCheck ForwardCheck;

    private Transform m_ShowTextRootTr;
    private Camera m_ModelCamera;
    private Camera m_UICamera;
    private RenderTexture m_RenderTex;
    private Action m_UavRefreshCb;

    /// <summary>
    /// Records the starting pose and finds the model camera by tag and the canvas root under the
    /// main camera. Update uses both cameras to place the counter.
    /// </summary>
    void Start()
    {
        LastParent = transform.parent;
        LastPos = transform.localPosition;
        LastAngle = transform.localEulerAngles;

        m_ModelCamera = GameObject.FindGameObjectWithTag("modelcamera").GetComponent<Camera>();
        m_UICamera = Camera.main;

        m_ShowTextRootTr = m_UICamera.transform.Find("Canvas/ShowTextRoot");


    }

    public Vector3 LightingDefaultDir()
    {
        return (LightingEndTr.position - LightingStartTr.position).normalized;
    }

    public Vector3 LightingBornPos()
    {
        return LightingStartTr.position;
    }

    public string GetCameraForward()
    {
        return ForwardCheck.HitName;
    }

    /// <summary>
    /// Does nothing once the text exists, and BulletCount is then left unchanged. BulletCount is
    /// set before the load, so the callback shows it when it creates the text under ShowTextRoot as
    /// the first sibling.
    /// </summary>
    public void InitLightingText(int bulletNum = 0)
    {
        if(LightingNumText == null)
        {
            BulletCount = bulletNum;
            SingletonMono<ResourcesManager>.I.Load("prefab/UI/GameViewUI", "gunnumtext", (obj) => {
                GameObject go = GameObject.Instantiate(obj as GameObject);
                LightingNumText = go.GetComponent<UnityEngine.UI.Text>();
                LightingNumText.transform.SetParent(m_ShowTextRootTr);
                LightingNumText.transform.localScale = Vector3.one;
                LightingNumText.transform.SetAsFirstSibling();
                LightingNumText.text = StringUtil.AppendFormat("{0}", BulletCount);
            }, AssetType.GameObjct);
        }
    }

    void Update()
    {
        if(LightingNumText != null)
        {
            // Projects a point 1.2 units above the drone through the model camera into screen
            // pixels, then into the UI camera's world space, so the counter tracks the drone on
            // screen.
            Vector3 screenPos = m_ModelCamera.WorldToScreenPoint(transform.position + Vector3.up * 1.2f);
            screenPos = m_UICamera.ScreenToWorldPoint(screenPos);
            LightingNumText.transform.position = screenPos;
            LightingNumText.text = StringUtil.AppendFormat("{0}", BulletCount);
        }

        // Release toggles selection: it selects when nothing is held and drops the drone
        // otherwise.
        if(Input.GetMouseButtonUp(0))
        {
            if(!m_SelectUav)
            {
                SelectUAV();
            }
            else
            {
                m_SelectUav = false;
            }
        }

        if(m_SelectUav)
        {
            MoveSelectUav(Input.mousePosition);

            if(Input.GetKey(KeyCode.LeftArrow))
            {
                // Turns at RouteSpeed degrees per second about local up. The up and down keys move
                // at UpOrDownSpeed units per second along local up.
                transform.Rotate(-Vector3.up * Time.deltaTime * RouteSpeed);
            }
            if(Input.GetKey(KeyCode.RightArrow))
            {
                transform.Rotate(Vector3.up * Time.deltaTime * RouteSpeed);
            }

            if(Input.GetKey(KeyCode.UpArrow))
            {
                transform.Translate(Vector3.up * Time.deltaTime * UpOrDownSpeed);
            }
            if(Input.GetKey(KeyCode.DownArrow))
            {
                transform.Translate(Vector3.down * Time.deltaTime * UpOrDownSpeed);
            }
        }
    }

    RaycastHit trackHit;
    float m_lastHitPosY;
    private void MoveSelectUav(Vector3 mpos)
    {
        if (m_SelectUav)
        {
            // X and Z follow the mouse at the drone's current viewport depth. Y changes only when
            // the surface under the cursor differs by more than 0.1 from the last snapped height.
            Vector3 screenPos = m_MainCamera.ScreenToViewportPoint(Input.mousePosition);
            Vector3 carScreenPos = m_MainCamera.WorldToViewportPoint(transform.position);
            Vector3 targetPosition = new Vector3(screenPos.x, screenPos.y, carScreenPos.z);
            targetPosition = m_MainCamera.ViewportToWorldPoint(targetPosition);
            transform.position = new Vector3(targetPosition.x, transform.position.y, targetPosition.z);

            Ray ray = m_MainCamera.ScreenPointToRay(Input.mousePosition);
            // Only checktrack and wall colliders within 800 units can set the height.
            bool isCollider = Physics.Raycast(ray, out trackHit, 800, LayerMask.GetMask("checktrack") | LayerMask.GetMask("wall"));
            if (isCollider)
            {
                if (Mathf.Abs(m_lastHitPosY - trackHit.point.y) > 0.1f)
                {
                    transform.position = new Vector3(targetPosition.x, trackHit.point.y, targetPosition.z);
                    m_lastHitPosY = trackHit.point.y;
                }
            }
        }
    }


    /// <summary>
    /// Holds the pending delaySetUavForce coroutine so that a newer call or Stop can cancel it.
    /// </summary>
    public Coroutine _delayFlyIE; //延时飞控制
    public Coroutine _startFlyIE;
    /// <summary>
    /// Acts only when landed. It plays the start animation and enters state 1, and after 1.9 s
    /// _StartUav marks the drone as flying without storing any forces.
    /// </summary>
    public void StartUav()
    {
        if(flyState == 0)
        {
            if (_startFlyIE != null)
            {
                StopCoroutine(_startFlyIE);
                _startFlyIE = null;
            }

            Ani.Play("start");
            flyState = 1;

            _startFlyIE = StartCoroutine(_StartUav());
        }
        
    }

    IEnumerator _StartUav()
    {
        // This is the same 1.9 s delay that SetUavForce uses before applying forces from the
        // landed state.
        yield return new WaitForSeconds(1.9f);

        flyState = 2;
    }
    
    /// <summary>
    /// Returns false during take-off or in an unknown state. When landed, it takes off and applies
    /// the forces after 1.9 s. When flying, the coroutine applies them. A new call in flight cancels a
    /// pending one, so only the latest forces take effect.
    /// </summary>
    public bool SetUavForce(float updownF,float forwardbackF,float lrForce)
    {
        // During take-off (state 1) the pending coroutine is left running, so the take-off forces
        // still arrive.
        if(_delayFlyIE != null && flyState != 1)
        {
            StopCoroutine(_delayFlyIE);
            _delayFlyIE = null;
        }

        if(flyState == 0)
        {
            //起飞
            Ani.Play("start");
            flyState = 1;

            _delayFlyIE = StartCoroutine(delaySetUavForce(1.9f, updownF, forwardbackF,lrForce));

            return true;
        }
        else if(flyState == 1)
        {
            return false;
        }
        else if(flyState == 2)
        {
            // Even with zero delay, the coroutine first yields on WaitForSeconds(0), so the forces
            // are stored after this call returns rather than during it.
            _delayFlyIE = StartCoroutine(delaySetUavForce(0, updownF, forwardbackF, lrForce));
            return true;
        }
        else
        {
            return false;
        }
    }

    Camera m_MainCamera;
    RouteCar m_RouteCar;
    Action<int> m_SelectModelCallBack;
    /// <summary>
    /// This camera casts both the selection ray and the drag rays.
    /// </summary>
    public void SetMainCamera(Camera camera)
    {
        m_MainCamera = camera;
    }

    /// <summary>
    /// SelectUAV reads SelectedCar from this car, so it must be set before any click.
    /// </summary>
    public void SetRouterCar(RouteCar car)
    {
        m_RouteCar = car;
    }

    /// <summary>
    /// The callback receives 1 when the drone is selected, and 0 when selection is refused because
    /// the platform is running.
    /// </summary>
    public void SetSelectModelCallBack(Action<int> callback)
    {
        m_SelectModelCallBack = callback;
    }

    bool m_SelectUav;
    public bool SelectedUav {
        get {
            return m_SelectUav;
        }
    }

    RaycastHit uavHit;
    /// <summary>
    /// Requires DebugMode 1, a platform that is not running, and no selected car. The click ray
    /// must then hit this drone's own collider on the stuff layer within 500 units.
    /// </summary>
    void SelectUAV() {
        if (m_MainCamera == null)
        {
            Debug.LogError("没有设置 射线 camera");
            return ;
        }

        if(PltManager.I.DebugMode != 1)
        {
            return ;
        }

        if(PltManager.I.IsRun)
        {
            return ;
        }

        if (m_RouteCar.SelectedCar) {
            return;
        }

        if (m_SelectUav)
        {
            return;
        }
        Ray ray = m_MainCamera.ScreenPointToRay(Input.mousePosition);
        bool isCollider = Physics.Raycast(ray, out uavHit,500, LayerMask.GetMask("stuff"));
        if (isCollider && uavHit.transform == transform)
        {
            m_SelectUav = true;
        }

        if (m_SelectUav)
        {
            if (PltManager.IsValid() && PltManager.I.IsRun)
            {
                if(m_SelectModelCallBack != null)
                {
                    m_SelectModelCallBack(0);
                }
                m_SelectUav = false;
                return;
            }

            // A successful selection hands the drone to DragRouteAround and lands it through
            // ResetUav.
            DragRouteAround.I.TargetTr = transform;
            m_CarStartPos = Input.mousePosition;

            ResetUav();
            if(m_SelectModelCallBack != null)
            {
                m_SelectModelCallBack(1);
            }
        }
        Debug.DrawLine(ray.origin, ray.GetPoint(500), Color.red);
    }
    Vector3 m_CarStartPos;

    /// <summary>
    /// Lands the drone through Stop. Only when DebugMode is 0 does it also reparent the drone and
    /// restore the pose captured in Start.
    /// </summary>
    public void ResetUav()
    {
        Stop();
        if (PltManager.I.DebugMode == 0)
        {
            SetUavParent(LastParent);
            transform.localPosition = LastPos;
            transform.localEulerAngles = LastAngle;
        }
    }

    public void SetUavParent(Transform tr)
    {
        transform.SetParent(tr);
    }

    public void SetLightingNum(int count)
    {
        BulletCount = count;
    }


    /// <summary>
    /// After the delay it leaves kinematic mode and clamps each force into [MinForce, MaxForce];
    /// with the defaults, 150 becomes 100 and -130 becomes -100. It stores the forces for
    /// FixedUpdate, switches to the flying collider and plays the fly animation at a speed based on
    /// the new forces.
    /// </summary>
    IEnumerator delaySetUavForce(float time, float updownF, float forwardbackF,float lrForce)
    {
        yield return new WaitForSeconds(time);

        // The landed path reaches state 2 only here, once the delay ends.
        flyState = 2;
        Rg.isKinematic = false;

        if (updownF > MaxForce)
        {
            updownF = MaxForce;
        }
        if(updownF < MinForce)
        {
            updownF = MinForce;
        }

        if(forwardbackF > MaxForce)
        {
            forwardbackF = MaxForce;
        }
        if(forwardbackF < MinForce)
        {
            forwardbackF = MinForce;
        }

        if(lrForce > MaxForce)
        {
            lrForce = MaxForce;
        }
        if(lrForce < MinForce)
        {
            lrForce = MinForce;
        }

        this.lrForce = lrForce;
        forwardAndBackForce = forwardbackF;
        upAndDownForce = updownF;
        // This is the flying collider size. Stop switches back to the smaller landed size.
        UavBoxCollider.center = new Vector3(0.06f, 0.43f, 0);
        UavBoxCollider.size = new Vector3(2.27f, 0.55f, 2.75f);
        PlayUavAni("fly");
    }

    /// <summary>
    /// Refused while landed or taking off. Otherwise it clamps to [MinAngSpeed, MaxAngSpeed] and
    /// stores the value for FixedUpdate.
    /// </summary>
    public bool SetUavAngleSpeed(float speed)
    {
        if(flyState == 0 || flyState == 1)
        {
            return false;
        }
        UavBoxCollider.center = new Vector3(0.06f, 0.43f, 0);
        UavBoxCollider.size = new Vector3(2.27f, 0.55f, 2.75f);
        if(speed > MaxAngSpeed)
        {
            speed = MaxAngSpeed;
        }
        if(speed < MinAngSpeed)
        {
            speed = MinAngSpeed;
        }
        AngularSpeed = speed;
        PlayUavAni("fly");

        return true;
    }

    public void PlayUavAni(string aniName)
    {
        // Speed is the largest of the vertical force, the forward force and AngularSpeed (absolute
        // values) divided by 20, with a floor of 0.7. For example, 60, 10 and 0 give 3, and all
        // zeros give 0.7.
        float force = Math.Max(Math.Abs(upAndDownForce),Math.Abs( forwardAndBackForce));
        force = Math.Max(force,Math.Abs(AngularSpeed));
        float speed = force / 20;
        if(speed < 0.7f)
        {
            speed = 0.7f;
        }
        Ani[aniName].speed = speed;
        Ani.Play(aniName);
    }

    public void StopUavAni()
    {
        Ani.Stop();
    }

    /// <summary>
    /// Does nothing when already landed. Otherwise it cancels both coroutines so no delayed force
    /// or state change arrives afterwards. It then zeroes the vertical, forward and angular values,
    /// makes the body kinematic and restores the landed collider.
    /// </summary>
    public void Stop()
    {
        if(flyState == 0)
        {
            return ;
        }
        if(_delayFlyIE != null)
        {
            StopCoroutine(_delayFlyIE);
            _delayFlyIE = null;
        }

        if (_startFlyIE != null)
        {
            StopCoroutine(_startFlyIE);
            _startFlyIE = null;
        }

        Ani.Play("stop");
        upAndDownForce = 0;
        forwardAndBackForce = 0;
        AngularSpeed = 0;
        flyState = 0;
        Rg.isKinematic = true;
        UavBoxCollider.center = new Vector3(0.06f, 0.43f, 0);
        UavBoxCollider.size = new Vector3(1.1f, 0.76f, 2.12f);
    }

    /// <summary>
    /// Clamps the angle into ShootRange and sets it as ShootTr's local Z rotation. With the default
    /// 0 to 30 range, 45 becomes 30 and -5 becomes 0.
    /// </summary>
    public void SetUavShootAngle(float angle)
    {
        if(angle >= ShootRange[0] && angle <= ShootRange[1])
        {
            ShootTr.localEulerAngles = new Vector3(0, 0, angle);
        }
        else if(angle > ShootRange[1])
        {
            ShootTr.localEulerAngles = new Vector3(0, 0, ShootRange[1]);
        }
        else if(angle < ShootRange[0])
        {
            ShootTr.localEulerAngles = new Vector3(0, 0, ShootRange[0]);
        }
    }

    public float GetShootAngle()
    {
        // Reads back Unity's stored Euler Z, which lies in 0 to 360.
        return ShootTr.localEulerAngles.z;
    }


    void FixedUpdate()
    {
        // Values within 0.01 of zero count as off, and no force is added for them.
        if(Math.Abs(upAndDownForce) > 0.01f )
        {
            Rg.AddForce(Vector3.up * upAndDownForce);
        }

        if(Math.Abs(forwardAndBackForce) > 0.01f)
        {
            // Forward and sideways forces are rotated only by local yaw, so they stay horizontal.
            Rg.AddForce(Quaternion.AngleAxis(transform.localEulerAngles.y, Vector3.up) *Vector3.forward * forwardAndBackForce);
        }

        if(Math.Abs(lrForce) > 0.01f)
        {
            Rg.AddForce(Quaternion.AngleAxis(transform.localEulerAngles.y, Vector3.up) * Vector3.right * lrForce);
        }

        if(Math.Abs(AngularSpeed) > 0.01f)
        {
           
            // The torque scales with Time.deltaTime times 30. Y rotation is unfrozen only while
            // AngularSpeed is non-zero and is frozen again when it returns to zero.
            Rg.AddTorque(transform.up * Time.deltaTime * AngularSpeed * 30);
            Rg.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        }
        else
        {
            Rg.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        }

        // Runs after the forces have been applied in each physics step.
        if(m_UavRefreshCb != null)
        {
            m_UavRefreshCb();
        }   
    }

    /// <summary>
    /// Returns the position relative to scoreGroupTr in tenths of a unit, truncated toward zero.
    /// For example, (1.26, -0.34, 0) gives {12, -3, 0}.
    /// </summary>
    public int[] GetUavPos(Transform scoreGroupTr)
    {
        Vector3 pos = scoreGroupTr.InverseTransformPoint(transform.position);

        return new int[3] {(int)(pos.x * 10) ,(int)(pos.y * 10),(int)(pos.z * 10) };
    }

    public void SetUavCallBack(Action cb)
    {
        m_UavRefreshCb = cb;
    }

    public void SetCarCameraTex(Texture tex)
    {
        // A texture that is not a RenderTexture casts to null, and the camera then renders to the
        // screen.
        LightingCamera.targetTexture = tex as RenderTexture;
        LightingCamera.enabled = true;
    }

    /// <summary>
    /// Creates the texture on the first call only. Later calls return the same texture and ignore
    /// w, h and d.
    /// </summary>
    public Texture LightCameraTex(int w = 256, int h = 256, int d = 24)
    {
        if(m_RenderTex == null)
        {
            m_RenderTex = new RenderTexture(w, h, d, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
        }
        return m_RenderTex;
    }

    /// <summary>
    /// Frees the texture so the next LightCameraTex call creates a new one, and disables the
    /// camera.
    /// </summary>
    public void ReleaseCameraTex()
    {
        if(m_RenderTex != null)
        {
            m_RenderTex.Release();
            Destroy(m_RenderTex);
            m_RenderTex = null;
        }

        LightingCamera.enabled = false;
    }

    /// <summary>
    /// The counter text sits under the canvas, not under the drone, so it is destroyed here
    /// explicitly.
    /// </summary>
    void OnDestroy()
    {
        ReleaseCameraTex();

        if(LightingNumText != null)
        {
            GameObject.Destroy(LightingNumText.gameObject);
            LightingNumText = null;
        }
    }
}
