// Stand-in for DOTween's UI and TextMesh Pro shortcuts (DOTweenModuleUI, ShortcutExtensionsTMPText).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To<float, float, FloatOptions>(target, duration, () => { var a = target.alpha; return p => target.alpha = Mathf.Lerp(a, endValue, p); });

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration) => Fade(target, endValue, duration);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration) => Fade(target, endValue, duration);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration) =>
            DOTween.To<Color, Color, ColorOptions>(target, duration, () => { var a = target.color; return p => target.color = Color.Lerp(a, endValue, p); });

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            Anchor(target, duration, snapping, endValue, true, true);
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Anchor(target, duration, snapping, new Vector2(endValue, 0), true, false);
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            Anchor(target, duration, snapping, new Vector2(0, endValue), false, true);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            DOTween.To<Vector2, Vector2, VectorOptions>(target, duration, () => { var a = target.sizeDelta; return p => target.sizeDelta = ShortcutExtensions.Snap(Vector2.Lerp(a, endValue, p), snapping); });

        // Hops numJumps times, each jumpPower high, while moving to endValue.
        public static Sequence DOJumpAnchorPos(this RectTransform target, Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            var s = DOTween.Sequence();
            s.Target = target;
            var jump = DOTween.To<Vector2, Vector2, VectorOptions>(target, duration, () =>
            {
                var a = target.anchoredPosition;
                int n = Math.Max(1, numJumps);
                return p =>
                {
                    float f = p * n % 1;
                    var v = Vector2.Lerp(a, endValue, p) + new Vector2(0, p >= 1 ? 0 : jumpPower * 4 * f * (1 - f));
                    target.anchoredPosition = ShortcutExtensions.Snap(v, snapping);
                };
            }).SetEase(Ease.Linear);
            return s.Insert(0, jump);
        }

        static TweenerCore<Color, Color, ColorOptions> Fade(Graphic target, float endValue, float duration) =>
            DOTween.To<Color, Color, ColorOptions>(target, duration, () =>
            {
                float a = target.color.a;
                return p => { var c = target.color; c.a = Mathf.Lerp(a, endValue, p); target.color = c; };
            });

        // Moves the anchored position on the chosen axes; the other axis keeps whatever value it has.
        static TweenerCore<Vector2, Vector2, VectorOptions> Anchor(RectTransform target, float duration, bool snapping, Vector2 end, bool x, bool y) =>
            DOTween.To<Vector2, Vector2, VectorOptions>(target, duration, () =>
            {
                var a = target.anchoredPosition;
                return p =>
                {
                    var v = ShortcutExtensions.Snap(Vector2.Lerp(a, end, p), snapping);
                    var c = target.anchoredPosition;
                    target.anchoredPosition = new Vector2(x ? v.x : c.x, y ? v.y : c.y);
                };
            });
    }

    public static class ShortcutExtensionsTMPText
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this TMP_Text target, float endValue, float duration) =>
            DOTween.To<Color, Color, ColorOptions>(target, duration, () =>
            {
                float a = target.color.a;
                return p => { var c = target.color; c.a = Mathf.Lerp(a, endValue, p); target.color = c; };
            });
    }
}
