/*
 * Draws an aiming laser when the left mouse button is pressed. A ray from MainCamera through the
 * cursor is cast up to 800 units against the named layer. On a hit, a solid two-point line runs
 * from StartTr to the hit point, with a zigzag helper line along it. Releasing the button hides
 * and empties both lines. The line is set once per press, so it does not follow the cursor while
 * the button is held.
 */
using UnityEngine;
public class LaserController : MonoBehaviour
{
    /// <summary>
    /// 画线的camera，不关掉小地图camera会画两次
    /// </summary>
    public Camera MainCamera;
    /// <summary>
    /// 画实线，射击线
    /// </summary>
    public LineRenderer LineRenderer;
    /// <summary>
    /// 画虚线 辅助检测线
    /// </summary>
    public LineRenderer LineLightingRender;
    /// <summary>
    /// 线的原点
    /// </summary>
    public Transform StartTr;
    /// <summary>
    /// 线的宽度
    /// </summary>
    public float RayCurrentWidth = 0.1f;
    /// <summary>
    /// 辅助线=>每个线的距离
    /// </summary>
    public float EachEleLightDistance = 0.2f;
    /// <summary>
    /// 辅助线的宽度
    /// </summary>
    public float EleLightOffset = 0.5f;
    void Start()
    {

    }
    void Update()
    {
        //目前小地图跟界面的摄像机都一起画线了
        if (Input.GetMouseButtonDown(0))
        {
            SetLine("model");
        }
        if (Input.GetMouseButtonUp(0))
        {
            HiddenLine();
        }
    }
    /// <summary>
    /// 设置线
    /// </summary>
    /// <param name="rayMask"></param>
    public void SetLine(string rayMask="model")
    {
        StartCheckLine(rayMask);
    }
    /// <summary>
    /// 隐藏射线
    /// </summary>
    public void HiddenLine()
    {
        LineRenderer.enabled=false;
        LineLightingRender.enabled=false;
        LineRenderer.positionCount=0;
        LineLightingRender.positionCount=0;
    }
    /// <summary>
    /// 虚线辅助检测子弹是否射偏
    /// </summary>
    /// <param name="hitPos"></param>
    /// <param name="lineDis"></param>
    public void SetLightingLine(Vector3 hitPos,float lineDis)
    {
        LineLightingRender.enabled=true;
        // One vertex per EachEleLightDistance: a distance of 1.0 with spacing 0.2 gives 5
        // vertices, at 1/5 through 5/5 of the way to hitPos, so the last one sits beside the hit
        // point; a distance below the spacing gives 0 vertices and an empty line.
        var count=(int)(lineDis/EachEleLightDistance);
        LineLightingRender.positionCount=count;
        for (int i = 0; i<count; ++i)
        {
            // Vertices alternate sides along StartTr.right; with the defaults the offset is 0.1 ×
            // 0.5 + 0.5 = 0.55, so even indices sit 0.55 to the left and odd ones 0.55 to the
            // right.
            float offset = RayCurrentWidth * 0.5f+EleLightOffset;
            Vector3 pos = StartTr.position + (hitPos - StartTr.position) * (i + 1) / count;

            float direction = i % 2 == 0 ? -offset : offset;
            Vector3 xoffset = direction * StartTr.right;
            Vector3 vpos = pos + xoffset;
            LineLightingRender.SetPosition(i, vpos);
        }
    }
    /// <summary>
    /// 画射线
    /// </summary>
    /// <param name="rayMask"></param>
    /// <returns></returns>
    bool StartCheckLine(string rayMask="model")
    {
        RaycastHit hit;
        Ray ray = MainCamera.ScreenPointToRay(Input.mousePosition);
        int mask = LayerMask.GetMask(rayMask);
        if (Physics.Raycast(ray, out hit, 800f, mask))
        {
            // 设置激光起始位置
            LineRenderer.positionCount=2;
            LineRenderer.SetWidth(RayCurrentWidth, RayCurrentWidth);
            LineRenderer.enabled=true;
            LineRenderer.SetPosition(0, StartTr.position);
            LineRenderer.SetPosition(1, hit.point);
            var deltaPos = (hit.point - StartTr.position);
            SetLightingLine(hit.point,deltaPos.magnitude);
            return true;
        }
        // Without a hit, both lines keep whatever they showed before.
        return false;
    }
}
