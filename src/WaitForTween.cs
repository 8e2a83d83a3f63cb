using DG.Tweening;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker
{
    /// <summary>
    /// DOTween has a method yield return tween.WaitForCompletion();
    /// But that only checks if the tween is complete on the next frame, unnecessarily slowing it down
    /// </summary>
    public readonly struct WaitForTween : IAwaitInstruction
    {
        readonly Tween tween;

        /// <summary>
        /// A null or killed tween counts as complete, so awaiting it never hangs.
        /// </summary>
        public bool IsCompleted()
            => tween == null || !tween.active || tween.IsComplete();

        public WaitForTween(Tween tween)
        {
            this.tween = tween;
        }
    }
}
