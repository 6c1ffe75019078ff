// A small working replacement for DOTween (DG.Tweening): the tweens that src/ starts, moved frame by frame with
// their ease, after their delay, by one hidden object that outlives scene loads, as DOTween's own does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear, InBounce, InOutBounce }
    public delegate void TweenCallback();

    public class Tweener
    {
        readonly UnityEngine.Object target;
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        readonly float duration;
        Vector3 start, end;
        float delay, elapsed;
        bool relative, from, started;
        /// <summary>
        /// An ease that is never set stays Linear here, while DOTween's default ease is OutQuad.
        /// </summary>
        Ease ease;
        TweenCallback done;

        internal Tweener(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            (this.target, this.get, this.set, this.end, this.duration) = (target, get, set, end, duration);
            DOTweenComponent.Add(this);
        }

        public Tweener OnComplete(TweenCallback action) { done = action; return this; }
        public Tweener SetRelative(bool isRelative = true) { relative = isRelative; return this; }
        public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
        public Tweener SetDelay(float delay) { this.delay = delay; return this; }
        public Tweener From() { from = true; return this; }

        // Returns true once the tween is over.
        internal bool Update()
        {
            if (!target) return true;
            elapsed += Time.deltaTime;
            if (elapsed < delay) return false;
            if (!started)
            {
                started = true;
                start = get();
                if (relative) end += start;
                if (from) (start, end) = (end, start);
            }
            float p = duration <= 0 ? 1 : Math.Min(1, (elapsed - delay) / duration);
            set(start + (end - start) * Eased(p));
            if (p < 1) return false;
            done?.Invoke();
            return true;
        }

        float Eased(float p) => ease == Ease.InBounce ? 1 - OutBounce(1 - p)
            : ease == Ease.InOutBounce ? (p < 0.5f ? (1 - OutBounce(1 - 2 * p)) / 2 : (1 + OutBounce(2 * p - 1)) / 2)
            : p;

        static float OutBounce(float p) =>
            p < 1 / 2.75f ? 7.5625f * p * p
            : p < 2 / 2.75f ? 7.5625f * (p -= 1.5f / 2.75f) * p + 0.75f
            : p < 2.5f / 2.75f ? 7.5625f * (p -= 2.25f / 2.75f) * p + 0.9375f
            : 7.5625f * (p -= 2.625f / 2.75f) * p + 0.984375f;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) =>
            new Tweener(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration) =>
            new Tweener(t, () => new Vector3(t.localPosition.y, 0), v => t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z), new Vector3(endValue, 0), duration);

        public static Tweener DOFade(this Image i, float endValue, float duration) =>
            new Tweener(i, () => new Vector3(i.color.a, 0), v => i.color = new Color(i.color.r, i.color.g, i.color.b, v.x), new Vector3(endValue, 0), duration);
    }

    class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;
        readonly List<Tweener> tweens = new();

        internal static void Add(Tweener t)
        {
            if (!instance)
            {
                instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
                DontDestroyOnLoad(instance.gameObject);
            }
            instance.tweens.Add(t);
        }

        void Update()
        {
            foreach (Tweener t in tweens.ToArray())
                if (t.Update()) tweens.Remove(t);
        }
    }
}
