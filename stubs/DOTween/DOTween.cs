// Stand-in for DOTween (DG.Tweening), not the real one: the tweens that the project makes, with
// the settings it uses, advanced by Time.deltaTime in each PlayerLoop.Frame through a hidden
// driver behaviour. Written from the project's callers and DOTween's documented behaviour.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>
    /// InQuart eases in as t^4; every other ease is linear here.
    /// </summary>
    public enum Ease
    {
        Linear,
        InQuart,
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    public class Tweener
    {
        private readonly float duration;
        private Func<Action<float>> startup;
        private Action<float> apply;
        private float elapsed;

        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal TweenCallback onComplete;
        internal bool playing = true;
        internal bool killed;

        /// <summary>
        /// startup runs when the delay is over and gives the step that applies an eased 0..1.
        /// </summary>
        internal Tweener(float duration, Func<Action<float>> startup)
        {
            this.duration = duration;
            this.startup = startup;
        }

        internal void Advance(float deltaTime)
        {
            if (!playing || killed)
            {
                return;
            }

            elapsed += deltaTime;
            float played = elapsed - delay;
            if (played < 0)
            {
                return;
            }
            if (startup != null)
            {
                apply = startup();
                startup = null;
            }

            int passes = duration > 0 ? (int)(played / duration) : int.MaxValue;
            if (loops >= 0 && passes >= Math.Max(loops, 1))
            {
                killed = true;
                apply(Eased(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f));
                if (onComplete != null)
                {
                    onComplete();
                }
                return;
            }

            float t = (played - passes * duration) / duration;
            apply(Eased(loopType == LoopType.Yoyo && passes % 2 == 1 ? 1f - t : t));
        }

        private float Eased(float t)
        {
            return ease == Ease.InQuart ? t * t * t * t : t;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();
        private static GameObject driver;

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Add(duration, () => t => setter(startValue + (endValue - startValue) * t));
        }

        /// <summary>
        /// Tweens the alpha alone, from the alpha when the tween starts, of the colour the getter
        /// gives at each step.
        /// </summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return Add(duration, () =>
            {
                float start = getter().a;
                return t =>
                {
                    Color color = getter();
                    color.a = start + (endValue - start) * t;
                    setter(color);
                };
            });
        }

        /// <summary>
        /// A tween plays from its creation.
        /// </summary>
        internal static Tweener Add(float duration, Func<Action<float>> startup)
        {
            if (!driver)
            {
                driver = new GameObject("[DOTween]");
                driver.AddComponent<TweenDriver>();
            }
            Tweener tweener = new Tweener(duration, startup);
            tweens.Add(tweener);
            return tweener;
        }

        private sealed class TweenDriver : MonoBehaviour
        {
            private void Update()
            {
                foreach (Tweener tweener in tweens.ToArray())
                {
                    // Safe mode: a tween that throws is killed and the others go on.
                    try
                    {
                        tweener.Advance(Time.deltaTime);
                    }
                    catch (Exception)
                    {
                        tweener.killed = true;
                    }
                }
                tweens.RemoveAll(tweener => tweener.killed);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Add(duration, () =>
            {
                Vector3 start = target.localPosition;
                return t =>
                {
                    Vector3 position = start + (endValue - start) * t;
                    target.localPosition = snapping ? new Vector3((float)Math.Round(position.x), (float)Math.Round(position.y), (float)Math.Round(position.z)) : position;
                };
            });
        }
    }

    /// <summary>
    /// Settings and controls; each does nothing on a null tween and hands it back.
    /// </summary>
    public static class TweenExtensions
    {
        /// <summary>
        /// -1 loops forever; Yoyo plays every other loop backward.
        /// </summary>
        public static Tweener SetLoops(this Tweener t, int loops, LoopType loopType)
        {
            if (t != null)
            {
                t.loops = loops;
                t.loopType = loopType;
            }
            return t;
        }

        public static Tweener SetEase(this Tweener t, Ease ease)
        {
            if (t != null)
            {
                t.ease = ease;
            }
            return t;
        }

        public static Tweener SetDelay(this Tweener t, float delay)
        {
            if (t != null)
            {
                t.delay = delay;
            }
            return t;
        }

        /// <summary>
        /// Called once, after the last loop.
        /// </summary>
        public static Tweener OnComplete(this Tweener t, TweenCallback action)
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }

        public static Tweener Play(this Tweener t)
        {
            if (t != null)
            {
                t.playing = true;
            }
            return t;
        }

        public static Tweener Pause(this Tweener t)
        {
            if (t != null)
            {
                t.playing = false;
            }
            return t;
        }

        /// <summary>
        /// Stops the tween for good, without its OnComplete.
        /// </summary>
        public static void Kill(this Tweener t)
        {
            if (t != null)
            {
                t.killed = true;
            }
        }
    }
}
