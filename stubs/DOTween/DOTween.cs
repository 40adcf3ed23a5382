// Stand-in for DOTween (DG.Tweening): tweens that bring a value to its end over their duration, in scaled game
// time, updated by a component on a "[DOTween]" object as DOTween does.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public class Tweener
    {
        internal Object target;
        internal float from, to, duration, elapsed;
        internal Action<float> setter;

        /// <summary>
        /// Moves on by a frame with DOTween's default ease (OutQuad); false once done or its target is gone.
        /// </summary>
        internal bool update()
        {
            if (!target) return false;
            elapsed += Time.deltaTime;
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            setter(from + (to - from) * (1 - (1 - t) * (1 - t)));
            return t < 1;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) => DOTweenComponent.add(target, target.alpha, endValue, duration, v => target.alpha = v);
        public static Tweener DOFillAmount(this Image target, float endValue, float duration) => DOTweenComponent.add(target, target.fillAmount, endValue, duration, v => target.fillAmount = v);
    }

    class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;
        readonly List<Tweener> tweens = new List<Tweener>();

        internal static Tweener add(Object target, float from, float to, float duration, Action<float> setter)
        {
            if (!instance) instance = new GameObject("[DOTween]").AddComponent<DOTweenComponent>();
            var tween = new Tweener { target = target, from = from, to = to, duration = duration, setter = setter };
            instance.tweens.Add(tween);
            return tween;
        }

        void Update() => tweens.RemoveAll(t => !t.update());
    }
}
