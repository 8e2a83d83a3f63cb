/*
 * Animation-rigging constraint that copies one transform's horizontal flip onto another. The
 * binder binds the constrained object read-write and the source read-only. On each update the job
 * gives the constrained object's local x scale the sign of the source's.
 */
using System;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Animations.Rigging;

namespace BeastBreaker.Animation
{
    [Serializable]
    public struct FlipConstraintJobData : IAnimationJobData
    {
        public Transform constrainedObject;
        public Transform source;

        public bool IsValid() => constrainedObject != null && source != null;

        public void SetDefaultValues()
        {
            constrainedObject = source = null;
        }
    }

    /// <summary>
    /// While the source's local x scale is negative the constrained object's local x scale is
    /// negative, else positive, its size kept; it applies at a weight of one half or more.
    /// </summary>
    public struct FlipConstraintJob : IWeightedAnimationJob
    {
        public ReadWriteTransformHandle constrainedObject;
        public ReadOnlyTransformHandle source;

        public FloatProperty jobWeight { get; set; }

        public void ProcessAnimation(AnimationStream stream)
        {
            // The weight acts as an on/off switch with no blend. At 0.49 the scale is left alone,
            // and at 0.5 the flip applies fully.
            if (jobWeight.Get(stream) < 0.5f)
                return;
            Vector3 scale = constrainedObject.GetLocalScale(stream);
            // Only the sign is copied, and y and z are untouched. A constrained x of -2 stays -2
            // for a source x of -0.5 and becomes 2 for 3. A source x of exactly 0 counts as
            // positive.
            scale.x = Mathf.Abs(scale.x) * (source.GetLocalScale(stream).x < 0 ? -1 : 1);
            constrainedObject.SetLocalScale(stream, scale);
        }
    }

    public class FlipConstraintJobBinder : AnimationJobBinder<FlipConstraintJob, FlipConstraintJobData>
    {
        public override FlipConstraintJob Create(Animator animator, ref FlipConstraintJobData data, Component component)
        {
            return new FlipConstraintJob()
            {
                constrainedObject = ReadWriteTransformHandle.Bind(animator, data.constrainedObject),
                source = ReadOnlyTransformHandle.Bind(animator, data.source),
            };
        }

        /// <summary>
        /// The job holds only handles, so there is nothing to release.
        /// </summary>
        public override void Destroy(FlipConstraintJob job) { }
    }
}
