/*
 * Animation Rigging constraint component with no members of its own, configured wholly through its
 * job, data and binder types.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Animations.Rigging;


namespace BeastBreaker.Animation {
    public class TwoBoneIKConstraint2D : RigConstraint<
        TwoBoneIKConstraint2DJob,
        TwoBoneIKConstraint2DJobData,
        TwoBoneIKConstraint2DJobBinder> { }

}
