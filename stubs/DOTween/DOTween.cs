// Stand-in replacement for DOTween (DG.Tweening): a small tween engine run on the engine's frames
// (UnityEngine.Engine.FrameUpdate) and advanced by Time.deltaTime. A tween starts on the frame after
// it is made, reads its start value once its delay has passed, sets its end value exactly at its
// duration and then calls OnComplete. Loops restart from the start value (-1: for ever); a
// LocalAxisAdd rotation goes on adding from where the last loop ended. The default ease is OutQuad.
// A killed tween, or one whose target is destroyed, stops where it is and calls nothing more.
// Engine.Reset drops every tween.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad }
    public enum RotateMode { Fast, LocalAxisAdd }

    public class Tweener
    {
        readonly Object m_Target;
        readonly float m_Duration;
        readonly Action m_Begin;
        readonly Action<float> m_Apply;
        readonly int m_Frame = Time.frameCount;
        internal object m_Id;
        internal bool m_Killed;
        internal int m_LoopsDone;
        Ease m_Ease = Ease.OutQuad;
        int m_Loops = 1;
        float m_Delay, m_Elapsed;
        bool m_Started;
        TweenCallback m_OnComplete, m_OnUpdate;

        /// <summary>begin reads the start value; apply sets the value at an eased progress 0..1 of the loop.</summary>
        internal Tweener(Object target, float duration, Action begin, Action<float> apply)
        {
            m_Target = target;
            m_Duration = duration;
            m_Begin = begin;
            m_Apply = apply;
            DOTween.Add(this);
        }

        public Tweener SetEase(Ease ease) { m_Ease = ease; return this; }
        public Tweener SetLoops(int loops) { m_Loops = loops; return this; }
        public Tweener SetId(object id) { m_Id = id; return this; }
        public Tweener SetDelay(float delay) { m_Delay = delay; return this; }
        public Tweener OnComplete(TweenCallback action) { m_OnComplete = action; return this; }
        public Tweener OnUpdate(TweenCallback action) { m_OnUpdate = action; return this; }
        public void Kill() => m_Killed = true;

        internal void Tick(float dt)
        {
            if (m_Target is Object o && o == null)
            {
                m_Killed = true;
                return;
            }
            if (m_Frame == Time.frameCount)
            {
                return;
            }
            m_Elapsed += dt;
            float t = m_Elapsed - m_Delay;
            if (t < 0)
            {
                return;
            }
            if (!m_Started)
            {
                m_Started = true;
                m_Begin();
            }
            bool end = t >= m_Duration - 1e-5f;
            float p = end ? 1 : t / m_Duration;
            m_Apply(m_Ease == Ease.Linear ? p : p * (2 - p));
            m_OnUpdate?.Invoke();
            if (!end || m_Killed)
            {
                return;
            }
            if (m_Loops < 0 || ++m_LoopsDone < m_Loops)
            {
                m_Elapsed -= m_Duration;
                return;
            }
            m_Killed = true;
            m_OnComplete?.Invoke();
        }
    }

    public static class DOTween
    {
        static readonly List<Tweener> s_Tweens = new List<Tweener>();

        static DOTween()
        {
            Engine.FrameUpdate += Update;
            Engine.Cleared += s_Tweens.Clear;
        }

        internal static void Add(Tweener t) => s_Tweens.Add(t);

        static void Update()
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.m_Killed)
                {
                    t.Tick(Time.deltaTime);
                }
            }
            s_Tweens.RemoveAll(t => t.m_Killed);
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            To(null, getter, setter, endValue, duration);

        internal static Tweener To(Object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float start = 0;
            return new Tweener(target, duration, () => start = getter(), e => setter(start + (endValue - start) * e));
        }

        internal static Tweener To(Object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            Vector3 start = default;
            return new Tweener(target, duration, () => start = getter(), e => setter(Vector3.LerpUnclamped(start, endValue, e)));
        }

        /// <summary>Kills every tween whose id equals id.</summary>
        public static void Kill(object id)
        {
            foreach (var t in s_Tweens)
            {
                if (Equals(t.m_Id, id))
                {
                    t.m_Killed = true;
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            DOTween.To(t, () => t.position, v => t.position = v, endValue, duration);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.To(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            DOTween.To(t, () => t.localPosition.y, y => t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z), endValue, duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            DOTween.To(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        /// <summary>Fast: the shortest way to the local euler angles endValue. LocalAxisAdd: adds endValue to the local rotation.</summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion start = default;
            Tweener tw = null;
            return tw = new Tweener(t, duration, () => start = t.localRotation, e => t.localRotation = mode == RotateMode.Fast
                ? Quaternion.Slerp(start, Quaternion.Euler(endValue), e) : start * Quaternion.Euler(endValue * (tw.m_LoopsDone + e)));
        }
    }
}
