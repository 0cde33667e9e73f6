// Stand-in for DOTween's settings and Transform shortcuts (TweenSettingsExtensions, TweenExtensions, ShortcutExtensions).
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.EaseType = ease; return t; }
        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.Duration, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.Duration += interval; return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t); return s; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            t.Kill(complete);
            DOTween.Active.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.To<Vector3, Vector3, VectorOptions>(target, duration, () => { var a = target.position; return p => target.position = Snap(Vector3.Lerp(a, endValue, p), snapping); });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.To<Vector3, Vector3, VectorOptions>(target, duration, () => { var a = target.localPosition; return p => target.localPosition = Snap(Vector3.Lerp(a, endValue, p), snapping); });

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.To<Vector3, Vector3, VectorOptions>(target, duration, () => { var a = target.localScale; return p => target.localScale = Vector3.Lerp(a, endValue, p); });

        /// <summary>
        /// The mode argument is ignored and the rotation always slerps the short way from the start
        /// rotation, unlike DOTween, where modes such as FastBeyond360 can turn past 360 degrees.
        /// </summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.To<Quaternion, Vector3, QuaternionOptions>(target, duration, () => { var a = target.rotation; var b = Quaternion.Euler(endValue); return p => target.rotation = Quaternion.Slerp(a, b, p); });

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.To<Quaternion, Vector3, QuaternionOptions>(target, duration, () => { var a = target.localRotation; var b = Quaternion.Euler(endValue); return p => target.localRotation = Quaternion.Slerp(a, b, p); });

        /// <summary>
        /// axisConstraint is ignored here, whereas DOTween limits the look rotation to the given
        /// axis.
        /// </summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null) =>
            DOTween.To<Quaternion, Vector3, QuaternionOptions>(target, duration, () =>
            {
                var a = target.rotation;
                var b = Quaternion.LookRotation(towards - target.position, up ?? Vector3.up);
                return p => target.rotation = Quaternion.Slerp(a, b, p);
            });

        internal static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
    }
}
