// Stand-in for XNA Framework 3.1 (see README): the maths types the game calls, handing on to
// System.Numerics.
using System;
using Num = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float PiOver4 = (float)(Math.PI / 4);

        public static float ToRadians(float degrees)
        {
            return degrees * Pi / 180f;
        }
    }

    public struct Vector2
    {
        public float X, Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2 Zero
        {
            get { return new Vector2(0, 0); }
        }
    }

    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        internal Vector3(Num.Vector3 v) : this(v.X, v.Y, v.Z) { }

        internal Num.Vector3 ToNumerics()
        {
            return new Num.Vector3(X, Y, Z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.ToNumerics() + b.ToNumerics());
        }

        public static Vector3 operator *(Vector3 a, float k)
        {
            return new Vector3(a.ToNumerics() * k);
        }
    }

    public struct Matrix
    {
        internal Num.Matrix4x4 M;

        internal Matrix(Num.Matrix4x4 m)
        {
            M = m;
        }

        public static Matrix Identity
        {
            get { return new Matrix(Num.Matrix4x4.Identity); }
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return new Matrix(a.M * b.M);
        }

        public static Matrix CreateScale(float x, float y, float z)
        {
            return new Matrix(Num.Matrix4x4.CreateScale(x, y, z));
        }

        public static Matrix CreateRotationZ(float radians)
        {
            return new Matrix(Num.Matrix4x4.CreateRotationZ(radians));
        }

        public static Matrix CreateTranslation(float x, float y, float z)
        {
            return new Matrix(Num.Matrix4x4.CreateTranslation(x, y, z));
        }

        public static Matrix CreateLookAt(Vector3 position, Vector3 target, Vector3 up)
        {
            return new Matrix(Num.Matrix4x4.CreateLookAt(position.ToNumerics(), target.ToNumerics(), up.ToNumerics()));
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float near, float far)
        {
            return new Matrix(Num.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, near, far));
        }
    }

    public struct Color
    {
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public byte A { get; set; }

        /// <summary>
        /// Values are cast, not clamped as XNA does, so 300 becomes 44 and -1 becomes 255.
        /// </summary>
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}
