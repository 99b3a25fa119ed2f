/*
 * Orbits, pans and zooms a camera rig around a target with the mouse: right-drag rotates RouteTr
 * around TargetTr, middle-drag translates RouteTr, and the scroll wheel changes the camera's field
 * of view. Update reads the buttons, records the mouse start position, sets flags and swaps cursor
 * textures. LateUpdate then uses those flags once per frame and clears them, so motion happens
 * only on frames where Update set them again. Right and middle drags share m_StartPos. StopAroud
 * halts both methods.
 */
using UnityEngine;

public class DragRouteAround : SingletonMono<DragRouteAround>
{
    public Texture2D CommonCursorTex;
    public Texture2D RightCursorTex;
    public Texture2D MoveCursorTex;
    public Camera Camera;
    public Transform RouteTr;
    public Transform TargetTr;
    public Vector3 TargetPos;
    public Transform PreTargetTr;
    public bool StopAroud = false;
    public float RouteSpeed = 5.0f;
    public float ScaleSpeed = 1f;
    public float MoveSpeed = 50f;

    private bool isPress = false;
    private bool isWheelPress = false;
    private bool isDrag = false;
    private bool isMove = false;
    private Vector3 m_StartPos = Vector3.zero;
    RaycastHit _gHit;
    float MinRotValue = 10f;
    float MaxRotValue = 85f;
    bool RotRightLock;
    void Start()
    {
        // Copies the default cursor texture into the embedded browser's static field.
        ZenFulcrum.EmbeddedBrowser.Browser.CommonCursorTex = DragRouteAround.I.CommonCursorTex;
        Camera.transform.localPosition = new Vector3(0f, 27f, -30f);
        Camera.transform.eulerAngles = new Vector3(45f, 0, 0);
        Cursor.SetCursor(CommonCursorTex, Vector2.zero, CursorMode.ForceSoftware);
    }
    void Update()
    {
        if (StopAroud)
        {
            return;
        }
        if (Input.GetMouseButtonDown(2))
        {
            isWheelPress = true;
            m_StartPos = Input.mousePosition;
        }
        // Set again every frame while the button is held, because LateUpdate clears it after each
        // pan step.
        if (Input.GetMouseButton(2) && isWheelPress)
        {
            isMove = true;
            Cursor.SetCursor(MoveCursorTex, Vector2.zero, CursorMode.ForceSoftware);
        }
        if (Input.GetMouseButtonUp(2))
        {
            isWheelPress = false;
            Cursor.SetCursor(CommonCursorTex, Vector2.zero, CursorMode.ForceSoftware);
        }
        if (Input.GetMouseButtonDown(1))
        {
            isPress = true;
            m_StartPos = Input.mousePosition;
            Cursor.SetCursor(RightCursorTex, Vector2.zero, CursorMode.ForceSoftware);
        }
        if (Input.GetMouseButton(1) && isPress)
        {
            isDrag = true;
        }
        if (Input.GetMouseButtonUp(1))
        {
            Cursor.SetCursor(CommonCursorTex, Vector2.zero, CursorMode.ForceSoftware);
        }
        // The limit is checked before the step, so the field of view can pass it once, for example
        // 130 plus a ScaleSpeed of 1 gives 131.
        if (Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            if (Camera.fieldOfView > 130f)
            {
                return;
            }
            Camera.fieldOfView += ScaleSpeed;
        }
        if (Input.GetAxis("Mouse ScrollWheel") > 0)
        {
            // Same as the limit above, so 5 can drop to 4 before zooming in stops.
            if (Camera.fieldOfView < 5f) return;
            Camera.fieldOfView -= ScaleSpeed;
        }
    }
    /// <summary>
    /// A null image falls back to CommonCursorTex, and the integer is cast directly to CursorMode.
    /// </summary>
    public void SetMouseCursor(Texture2D img, Vector2 pos, int mode)
    {
        if (img == null)
        {
            img = CommonCursorTex;
        }
        Cursor.SetCursor(img, pos, (CursorMode)mode);
    }

    void LateUpdate()
    {
        if (StopAroud)
        {
            return;
        }
        if (TargetTr == null || RouteTr == null)
        {
            return;
        }
        if (Input.GetMouseButton(1) && isPress && isDrag)
        {
            // Only the direction of the drag is used after normalizing, so a slow drag rotates as
            // fast as a quick one; dragging right and up equally gives x and y of about 0.707.
            Vector3 forward = Input.mousePosition - m_StartPos;
            if (Vector3.Distance(Input.mousePosition, m_StartPos) > 0)
            {
                forward = forward.normalized;
                RouteTr.RotateAround(TargetTr.position, TargetTr.up, RouteSpeed * Time.deltaTime * forward.x);
                // Pitch outside the open range from 10 to 85 degrees locks vertical rotation;
                // localEulerAngles.x runs from 0 to 360.
                if (RouteTr.localEulerAngles.x > MinRotValue && RouteTr.localEulerAngles.x < MaxRotValue)
                {
                    RotRightLock = false;
                }
                else
                {
                    RotRightLock = true;
                }
                // Dragging upward gives a negative angle.
                float Dis = -RouteSpeed * Time.deltaTime * forward.y;
                // When locked, vertical rotation is still allowed if it moves the pitch back
                // toward the range: negative above 85, positive below 10.
                if (!RotRightLock || (RouteTr.localEulerAngles.x > MaxRotValue && Dis < 0 || RouteTr.localEulerAngles.x < MinRotValue && Dis > 0))
                {
                    RouteTr.RotateAround(TargetTr.position, RouteTr.right, Dis);
                }
            }
            // Resetting the start position makes the next frame's delta incremental rather than
            // measured from the first press.
            m_StartPos = Input.mousePosition;
            isDrag = false;
        }
        else
        {
            RotRightLock = false;
        }
        if (Input.GetMouseButton(2) && isMove && isWheelPress)
        {
            Vector3 forward = Input.mousePosition - m_StartPos;
            if (Vector3.Distance(Input.mousePosition, m_StartPos) > 0)
            {
                forward = forward.normalized;
                // The signs are inverted, so moving the mouse right shifts RouteTr along its local
                // left and moving it up shifts it down.
                RouteTr.Translate(Vector3.left * forward.x * Time.deltaTime * MoveSpeed);
                RouteTr.Translate(Vector3.down * forward.y * Time.deltaTime * MoveSpeed);
            }
            m_StartPos = Input.mousePosition;
            isMove = false;
        }
    }
}
