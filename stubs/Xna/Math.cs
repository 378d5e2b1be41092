// Stand-in for XNA Game Studio 3.1: the maths types (Vector2, Vector3, Matrix, MathHelper, Rectangle),
// row-vector and right-handed as in XNA; matrix work is done with System.Numerics.
using System;
using System.Globalization;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only the members the game calls are defined: Vector2 has just subtraction and equality,
    /// Vector3 has no Length, Dot or Normalize, and Rectangle has no Contains or Intersects. Using
    /// any other XNA member therefore fails to compile instead of behaving differently. Matrix
    /// products, inversion and the Create methods are passed to System.Numerics.Matrix4x4, whose
    /// fields map one to one onto M11 to M44.
    /// </summary>
    public struct Vector2 : IEquatable<Vector2>
    {
        public float X, Y;

        public Vector2(float x, float y) { X = x; Y = y; }

        public static Vector2 Zero { get { return new Vector2(); } }

        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public bool Equals(Vector2 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
        public override int GetHashCode() { return HashCode.Combine(X, Y); }
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(Vector2 xy, float z) { X = xy.X; Y = xy.Y; Z = z; }
        public Vector3(float value) { X = value; Y = value; Z = value; }

        public static Vector3 Zero { get { return new Vector3(); } }
        public static Vector3 One { get { return new Vector3(1f); } }
        public static Vector3 Up { get { return new Vector3(0f, 1f, 0f); } }

        /// <summary>The point times the matrix, as a row vector with w = 1 (no division by w).</summary>
        public static Vector3 Transform(Vector3 v, Matrix m)
        {
            return new Vector3(
                v.X * m.M11 + v.Y * m.M21 + v.Z * m.M31 + m.M41,
                v.X * m.M12 + v.Y * m.M22 + v.Z * m.M32 + m.M42,
                v.X * m.M13 + v.Y * m.M23 + v.Z * m.M33 + m.M43);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.X, -a.Y, -a.Z); }
        public static Vector3 operator *(Vector3 a, float s) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
        public static Vector3 operator *(float s, Vector3 a) { return a * s; }
        public static Vector3 operator /(Vector3 a, float s) { return new Vector3(a.X / s, a.Y / s, a.Z / s); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

        public bool Equals(Vector3 other) { return this == other; }
        public override bool Equals(object obj) { return obj is Vector3 && this == (Vector3)obj; }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Z); }
        public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "{{X:{0} Y:{1} Z:{2}}}", X, Y, Z); }
    }

    /// <summary>
    /// A 4x4 matrix for row vectors (v * M), fields as in XNA so that XmlSerializer keeps it whole.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14; M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34; M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity { get { return From(N.Matrix4x4.Identity); } }

        /// <summary>The translation row (M41, M42, M43); read-only so serialization skips it.</summary>
        public Vector3 Translation { get { return new Vector3(M41, M42, M43); } }

        public static Matrix CreateLookAt(Vector3 position, Vector3 target, Vector3 up)
        {
            return From(N.Matrix4x4.CreateLookAt(V(position), V(target), V(up)));
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float near, float far)
        {
            return From(N.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, near, far));
        }

        public static Matrix CreateRotationX(float radians) { return From(N.Matrix4x4.CreateRotationX(radians)); }
        public static Matrix CreateRotationY(float radians) { return From(N.Matrix4x4.CreateRotationY(radians)); }
        public static Matrix CreateRotationZ(float radians) { return From(N.Matrix4x4.CreateRotationZ(radians)); }
        public static Matrix CreateTranslation(Vector3 position) { return From(N.Matrix4x4.CreateTranslation(V(position))); }
        public static Matrix CreateTranslation(float x, float y, float z) { return CreateTranslation(new Vector3(x, y, z)); }
        public static Matrix CreateScale(float scale) { return From(N.Matrix4x4.CreateScale(scale)); }
        public static Matrix CreateScale(Vector3 scales) { return From(N.Matrix4x4.CreateScale(V(scales))); }

        public static Matrix Invert(Matrix m)
        {
            N.Matrix4x4 inverse;
            N.Matrix4x4.Invert(m.ToNumerics(), out inverse);
            return From(inverse);
        }

        public static Matrix operator *(Matrix a, Matrix b) { return From(a.ToNumerics() * b.ToNumerics()); }

        internal N.Matrix4x4 ToNumerics()
        {
            return new N.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
        }

        internal static Matrix From(N.Matrix4x4 m)
        {
            return new Matrix(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
                              m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44);
        }

        private static N.Vector3 V(Vector3 v) { return new N.Vector3(v.X, v.Y, v.Z); }
    }

    public static class MathHelper
    {
        public const float TwoPi = (float)(Math.PI * 2);
        public const float PiOver2 = (float)(Math.PI / 2);

        public static float ToRadians(float degrees) { return (float)(degrees * Math.PI / 180.0); }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;

        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }

        public int Right { get { return X + Width; } }
        public int Bottom { get { return Y + Height; } }

    }
}
