using System;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Animations.Rigging;

namespace BeastBreaker.Animation
{
    [Serializable]
    public struct TwoBoneIKConstraint2DJobData : IAnimationJobData
    {
        public Transform root;
        public Transform mid;
        public Transform tip;
        public Transform target;

        public bool IsValid() => root != null && mid != null && tip != null && target != null;

        public void SetDefaultValues()
        {
            root = mid = tip = target = null;
        }
    }

    /// <summary>
    /// Turns root, then mid, about z so the tip reaches the target; out of reach the chain points
    /// straight at it. jobWeight blends the turns: 0 changes nothing, 1 turns fully.
    /// </summary>
    public struct TwoBoneIKConstraint2DJob : IWeightedAnimationJob
    {
        public ReadWriteTransformHandle root;
        public ReadWriteTransformHandle mid;
        public ReadOnlyTransformHandle tip;
        public ReadOnlyTransformHandle target;

        public FloatProperty jobWeight { get; set; }

        public void ProcessAnimation(AnimationStream stream)
        {
            float weight = jobWeight.Get(stream);
            Vector3 rootPosition = root.GetPosition(stream);
            Vector3 midPosition = mid.GetPosition(stream);
            Vector3 tipPosition = tip.GetPosition(stream);
            Vector3 targetPosition = target.GetPosition(stream);

            float upper = (midPosition - rootPosition).magnitude;
            float lower = (tipPosition - midPosition).magnitude;
            float reach = Mathf.Clamp((targetPosition - rootPosition).magnitude, Mathf.Abs(upper - lower), upper + lower);
            // Law of cosines: the angle at the root between the target and the mid joint.
            float rootAngle = Mathf.Acos(Mathf.Clamp((upper * upper + reach * reach - lower * lower) / (2 * upper * reach), -1, 1)) * Mathf.Rad2Deg;
            // The bend stays on the side of the root-to-tip line where the mid joint lies now.
            Vector3 rootToTip = tipPosition - rootPosition;
            Vector3 rootToMid = midPosition - rootPosition;
            float side = rootToTip.x * rootToMid.y - rootToTip.y * rootToMid.x < 0 ? -1 : 1;
            Turn(root, stream, Mathf.DeltaAngle(Angle(rootToMid), Angle(targetPosition - rootPosition) + side * rootAngle) * weight);

            midPosition = mid.GetPosition(stream);
            tipPosition = tip.GetPosition(stream);
            Turn(mid, stream, Mathf.DeltaAngle(Angle(tipPosition - midPosition), Angle(targetPosition - midPosition)) * weight);
        }

        /// <summary>
        /// Direction in the XY plane, in degrees from the x axis.
        /// </summary>
        internal static float Angle(Vector3 direction) => Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

        internal static void Turn(ReadWriteTransformHandle handle, AnimationStream stream, float degrees)
            => handle.SetRotation(stream, Quaternion.AngleAxis(degrees, Vector3.forward) * handle.GetRotation(stream));
    }

    public class TwoBoneIKConstraint2DJobBinder : AnimationJobBinder<TwoBoneIKConstraint2DJob, TwoBoneIKConstraint2DJobData>
    {
        public override TwoBoneIKConstraint2DJob Create(Animator animator, ref TwoBoneIKConstraint2DJobData data, Component component)
        {
            return new TwoBoneIKConstraint2DJob()
            {
                root = ReadWriteTransformHandle.Bind(animator, data.root),
                mid = ReadWriteTransformHandle.Bind(animator, data.mid),
                tip = ReadOnlyTransformHandle.Bind(animator, data.tip),
                target = ReadOnlyTransformHandle.Bind(animator, data.target),
            };
        }

        public override void Destroy(TwoBoneIKConstraint2DJob job) { }
    }
}
