// Stand-in for DOTween (DG.Tweening): only the members that the scripts call. Tweens of a
// transform's local position and angles towards a target over a time on the engine's clock.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        OutQuad,
        Linear
    }

    public class Tweener
    {
        private readonly Vector3 from;
        private readonly Vector3 to;
        private readonly float duration;
        private readonly Action<Vector3> set;
        private readonly DateTimeOffset start = Engine.clock.Now;
        private Ease ease = Ease.OutQuad;
        private Action complete;

        internal Tweener(Vector3 from, Vector3 to, float duration, Action<Vector3> set)
        {
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.set = set;
            Engine.update += Step;
        }

        private void Step()
        {
            var t = Math.Min(1f, (float) (Engine.clock.Now - start).TotalSeconds / duration);
            set(from + (to - from) * (ease == Ease.Linear ? t : t * (2 - t)));
            if (t < 1f) return;
            Engine.update -= Step;
            complete?.Invoke();
        }

        public Tweener OnComplete(Action action)
        {
            complete = action;
            return this;
        }

        public Tweener SetEase(Ease value)
        {
            ease = value;
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target.localPosition, endValue, duration, v => target.localPosition = v);

        /// <summary>
        /// Angles move component by component, so 350 to 10 turns back through 180, whereas
        /// DOTween's default Fast mode takes the shorter way.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target.localEulerAngles, endValue, duration, v => target.localEulerAngles = v);
    }
}
