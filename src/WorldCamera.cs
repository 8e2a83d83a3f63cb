/*
 * Camera singleton that reads and sets its x and y while keeping z, and maps screen points to
 * world points at depth cameraDist, the z = 0 plane when the camera sits on negative z facing +z.
 */
using UnityEngine;
using Vo;
using DG.Tweening;

namespace BeastBreaker
{
    public class WorldCamera : VoSingleton<WorldCamera>
    {
        [Header("Pointers")]
        public Camera camera;
        public VoShake shaker;

        public float cameraDist => -transform.position.z;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public Vector3 GetWorldPos(Vector2 screenPos)
        {
            return camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, cameraDist));
        }
    }
}
