// Stand-in for DOTween (namespace DG.Tweening): linear tweens of a float, stepped by Engine.Frame
// on simulated time. Only the members that src/ calls.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
    }

    public static class DOTween
    {
        internal static readonly List<Tweener> running = new List<Tweener>();

        /// <summary>
        /// Tweens from the getter's value now to endValue over duration seconds, from the next frame on.
        /// </summary>
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            var tweener = new Tweener(getter(), setter, endValue, duration);
            running.Add(tweener);
            return tweener;
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tweener in running.ToList().Where(running.Contains))
            {
                tweener.Step(deltaTime);
            }
        }
    }

    public class Tweener
    {
        private readonly float _startValue;
        private readonly Action<float> _setter;
        private readonly float _endValue;
        private readonly float _duration;
        private float _elapsed;
        private Action _onUpdate;
        private Action _onComplete;

        internal Tweener(float startValue, Action<float> setter, float endValue, float duration)
        {
            _startValue = startValue;
            _setter = setter;
            _endValue = endValue;
            _duration = duration;
        }

        public Tweener SetEase(Ease ease) => this;

        public Tweener OnUpdate(Action action)
        {
            _onUpdate = action;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            _onComplete = action;
            return this;
        }

        /// <summary>
        /// Stops the tween where it is, without OnComplete.
        /// </summary>
        public void Kill()
        {
            DOTween.running.Remove(this);
        }

        /// <summary>
        /// The last step sets the end value exactly, then calls OnComplete once.
        /// </summary>
        internal void Step(float deltaTime)
        {
            _elapsed += deltaTime;
            var complete = _elapsed >= _duration;
            _setter(complete ? _endValue : _startValue + (_endValue - _startValue) * (_elapsed / _duration));
            _onUpdate?.Invoke();
            if (complete)
            {
                Kill();
                _onComplete?.Invoke();
            }
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Moves the x of the position only, so another motion can change y meanwhile.
        /// </summary>
        public static Tweener DOMoveX(this Transform transform, float endValue, float duration)
        {
            return DOTween.To(() => transform.position.x, x => transform.position.x = x, endValue, duration);
        }

        /// <summary>
        /// Moves the y of the position only, so another motion can change x meanwhile.
        /// </summary>
        public static Tweener DOMoveY(this Transform transform, float endValue, float duration)
        {
            return DOTween.To(() => transform.position.y, y => transform.position.y = y, endValue, duration);
        }
    }
}
