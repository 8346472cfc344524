// Stand-in for DOTween (DG.Tweening): a small working tween engine, advanced by UnityEngine.Engine
// each frame. A tween takes its start value when it starts playing.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, OutCubic, OutBack, InBack, OutBounce, InOutSine }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, FastBeyond360 }

    public delegate void TweenCallback();

    public class Tween
    {
        internal object target;
        internal float duration, elapsed;
        internal bool done;
        internal Func<Action<float>> begin;
        Action<float> apply;
        Ease ease = Ease.OutQuad;
        int loops = 1;
        LoopType loopType;

        internal float Length => duration * loops;

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        /// <summary>
        /// A loop count of -1, endless in DOTween, gives a negative length here: on its first step
        /// the tween jumps to its end value and finishes.
        /// </summary>
        public Tween SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public void Kill() => done = true;

        internal virtual void Goto(float time)
        {
            apply ??= begin();
            int loop = duration > 0 ? Math.Min((int)(time / duration), loops - 1) : loops - 1;
            float p = duration > 0 ? Math.Clamp(time / duration - loop, 0f, 1f) : 1f;
            apply(Evaluate(loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - p : p));
        }

        float Evaluate(float p)
        {
            const float s = 1.70158f;
            return ease switch
            {
                Ease.Linear => p,
                Ease.OutCubic => 1 - MathF.Pow(1 - p, 3),
                Ease.OutBack => 1 + (s + 1) * MathF.Pow(p - 1, 3) + s * MathF.Pow(p - 1, 2),
                Ease.InBack => (s + 1) * p * p * p - s * p * p,
                Ease.OutBounce => p < 1 / 2.75f ? 7.5625f * p * p
                    : p < 2 / 2.75f ? 7.5625f * MathF.Pow(p - 1.5f / 2.75f, 2) + 0.75f
                    : p < 2.5f / 2.75f ? 7.5625f * MathF.Pow(p - 2.25f / 2.75f, 2) + 0.9375f
                    : 7.5625f * MathF.Pow(p - 2.625f / 2.75f, 2) + 0.984375f,
                Ease.InOutSine => (1 - MathF.Cos(MathF.PI * p)) / 2,
                _ => p * (2 - p),
            };
        }
    }

    public class Sequence : Tween
    {
        readonly List<(float at, Tween tween)> tweens = new List<(float, Tween)>();
        readonly List<(float at, TweenCallback callback)> callbacks = new List<(float, TweenCallback)>();
        float lastAt;
        int fired;

        public Sequence Append(Tween tween)
        {
            lastAt = duration;
            return Join(tween);
        }

        // Beside the last appended one
        public Sequence Join(Tween tween)
        {
            DOTween.tweens.Remove(tween);
            tweens.Add((lastAt, tween));
            duration = Math.Max(duration, lastAt + tween.Length);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            callbacks.Add((duration, callback));
            return this;
        }

        /// <summary>
        /// Loops set on a Sequence only stretch its length: its tweens and callbacks play once,
        /// unlike DOTween, which repeats the whole sequence.
        /// </summary>
        internal override void Goto(float time)
        {
            foreach (var (at, tween) in tweens)
            {
                if (time < at || tween.done) continue;
                tween.Goto(Math.Min(time - at, tween.Length));
                tween.done = time - at >= tween.Length;
            }
            while (fired < callbacks.Count && time >= callbacks[fired].at) callbacks[fired++].callback();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static Sequence Sequence() => Add(new Sequence());

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        internal static void Step(float deltaTime)
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.done) continue;
                tween.elapsed += deltaTime;
                tween.Goto(Math.Min(tween.elapsed, tween.Length));
                tween.done |= tween.elapsed >= tween.Length;
            }
            tweens.RemoveAll(t => t.done);
        }
    }

    public static class ShortcutExtensions
    {
        static Tween To(object target, float duration, Func<Action<float>> begin) =>
            DOTween.Add(new Tween { target = target, duration = duration, begin = begin });

        public static Tween DOAnchorPosX(this RectTransform t, float endValue, float duration) => To(t, duration, () =>
        {
            float a = t.anchoredPosition.x;
            return p => t.anchoredPosition = new Vector2(a + (endValue - a) * p, t.anchoredPosition.y);
        });

        public static Tween DOAnchorPosY(this RectTransform t, float endValue, float duration) => To(t, duration, () =>
        {
            float a = t.anchoredPosition.y;
            return p => t.anchoredPosition = new Vector2(t.anchoredPosition.x, a + (endValue - a) * p);
        });

        public static Tween DOMove(this Transform t, Vector3 endValue, float duration) => To(t, duration, () =>
        {
            var a = t.position;
            return p => t.position = a + (endValue - a) * p;
        });

        public static Tween DOScale(this Transform t, float endValue, float duration) => To(t, duration, () =>
        {
            var a = t.localScale;
            return p => t.localScale = a + (Vector3.one * endValue - a) * p;
        });

        public static Tween DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => To(t, duration, () =>
        {
            var a = t.rotation;
            var euler = a.eulerAngles;
            return p => t.rotation = mode == RotateMode.Fast
                ? Quaternion.Slerp(a, Quaternion.Euler(endValue), p)
                : Quaternion.Euler(euler + (endValue - euler) * p);
        });

        public static Tween DOJump(this Transform t, Vector3 endValue, float jumpPower, int numJumps, float duration) => To(t, duration, () =>
        {
            var a = t.position;
            return p => t.position = a + (endValue - a) * p + Vector3.up * (jumpPower * MathF.Abs(MathF.Sin(MathF.PI * numJumps * p)));
        });

        public static Tween DOFade(this TMP_Text t, float endValue, float duration) => To(t, duration, () =>
        {
            float a = t.alpha;
            return p => t.alpha = a + (endValue - a) * p;
        });

        // Kills the tweens of this target that play on their own, not those inside a sequence
        public static void DOKill(this Component target)
        {
            foreach (var tween in DOTween.tweens)
                if (ReferenceEquals(tween.target, target)) tween.done = true;
        }
    }
}
