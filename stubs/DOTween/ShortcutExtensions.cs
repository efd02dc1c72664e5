// Stand-in for DOTween (DG.Tweening): the DO* shortcuts on transforms and UI that the project calls.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                var to = new Vector3(endValue, endValue, endValue);
                return t => target.localScale = from + (to - from) * t;
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.position;
                return t => target.position = from + (endValue - from) * t;
            });
        }

        // The shortest way to the end rotation, as RotateMode.Fast.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.rotation;
                var to = Quaternion.Euler(endValue);
                return t => target.rotation = Quaternion.Lerp(from, to, t);
            });
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.color.a;
                return t =>
                {
                    var c = target.color;
                    c.a = from + (endValue - from) * t;
                    target.color = c;
                };
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                float from = target.alpha;
                return t => target.alpha = from + (endValue - from) * t;
            });
        }
    }
}
