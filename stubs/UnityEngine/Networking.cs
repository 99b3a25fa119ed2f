// Stand-in for Unity's web requests (UnityEngine.Networking). SendWebRequest sends the request for
// real: a background thread reads the response in chunks into a queue, and on each frame
// (Engine.FrameUpdate) the chunks received are handed to the DownloadHandlerScript's ReceiveData.
// A failure is logged as a warning. Abort (and Dispose, and Engine.Reset) stops it.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler { }

    public class DownloadHandlerScript : DownloadHandler
    {
        internal readonly byte[] m_Buffer;

        /// <summary>Each chunk is copied into this buffer, at most its length at a time, and handed to ReceiveData.</summary>
        public DownloadHandlerScript(byte[] preallocatedBuffer) { m_Buffer = preallocatedBuffer; }

        /// <summary>Returning false aborts the request.</summary>
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;

        internal bool Receive(byte[] data, int dataLength) => ReceiveData(data, dataLength);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        readonly string m_Url, m_Method;
        readonly ConcurrentQueue<byte[]> m_Chunks = new ConcurrentQueue<byte[]>();
        HttpWebRequest m_Http;
        UnityWebRequestAsyncOperation m_Operation;
        volatile bool m_Ended;
        volatile string m_Error;

        public UnityWebRequest(string url) : this(url, "GET") { }
        UnityWebRequest(string url, string method) { m_Url = url; m_Method = method; }

        /// <summary>Made, not sent, as in Unity.</summary>
        public static UnityWebRequest Delete(string url) => new UnityWebRequest(url, "DELETE");

        public DownloadHandler downloadHandler { get; set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Operation = new UnityWebRequestAsyncOperation();
            m_Http = WebRequest.CreateHttp(m_Url);
            m_Http.Method = m_Method;
            Engine.FrameUpdate += Deliver;
            Engine.Cleared += Abort;
            new Thread(Read) { IsBackground = true }.Start();
            return m_Operation;
        }

        void Read()
        {
            try
            {
                WebResponse response;
                try { response = m_Http.GetResponse(); }
                catch (WebException e) when (e.Response != null) { response = e.Response; }
                using (response)
                using (Stream stream = response.GetResponseStream())
                {
                    var chunk = new byte[(downloadHandler as DownloadHandlerScript)?.m_Buffer?.Length ?? 16384];
                    for (int n; (n = stream.Read(chunk, 0, chunk.Length)) > 0;)
                    {
                        var data = new byte[n];
                        Array.Copy(chunk, data, n);
                        m_Chunks.Enqueue(data);
                    }
                }
            }
            catch (Exception e)
            {
                m_Error = e.Message;
            }
            m_Ended = true;
        }

        // On the frame loop: the chunks received so far, then the end once the thread has read it.
        void Deliver()
        {
            var handler = downloadHandler as DownloadHandlerScript;
            bool ended = m_Ended;
            while (m_Chunks.TryDequeue(out byte[] data))
            {
                if (handler == null) continue;
                byte[] buffer = handler.m_Buffer ?? data;
                Array.Copy(data, buffer, data.Length);
                if (!handler.Receive(buffer, data.Length))
                {
                    Abort();
                    return;
                }
            }
            if (ended && !m_Operation.isDone)
            {
                Finish();
                if (m_Error != null) Debug.LogWarning("UnityWebRequest " + m_Url + ": " + m_Error);
            }
        }

        void Finish()
        {
            Engine.FrameUpdate -= Deliver;
            Engine.Cleared -= Abort;
            m_Operation.isDone = true;
        }

        public void Abort()
        {
            if (m_Operation != null && !m_Operation.isDone)
            {
                Finish();
                m_Http.Abort();
            }
        }

        public void Dispose() => Abort();
    }
}
