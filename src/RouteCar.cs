/*
 * Drives a wheeled model with WheelCollider torque and, while WaterCheck reports water, with
 * propeller forces and torque on its Rigidbody, and reports sensor readings to registered
 * callbacks every frame. Outside code sets power values through the Set/Add methods, FixedUpdate
 * applies them to physics, and Update computes the camera-check values, spins the wheel meshes,
 * fires the callbacks and handles mouse dragging. CarState is shared by all of these: StopCar sets
 * 0 and makes the body kinematic, StartFMoveCar and Resume set 1, and Pause sets 2. Wheel torque
 * is written and meshes spin only in state 1, and a car in state 1 cannot be picked up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class RouteCar : MonoBehaviour
{
    public WheelCollider LeftWheelCollider;
    public WheelCollider RightWheelCollider;
    public WheelCollider C_LeftWheelCollider;
    public WheelCollider C_RightWheelCollider;
    public AICameraCheck LeftCCheck;
    public WaterCheck WaterCheck;
    public AICameraCheck RightCCheck;
    public GameObject AICheckLine;
    public GrayCheck[] GrayCheckArry;
    public ForwardCheck[] ForwardCheckArry;

    public Transform[] L_MeshTrs;
    public Transform[] R_MeshTrs;

    public Camera CarCamera;

    private int m_CarState;

    private Rigidbody m_Rd;
    /// <summary>
    /// Scaled readings filled by CalcAICamera. Left and right run from 0 to m_MaxScaleInt, and
    /// m_Center is their difference, so it can be negative.
    /// </summary>
    private int m_Left;
    private int m_Right;
    private int m_Center;
    private RenderTexture m_RenderTex;
    public Rigidbody NowRg
    {
        get
        {
            return m_Rd;
        }
    }

    /// <summary>
    /// Propeller values are percentages of MaxPropellerForce; FixedUpdate divides them by 100.
    /// </summary>
    private float m_LeftNowPower;
    private float m_RightNowPower;
    private float m_PropellerForwardPower;
    private float m_PropellerBackPower;
    private float m_PropellerUpPower;
    private float m_PropellerDownPower;
    private float m_PropellerAnglePower;
    private float m_BuoyancyPower;
    private Camera m_MainCamera;
    private Camera m_UICamera;

    /// <summary>
    /// Each of these is invoked once per Update while it is set, with a freshly built or reused int
    /// array.
    /// </summary>
    private Action<int[]> m_AICallBack;
    private Action<int[]> m_GrayCallBack;
    private Action<int[]> m_WaterCallBack;
    private Action<int[]> m_LRCallBack;

    private bool m_SelectCar;
    private bool m_IsRunning;


    /// <summary>
    /// Score callback; ReceiveScore forwards everything except the description.
    /// </summary>
    private Action<int, string, bool, int> m_ReceiveScoreCallBack;
    private Action<int> m_SelectModelCallBack;
    private Action<string> m_sendMsgCallBack;
    public Transform[] AnchorTrs;//装配锚点
    public MechArmController MechArmController;
    public HeadstockController HeadstockController;
    public GunController GunController;
    public UAVController UavController;

    public PropellerController PropellerController;

    public Transform scoreTr;
    public Transform UpAndDownPowerPointTr;
    public GameObject HotTip;
    /// <summary>
    /// Overwritten in Awake with twice the body's weight. For example, mass 2 with gravity -9.81
    /// gives 39.24, so a power of 100 pushes with twice the weight.
    /// </summary>
    public float MaxPropellerForce;

    private Coroutine _ShowTipCu;

    public float FDis = 5f;
    public float GDis = 5f;
    public float RouteSpeed = 20f;
    public float UpOrDownSpeed = 5f;
    /// <summary>
    /// Recomputed on every CalcAICamera call as the sum of the two check distances.
    /// </summary>
    private float m_CheckLength = 2.68f;
    private int m_MaxScaleInt = 127;//铅笔画完路线最大值为 127    
    /// <summary>
    /// Sign applied to the turning torque: 1 or -1.
    /// </summary>
    private float m_PropellerAngleDir = 1f;

    /// <summary>
    /// The body starts kinematic and without gravity, so the car stays put until StartFMoveCar. The
    /// log dereferences UpAndDownPowerPointTr, so it must be assigned.
    /// </summary>
    void Awake()
    {
        m_Rd = gameObject.GetComponent<Rigidbody>();
        m_Rd.useGravity = false;
        m_Rd.isKinematic = true;
        Debug.Log(
            $"m_Rd：{m_Rd.centerOfMass} {transform.position} {UpAndDownPowerPointTr.position} {UpAndDownPowerPointTr.localPosition}");

        // Pushes the inspector distances into each sensor; null array slots are skipped.
        for (int i = 0; i < ForwardCheckArry.Length; i++)
        {
            if (ForwardCheckArry[i] != null)
            {
                ForwardCheckArry[i].Dis = FDis;
            }
        }

        for (int i = 0; i < GrayCheckArry.Length; i++)
        {
            if (GrayCheckArry[i] != null)
            {
                GrayCheckArry[i].Dis = GDis;
            }
        }

        MaxPropellerForce = NowRg.mass * -Physics.gravity.y * 2;
    }

    /// <summary>
    /// Hides the tip and stops any running coroutine before starting a new one, so repeated calls
    /// restart the three-second animation instead of stacking.
    /// </summary>
    public void ShowTip()
    {
        if (HotTip != null)
        {
            HotTip.SetActive(false);
        }
        if (_ShowTipCu != null)
        {
            StopCoroutine(_ShowTipCu);
            _ShowTipCu = null;
        }

        _ShowTipCu = StartCoroutine(_ShowTip());
    }

    /// <summary>
    /// Loops the tip's Animation for three seconds, then stops and hides it. HotTip must carry an
    /// Animation component.
    /// </summary>
    IEnumerator _ShowTip()
    {
        if (HotTip != null)
        {
            HotTip.SetActive(true);
            Animation ani = HotTip.GetComponent<Animation>();
            ani.wrapMode = WrapMode.Loop;
            ani.Play();
            yield return new WaitForSeconds(3);
            ani.Stop();
            HotTip.SetActive(false);
        }
    }

    /// <summary>
    /// True as soon as any WaterCheck flag is set; an empty array gives false.
    /// </summary>
    public bool IsInWater()
    {
        bool[] ary = WaterCheck.InArry;
        for (int i = 0; i < ary.Length; i++)
        {
            if (ary[i])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Hands the body to physics and clears wheel power, buoyancy and brakes. Propeller powers are
    /// left as they are; ClearPropellerPower resets those.
    /// </summary>
    public void StartFMoveCar()
    {
        m_Rd.useGravity = true;
        m_Rd.isKinematic = false;
        m_LeftNowPower = 0;
        m_RightNowPower = 0;
        m_BuoyancyPower = 0;
        LeftWheelCollider.brakeTorque = 0;
        RightWheelCollider.brakeTorque = 0;

        RightWheelCollider.motorTorque = 0;
        LeftWheelCollider.motorTorque = 0;
        m_CarState = 1;
    }

    public void SetScoreTr(Transform tr)
    {
        scoreTr = tr;
    }

    public void SetRdCenter(float x, float y, float z)
    {
        if (m_Rd == null)
        {
            return;
        }

        m_Rd.centerOfMass = new Vector3(x, y, z);
    }

    /// <summary>
    /// Returns to kinematic and keeps only the yaw, so the car sits upright. A brake torque of 10
    /// holds the wheels, and any attached UAV is reset.
    /// </summary>
    public void StopCar()
    {
        m_Rd.useGravity = false;
        m_Rd.isKinematic = true;
        transform.localEulerAngles = new Vector3(0, transform.localEulerAngles.y, 0);
        m_LeftNowPower = 0;
        m_RightNowPower = 0;
        m_BuoyancyPower = 0;
        RightWheelCollider.motorTorque = 0;
        LeftWheelCollider.motorTorque = 0;
        LeftWheelCollider.brakeTorque = 10;
        RightWheelCollider.brakeTorque = 10;
        m_CarState = 0;
        if (UavController != null)
        {
            UavController.ResetUav();
        }
    }

    public int CarState
    {
        get
        {
            return m_CarState;
        }
        set
        {
            m_CarState = value;
        }
    }

    /// <summary>
    /// State 2 stops FixedUpdate from writing wheel torque. Resume does not clear powers, so the
    /// previous values apply again.
    /// </summary>
    public void Pause()
    {
        m_CarState = 2;
        m_Rd.isKinematic = true;
    }

    public void Resume()
    {
        m_CarState = 1;
        m_Rd.isKinematic = false;
    }

    public void SetMechArmCtrl(MechArmController ctrl)
    {
        this.MechArmController = ctrl;
    }

    public void SetHeadstockCtrl(HeadstockController ctrl)
    {
        this.HeadstockController = ctrl;
    }

    public void SetGunCtrl(GunController ctrl)
    {
        this.GunController = ctrl;
    }

    public void SetPropellerCtrl(PropellerController ctrl)
    {
        this.PropellerController = ctrl;
    }


    public void SetUavCtrl(UAVController ctrl)
    {
        UavController = ctrl;
    }

    /// <summary>
    /// Creates one RenderTexture lazily. Later calls return that same texture and ignore new sizes
    /// until ReleaseCameraTex clears it.
    /// </summary>
    public Texture CarCameraTex(int w = 256, int h = 256, int d = 24)
    {
        if (m_RenderTex == null)
        {
            m_RenderTex = new RenderTexture(w, h, d, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
        }

        return m_RenderTex;
    }

    /// <summary>
    /// CarCamera must be assigned, because it is disabled even when no texture exists.
    /// </summary>
    public void ReleaseCameraTex()
    {
        if (m_RenderTex != null)
        {
            m_RenderTex.Release();
            Destroy(m_RenderTex);
            m_RenderTex = null;
        }

        CarCamera.enabled = false;
    }

    /// <summary>
    /// The cast throws for a non-null texture that is not a RenderTexture, so pass the texture from
    /// CarCameraTex.
    /// </summary>
    public void SetCarCameraTex(Texture tex)
    {
        CarCamera.targetTexture = (RenderTexture)tex;
        CarCamera.enabled = true;
    }


    public void SetMainCamera(Camera camera)
    {
        m_MainCamera = camera;
    }

    public void SetUICamera(Camera camera)
    {
        m_UICamera = camera;
    }

    public void SetSelectModelCallBack(Action<int> callback)
    {
        m_SelectModelCallBack = callback;
    }

    public void SetReceiveScore(Action<int, string, bool, int> callback)
    {
        m_ReceiveScoreCallBack = callback;
    }

    public void ReceiveScore(int score, string id, bool isSuccess, int modelIndex, string desc = null)
    {
        if (m_ReceiveScoreCallBack != null)
        {
            m_ReceiveScoreCallBack(score, id, isSuccess, modelIndex);
        }
    }

    public void SetSendMsgCallBack(Action<string> callback)
    {
        m_sendMsgCallBack = callback;
    }

    public void SendMsg(string msg)
    {
        if (m_sendMsgCallBack != null)
        {
            m_sendMsgCallBack(msg);
        }
    }

    /// <summary>
    /// These methods replace the values rather than add to them. FixedUpdate writes them straight
    /// to motorTorque while the state is 1.
    /// </summary>
    public void AddCarPower(float left, float right)
    {
        m_LeftNowPower = left;
        m_RightNowPower = right;
    }

    public void AddCarLeftPower(float power)
    {
        m_LeftNowPower = power;
    }

    public void AddCarRightPower(float power)
    {
        m_RightNowPower = power;
    }

    public void SetCarBuoyancyPower(float power)
    {
        m_BuoyancyPower = power;
    }


    /// <summary>
    /// Order is left, center, right.
    /// </summary>
    public int[] GetAICameraData()
    {
        return new int[] { m_Left, m_Center, m_Right };
    }

    /// <summary>
    /// Position of the water probe relative to scoreGroupTr, multiplied by 10 and truncated, so x =
    /// 1.234 gives 12. Returns -999 for each axis when no probe is in water. Update passes scoreTr,
    /// so scoreTr must be set before a water callback is registered.
    /// </summary>
    public int[] GetCarInWaterPos(Transform scoreGroupTr)
    {
        if (IsInWater())
        {
            Vector3 v = scoreGroupTr.InverseTransformPoint(WaterCheck.transform.position);
            return new int[] { (int)(v.x * 10), (int)(v.y * 10), (int)(v.z * 10) };
        }

        return new int[] { -999, -999, -999 };
    }

    /// <summary>
    /// Reused on every call, so a caller keeping an earlier result sees it overwritten.
    /// </summary>
    private int[] m_GrayData = new int[5];

    /// <summary>
    /// Reads exactly five sensors, so GrayCheckArry needs at least five non-null entries.
    /// </summary>
    public int[] GetGrayData()
    {
        for (int i = 0; i < 5; i++)
        {
            m_GrayData[i] = GrayCheckArry[i].Hit ? 1 : 0;
        }

        return m_GrayData;
    }

    /// <summary>
    /// The last non-null HitName in array order wins; returns null when none hit.
    /// </summary>
    public string GetCameraForward()
    {
        string name = null;
        for (int i = 0; i < ForwardCheckArry.Length; i++)
        {
            if (ForwardCheckArry[i] != null)
            {
                if (ForwardCheckArry[i].HitName != null)
                {
                    name = ForwardCheckArry[i].HitName;
                }

            }

        }
        return name;
    }

    public void SetAICameraCallBack(Action<int[]> cameraCallBack)
    {
        m_AICallBack = cameraCallBack;
    }

    public void SetGrayCallBack(Action<int[]> cameraCallBack)
    {
        m_GrayCallBack = cameraCallBack;
    }

    public void SetLeftAndRightCallBack(Action<int[]> cameraCallBack)
    {
        m_LRCallBack = cameraCallBack;
    }

    public void SetWaterCallBack(Action<int[]> waterCallBack)
    {
        m_WaterCallBack = waterCallBack;
    }

    /// <summary>
    /// Torques are truncated to int.
    /// </summary>
    public int[] GetWheelData()
    {
        return new int[] { (int)LeftWheelCollider.motorTorque, (int)RightWheelCollider.motorTorque };
    }

    /// <summary>
    /// Each side's reading is the other side's share of the total distance, so a side scores higher
    /// the closer its own hit is. For example, left 1 and right 3 give a length of 4, left
    /// floor(127*3/4)=95, right floor(127*1/4)=31, and center 64.
    /// </summary>
    public void CalcAICamera()
    {
        m_CheckLength = RightCCheck.GetDis + LeftCCheck.GetDis;

        // Both distances near zero would divide by a near-zero length, so fixed values are used
        // instead. The center set in this branch is replaced by the final difference.
        if (RightCCheck.GetDis < 0.001f && LeftCCheck.GetDis < 0.001f)
        {
            if (LeftCCheck.Hit && RightCCheck.Hit)
            {
                m_Left = m_MaxScaleInt;
                m_Right = 0;
                m_Center = m_MaxScaleInt;
            }
            else
            {
                m_Left = 0;
                m_Right = 0;
                m_Center = 0;
            }
        }
        else if (LeftCCheck.GetDis < 0.001f && RightCCheck.GetDis > 0.001f)
        {
            m_Left = m_MaxScaleInt;
            m_Right = (int)Mathf.Floor(m_MaxScaleInt * ((m_CheckLength - RightCCheck.GetDis) / m_CheckLength));
        }
        else if (LeftCCheck.GetDis > 0.001f && RightCCheck.GetDis < 0.001f)
        {
            m_Right = m_MaxScaleInt;
            m_Left = (int)Mathf.Floor(m_MaxScaleInt * ((m_CheckLength - LeftCCheck.GetDis) / m_CheckLength));
        }
        else
        {
            m_Right = (int)Mathf.Floor(m_MaxScaleInt * ((m_CheckLength - RightCCheck.GetDis) / m_CheckLength));
            m_Left = (int)Mathf.Floor(m_MaxScaleInt * ((m_CheckLength - LeftCCheck.GetDis) / m_CheckLength));
        }

        // An InHit flag forces that side to full scale, whatever the distance gave.
        if (LeftCCheck.InHit)
        {
            m_Left = m_MaxScaleInt;
        }

        if (RightCCheck.InHit)
        {
            m_Right = m_MaxScaleInt;
        }

        m_Center = m_Left - m_Right;
    }

    /// <summary>
    /// Places the two checks as a mirror pair across the local X axis, below and ahead of the car.
    /// </summary>
    public void SetAICheckDepth(float depthx, float depthy, float depthz)
    {
        LeftCCheck.transform.localPosition = new Vector3(-depthx, -depthy, depthz);
        RightCCheck.transform.localPosition = new Vector3(depthx, -depthy, depthz);
    }

    public bool SelectedCar
    {
        get { return m_SelectCar; }
    }

    /// <summary>
    /// Sensor values and callbacks update every frame, whatever the state.
    /// </summary>
    void Update()
    {
        CalcAICamera();

        if (CarState == 1)
        {
            for (int i = 0; i < L_MeshTrs.Length; i++)
            {
                // rpm/60*360*deltaTime turns revolutions per minute into degrees for this frame.
                // For example, 60 rpm at 0.02 s gives 7.2 degrees, negated about X.
                L_MeshTrs[i].Rotate(new Vector3(-LeftWheelCollider.rpm / 60 * 360 * Time.deltaTime, 0, 0));
            }

            for (int i = 0; i < R_MeshTrs.Length; i++)
            {
                R_MeshTrs[i].Rotate(new Vector3(-RightWheelCollider.rpm / 60 * 360 * Time.deltaTime, 0, 0));
            }
        }

        if (m_LRCallBack != null)
        {
            m_LRCallBack(GetWheelData());
        }

        if (m_AICallBack != null)
        {
            m_AICallBack(GetAICameraData());
        }

        if (m_GrayCallBack != null)
        {
            m_GrayCallBack(GetGrayData());
        }

        if (m_WaterCallBack != null)
        {
            m_WaterCallBack(GetCarInWaterPos(scoreTr));
        }

        // Mouse release toggles dragging: one release tries to pick the car, and the next drops
        // it.
        if (Input.GetMouseButtonUp(0))
        {
            //拖拽小车
            if (!m_SelectCar)
            {
                SelectCar();
            }
            else
            {
                m_SelectCar = false;
            }
        }

        // While dragged, the arrow keys turn the car about Y at RouteSpeed and move it along its
        // local up axis at UpOrDownSpeed.
        if (m_SelectCar)
        {
            MoveSelectCar(Input.mousePosition);
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                transform.Rotate(-Vector3.up * Time.deltaTime * RouteSpeed);
            }

            if (Input.GetKey(KeyCode.RightArrow))
            {
                transform.Rotate(Vector3.up * Time.deltaTime * RouteSpeed);
            }

            if (Input.GetKey(KeyCode.UpArrow))
            {
                transform.Translate(Vector3.up * Time.deltaTime * UpOrDownSpeed);
            }

            if (Input.GetKey(KeyCode.DownArrow))
            {
                transform.Translate(Vector3.down * Time.deltaTime * UpOrDownSpeed);
            }
        }
    }

    private float m_lastHitPosY;

    /// <summary>
    /// Keeps the car's viewport depth so the mouse moves it in a plane, setting X and Z and keeping
    /// Y. It then snaps Y to a hit on the checktrack or wall layers only when the height changes by
    /// more than 0.1, which stops small jitter. m_MainCamera is always set here because SelectCar
    /// checks it first.
    /// </summary>
    private void MoveSelectCar(Vector3 mpos)
    {
        if (m_SelectCar)
        {
            Vector3 nowMousePos = m_MainCamera.ScreenToViewportPoint(Input.mousePosition);
            Vector3 m = m_MainCamera.WorldToViewportPoint(transform.position);
            Vector3 targetPosition = new Vector3(nowMousePos.x, nowMousePos.y, m.z);
            targetPosition = m_MainCamera.ViewportToWorldPoint(targetPosition);
            transform.position = new Vector3(targetPosition.x, transform.position.y, targetPosition.z);

            Ray ray = m_MainCamera.ScreenPointToRay(Input.mousePosition);
            bool haveHit = Physics.Raycast(ray, out trackHit, 800, LayerMask.GetMask("checktrack") | LayerMask.GetMask("wall"));
            if (haveHit)
            {
                if (Mathf.Abs(m_lastHitPosY - trackHit.point.y) > 0.1f)
                {
                    transform.position = new Vector3(targetPosition.x, trackHit.point.y, targetPosition.z);
                    m_lastHitPosY = trackHit.point.y;
                }
            }
        }
    }

    RaycastHit carHit;
    RaycastHit trackHit;

    private Vector3 m_CarStartPos;

    /// <summary>
    /// Refuses while a UAV is selected, while the car is running, or when it is already selected.
    /// The ray is limited to the car layer and must hit this transform, so clicking another car
    /// does not pick this one.
    /// </summary>
    private void SelectCar()
    {
        if (m_MainCamera == null)
        {
            Debug.LogError("没有设置 射线 camera");
            return;
        }

        if (UavController != null && UavController.SelectedUav)
        {
            return;
        }

        if (CarState == 1)
        {
            return;
        }

        if (m_SelectCar)
        {
            return;
        }

        Ray ray = m_MainCamera.ScreenPointToRay(Input.mousePosition);
        bool haveHit = Physics.Raycast(ray, out carHit, 500, LayerMask.GetMask("car"));
        if (haveHit && carHit.transform == transform)
        {
            m_SelectCar = true;
        }

        if (m_SelectCar)
        {
            // While PltManager reports IsRun, the callback receives 0 and the pick is cancelled.
            if (PltManager.IsValid() && PltManager.I.IsRun)
            {
                if (m_SelectModelCallBack != null)
                {
                    m_SelectModelCallBack(0);
                }

                m_SelectCar = false;
                return;
            }

            DragRouteAround.I.TargetTr = transform;
            m_CarStartPos = Input.mousePosition;
            // StopCar makes the body kinematic, so physics does not fight the position that
            // MoveSelectCar sets each frame.
            StopCar();
            if (m_SelectModelCallBack != null)
            {
                m_SelectModelCallBack(1);
            }
        }

        Debug.DrawLine(ray.origin, ray.GetPoint(500), Color.green, 0);
    }

    /// <summary>
    /// Also resets the turning sign to positive.
    /// </summary>
    public void ClearPropellerPower()
    {
        m_PropellerUpPower = 0;
        m_PropellerDownPower = 0;
        m_PropellerForwardPower = 0;
        m_PropellerBackPower = 0;

        m_PropellerAnglePower = 0;
        m_PropellerAngleDir = 1;
    }

    /// <summary>
    /// Each axis pair is exclusive: setting up clears down and forward clears back, while the other
    /// axis keeps its value. Ceiling means any positive power, such as 0.2, reaches the animation
    /// as at least 1. An unknown dir changes no power but still refreshes the animation.
    /// </summary>
    public void SetPropellerPower(int dir, float power)
    {
        switch (dir)
        {
            case 0:
                m_PropellerUpPower = power;
                m_PropellerDownPower = 0f;
                UDDir = dir;
                UDPower = (int)Math.Ceiling(power);
                break;
            case 1:
                m_PropellerUpPower = 0f;
                m_PropellerDownPower = power;
                UDDir = dir;
                UDPower = (int)Math.Ceiling(power);
                break;
            case 2:
                m_PropellerBackPower = 0f;
                m_PropellerForwardPower = power;
                FbDir = dir;
                FbPower = (int)Math.Ceiling(power);
                break;
            case 3:
                m_PropellerForwardPower = 0f;
                m_PropellerBackPower = power;
                FbDir = dir;
                FbPower = (int)Math.Ceiling(power);
                break;
        }

        if (PropellerController != null)
        {
            PropellerController.ChangeForceAni(UDDir, UDPower, FbDir, FbPower);
        }
    }

    /// <summary>
    /// dir 0 gives +1 and dir 1 gives -1; any other dir keeps the previous sign, but the power is
    /// always stored.
    /// </summary>
    public void SetPropellerRoutePower(int dir, float power)
    {
        switch (dir)
        {
            case 0:
                m_PropellerAngleDir = 1;
                break;
            case 1:
                m_PropellerAngleDir = -1;
                break;
        }

        m_PropellerAnglePower = power;
        Debug.Log($"m_PropellerAngleDir :{m_PropellerAngleDir} {m_PropellerAnglePower}");
    }

    /// <summary>
    /// Last values sent to ChangeForceAni. They are kept between calls so that changing one axis
    /// keeps the other's part of the angle.
    /// </summary>
    int UDPower = 0;
    int UDDir = 0;
    int FbPower = 0;
    int FbDir = 0;

    /// <summary>
    /// In water the drag rises to 5 and the angular drag to 8; out of water they fall to 0 and 2,
    /// and no propeller force applies. Powers are percentages, so 50 gives half of
    /// MaxPropellerForce along the car's own axes, and values under 0.01 are skipped.
    /// </summary>
    void FixedUpdate()
    {
        if (IsInWater())
        {
            NowRg.drag = 5;
            NowRg.angularDrag = 8;

            if (Mathf.Abs(m_PropellerForwardPower) > 0.01f)
            {
                NowRg.AddForce((m_PropellerForwardPower / 100.0f) * MaxPropellerForce * transform.forward);
            }

            if (Mathf.Abs(m_PropellerBackPower) > 0.01f)
            {
                NowRg.AddForce((m_PropellerBackPower / 100.0f) * MaxPropellerForce * -transform.forward);
            }

            if (Mathf.Abs(m_PropellerDownPower) > 0.01f)
            {
                NowRg.AddForce((m_PropellerDownPower / 100.0f) * MaxPropellerForce * -transform.up);
            }

            if (Mathf.Abs(m_PropellerUpPower) > 0.01f)
            {
                NowRg.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
                NowRg.AddForce((m_PropellerUpPower / 100.0f) * MaxPropellerForce * transform.up);
                NowRg.constraints = RigidbodyConstraints.None;
            }

            if (Mathf.Abs(m_PropellerAnglePower) > 0.01f)
            {
                // Torque about the car's up axis, scaled like the forces and signed by
                // m_PropellerAngleDir.
                NowRg.AddTorque((m_PropellerAnglePower / 100.0f) * MaxPropellerForce * transform.up * m_PropellerAngleDir);
            }

            if (m_BuoyancyPower > 0)
            {

            }
        }
        else
        {
            NowRg.drag = 0;
            NowRg.angularDrag = 2;
        }

        if (CarState == 1)
        {
            // With both wheel powers near zero, angular velocity is zeroed on every step, so the
            // car stops turning instead of coasting.
            if (Mathf.Abs(m_LeftNowPower) < 0.01f && Mathf.Abs(m_RightNowPower) < 0.01f)
            {
                NowRg.angularVelocity = Vector3.zero;
            }

            LeftWheelCollider.motorTorque = m_LeftNowPower;
            RightWheelCollider.motorTorque = m_RightNowPower;
        }
    }

    /// <summary>
    /// Stops the tip coroutine and hides the tip, and destroys the render texture.
    /// </summary>
    private void OnDestroy()
    {
        if (_ShowTipCu != null)
        {
            StopCoroutine(_ShowTipCu);
            _ShowTipCu = null;
        }

        if (HotTip != null)
        {
            HotTip.SetActive(false);
        }
        Destroy(m_RenderTex);
    }
}
