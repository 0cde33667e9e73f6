// Stand-in for DOTween's core (DG.Tweening): Tween, Tweener, TweenerCore, Sequence, easing and the hidden "[DOTween]" object that runs the tweens each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Holds only ten of DOTween's eases. DOTween also puts Unset first, so the numbers differ:
    /// Linear is 0 here and 1 in DOTween.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InQuart, OutQuart, InOutQuart }
    public enum RotateMode { Fast }
    [Flags] public enum AxisConstraint { None = 0 }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        public TweenCallback onUpdate;
        internal object Target;
        internal float Duration, Position;
        internal Ease EaseType = Ease.OutQuad;
        internal bool Started, Done, Nested;
        internal readonly int Frame = Time.frameCount;

        internal abstract void Startup();
        internal abstract void Apply(float elapsed);

        // Moves the tween to `time` seconds after its start: the value, onUpdate, and at the end onComplete. A destroyed target ends it silently.
        internal void Goto(float time)
        {
            if (Done) return;
            if (Target is UnityEngine.Object o && o == null) { Done = true; return; }
            try
            {
                if (!Started) { Started = true; Startup(); }
                Apply(Math.Min(time, Duration));
            }
            catch (Exception e) { Done = true; Debug.LogException(e); return; }
            Call(onUpdate);
            if (time >= Duration) { Done = true; Call(onComplete); }
        }

        internal void Kill(bool complete)
        {
            if (complete) Goto(float.MaxValue);
            Done = true;
        }

        static void Call(TweenCallback c)
        {
            try { c?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        internal readonly List<(float at, Tween tween)> Items = new List<(float, Tween)>();
        internal Sequence() { EaseType = Ease.Linear; DOTween.Register(this); }
        internal void Add(float at, Tween t)
        {
            t.Nested = true;
            DOTween.Active.Remove(t);
            Items.Add((at, t));
            Duration = Math.Max(Duration, at + t.Duration);
        }
        internal override void Startup() { }
        internal override void Apply(float elapsed)
        {
            foreach (var (at, t) in Items.ToArray())
                if (elapsed >= at) t.Goto(Duration <= elapsed ? float.MaxValue : elapsed - at);
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Active = new List<Tween>();
        static DOTweenComponent _Driver;

        public static Sequence Sequence() => new Sequence();

        internal static void Register(Tween t)
        {
            if (_Driver == null)
            {
                Active.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _Driver = go.AddComponent<DOTweenComponent>();
            }
            Active.Add(t);
        }

        internal static void Update()
        {
            foreach (var t in Active.ToArray())
            {
                if (t.Done || t.Nested) { Active.Remove(t); continue; }
                if (t.Frame == Time.frameCount) continue;
                t.Position += Time.deltaTime;
                t.Goto(t.Position);
                if (t.Done) Active.Remove(t);
            }
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in Active.ToArray())
                if (!t.Done && !t.Nested && ReferenceEquals(t.Target, target)) { t.Kill(complete); Active.Remove(t); n++; }
            return n;
        }

        internal static float Evaluate(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - 4 * (1 - t) * (1 - t) * (1 - t);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: return 1 - (1 - t) * (1 - t) * (1 - t) * (1 - t);
                case Ease.InOutQuart: return t < 0.5f ? 8 * t * t * t * t : 1 - 8 * (1 - t) * (1 - t) * (1 - t) * (1 - t);
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        // A tween of one value: `startup` reads the start value when the tween begins and returns the setter for a 0..1 progress.
        internal static TweenerCore<T1, T2, TO> To<T1, T2, TO>(object target, float duration, Func<Action<float>> startup) where TO : struct
        {
            var t = new TweenerCore<T1, T2, TO>(target, duration, startup);
            Register(t);
            return t;
        }
    }

    sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() => DOTween.Update();
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly Func<Action<float>> _Startup;
        Action<float> _Set;
        internal TweenerCore(object target, float duration, Func<Action<float>> startup) { Target = target; Duration = Math.Max(0, duration); _Startup = startup; }
        internal override void Startup() => _Set = _Startup();
        internal override void Apply(float elapsed) => _Set(Duration <= 0 ? 1 : DOTween.Evaluate(EaseType, elapsed / Duration));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
}
