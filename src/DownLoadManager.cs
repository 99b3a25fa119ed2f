using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the folder that downloaded files are saved in, under the persistent data path.
/// </summary>
public class DownLoadManager : SingletonMono<DownLoadManager>
{
    private string m_SavePath;

    /// <summary>Makes sure the download folder exists.</summary>
    public void Init()
    {
        m_SavePath = Path.Combine(Application.persistentDataPath, "download");
        Directory.CreateDirectory(m_SavePath);
        Debug.Log("DownLoadManager Init " + m_SavePath);
    }
}
