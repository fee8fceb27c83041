// Stand-in for DOTween (shortcut extensions on engine objects): not the package itself; only the members this project calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Transform and TrailRenderer shortcuts, and DOKill. Each tween's target is the receiver.</summary>
    public static class ShortcutExtensions
    {
        /// <summary>Kills the receiver's tweens; complete=true first lands finite ones on their end and calls OnComplete.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.Kill(target, complete);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            // The start value is read here, when the tween is made, as in every shortcut in this
            // file; DOTween reads it when the tween starts on a later update. So if the position
            // changes between this call and the next frame, this stub overwrites that change,
            // while DOTween would keep the new position as the start.
            Vector3 from = target.position;
            return TweenManager.Add(target, duration, e => target.position = Snap(Lerp(from, endValue, e), snapping));
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = target.position.x;
            return TweenManager.Add(target, duration, e =>
            {
                Vector3 p = target.position;
                p.x = Snap(from + (endValue - from) * e, snapping);
                target.position = p;
            });
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = target.localPosition.x;
            return TweenManager.Add(target, duration, e =>
            {
                Vector3 p = target.localPosition;
                p.x = Snap(from + (endValue - from) * e, snapping);
                target.localPosition = p;
            });
        }

        /// <summary>
        /// Fast: shortest way to the Euler target; FastBeyond360: the full difference (may pass 360);
        /// LocalAxisAdd: adds endValue about the local axes to the rotation the tween started from.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                Quaternion start = target.rotation;
                return TweenManager.Add(target, duration, e => target.rotation = start * Quaternion.Euler(endValue * e));
            }
            Vector3 from = target.eulerAngles;
            Vector3 delta = endValue - from;
            if (mode == RotateMode.Fast)
            {
                delta = new Vector3(ShortestAngle(delta.x), ShortestAngle(delta.y), ShortestAngle(delta.z));
            }
            return TweenManager.Add(target, duration, e => target.rotation = Quaternion.Euler(from + delta * e));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = target.localScale;
            Vector3 to = new Vector3(endValue, endValue, endValue);
            return TweenManager.Add(target, duration, e => target.localScale = Lerp(from, to, e));
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            float from = target.localScale.y;
            return TweenManager.Add(target, duration, e =>
            {
                Vector3 s = target.localScale;
                s.y = from + (endValue - from) * e;
                target.localScale = s;
            });
        }

        /// <summary>Swings the scale towards start + punch and back `vibrato` times, ending where it began.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 from = target.localScale;
            return TweenManager.Add(target, duration, e => target.localScale = from + punch * Punch(e, vibrato, elasticity));
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return DOShakeScale(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
        }

        /// <summary>Shakes the local scale through random offsets within strength, ending where it began.</summary>
        public static Tweener DOShakeScale(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Vector3 from = target.localScale;
            Vector3[] points = ShakePoints(duration, strength, vibrato, randomness, fadeOut);
            return TweenManager.Add(target, duration, e => target.localScale = from + Shake(points, e));
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            return DOShakeRotation(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
        }

        /// <summary>Shakes the local Euler angles through random offsets within strength, ending where it began.</summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Vector3 from = target.localEulerAngles;
            Vector3[] points = ShakePoints(duration, strength, vibrato, randomness, fadeOut);
            return TweenManager.Add(target, duration, e => target.localEulerAngles = from + Shake(points, e));
        }

        public static Tweener DOTime(this TrailRenderer target, float endValue, float duration)
        {
            float from = target.time;
            return TweenManager.Add(target, duration, e => target.time = from + (endValue - from) * e);
        }

        private static readonly System.Random shakeRandom = new System.Random();

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * t;
        }

        private static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;
        }

        internal static float Snap(float v, bool snapping)
        {
            return snapping ? (float)Math.Round(v) : v;
        }

        private static float ShortestAngle(float degrees)
        {
            degrees %= 360f;
            if (degrees > 180f)
            {
                degrees -= 360f;
            }
            else if (degrees < -180f)
            {
                degrees += 360f;
            }
            return degrees;
        }

        // Punch factor at eased progress e: 2*vibrato half-swings whose height shrinks linearly to 0;
        // the swings past the start are scaled by elasticity.
        private static float Punch(float e, int vibrato, float elasticity)
        {
            if (e <= 0f || e >= 1f)
            {
                return 0f;
            }
            int halves = 2 * Math.Max(1, vibrato);
            int half = Math.Min(halves - 1, (int)(e * halves));
            float height = 1f - (float)half / halves;
            float wave = (float)Math.Sin(e * halves * Math.PI) * height;
            return wave < 0f ? wave * Math.Min(1f, Math.Max(0f, elasticity)) : wave;
        }

        // Shake offsets: 0, then about vibrato-per-second points alternating in sign, each axis within
        // its strength (randomness in degrees shortens them at random; fadeOut shrinks them), then 0.
        private static Vector3[] ShakePoints(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            // DOTween turns each shake's direction at random by up to randomness degrees. This
            // stub keeps every shake on the fixed axes, alternating its sign, and uses randomness
            // only to shorten each offset by up to randomness/180 of its length; for example,
            // randomness 90 gives lengths between half and full strength.
            int shakes = Math.Max(1, (int)Math.Round(Math.Max(1, vibrato) * Math.Max(duration, 0f)));
            Vector3[] points = new Vector3[shakes + 2];
            float spread = Math.Min(1f, Math.Max(0f, randomness / 180f));
            for (int i = 1; i <= shakes; i++)
            {
                float sign = i % 2 == 1 ? 1f : -1f;
                float fade = fadeOut ? 1f - (float)(i - 1) / shakes : 1f;
                points[i] = new Vector3(
                    strength.x * sign * fade * (1f - spread * (float)shakeRandom.NextDouble()),
                    strength.y * sign * fade * (1f - spread * (float)shakeRandom.NextDouble()),
                    strength.z * sign * fade * (1f - spread * (float)shakeRandom.NextDouble()));
            }
            return points;
        }

        private static Vector3 Shake(Vector3[] points, float e)
        {
            if (e <= 0f || e >= 1f)
            {
                return Vector3.zero;
            }
            float pos = e * (points.Length - 1);
            int i = (int)pos;
            return Lerp(points[i], points[i + 1], pos - i);
        }
    }

    /// <summary>SpriteRenderer shortcuts (DOTween43 layout); a missing renderer gets a tween that does nothing.</summary>
    public static class ShortcutExtensions43
    {
        /// <summary>Tweens the alpha of the colour only.</summary>
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            if (target == null)
            {
                return TweenManager.Missing();
            }
            float from = target.color.a;
            return TweenManager.Add(target, duration, e =>
            {
                Color c = target.color;
                c.a = from + (endValue - from) * e;
                target.color = c;
            });
        }
    }

    /// <summary>UI shortcuts (DOTween46 layout): Graphic, Image and RectTransform.</summary>
    public static class ShortcutExtensions46
    {
        /// <summary>Tweens the alpha of the colour only.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = target.color.a;
            return TweenManager.Add(target, duration, e =>
            {
                Color c = target.color;
                c.a = from + (endValue - from) * e;
                target.color = c;
            });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color from = target.color;
            return TweenManager.Add(target, duration, e => target.color = new Color(
                from.r + (endValue.r - from.r) * e,
                from.g + (endValue.g - from.g) * e,
                from.b + (endValue.b - from.b) * e,
                from.a + (endValue.a - from.a) * e));
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            float from = target.fillAmount;
            float to = Math.Min(1f, Math.Max(0f, endValue));
            return TweenManager.Add(target, duration, e => target.fillAmount = from + (to - from) * e);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 from = target.anchoredPosition;
            return TweenManager.Add(target, duration, e => target.anchoredPosition = new Vector2(
                ShortcutExtensions.Snap(from.x + (endValue.x - from.x) * e, snapping),
                ShortcutExtensions.Snap(from.y + (endValue.y - from.y) * e, snapping)));
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float from = target.anchoredPosition.y;
            return TweenManager.Add(target, duration, e =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = ShortcutExtensions.Snap(from + (endValue - from) * e, snapping);
                target.anchoredPosition = p;
            });
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 from = target.sizeDelta;
            return TweenManager.Add(target, duration, e => target.sizeDelta = new Vector2(
                ShortcutExtensions.Snap(from.x + (endValue.x - from.x) * e, snapping),
                ShortcutExtensions.Snap(from.y + (endValue.y - from.y) * e, snapping)));
        }
    }
}
