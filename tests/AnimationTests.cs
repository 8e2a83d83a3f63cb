/*
 * Drives the rig constraints and the effector handles on bone chains built as one GameObject per
 * bone, then checks world positions after a ProcessAnimation call on a fresh AnimationStream. Each
 * constraint sits with its Animator on one Rig object. Its data struct is taken by ref, so the
 * bones assigned here go into the constraint itself, and each test fills the data before calling
 * CreateJob.
 */
using BeastBreaker.Animation;
using UnityEngine;
using UnityEngine.Animations;
using Xunit;

namespace BeastBreaker.Tests;

public class AnimationTests
{
    /// <summary>
    /// Parents without keeping the world position, so x and y are local to the parent bone; a null
    /// parent makes a root at that world point.
    /// </summary>
    static Transform Bone(string name, Transform parent, float x, float y)
    {
        var bone = new GameObject(name).transform;
        bone.SetParent(parent, false);
        bone.localPosition = new Vector3(x, y);
        return bone;
    }

    static T Rig<T>(out Animator animator) where T : Component
    {
        var rig = new GameObject("Rig");
        animator = rig.AddComponent<Animator>();
        return rig.AddComponent<T>();
    }

    /// <summary>
    /// Compares x and y to three decimal places; z is not checked.
    /// </summary>
    static void Near(float x, float y, Vector3 actual)
    {
        Assert.Equal(x, actual.x, 3);
        Assert.Equal(y, actual.y, 3);
    }

    [Fact]
    public void EffectorPlacesAndDrawsItsHandlesByItsSmallerScale()
    {
        // With parent scale (2, 0.5), the local point (5, 40) lands at (10, 20) in the world, and
        // the smaller scale, 0.5, is the one the handles are expected to use.
        var parent = new GameObject("Parent").transform;
        parent.localScale = new Vector3(2, 0.5f, 1);
        var effector = new GameObject("Effector").AddComponent<AnimationEffector>();
        effector.transform.SetParent(parent, false);
        effector.transform.localPosition = new Vector3(5, 40);
        effector.transform.localRotation = Quaternion.Euler(0, 0, 60);
        effector.initialRotation = 30;

        var data = effector.GetHandleData();
        Near(10, 20, data.translationHandlePosition);
        Near(10, 320, data.rotationHandlePosition);
        Assert.Equal((0.5f, 100f, 100f), (data.scale, data.translationHandleRadius, data.rotationHandleRadius));

        // Gizmos keeps drawn spheres in a shared list, so it is cleared to count only this draw.
        Gizmos.spheres.Clear();
        effector.canBeRotated = false;
        effector.OnDrawGizmos();
        // With rotation off, a single sphere is expected: at the translation handle, 5% wider than
        // its radius, in Color.clear.
        Assert.Equal((data.translationHandlePosition, 100f * 1.05f, Color.clear), Assert.Single(Gizmos.spheres));
    }

    [Fact]
    public void TwoBoneIKPutsTheTipOnTheTargetKeepingTheBendSide()
    {
        var constraint = Rig<TwoBoneIKConstraint2D>(out var animator);
        ref var data = ref constraint.data;
        // Two bones of length 1; the mid's +20 degrees makes the chain bend counterclockwise.
        data.root = Bone("Root", null, 0, 0);
        data.root.localRotation = Quaternion.Euler(0, 0, -10);
        data.mid = Bone("Mid", data.root, 1, 0);
        data.mid.localRotation = Quaternion.Euler(0, 0, 20);
        data.tip = Bone("Tip", data.mid, 1, 0);
        data.target = Bone("Target", null, 1, 1);
        var job = constraint.CreateJob(animator);

        constraint.weight = 0;
        job.ProcessAnimation(new AnimationStream());
        // eulerAngles gives angles in 0..360, so -10 reads as 350; weight 0 leaves the root as it
        // was.
        Assert.Equal(-10, data.root.eulerAngles.z - 360, 3);

        constraint.weight = 1;
        job.ProcessAnimation(new AnimationStream());
        // Target (1, 1) can be reached two ways, with mid at (1, 0) or at (0, 1); only (1, 0)
        // keeps the counterclockwise bend.
        Near(1, 1, data.tip.position);
        Near(1, 0, data.mid.position);

        // At distance 5 the target is past the chain's reach of 2, so the chain is expected to lie
        // straight toward it.
        data.target.position = new Vector3(0, 5);
        job.ProcessAnimation(new AnimationStream());
        Near(0, 1, data.mid.position);
        Near(0, 2, data.tip.position);
    }

    [Fact]
    public void BezierIKLaysTheChainAlongTheCurve()
    {
        var constraint = Rig<BezierIKConstraint2D>(out var animator);
        ref var data = ref constraint.data;
        data.root = Bone("Root", null, 0, 0);
        // Four bones one unit apart, Root, First, Second and Tip, for a chain length of 3.
        data.tip = Bone("Tip", Bone("Second", Bone("First", data.root, 1, 0), 1, 0), 1, 0);
        data.handle1 = Bone("Handle1", null, 0, 1);
        data.handle2 = Bone("Handle2", null, 0, 2);
        data.anchor = Bone("Anchor", null, 0, 3);

        // Root, both handles and the anchor lie evenly spaced on the y axis, so the curve is the
        // straight segment to (0, 3) and the bones are expected one unit apart along it.
        constraint.CreateJob(animator).ProcessAnimation(new AnimationStream());

        Near(0, 1, data.root.GetChild(0).position);
        Near(0, 2, data.tip.parent.position);
        Near(0, 3, data.tip.position);
    }

    [Fact]
    public void FlipConstraintFollowsTheSourcesLocalXScale()
    {
        var constraint = Rig<FlipConstraint>(out var animator);
        ref var data = ref constraint.data;
        data.source = Bone("Source", null, 0, 0);
        data.constrainedObject = Bone("Arm", null, 0, 0);
        data.constrainedObject.localScale = new Vector3(2, 3, 1);
        var job = constraint.CreateJob(animator);

        data.source.localScale = new Vector3(-1.5f, 1, 1);
        constraint.weight = 0.4f;
        // Weight 0.4 leaves the scale alone; at 0.5 only the sign of x is taken from the source,
        // so 2 becomes -2, not 2 times 1.5.
        job.ProcessAnimation(new AnimationStream());
        Assert.Equal(new Vector3(2, 3, 1), data.constrainedObject.localScale);
        constraint.weight = 0.5f;
        job.ProcessAnimation(new AnimationStream());
        Assert.Equal(new Vector3(-2, 3, 1), data.constrainedObject.localScale);

        // A positive source x flips the arm back.
        data.source.localScale = new Vector3(1, 1, 1);
        job.ProcessAnimation(new AnimationStream());
        Assert.Equal(new Vector3(2, 3, 1), data.constrainedObject.localScale);
    }
}
