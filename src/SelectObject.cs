/*
 * Lets the player click an object to pick it up, drag it across the ground under the mouse, turn
 * or raise it with the arrow keys, and pass it to a delete callback with the Delete key. Init must
 * run before the first click, because Select needs the camera and the layer name it supplies. Each
 * mouse release toggles selection: Update calls Select when nothing is held and drops the object
 * otherwise. While the object is held, MoveSelect runs every frame before the keys are read.
 */
using UnityEngine;
using System;
public class SelectObject : MonoBehaviour {
    bool m_Selected;
    Camera m_MainCamera;
    Action<GameObject> m_DelAction;
    /// <summary>
    /// Shared by every instance. At 1 the object turns 10 degrees per second and moves 1 unit per
    /// second vertically.
    /// </summary>
    public static float Speed = 1;
    string layerMask = "obstacle";
    void Start() {
    }

    /// <summary>
    /// Stores the ray camera, the layer name that selection rays may hit, and the callback that
    /// receives this GameObject when Delete is pressed.
    /// </summary>
    public void Init(Camera ca,string layer,Action<GameObject> delAction) {
        m_MainCamera = ca;
        layerMask = layer;
        m_DelAction = delAction;
    }

    void Update() {
        // A release while holding the object drops it, and the next release tries to select it
        // again.
        if(Input.GetMouseButtonUp(0)) {
            if(!m_Selected) {
                Select();
            }
            else {
                m_Selected = false;
            }
        }

        if(m_Selected) {

            MoveSelect(Input.mousePosition);

            if(Input.GetKey(KeyCode.LeftArrow)) {
                transform.Rotate(-Vector3.up * Time.deltaTime * 10 * Speed);
            }
            if(Input.GetKey(KeyCode.RightArrow)) {
                transform.Rotate(Vector3.up * Time.deltaTime * 10 * Speed);
            }

            if(Input.GetKey(KeyCode.UpArrow)) {
                transform.Translate(Vector3.up * Time.deltaTime * Speed);
            }
            if(Input.GetKey(KeyCode.DownArrow)) {
                transform.Translate(Vector3.down * Time.deltaTime * Speed);
            }
            //删除
            if(Input.GetKey(KeyCode.Delete)) {
                // If no callback was set, Delete does nothing.
                if(m_DelAction != null && gameObject!=null) {
                    m_DelAction(gameObject);
                }
            }
        }
    }


    RaycastHit carHit;
    Vector3 m_CarStartPos;
    void Select() {
        if(m_MainCamera == null) {
            Debug.LogError("没有设置 射线 camera");
            return;
        }

        if(m_Selected) {
            return;
        }
        Ray ray = m_MainCamera.ScreenPointToRay(Input.mousePosition);
        // Hits only colliders on the Init layer within 500 units. A hit on another object of that
        // layer does not select this one.
        bool isCollider = Physics.Raycast(ray, out carHit, 500, LayerMask.GetMask(layerMask));
        if(isCollider && carHit.transform == transform) {
            m_Selected = true;
        }

        if(m_Selected) {
            if(PltManager.IsValid() && PltManager.I.IsRun) {
                m_Selected = false;
                return;
            }

            DragRouteAround.I.TargetTr = transform;
            m_CarStartPos = Input.mousePosition;

            ResetPos();
        }
        Debug.DrawLine(ray.origin, ray.GetPoint(500), Color.green);
    }

    public void ResetPos() {
    }

    RaycastHit trackHit;
    float m_lastHitPosY;
    void MoveSelect(Vector3 mpos) {
        if(m_Selected) {
            Vector3 screenPos = m_MainCamera.ScreenToViewportPoint(Input.mousePosition);
            Vector3 carScreenPos = m_MainCamera.WorldToViewportPoint(transform.position);
            // Keeps the object's current viewport depth, so the converted point lies under the
            // mouse at the object's distance from the camera.
            Vector3 targetPosition = new Vector3(screenPos.x, screenPos.y, carScreenPos.z);
            targetPosition = m_MainCamera.ViewportToWorldPoint(targetPosition);
            // Only X and Z follow the mouse. Height stays here and is changed only by the raycast
            // below.
            transform.position = new Vector3(targetPosition.x, transform.position.y, targetPosition.z);

            Ray ray = m_MainCamera.ScreenPointToRay(Input.mousePosition);
            bool isCollider = Physics.Raycast(ray, out trackHit, 800, LayerMask.GetMask("checktrack") | LayerMask.GetMask("wall"));
            if(isCollider) {
                // Height snaps only when the surface differs by more than 0.1 from the last
                // snapped height. For example, with last 2.0 a hit at 2.05 is ignored and a hit at
                // 2.3 moves the object to 2.3.
                if(Mathf.Abs(m_lastHitPosY - trackHit.point.y) > 0.1f) {
                    transform.position = new Vector3(targetPosition.x, trackHit.point.y, targetPosition.z);
                    m_lastHitPosY = trackHit.point.y;
                }
            }
        }
    }
}
