// Stand-in for the Unity engine's Transform and RectTransform: a parent chain of local position,
// rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [field: SerializeField] public Vector3 localPosition { get; set; }
        [field: SerializeField] public Quaternion localRotation { get; set; } = Quaternion.identity;
        [field: SerializeField] public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        Transform parentValue;
        readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Read-only in this stub; Unity's parent also has a setter that reparents.
        /// </summary>
        public Transform parent => parentValue;

        /// <summary>
        /// Internal here, whereas Unity's root is public.
        /// </summary>
        internal Transform root => parentValue == null ? this : parentValue.root;

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Enumerates a copy, so children may be reparented or destroyed meanwhile.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>
        /// Activation follows the new parent, as in the engine.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var position = this.position;
            var rotation = this.rotation;
            bool wasActive = gameObject.activeInHierarchy;
            parentValue?.children.Remove(this);
            parentValue = parent;
            if (parent != null)
            {
                parent.children.Add(this);
                gameObject.sceneValue = parent.gameObject.scene;
            }
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
            }
            if (wasActive != gameObject.activeInHierarchy)
                gameObject.Propagate(!wasActive);
        }

        public Vector3 position
        {
            get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
            set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
            set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }

        /// <summary>
        /// Read-only in this stub, whereas Unity's eulerAngles can also be set.
        /// </summary>
        public Vector3 eulerAngles => rotation.eulerAngles;

        public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 point)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, point);
            return parentValue == null ? local : parentValue.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var local = parentValue == null ? point : parentValue.InverseTransformPoint(point);
            local = Quaternion.Inverse(localRotation) * (local - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }
    }

    /// <summary>
    /// Its rect on a canvas is sizeDelta around its position.
    /// </summary>
    public class RectTransform : Transform
    {
        /// <summary>
        /// A stored value not linked to localPosition or the anchors, unlike Unity, where setting
        /// anchoredPosition moves the RectTransform.
        /// </summary>
        [field: SerializeField] public Vector2 anchoredPosition { get; set; }
        [field: SerializeField] public Vector2 anchorMax { get; set; }
        [field: SerializeField] public Vector2 sizeDelta { get; set; }
    }
}
