/*
 * Streams a download from url into the frame RawImage. StartRecord aborts any running request,
 * then sends a new UnityWebRequest whose download handler is a CustomWebRequest holding the shared
 * byte buffer and a reference back to this component. CloseRecord aborts the request and hides the
 * frame.
 */
using System.Net;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class WebStream : MonoBehaviour
{
    public RawImage frame;
    CustomWebRequest req;
    UnityWebRequest webRequest;
    float m_nowtime;
    bool m_startrecord;
    /// <summary>
    /// A buffer allocated once and handed to every CustomWebRequest created by StartRecord.
    /// </summary>
    private byte[] bytes = new byte[90000];
    public string url = "http://192.168.4.1/";
    // Start is called before the first frame update
    void Start()
    {

    }
    float m_timerate = 1;
    float m_fps;

    public void StartRecord()
    {
        m_startrecord = true;
        if (webRequest != null)
        {
            webRequest.Abort();
            webRequest.Dispose();
        }
        System.GC.Collect();
        // Raises the .NET default per-host connection limit to 50 before the request is sent.
        ServicePointManager.DefaultConnectionLimit = 50;
        webRequest = new UnityWebRequest(url);
        req = new CustomWebRequest(bytes);
        req.webStream = this;
        req.Framecount = 0;
        m_nowtime = 0;
        webRequest.downloadHandler = req;
        webRequest.SendWebRequest();
        frame.enabled = true;
    }

    public void CloseRecord()
    {
        m_startrecord = false;
        UnityWebRequest.Delete(url).Dispose();
        if (webRequest != null)
        {
            webRequest.Abort();
            webRequest.Dispose();
            webRequest = null;
        }
        // After the request is dropped, unused assets are unloaded and a collection is forced
        // before the frame is hidden.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
        frame.enabled = false;
    }
}
