// Stand-in for DOTween: sequences that run their tweens one after another over the engine's frames in
// scaled time, each moving its target linearly from where it stands to the end value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        InOutCirc,
        OutElastic,
        OutBack
    }

    public delegate void TweenCallback();

    public class Tweener
    {
        internal readonly Transform target;
        internal readonly float duration;
        // Called when the tween starts: takes the start value and returns what sets the target at a point in time.
        internal readonly Func<Action<float>> begin;

        internal Tweener(Transform target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
        }

        /// <summary>
        /// The ease is ignored in this stub, so every tween moves linearly; DOTween shapes the
        /// motion by the chosen ease.
        /// </summary>
        public Tweener SetEase(Ease ease) => this;
    }

    public class Sequence
    {
        static readonly List<Sequence> playing = new List<Sequence>();
        readonly List<Tweener> tweens = new List<Tweener>();
        TweenCallback onComplete;
        bool killed;

        internal Sequence()
        {
            playing.Add(this);
            Engine.Run(Run());
        }

        public Sequence Append(Tweener tween)
        {
            tweens.Add(tween);
            return this;
        }

        public Sequence OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        // A sequence plays from the frame after it is made.
        public Sequence Play() => this;

        IEnumerator Run()
        {
            yield return null;
            foreach (var tween in tweens)
            {
                var apply = tween.begin();
                for (var time = 0f; time < tween.duration && !killed; time += Time.deltaTime)
                {
                    apply(time / tween.duration);
                    yield return null;
                }
                if (killed)
                {
                    yield break;
                }
                apply(1f);
            }
            playing.Remove(this);
            onComplete?.Invoke();
        }

        internal static void Kill(Transform target)
        {
            foreach (var sequence in playing.Where(s => s.tweens.Any(t => t.target == target)).ToList())
            {
                sequence.killed = true;
                playing.Remove(sequence);
            }
        }
    }

    public static class DOTween
    {
        public static DG.Tweening.Sequence Sequence() => new DG.Tweening.Sequence();
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.localScale;
                return t => target.localScale = start + (Vector3.one * endValue - start) * t;
            });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var start = target.position.y;
                return t => target.position.y = start + (endValue - start) * t;
            });
        }

        public static void DOKill(this Transform target)
        {
            Sequence.Kill(target);
        }
    }
}
