// Stand-in for the Vo helper library: its base behaviours, screen and canvas input checks, and list
// helpers, random picks made with UnityEngine.Random.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Vo
{
    public class VoBehaviour : MonoBehaviour { }

    public class VoSingleton<T> : VoBehaviour where T : VoSingleton<T> { }

    public class VoShake : VoBehaviour { }

    public static class VoInput
    {
        public static bool IsOnScreen(Vector3 screenPosition)
            => screenPosition.x >= 0 && screenPosition.x <= Screen.width && screenPosition.y >= 0 && screenPosition.y <= Screen.height;

        /// <summary>
        /// True over an active, enabled Graphic under an enabled Canvas, by its RectTransform's rect
        /// (sizeDelta around its position, screen space).
        /// </summary>
        public static bool IsOverlappingCanvas(Vector3 screenPosition)
        {
            foreach (var go in Engine.gameObjects)
            {
                var graphic = go.GetComponent<Graphic>();
                if (graphic == null || !graphic.isActiveAndEnabled || !(go.transform is RectTransform rect) || !UnderCanvas(go.transform))
                    continue;
                var size = Vector3.Scale(rect.sizeDelta, rect.lossyScale);
                var offset = screenPosition - rect.position;
                if (Mathf.Abs(offset.x) <= size.x / 2 && Mathf.Abs(offset.y) <= size.y / 2)
                    return true;
            }
            return false;
        }

        static bool UnderCanvas(Transform transform)
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.GetComponent<Canvas>() is Canvas canvas && canvas.isActiveAndEnabled)
                    return true;
            return false;
        }
    }

    public static class VoHelp
    {
        /// <summary>
        /// Unclamped, so t outside 0..1 goes past a or b.
        /// </summary>
        public static float FreeLerp(float a, float b, float t) => a + (b - a) * t;

        public static T PickRandom<T>(List<T> list) => list[Random.Range(0, list.Count)];

        /// <summary>
        /// Fisher-Yates, in place.
        /// </summary>
        public static void Shuffle<T>(this List<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                (list[i], list[j]) = (list[j], list[i]);
            }
        }
    }
}
