/*
 * Sets up a 2D constraint for the Animation Rigging pipeline that bends a bone chain along a cubic
 * Bezier curve. The data struct names the root, tip, anchor and two handles. The binder walks from
 * the tip up to the root to build the chain of read-write handles and binds the other three
 * read-only. Each update the job measures the chain's total length, then turns the bones from root
 * to tip, reusing Angle and Turn from TwoBoneIKConstraint2DJob.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Animations.Rigging;

namespace BeastBreaker.Animation
{
    [Serializable]
    public struct BezierIKConstraint2DJobData : IAnimationJobData
    {
        public Transform root;
        public Transform tip;
        public Transform anchor;
        public Transform handle1;
        public Transform handle2;

        /// <summary>
        /// All five transforms must be set; the binder reads every one of them.
        /// </summary>
        public bool IsValid() => root != null && tip != null && anchor != null && handle1 != null && handle2 != null;

        public void SetDefaultValues()
        {
            root = tip = anchor = handle1 = handle2 = null;
        }
    }

    /// <summary>
    /// Lays the chain along the cubic Bezier curve from the root, pulled by handle1 and handle2, to
    /// the anchor: each bone turns about z so its end points at the curve's point at that joint's
    /// share of the chain's length.
    /// </summary>
    public struct BezierIKConstraint2DJob : IWeightedAnimationJob
    {
        /// <summary>
        /// From the root down to the tip.
        /// </summary>
        public ReadWriteTransformHandle[] chain;
        public ReadOnlyTransformHandle anchor;
        public ReadOnlyTransformHandle handle1;
        public ReadOnlyTransformHandle handle2;

        public FloatProperty jobWeight { get; set; }

        public void ProcessAnimation(AnimationStream stream)
        {
            float weight = jobWeight.Get(stream);
            // The curve starts at the root's joint, and turning only rotates bones, so the start
            // never moves away from the root.
            Vector3 start = chain[0].GetPosition(stream);
            Vector3 pull1 = handle1.GetPosition(stream);
            Vector3 pull2 = handle2.GetPosition(stream);
            Vector3 end = anchor.GetPosition(stream);

            // For three bones of lengths 1, 2 and 1, length is 4.
            float length = 0;
            for (int i = 1; i < chain.Length; i++)
                length += (chain[i].GetPosition(stream) - chain[i - 1].GetPosition(stream)).magnitude;

            float covered = 0;
            for (int i = 0; i < chain.Length - 1; i++)
            {
                // Positions are read after the earlier bones have turned, so joint and boneEnd are
                // where those turns put them.
                Vector3 joint = chain[i].GetPosition(stream);
                Vector3 boneEnd = chain[i + 1].GetPosition(stream);
                covered += (boneEnd - joint).magnitude;
                // With bones 1, 2 and 1, t is 0.25, then 0.75, then 1, so the last bone's end aims
                // at the anchor itself.
                float t = covered / length;
                float u = 1 - t;
                // Cubic Bernstein weights. At t = 0.25 (u = 0.75) they are 0.421875, 0.421875,
                // 0.140625 and 0.015625, which sum to 1.
                Vector3 point = start * (u * u * u) + pull1 * (3 * u * u * t) + pull2 * (3 * u * t * t) + end * (t * t * t);
                // DeltaAngle gives the shortest signed turn, from -180 to 180. A bone at 170
                // degrees aiming at -170 turns 20, not -340.
                float degrees = Mathf.DeltaAngle(TwoBoneIKConstraint2DJob.Angle(boneEnd - joint), TwoBoneIKConstraint2DJob.Angle(point - joint));
                // A weight of 0.5 turns each bone halfway. The tip's own rotation is never
                // changed, because the loop ends at its parent.
                TwoBoneIKConstraint2DJob.Turn(chain[i], stream, degrees * weight);
            }
        }
    }

    public class BezierIKConstraint2DJobBinder : AnimationJobBinder<BezierIKConstraint2DJob, BezierIKConstraint2DJobData>
    {
        public override BezierIKConstraint2DJob Create(Animator animator, ref BezierIKConstraint2DJobData data, Component component)
        {
            var chain = new List<ReadWriteTransformHandle>();
            // The root is added and then the walk stops; Insert(0) keeps the root at index 0. A
            // root that is not an ancestor lets the walk run up to the hierarchy's top.
            for (Transform bone = data.tip; bone != null; bone = bone == data.root ? null : bone.parent)
                chain.Insert(0, ReadWriteTransformHandle.Bind(animator, bone));
            return new BezierIKConstraint2DJob()
            {
                chain = chain.ToArray(),
                anchor = ReadOnlyTransformHandle.Bind(animator, data.anchor),
                handle1 = ReadOnlyTransformHandle.Bind(animator, data.handle1),
                handle2 = ReadOnlyTransformHandle.Bind(animator, data.handle2),
            };
        }

        /// <summary>
        /// The job holds only handles, so there is nothing to release.
        /// </summary>
        public override void Destroy(BezierIKConstraint2DJob job) { }
    }
}
