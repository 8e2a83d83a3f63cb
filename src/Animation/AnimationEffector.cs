/*
 * Works out where an effector's translation and rotation handles sit in world space, and draws
 * matching gizmo spheres over them. GetHandleData puts the translation handle at the object's
 * position. It puts the rotation handle at a scaled distance along the object's rotated x axis.
 * OnDrawGizmos asks for this data on every draw, so the spheres follow the transform.
 */
using UnityEngine;

namespace BeastBreaker.Animation
{
    [SelectionBase()]
    public class AnimationEffector : Vo.VoBehaviour
    {
        public bool canBeTranslated = true;
        public float translationHandleRadius = 200f;
        public bool canBeRotated = true;
        public float rotationHandleRadius = 200f;
        public float rotationHandleLength = 600f;
        public float initialRotation = 0;
        public Color color = Color.white;

        public void OnDrawGizmos()
        {
            var data = GetHandleData();
            // Spheres are drawn fully transparent and 5% larger than the handles, so they cover
            // each handle area without being seen.
            Gizmos.color = Color.clear;
            if (canBeRotated)
            {
                Gizmos.DrawSphere(data.rotationHandlePosition, data.rotationHandleRadius * 1.05f);
            }
            if (canBeTranslated)
            {
                Gizmos.DrawSphere(data.translationHandlePosition, data.translationHandleRadius * 1.05f);
            }
        }

        public AnimationEffectorHandleData GetHandleData()
        {
            // The smaller of the x and y world scales sizes every handle, so non-uniform scaling
            // never stretches them.
            float scale = Mathf.Min(transform.lossyScale.x, transform.lossyScale.y);
            Vector3 translationPosition = transform.position;
            Vector3 rotationPosition = new Vector3(rotationHandleLength * scale, 0);
            // Example: length 600, scale 0.5, z rotation 90 and initialRotation 0 turn (300, 0)
            // into (0, 300) before the position is added.
            rotationPosition = Quaternion.AngleAxis(transform.eulerAngles.z + initialRotation, Vector3.forward) * rotationPosition;
            rotationPosition += translationPosition;
            return new AnimationEffectorHandleData()
            {
                translationHandlePosition = translationPosition,
                translationHandleRadius = translationHandleRadius * scale,
                rotationHandlePosition = rotationPosition,
                rotationHandleRadius = rotationHandleRadius * scale,
                scale = scale,
            };
        }
    }
}
