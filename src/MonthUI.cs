using UnityEngine;

using UnityEngine.EventSystems;

/// <summary>
/// Three-row month wheel beside YearUI; t2 is the chosen month, t1 and t3 its neighbours, wrapping
/// from 12 to 1.
/// </summary>
public class MonthUI : DateBaseUI, IDragHandler, IBeginDragHandler
{
    public static MonthUI instance;
    private void Awake()
    {
        t1 = 1;
        t2 = 2;
        t3 = 3;

        instance = this;
    }

    public int touchinterval = 10;
    private Color mohu = new Color32(1, 1, 1, 125);
    private Color black = new Color32(1, 1, 1, 255);
    void Start()
    {
        text1.color = mohu;
        text2.color = black;
        text3.color = mohu;
        ShowMonthNum();
    }

    /// <summary>
    /// 开始拖动
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        first = Input.mousePosition;
    }
    /// <summary>
    /// 拖动
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        second = Input.mousePosition;
        // Each drag event moves at most one month; a downward drag lowers it.
        if (first.y - second.y >= touchinterval)
        {
            t2 = t2 == 1 ? 12 : t2 - 1;
        }
        if (second.y - first.y >= touchinterval)
        {
            t2 = t2 % 12 + 1;
        }
        ShowMonthNum();
        // The day wheel follows the new month's length.
        DayUI.instance.ShowDayNum();

        if (DateAction != null)
        {
            DateAction($"{YearUI.instance.t2}-{instance.t2}-{DayUI.instance.t2}", Util.GetAge(YearUI.instance.t2, instance.t2, DayUI.instance.t2).ToString());
        }
    }

    private void Update()
    {
        // Every 60 frames the drag origin catches up, so a long drag keeps stepping.
        if (Time.frameCount % 60 == 0)
        {
            first = second;
        }
    }

    /// <summary>
    /// 显示月数
    /// </summary>
    private void ShowMonthNum()
    {
        t1 = t2 == 1 ? 12 : t2 - 1;
        t3 = t2 % 12 + 1;
        text1.text = t1.ToString();
        text2.text = t2.ToString();
        text3.text = t3.ToString();
    }
}
