// Stand-in for the Unity engine's built-in components (Camera, Canvas, Animator), Gizmos and the
// attributes the scripts put on their members. Nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// <summary>
        /// Perspective: z is the distance ahead of the camera; the aspect comes from the Screen.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2) * position.z;
            float halfWidth = halfHeight * Screen.width / Screen.height;
            var local = new Vector3(
                (position.x / Screen.width * 2 - 1) * halfWidth,
                (position.y / Screen.height * 2 - 1) * halfHeight,
                position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Canvas : Behaviour { }

    /// <summary>
    /// Keeps the parameters it is given; a set trigger reads as true.
    /// </summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        readonly HashSet<string> triggers = new HashSet<string>();

        public void SetInteger(string name, int value) => integers[name] = value;
        public int GetInteger(string name) => integers.TryGetValue(name, out int value) ? value : 0;
        public void SetTrigger(string name) => triggers.Add(name);
        public bool GetBool(string name) => triggers.Contains(name);
    }

    /// <summary>
    /// Keeps what was drawn for the host to read.
    /// </summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static readonly List<(Vector3 center, float radius, Color color)> spheres = new List<(Vector3, float, Color)>();

        public static void DrawSphere(Vector3 center, float radius) => spheres.Add((center, radius, color));
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    public class TextAreaAttribute : PropertyAttribute { }

    public sealed class SelectionBaseAttribute : Attribute { }

    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
