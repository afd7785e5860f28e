// Stand-in for DOTween (DG.Tweening): the tweens that the game scripts start, moved linearly each frame
// on scaled time, or on unscaled time after SetUpdate(true). A tween whose target is destroyed ends.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween {
        internal float duration, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool independentUpdate, killed;
        internal TweenCallback onComplete;

        internal abstract bool Alive { get; }
        /// <summary>Sets the value for a time between 0 and duration.</summary>
        internal abstract void Goto(float time);

        public void Kill() => killed = true;
    }

    public class Tweener : Tween {
        readonly Transform target;
        readonly Action<float> set;

        internal Tweener(Transform target, float duration, Action<float> set) {
            this.target = target;
            this.duration = duration;
            this.set = set;
            DOTween.tweens.Add(this);
        }

        internal override bool Alive => target != null;
        /// <summary>
        /// Progress here is linear, while DOTween's default ease is OutQuad, so values part way
        /// through a tween differ from the library's.
        /// </summary>
        internal override void Goto(float time) => set(duration > 0 ? Math.Min(time / duration, 1f) : 1f);
    }

    public class Sequence : Tween {
        readonly List<(float at, Tween tween)> parts = new List<(float, Tween)>();

        internal Sequence() => DOTween.tweens.Add(this);

        public Sequence Insert(float atPosition, Tween t) {
            DOTween.tweens.Remove(t);
            parts.Add((atPosition, t));
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }

        internal override bool Alive => parts.TrueForAll(p => p.tween.Alive);
        internal override void Goto(float time) {
            foreach (var p in parts) p.tween.Goto(Math.Clamp(time - p.at, 0, p.tween.duration));
        }
    }

    public static class DOTween {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static DG.Tweening.Sequence Sequence() => new DG.Tweening.Sequence();

        public static int KillAll() {
            int count = tweens.Count;
            tweens.Clear();
            return count;
        }

        internal static void Update(float scaled, float unscaled) {
            foreach (Tween t in tweens.ToArray()) {
                if (t.killed || !t.Alive) {
                    tweens.Remove(t);
                    continue;
                }
                t.elapsed += t.independentUpdate ? unscaled : scaled;
                int loop = t.duration > 0 ? (int)(t.elapsed / t.duration) : t.loops;
                if (t.elapsed >= t.duration * t.loops - 1e-4f) {
                    tweens.Remove(t);
                    t.Goto(t.loopType == LoopType.Yoyo && t.loops % 2 == 0 ? 0 : t.duration);
                    t.onComplete?.Invoke();
                } else {
                    float time = t.elapsed - loop * t.duration;
                    t.Goto(t.loopType == LoopType.Yoyo && loop % 2 == 1 ? t.duration - time : time);
                }
            }
        }
    }

    public static class ShortcutExtensions {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
            Vector3 from = target.localScale;
            return new Tweener(target, duration, p => target.localScale = Vector3.Lerp(from, endValue, p));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) {
            float from = target.position.y;
            return new Tweener(target, duration, p => {
                Vector3 at = target.position;
                target.position = new Vector3(at.x, from + (endValue - from) * p, at.z);
            });
        }
    }

    public static class TweenSettingsExtensions {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
            t.onComplete = action;
            return t;
        }

        /// <summary>
        /// A loops value of -1, which DOTween takes as infinite, makes this stub finish the tween
        /// on its first update, because duration times loops is then negative.
        /// </summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        /// <summary>true: the tween runs on unscaled time, so Time.timeScale 0 does not hold it.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween {
            t.independentUpdate = isIndependentUpdate;
            return t;
        }
    }
}
