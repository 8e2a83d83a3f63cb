// Stand-in for the DOTween package: a float tween moves linearly over the frames Engine.Step runs
// and is killed once complete.
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class Tween
    {
        internal DOSetter<float> setter;
        internal float startValue;
        internal float endValue;
        internal float duration;
        internal float elapsed;
        bool complete;

        public bool active { get; private set; } = true;

        public bool IsComplete() => complete;

        public void Kill() => active = false;

        internal void Step(float deltaTime)
        {
            elapsed += deltaTime;
            float t = duration <= 0 || elapsed >= duration ? 1 : elapsed / duration;
            // The value moves linearly from start to end, unlike DOTween, whose default ease is
            // OutQuad.
            setter(startValue + (endValue - startValue) * t);
            if (t >= 1)
            {
                complete = true;
                Kill();
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        public static Tween To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var tween = new Tween { setter = setter, startValue = getter(), endValue = endValue, duration = duration };
            tweens.Add(tween);
            return tween;
        }

        internal static void Step(float deltaTime)
        {
            tweens.RemoveAll(tween => !tween.active);
            foreach (var tween in tweens.ToArray())
                tween.Step(deltaTime);
        }
    }
}
