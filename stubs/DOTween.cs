// Replacement for DOTween (DG.Tweening): the members src/ calls, really tweening over game time,
// frame by frame. Its tweens live outside the scenes, so they survive scene loads.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public class Tween
    {
        internal float _duration, _elapsed;
        internal int _loops = 1;
        internal System.Action<float> _apply;
        System.Action _onComplete;

        public void Kill() => DOTween._tweens.Remove(this);
        // -1 loops forever.
        public Tween SetLoops(int loops) { _loops = loops; return this; }
        /// <summary>
        /// The argument is ignored here, whereas in DOTween SetUpdate(true) makes the tween ignore
        /// Time.timeScale.
        /// </summary>
        public Tween SetUpdate(bool isIndependentUpdate) => this;
        public Tween OnComplete(System.Action action) { _onComplete = action; return this; }

        internal void Step(float deltaTime)
        {
            _elapsed += deltaTime;
            if (_elapsed < _duration)
            {
                // Progress is applied linearly with no easing, unlike DOTween, whose default ease
                // is OutQuad.
                _apply?.Invoke(_elapsed / _duration);
                return;
            }
            _apply?.Invoke(1);
            if (_loops < 0 || --_loops > 0)
            {
                _elapsed -= _duration;
                return;
            }
            Kill();
            _onComplete?.Invoke();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> _tweens = new();

        internal static Tween To(System.Action<float> apply, float duration)
        {
            var tween = new Tween { _apply = apply, _duration = duration };
            _tweens.Add(tween);
            return tween;
        }

        internal static void Update(float deltaTime)
        {
            foreach (var tween in _tweens.ToList())
                if (_tweens.Contains(tween)) tween.Step(deltaTime);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, System.Action callback) => DOTween.To(null, delay).OnComplete(callback);
    }

    public static class ShortcutExtensions
    {
        static Tween Fade(float from, float to, float duration, System.Action<float> set) =>
            DOTween.To(p => set(Mathf.Lerp(from, to, p)), duration);

        public static Tween DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Fade(target.color.a, endValue, duration, a => target.color.a = a);
        public static Tween DOFade(this Image target, float endValue, float duration) =>
            Fade(target.color.a, endValue, duration, a => target.color.a = a);
        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            Fade(target.alpha, endValue, duration, a => target.alpha = a);
        public static Tween DOFade(this AudioSource target, float endValue, float duration) =>
            Fade(target.volume, endValue, duration, v => target.volume = v);

        // Random offsets within strength each frame, back at the start at each loop's end.
        public static Tween DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            // vibrato, randomness, snapping and fadeOut are ignored here, unlike in DOTween.
            var start = target._local;
            return DOTween.To(p => target._local = p >= 1 ? start : start + new Vector3(
                Random.Range(-strength.x, strength.x), Random.Range(-strength.y, strength.y), Random.Range(-strength.z, strength.z)), duration);
        }
    }
}
