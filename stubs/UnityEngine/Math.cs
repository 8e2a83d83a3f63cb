// Stand-in for the Unity engine's math types: vectors, quaternions, Mathf, colours, gradients and
// animation curves.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0) { }

        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float half = angle * Mathf.Deg2Rad / 2;
            var unit = axis * (1 / axis.magnitude);
            float sin = (float)Math.Sin(half);
            return new Quaternion(unit.x * sin, unit.y * sin, unit.z * sin, (float)Math.Cos(half));
        }

        /// <summary>
        /// Turns about z, then x, then y, as the engine does.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
            => AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, Vector3.forward);

        /// <summary>
        /// Each angle in 0 to 360.
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                float m12 = 2 * (y * z - w * x);
                float ex = (float)Math.Asin(Mathf.Clamp(-m12, -1, 1));
                float ey = (float)Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                float ez = (float)Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
                return new Vector3(Positive(ex), Positive(ey), Positive(ez));
            }
        }

        static float Positive(float radians) => (radians * Mathf.Rad2Deg + 360) % 360;

        public static Quaternion Inverse(Quaternion q)
        {
            float norm = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            return new Quaternion(-q.x / norm, -q.y / norm, -q.z / norm, q.w / norm);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = Cross(u, v) * 2;
            return v + t * q.w + Cross(u, t);
        }

        static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180;
        public const float Rad2Deg = 180 / PI;

        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;
        public static float Abs(float f) => Math.Abs(f);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0, 1);
        public static float Acos(float f) => (float)Math.Acos(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);

        /// <summary>
        /// The shortest turn from current to target, in -180 to 180 degrees.
        /// </summary>
        public static float DeltaAngle(float current, float target)
        {
            float delta = ((target - current) % 360 + 360) % 360;
            return delta > 180 ? delta - 360 : delta;
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);
        public static Color clear => new Color(0, 0, 0, 0);
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    /// <summary>
    /// Colour and alpha each blend linearly between their keys; white with no keys set.
    /// </summary>
    [Serializable]
    public class Gradient
    {
        GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0) };
        GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1, 0) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            // Unlike the engine, which copies the keys into the gradient, this stub keeps the
            // caller's arrays, so changing them after SetKeys changes what Evaluate returns.
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time) => new Color(
            AnimationCurve.Interpolate(time, colorKeys.Length, i => colorKeys[i].time, i => colorKeys[i].color.r, false),
            AnimationCurve.Interpolate(time, colorKeys.Length, i => colorKeys[i].time, i => colorKeys[i].color.g, false),
            AnimationCurve.Interpolate(time, colorKeys.Length, i => colorKeys[i].time, i => colorKeys[i].color.b, false),
            AnimationCurve.Interpolate(time, alphaKeys.Length, i => alphaKeys[i].time, i => alphaKeys[i].alpha, false));
    }

    /// <summary>
    /// Keys with flat tangents: the value eases in and out between each pair; 0 with no keys.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        float[] times = new float[0];
        float[] values = new float[0];

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
            => new AnimationCurve { times = new[] { timeStart, timeEnd }, values = new[] { valueStart, valueEnd } };

        public float Evaluate(float time) => times.Length == 0 ? 0 : Interpolate(time, times.Length, i => times[i], i => values[i], true);

        /// <summary>
        /// Keys in time order; before the first and after the last the end values hold.
        /// </summary>
        internal static float Interpolate(float time, int count, Func<int, float> timeAt, Func<int, float> valueAt, bool smooth)
        {
            if (time <= timeAt(0))
                return valueAt(0);
            for (int i = 1; i < count; i++)
            {
                if (time <= timeAt(i))
                {
                    float f = (time - timeAt(i - 1)) / (timeAt(i) - timeAt(i - 1));
                    if (smooth)
                        f = f * f * (3 - 2 * f);
                    return valueAt(i - 1) + (valueAt(i) - valueAt(i - 1)) * f;
                }
            }
            return valueAt(count - 1);
        }
    }
}
