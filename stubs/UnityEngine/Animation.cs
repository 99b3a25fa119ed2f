// Stand-in for Unity's legacy Animation and the Animator (UnityEngine). Clips hold no curves, so
// nothing moves: the components keep the clip or state the scripts play, and its time advances with
// the frames. The clips are the ones a scene holds, each with its name and length.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2 }

    public class AnimationClip : Object
    {
        /// <summary>Seconds.</summary>
        public float length;

        /// <summary>The stand-in's clips have no curves: there is no pose to apply.</summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public class AnimationState
    {
        internal AnimationClip m_Clip;
        public float speed = 1;
        public float time;
    }

    public class Animation : Behaviour
    {
        /// <summary>The default clip, which Play() plays.</summary>
        public AnimationClip clip;
        /// <summary>The component's other clips, played by name (Unity keeps them in the component's list).</summary>
        public AnimationClip[] clips = new AnimationClip[0];
        public WrapMode wrapMode;
        [NonSerialized] readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();
        [NonSerialized] AnimationState m_Playing;

        public bool isPlaying => m_Playing != null;

        /// <summary>The state of the clip of that name; null when the component has no such clip, as in Unity.</summary>
        public AnimationState this[string name]
        {
            get
            {
                if (!m_States.TryGetValue(name, out var s))
                {
                    var c = clips.Append(clip).FirstOrDefault(x => x != null && x.name == name);
                    if (c == null)
                    {
                        return null;
                    }
                    m_States[name] = s = new AnimationState { m_Clip = c };
                }
                return s;
            }
        }

        public bool Play() => clip != null && Play(clip.name);

        /// <summary>Stops and rewinds the other clip; the clip already playing goes on without rewinding, as in Unity.</summary>
        public bool Play(string animation)
        {
            var s = this[animation];
            if (s != null && s != m_Playing)
            {
                Stop();
                m_Playing = s;
            }
            return s != null;
        }

        public void Stop()
        {
            foreach (var s in m_States.Values)
            {
                s.time = 0;
            }
            m_Playing = null;
        }

        // Once and Default stop and rewind at either end of the clip; Loop plays on.
        void Update()
        {
            if (m_Playing == null)
            {
                return;
            }
            m_Playing.time += Time.deltaTime * m_Playing.speed;
            if ((wrapMode == WrapMode.Default || wrapMode == WrapMode.Once) && (m_Playing.time >= m_Playing.m_Clip.length || m_Playing.time < 0))
            {
                Stop();
            }
        }
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public class Animator : Behaviour
    {
        [NonSerialized] string m_State;
        [NonSerialized] float m_NormalizedTime;

        /// <summary>With no normalizedTime, a state already playing goes on and another starts at 0, as in Unity.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (stateName == m_State)
                {
                    return;
                }
                normalizedTime = 0;
            }
            m_State = stateName;
            m_NormalizedTime = normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { normalizedTime = m_NormalizedTime };

        // The states hold no clips here: each lasts a second. As in Unity, a state's normalized time
        // goes on past 1 while it stays the current state.
        void Update()
        {
            if (m_State != null)
            {
                m_NormalizedTime += Time.deltaTime;
            }
        }
    }
}
