// Replacement for the DOTween tween library (DG.Tweening), written from the game's calls: tweens
// run on the engine's frames, driven from a hidden MonoBehaviour's Update, and move linearly.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tween
    {
        private readonly float duration;
        private readonly Action begin;
        private readonly Action<float> apply;
        private readonly Transform target;
        private Action onPlay, onUpdate, onComplete;
        private float elapsed;
        private bool started;
        internal bool inSequence;

        /// <summary>begin reads the start value when the tween starts; apply moves it by the share done.</summary>
        internal Tween(float duration, Action begin, Action<float> apply, Transform target = null)
        {
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
            this.target = target;
            TweenRunner.Add(this);
        }

        public Tween OnPlay(Action action) { onPlay = action; return this; }
        public Tween OnUpdate(Action action) { onUpdate = action; return this; }
        public Tween OnComplete(Action action) { onComplete = action; return this; }

        /// <summary>Advances the tween; true once it has ended. A tween whose target is destroyed is killed.</summary>
        internal bool Step(float deltaTime)
        {
            if (!(target is null) && !target) return true;
            if (!started)
            {
                started = true;
                begin?.Invoke();
                onPlay?.Invoke();
            }
            bool done = Advance(deltaTime);
            onUpdate?.Invoke();
            if (done) onComplete?.Invoke();
            return done;
        }

        protected virtual bool Advance(float deltaTime)
        {
            elapsed += deltaTime;
            float share = duration > 0 ? Math.Min(1f, elapsed / duration) : 1f;
            apply?.Invoke(share);
            return share >= 1f;
        }
    }

    /// <summary>Plays its parts in order; an appended tween no longer runs by itself.</summary>
    public class Sequence : Tween
    {
        private readonly List<Tween> parts = new List<Tween>();
        private int current;

        internal Sequence() : base(0, null, null) { }

        public Sequence Append(Tween tween)
        {
            tween.inSequence = true;
            parts.Add(tween);
            return this;
        }

        public Sequence AppendCallback(Action callback) => Append(new Tween(0, callback, null));

        protected override bool Advance(float deltaTime)
        {
            for (; current < parts.Count; current++, deltaTime = 0)
            {
                if (!parts[current].Step(deltaTime)) return false;
            }
            return true;
        }
    }

    public static class DOTween
    {
        public static Tween To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            float start = 0;
            return new Tween(duration, () => start = getter(), share => setter(start + (endValue - start) * share));
        }

        public static Sequence Sequence() => new Sequence();
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = default;
            return new Tween(duration, () => start = target.position, share => target.position = start + (endValue - start) * share, target);
        }
    }

    /// <summary>The hidden object whose Update runs the tweens; made again after the scene is cleared.</summary>
    internal class TweenRunner : MonoBehaviour
    {
        private static TweenRunner current;
        private readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (!current) current = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            current.tweens.Add(tween);
        }

        private void Update()
        {
            foreach (Tween tween in tweens.ToArray())
            {
                // As in DOTween's safe mode, a callback that throws is logged and its tween killed.
                try
                {
                    if (tween.inSequence || tween.Step(Time.deltaTime)) tweens.Remove(tween);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    tweens.Remove(tween);
                }
            }
        }
    }
}
