// Stand-in for DOTween's DG.Tweening settings and shortcut extension methods.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T OnPlay<T>(this T t, TweenCallback cb) where T : Tween { t.onPlay = cb; return t; }
        public static T OnComplete<T>(this T t, TweenCallback cb) where T : Tween { t.onComplete = cb; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { t.playing = true; return t; }
        public static void Kill(this Tween t, bool complete = false) => t?.DoKill(complete);
    }

    public static class ShortcutExtensions
    {
        static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;
        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;
        static Vector3 Lerp(Vector3 a, Vector3 b, float p) => a + (b - a) * p;
        static float LerpF(float a, float b, float p) => a + (b - a) * p;
        static float DeltaAngle(float a, float b) { float d = (b - a) % 360; return d > 180 ? d - 360 : d < -180 ? d + 360 : d; }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static Tweener DOMove(this Transform t, Vector3 end, float duration, bool snapping = false) =>
            DOTween.Make(t, () => t.position, v => t.position = Snap(v, snapping), end, duration, Lerp);

        public static Tweener DOLocalMove(this Transform t, Vector3 end, float duration, bool snapping = false) =>
            DOTween.Make(t, () => t.localPosition, v => t.localPosition = Snap(v, snapping), end, duration, Lerp);

        public static Tweener DOLocalMoveX(this Transform t, float end, float duration, bool snapping = false) =>
            DOTween.Make(t, () => t.localPosition.x, v => { Vector3 p = t.localPosition; p.x = Snap(v, snapping); t.localPosition = p; }, end, duration, LerpF);

        public static Tweener DOLocalMoveY(this Transform t, float end, float duration, bool snapping = false) =>
            DOTween.Make(t, () => t.localPosition.y, v => { Vector3 p = t.localPosition; p.y = Snap(v, snapping); t.localPosition = p; }, end, duration, LerpF);

        public static Tweener DOScale(this Transform t, Vector3 end, float duration) =>
            DOTween.Make(t, () => t.localScale, v => t.localScale = v, end, duration, Lerp);

        public static Tweener DOScale(this Transform t, float end, float duration) => t.DOScale(new Vector3(end, end, end), duration);

        static Vector3 Shortest(Vector3 a, Vector3 b, RotateMode mode) => mode == RotateMode.FastBeyond360 ? b
            : new Vector3(a.x + DeltaAngle(a.x, b.x), a.y + DeltaAngle(a.y, b.y), a.z + DeltaAngle(a.z, b.z));

        public static Tweener DORotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Make(t, () => t.eulerAngles, v => t.eulerAngles = v, end, duration, (a, b, p) => Lerp(a, Shortest(a, b, mode), p));

        public static Tweener DOLocalRotate(this Transform t, Vector3 end, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Make(t, () => t.localEulerAngles, v => t.localEulerAngles = v, end, duration, (a, b, p) => Lerp(a, Shortest(a, b, mode), p));

        static Vector3 Shake(Vector3 start, Vector3 strength, int vibrato, float randomness, bool fadeOut, float p)
        {
            if (p >= 1) return start;
            float k = (fadeOut ? 1 - p : 1) * Mathf.Sin(p * vibrato * Mathf.PI * 2 + randomness * Mathf.Deg2Rad);
            return start + strength * k;
        }

        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            DOTween.Make(t, () => t.localScale, v => t.localScale = v, Vector3.zero, duration, (a, b, p) => Shake(a, Vector3.one * strength, vibrato, randomness, fadeOut, p));

        public static Tweener DOShakeRotation(this Transform t, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true) =>
            DOTween.Make(t, () => t.localEulerAngles, v => t.localEulerAngles = v, Vector3.zero, duration, (a, b, p) => Shake(a, Vector3.one * strength, vibrato, randomness, fadeOut, p));

        public static Tweener DOAnchorPosX(this RectTransform t, float end, float duration, bool snapping = false) =>
            DOTween.Make(t, () => t.anchoredPosition.x, v => { Vector2 p = t.anchoredPosition; p.x = Snap(v, snapping); t.anchoredPosition = p; }, end, duration, LerpF);
        public static Tweener DOAnchorPosY(this RectTransform t, float end, float duration, bool snapping = false) =>
            DOTween.Make(t, () => t.anchoredPosition.y, v => { Vector2 p = t.anchoredPosition; p.y = Snap(v, snapping); t.anchoredPosition = p; }, end, duration, LerpF);

        public static Tweener DOSizeDelta(this RectTransform t, Vector2 end, float duration, bool snapping = false) =>
            DOTween.Make(t, () => t.sizeDelta, v => t.sizeDelta = snapping ? new Vector2(Snap(v.x, true), Snap(v.y, true)) : v, end, duration, (a, b, p) => a + (b - a) * p);

        public static Tweener DOColor(this Graphic g, Color end, float duration) =>
            DOTween.Make(g, () => g.color, v => g.color = v, end, duration, Color.Lerp);

        public static Tweener DOFade(this Graphic g, float end, float duration) =>
            DOTween.Make(g, () => g.color.a, v => { Color c = g.color; c.a = v; g.color = c; }, end, duration, LerpF);

        public static Tweener DOFade(this CanvasGroup g, float end, float duration) =>
            DOTween.Make(g, () => g.alpha, v => g.alpha = v, end, duration, LerpF);

        public static Tweener DOText(this Text t, string end, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null) =>
            DOTween.Make(t, () => t.text ?? "", v => t.text = v, end ?? "", duration, (a, b, p) =>
            {
                int n = (int)Math.Round(b.Length * Mathf.Clamp01(p));
                return b.Substring(0, n) + (a.Length > n ? a.Substring(n) : "");
            });
    }
}
