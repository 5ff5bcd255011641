// Stand-in for DOTween (DG.Tweening): the punch-position tween and DOComplete, run on the host's frames.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        internal Transform target;
        internal Vector3 start, punch;
        internal float duration, elapsed;
        internal int vibrato;

        /// <summary>
        /// Shakes along the punch, vibrato times over the duration, fading out as it settles back.
        /// </summary>
        internal void Apply()
        {
            float t = Mathf.Clamp(elapsed / duration, 0, 1);
            target.localPosition = start + punch * (Mathf.Sin(t * vibrato * Mathf.PI) * (1 - t));
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Reset() => tweens.Clear();

        internal static void Step(float deltaTime)
        {
            foreach (Tweener tween in tweens.ToList())
            {
                tween.elapsed += deltaTime;
                if (!tween.target || tween.elapsed >= tween.duration) Complete(tween);
                else tween.Apply();
            }
        }

        internal static void Complete(Tweener tween)
        {
            if (tween.target) tween.target.localPosition = tween.start;
            tweens.Remove(tween);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            var tween = new Tweener { target = target, start = target.localPosition, punch = punch, duration = duration, vibrato = vibrato };
            DOTween.tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// Finishes the tweens of this target at once and answers how many there were.
        /// </summary>
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            List<Tweener> mine = DOTween.tweens.Where(t => t.target == target).ToList();
            mine.ForEach(DOTween.Complete);
            return mine.Count;
        }
    }
}
