/*
 * Plain value bundle of two handle positions, each with a radius, plus a scale factor.
 */
using UnityEngine;

namespace BeastBreaker.Animation {
    public struct AnimationEffectorHandleData {

        public Vector3 translationHandlePosition;
        public float translationHandleRadius;
        public Vector3 rotationHandlePosition;
        public float rotationHandleRadius;
        public float scale;
    }
}
