/*
 * Stand-in for Unity's value types: Vector2, Vector3, Rect, Color, RectOffset and the Mathf
 * helpers that the plugin calls.
 */
using System;

namespace UnityEngine
{
    /// <summary>
    /// A 2D point or offset.
    /// </summary>
    public struct Vector2
    {
        /// <summary>Horizontal component.</summary>
        public float x;
        /// <summary>Vertical component.</summary>
        public float y;

        /// <summary>Creates a vector.</summary>
        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        /// <summary>(0, 0).</summary>
        public static Vector2 zero => new Vector2(0, 0);

        /// <summary>Component-wise difference.</summary>
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        /// <summary>Component-wise sum.</summary>
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    }

    /// <summary>
    /// A 3D point; the mouse position uses x and y.
    /// </summary>
    public struct Vector3
    {
        /// <summary>Components.</summary>
        public float x, y, z;

        /// <summary>Creates a vector.</summary>
        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>
    /// A rectangle from its top-left corner and size, in GUI coordinates (y down).
    /// </summary>
    public struct Rect
    {
        /// <summary>Position and size.</summary>
        public float x, y, width, height;

        /// <summary>Creates a rectangle.</summary>
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        /// <summary>True when the point lies inside, the right and bottom edges excluded.</summary>
        public bool Contains(Vector2 point)
        {
            return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        }

        /// <summary>"(x, y, width, height)".</summary>
        public override string ToString()
        {
            return $"({x:0.##}, {y:0.##}, {width:0.##}, {height:0.##})";
        }
    }

    /// <summary>
    /// An RGBA color with components from 0 to 1.
    /// </summary>
    public struct Color
    {
        /// <summary>Components.</summary>
        public float r, g, b, a;

        /// <summary>Creates an opaque color.</summary>
        public Color(float r, float g, float b) : this(r, g, b, 1f)
        {
        }

        /// <summary>Creates a color.</summary>
        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        /// <summary>Named colors.</summary>
        public static Color red => new Color(1f, 0f, 0f);
        /// <summary>Named colors.</summary>
        public static Color green => new Color(0f, 1f, 0f);
        /// <summary>Named colors.</summary>
        public static Color yellow => new Color(1f, 0.92f, 0.016f);
        /// <summary>Named colors.</summary>
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        /// <summary>Named colors.</summary>
        public static Color white => new Color(1f, 1f, 1f);
        /// <summary>Named colors.</summary>
        public static Color clear => new Color(0f, 0f, 0f, 0f);
    }

    /// <summary>
    /// Padding or margin on the four sides of a style.
    /// </summary>
    public class RectOffset
    {
        /// <summary>Sizes.</summary>
        public int left, right, top, bottom;

        /// <summary>Creates an empty offset.</summary>
        public RectOffset()
        {
        }

        /// <summary>Creates an offset.</summary>
        public RectOffset(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
        }
    }

    /// <summary>
    /// Float helpers.
    /// </summary>
    public static class Mathf
    {
        /// <summary>Limits value to [min, max].</summary>
        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        /// <summary>The larger of two values.</summary>
        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }
    }
}
