/*
 * Memberless Animation Rigging constraint component; its three generic arguments supply all of its
 * behaviour.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Animations.Rigging;


namespace BeastBreaker.Animation {
    public class FlipConstraint : RigConstraint<
        FlipConstraintJob,
        FlipConstraintJobData,
        FlipConstraintJobBinder> { }
}
