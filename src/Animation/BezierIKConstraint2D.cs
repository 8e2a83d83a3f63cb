/*
 * Empty Animation Rigging component whose behaviour comes entirely from the job, data and binder
 * types it names.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Animations.Rigging;


namespace BeastBreaker.Animation {
    public class BezierIKConstraint2D : RigConstraint<
        BezierIKConstraint2DJob,
        BezierIKConstraint2DJobData,
        BezierIKConstraint2DJobBinder> { }

}
