/*
 * Boots the app: Awake selects a quality level, and Start attaches and initialises the manager
 * components. It then preloads resources, and only when that preload completes does it build the
 * editor UI from a loaded prefab. InitUI relies on the ResourcesManager that Start added and
 * initialised first.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using zFrame.UI;

public class AdminApp : MonoBehaviour
{
    public DragRouteAround DragRouteAround;
    public Transform ModelRootTr;

    void Awake()
    {
        // names.Length - 1 is the highest quality index; with 6 configured levels this selects
        // index 5.
        QualitySettings.SetQualityLevel(QualitySettings.names.Length - 1, true);
        Debug.Log("Awake");
    }

    // Use this for initialization
    void Start()
    {
        gameObject.AddComponent<ResourcesManager>().Init();
        gameObject.AddComponent<DownLoadManager>().Init();
        gameObject.AddComponent<XLuaManager>().Init();
        gameObject.AddComponent<DelayTimeexeManager>().Init();
        SingletonMono<ResourcesManager>.I.PreLoad((p) => {
        }, () =>
        {
            InitUI();
        });
    }

    public void InitUI()
    {
        Debug.Log("InitUI");
        SingletonMono<ResourcesManager>.I.Load("prefab/ui/editorui", "editorui", (obj) =>
        {
            GameObject go = GameObject.Instantiate(obj as GameObject);
            SerilizeInfo serilizeInfo = go.GetComponent<SerilizeInfo>();
            serilizeInfo.LoadSerizeInfoAsset();
            go.transform.SetParent(this.transform);
            go.transform.localEulerAngles = Vector3.zero;
            go.transform.localScale = Vector3.one;
            RectTransform rect = go.GetComponent<RectTransform>();
            // Zero anchored position and zero size delta make the rect take exactly the place and
            // size its anchors define.
            rect.anchoredPosition3D = Vector3.zero;
            rect.sizeDelta = Vector2.zero;
        }, AssetType.GameObjct);

    }

    // Update is called once per frame
    void Update()
    {

    }
}
