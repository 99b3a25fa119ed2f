// Stand-in for Unity's video player (UnityEngine.Video). Nothing is read or decoded: Prepare checks,
// on the next frame, that a local url (a path or file://) names a file, else raises errorReceived;
// a remote url is taken as found. A prepared video has fixed metadata (PreparedFrameRate frames
// a second for PreparedLength seconds), since without a decoder there is no honest way to read
// them from the file. Playing advances the time with Time.deltaTime
// each frame, raises frameReady for each new frame when sendFrameReadyEvents is on, and at the end
// loops (isLooping) or stops; a seek (setting frame) completes on the next frame.
using System;
using System.IO;

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        const double PreparedLength = 10;
        const float PreparedFrameRate = 30;

        public bool isLooping;
        public bool sendFrameReadyEvents;
        public RenderTexture targetTexture;
        public event EventHandler prepareCompleted, started, seekCompleted;
        /// <summary>Never raised: the stand-in drops no frame.</summary>
        public event EventHandler frameDropped { add { } remove { } }
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;
        string m_Url;
        [NonSerialized] bool m_Preparing, m_Prepared, m_PlayWhenPrepared, m_Playing, m_Seeking;
        [NonSerialized] double m_Time;
        [NonSerialized] long m_Frame = -1;

        /// <summary>A new url drops the video prepared from the old one.</summary>
        public string url
        {
            get { return m_Url; }
            set { m_Url = value; m_Prepared = m_Playing = false; m_Time = 0; m_Frame = -1; }
        }

        public ulong frameCount => m_Prepared ? (ulong)Math.Round(PreparedLength * PreparedFrameRate) : 0;
        public float frameRate => m_Prepared ? PreparedFrameRate : 0;

        public long frame
        {
            get { return m_Frame; }
            set { m_Frame = value; m_Time = m_Prepared ? value / frameRate : 0; m_Seeking = true; }
        }

        public void Prepare() => m_Preparing = !m_Prepared;

        /// <summary>An unprepared player prepares first and plays when prepared.</summary>
        public void Play()
        {
            if (!m_Prepared)
            {
                m_PlayWhenPrepared = true;
                Prepare();
            }
            else if (!m_Playing)
            {
                m_Playing = true;
                started?.Invoke(this);
            }
        }

        public void Pause() => m_Playing = false;

        public void Stop()
        {
            m_Playing = m_PlayWhenPrepared = false;
            m_Time = 0;
            m_Frame = -1;
        }

        void Update()
        {
            if (m_Seeking)
            {
                m_Seeking = false;
                seekCompleted?.Invoke(this);
            }
            if (m_Preparing)
            {
                m_Preparing = false;
                bool remote = Uri.TryCreate(url, UriKind.Absolute, out Uri u) && !u.IsFile;
                if (!remote && !File.Exists(u != null ? u.LocalPath : url))
                {
                    m_PlayWhenPrepared = false;
                    errorReceived?.Invoke(this, "Cannot read file " + url);
                    return;
                }
                m_Prepared = true;
                prepareCompleted?.Invoke(this);
                if (m_PlayWhenPrepared)
                {
                    m_PlayWhenPrepared = false;
                    Play();
                }
            }
            if (!m_Playing)
            {
                return;
            }
            m_Time += Time.deltaTime;
            long f = Math.Min((long)(m_Time * frameRate), (long)frameCount - 1);
            if (f != m_Frame)
            {
                m_Frame = f;
                if (sendFrameReadyEvents)
                {
                    frameReady?.Invoke(this, f);
                }
            }
            if (m_Playing && m_Time >= PreparedLength)
            {
                m_Time = isLooping ? m_Time - PreparedLength : 0;
                m_Playing = isLooping;
            }
        }
    }
}
