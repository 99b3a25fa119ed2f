/*
 * A circular UI slider that maps a handle angle between 10 and 250 degrees to a value from 0 to
 * RealMaxValue. A coroutine started on pointer enter tracks dragging, moves the handle and fill
 * image, and reports the live value through degreeCallback. The plus and minus buttons step the
 * value, and repeat every 0.1 s while held, through the shared DelayTimeexeManager. SetRealValue
 * converts a value back to an angle and uses the same drawing code. Pointer release reports the
 * final value through exitCallback.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UGUIArcSlider : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler
{
    // Handle used for tracking mouse position
    public RectTransform handleButtonRtr;
    // Image that fills according to the angle (used for mask)
    public Image filledImage;
    public Image baseCircle;
    private float circleRadius;
    /// <summary>
    /// 如果手按压状态下滑出滑块控制区，该值表示手指的按压状态，true表示按压状态，否则松开状态
    /// </summary>
    private bool isPointerDown;

    public SButtonUGUI subSbut;
    public SButtonUGUI plusSbut;
    public SButtonUGUI delSbut;
    //adjust it to delete anomalities(e.g. adjust to 0 in the middle of the handle )
    private float ignoreInTouchRadiusHandleOffset = 24f;

    private float firstAngle = 10;
    private float secondAngle = 250;

    private float tempAngle = 30;
    private float nowrealvalue;
    public float RealMaxValue = 240;
    float valuestep = 1;

    private float rate = 1;

    Action<float> degreeCallback;
    Action<float> exitCallback;
    Action delCallback;

    GraphicRaycaster ray;

    void Awake()
    {
        // Only pixels that are at least half opaque count as hits, so the transparent parts of the
        // ring image ignore the pointer.
        baseCircle.alphaHitTestMinimumThreshold = 0.5f;
        // 250 / 360 ≈ 0.694 is the fill amount at the top of the range, and dividing by it turns a
        // fill amount back into a fraction of the arc.
        rate = (secondAngle / 360);
        ray = GetComponentInParent<GraphicRaycaster>();
        // The radius is read from where the handle sits at startup, so the handle must start on
        // the ring.
        circleRadius = Mathf.Sqrt(Mathf.Pow(handleButtonRtr.localPosition.x, 2) + Mathf.Pow(handleButtonRtr.localPosition.y, 2));
        // Turns the 24-unit offset into an absolute inner radius. With a radius of 100, pointers
        // closer than 76 to the centre are ignored.
        ignoreInTouchRadiusHandleOffset = circleRadius - ignoreInTouchRadiusHandleOffset;

        subSbut.SetClick(Subclick);
        plusSbut.SetClick(PlusClick);

        subSbut.SetPress(SubPress);
        plusSbut.SetPress(PlusPress);
        delSbut.SetClick(DelClick);
    }

    public void InitSlider(float maxvalue,float valuestep)
    {
        RealMaxValue = maxvalue;
        this.valuestep = valuestep;
    }

    public void SetCallBack(Action<float> callback, Action delCallback, Action<float> fcallback)
    {
        degreeCallback = callback;
        this.delCallback = delCallback;
        exitCallback = fcallback;
    }

    public void DelClick(GameObject go)
    {
        delCallback?.Invoke();
    }

    void Subclick(GameObject go)
    {
        nowrealvalue -= valuestep;
        NormValue();
    }

    void PlusClick(GameObject go)
    {
        nowrealvalue += valuestep;
        NormValue();
    }

    void SubPress(GameObject go, bool press)
    {
        // While the button is held, each scheduled call steps once and schedules the next call 0.1
        // s later. The chain ends when the manager is cleared, on release or on pointer exit.
        if (press) SingletonMono<DelayTimeexeManager>.I.Add(new DelayFunStruct(0.1f, () => { Subclick(go); SubPress(null, press); }));
        else
        {
            SingletonMono<DelayTimeexeManager>.I.Clear();
        }
    }

    void PlusPress(GameObject go, bool press)
    {
        if (press) SingletonMono<DelayTimeexeManager>.I.Add(new DelayFunStruct(0.1f, () => { PlusClick(go); PlusPress(null, press); }));
        else
        {
            SingletonMono<DelayTimeexeManager>.I.Clear();
        }
    }

    void NormValue()
    {
        // Clamps the value to 0..RealMaxValue before redrawing, so repeated steps stop at either
        // end.
        if (nowrealvalue < 0)
        {
            nowrealvalue = 0;
        }
        else if (nowrealvalue > RealMaxValue)
        {
            nowrealvalue = RealMaxValue;
        }
        SetRealValue(nowrealvalue);
    }
    /// <summary>
    /// Sets the value of the slider and updates transform of the handle and image
    /// </summary>
    /// <param name="angle">The angle of the handle in degrees</param>
    void Set(float angle)
    {
        // Set the position of the button in a circle            
        handleButtonRtr.localPosition = new Vector3(
            Mathf.Cos((-angle / Mathf.Rad2Deg) + 141.37167f) * circleRadius,
            Mathf.Sin((-angle / Mathf.Rad2Deg) + 141.37167f) * circleRadius
            );

        var nowanglesub = angle - firstAngle;
        var middleprecent = nowanglesub / (secondAngle - firstAngle);

        // The fill covers only the 250-degree arc: angle 10 gives 0 and angle 250 gives about
        // 0.694.
        filledImage.fillAmount = (middleprecent * secondAngle) / 360f;
    }

    public void SetRealValue(float value)
    {
        nowrealvalue = value;
        float realPrecent = value / RealMaxValue;
        // With RealMaxValue 240, a value of 120 gives 0.5 * 240 + 10 = 130 degrees.
        var ratio = realPrecent * (secondAngle - firstAngle) + firstAngle;

        Set(ratio);
        exitCallback?.Invoke(nowrealvalue);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        StopCoroutine("TrackPointer");
        // Restarting by name keeps a single tracking loop. Pointer exit does not stop it, so a
        // drag that leaves the control keeps updating while isPointerDown stays true.
        StartCoroutine("TrackPointer");
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        SingletonMono<DelayTimeexeManager>.I.Clear();
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        isPointerDown = true;
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        isPointerDown = false;
        exitCallback?.Invoke(nowrealvalue);
    }
    /// <summary>
    /// Tracking the angle from the mouse and the center + changing the length of the button if needed.
    /// </summary>
    /// <returns>IEnumerator</returns>
    IEnumerator TrackPointer()
    {
        // Without a GraphicRaycaster in a parent, the coroutine ends at once and dragging does
        // nothing.
        if (ray != null)
        {
            while (Application.isPlaying)
            {
                if (isPointerDown)
                {
                    Vector2 normPoint;
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform as RectTransform, Input.mousePosition, ray.eventCamera, out normPoint);
                    // X is mirrored before the angle is measured, which matches the negated angle
                    // used to place the handle.
                    normPoint.x = -normPoint.x;
                    var length = Mathf.Sqrt((normPoint.x * normPoint.x) + (normPoint.y * normPoint.y));

                    if (length > ignoreInTouchRadiusHandleOffset)
                    {
                        // Calculate the angle
                        float angle = Mathf.Atan2(normPoint.y, normPoint.x) * Mathf.Rad2Deg;
                        // Atan2 returns -180..180. This maps the result to 0..360 before it is
                        // clamped to the arc.
                        if (angle < 0.0f) angle = 360.0f + angle;
                        if (angle < firstAngle) angle = firstAngle;
                        if (angle > secondAngle) angle = secondAngle;
                        //平滑
                        angle = (tempAngle + angle) / 2;
                        tempAngle = angle;

                        // Set the position of the button in a circle            
                        handleButtonRtr.localPosition = new Vector3(
                            Mathf.Cos((-angle / Mathf.Rad2Deg) + 141.37167f) * circleRadius,
                            Mathf.Sin((-angle / Mathf.Rad2Deg) + 141.37167f) * circleRadius
                            );

                        var nowanglesub = angle - firstAngle;
                        var middleprecent = nowanglesub / (secondAngle - firstAngle);

                        filledImage.fillAmount = (middleprecent * secondAngle) / 360f;

                        // Dividing by rate undoes the 250/360 scale, so the value equals
                        // RealMaxValue times the fraction of the arc. With max 240, angle 130
                        // gives 0.347 / 0.694 * 240 = 120.
                        float realvalue = RealMaxValue * filledImage.fillAmount / rate;
                        nowrealvalue = realvalue;

                        // The value here is not rounded to valuestep, and exitCallback waits until
                        // pointer up.
                        degreeCallback?.Invoke(realvalue);
                    }
                }
                // Waits one frame before sampling the pointer again.
                yield return 0;
            }
        }
    }
}
