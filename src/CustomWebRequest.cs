using System.IO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Cuts the camera's MJPEG stream into JPEG frames: the bytes from an FFD8 marker to the next FFD9
/// marker make one frame, even when a frame or a marker is split across received chunks. Each frame
/// is shown in webStream.frame and counted in Framecount.
/// </summary>
public class CustomWebRequest : DownloadHandlerScript
{
    public WebStream webStream;
    public int Framecount;

    private MemoryStream m_Frame = new MemoryStream();
    private bool m_InFrame;
    private byte m_Last;
    private Texture2D m_Tex;

    public CustomWebRequest(byte[] buffer) : base(buffer)
    {
    }

    /// <summary>
    /// Gets each received chunk; returning true keeps the download going.
    /// </summary>
    protected override bool ReceiveData(byte[] data, int dataLength)
    {
        if (data == null || dataLength < 1)
        {
            return false;
        }
        // Start of this frame's bytes within this chunk.
        int start = 0;
        for (int i = 0; i < dataLength; i++)
        {
            byte b = data[i];
            if (!m_InFrame && m_Last == 0xFF && b == 0xD8)
            {
                // The FF may have come in the previous chunk, so it is written on its own.
                m_Frame.SetLength(0);
                m_Frame.WriteByte(0xFF);
                start = i;
                m_InFrame = true;
            }
            else if (m_InFrame && m_Last == 0xFF && b == 0xD9)
            {
                m_Frame.Write(data, start, i - start + 1);
                ShowFrame();
                m_InFrame = false;
            }
            m_Last = b;
        }
        if (m_InFrame)
        {
            m_Frame.Write(data, start, dataLength - start);
        }
        return true;
    }

    private void ShowFrame()
    {
        if (m_Tex == null)
        {
            m_Tex = new Texture2D(2, 2);
        }
        m_Tex.LoadImage(m_Frame.ToArray());
        webStream.frame.texture = m_Tex;
        Framecount++;
    }
}
