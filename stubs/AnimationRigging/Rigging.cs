// Stand-in for the Animation Rigging package and the animation job types of UnityEngine.Animations.
// Transform handles read and write the bound Transform directly. The host creates a constraint's job
// and calls ProcessAnimation, as the engine's animation update would.
using System;

namespace UnityEngine.Animations
{
    public struct AnimationStream { }

    public interface IAnimationJob
    {
        void ProcessAnimation(AnimationStream stream);
    }
}

namespace UnityEngine.Animations.Rigging
{
    public interface IWeightedAnimationJob : IAnimationJob
    {
        FloatProperty jobWeight { get; set; }
    }

    public interface IAnimationJobData
    {
        bool IsValid();
        void SetDefaultValues();
    }

    public abstract class AnimationJobBinder<TJob, TData>
        where TJob : struct, IWeightedAnimationJob
        where TData : struct, IAnimationJobData
    {
        public abstract TJob Create(Animator animator, ref TData data, Component component);
        public abstract void Destroy(TJob job);
    }

    public struct FloatProperty
    {
        internal Func<float> value;

        public float Get(AnimationStream stream) => value();
    }

    public struct ReadWriteTransformHandle
    {
        Transform transform;

        public static ReadWriteTransformHandle Bind(Animator animator, Transform transform) => new ReadWriteTransformHandle { transform = transform };

        public Vector3 GetPosition(AnimationStream stream) => transform.position;
        public Quaternion GetRotation(AnimationStream stream) => transform.rotation;
        public void SetRotation(AnimationStream stream, Quaternion rotation) => transform.rotation = rotation;
        public Vector3 GetLocalScale(AnimationStream stream) => transform.localScale;
        public void SetLocalScale(AnimationStream stream, Vector3 scale) => transform.localScale = scale;
    }

    public struct ReadOnlyTransformHandle
    {
        Transform transform;

        public static ReadOnlyTransformHandle Bind(Animator animator, Transform transform) => new ReadOnlyTransformHandle { transform = transform };

        public Vector3 GetPosition(AnimationStream stream) => transform.position;
        public Vector3 GetLocalScale(AnimationStream stream) => transform.localScale;
    }

    /// <summary>
    /// Binds a job to this component: the binder makes it from the data, and its jobWeight reads the
    /// component's weight.
    /// </summary>
    public class RigConstraint<TJob, TData, TBinder> : MonoBehaviour
        where TJob : struct, IWeightedAnimationJob
        where TData : struct, IAnimationJobData
        where TBinder : AnimationJobBinder<TJob, TData>, new()
    {
        static readonly TBinder binder = new TBinder();

        [SerializeField] float weightValue = 1;
        [SerializeField] TData dataValue;

        /// <summary>
        /// Kept within 0 to 1.
        /// </summary>
        public float weight
        {
            get => weightValue;
            set => weightValue = Mathf.Clamp01(value);
        }

        public ref TData data => ref dataValue;

        /// <summary>
        /// Data that is not valid makes no job.
        /// </summary>
        public IAnimationJob CreateJob(Animator animator)
        {
            if (!dataValue.IsValid())
            {
                Debug.LogError($"{GetType().Name} on '{name}' is not valid: a transform is missing.", this);
                return null;
            }
            var job = binder.Create(animator, ref dataValue, this);
            job.jobWeight = new FloatProperty { value = () => weight };
            return job;
        }

        public void DestroyJob(IAnimationJob job) => binder.Destroy((TJob)job);
    }
}
