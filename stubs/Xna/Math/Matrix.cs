// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Matrix: a 4x4 row-vector matrix, computed through System.Numerics.Matrix4x4.
using System;
using System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Matrix : IEquatable<Matrix>
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        private Matrix4x4 ToNumerics()
        {
            return new Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
        }

        private static Matrix FromNumerics(Matrix4x4 m)
        {
            return new Matrix(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
                m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44);
        }

        private static System.Numerics.Vector3 ToNumerics(Vector3 v)
        {
            return new System.Numerics.Vector3(v.X, v.Y, v.Z);
        }

        public static Matrix Identity { get { return FromNumerics(Matrix4x4.Identity); } }

        public static Matrix CreateScale(float scale)
        {
            return FromNumerics(Matrix4x4.CreateScale(scale));
        }

        public static Matrix CreateScale(float x, float y, float z)
        {
            return FromNumerics(Matrix4x4.CreateScale(x, y, z));
        }

        public static Matrix CreateTranslation(float x, float y, float z)
        {
            return FromNumerics(Matrix4x4.CreateTranslation(x, y, z));
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            return FromNumerics(Matrix4x4.CreateTranslation(ToNumerics(position)));
        }

        public static Matrix CreateRotationX(float radians)
        {
            return FromNumerics(Matrix4x4.CreateRotationX(radians));
        }

        public static Matrix CreateRotationY(float radians)
        {
            return FromNumerics(Matrix4x4.CreateRotationY(radians));
        }

        public static Matrix CreateRotationZ(float radians)
        {
            return FromNumerics(Matrix4x4.CreateRotationZ(radians));
        }

        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle)
        {
            return FromNumerics(Matrix4x4.CreateFromAxisAngle(ToNumerics(axis), angle));
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return FromNumerics(Matrix4x4.CreateLookAt(ToNumerics(cameraPosition), ToNumerics(cameraTarget), ToNumerics(cameraUpVector)));
        }

        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            return FromNumerics(Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance));
        }

        public static Matrix Invert(Matrix matrix)
        {
            Matrix4x4 result;
            Matrix4x4.Invert(matrix.ToNumerics(), out result);
            return FromNumerics(result);
        }

        public static Matrix Multiply(Matrix a, Matrix b)
        {
            return FromNumerics(a.ToNumerics() * b.ToNumerics());
        }

        public static Matrix Lerp(Matrix value1, Matrix value2, float amount)
        {
            return FromNumerics(Matrix4x4.Lerp(value1.ToNumerics(), value2.ToNumerics(), amount));
        }

        public static Matrix operator *(Matrix a, Matrix b) { return Multiply(a, b); }
        public static bool operator ==(Matrix a, Matrix b) { return a.ToNumerics() == b.ToNumerics(); }
        public static bool operator !=(Matrix a, Matrix b) { return !(a == b); }

        public bool Equals(Matrix other) { return this == other; }
        public override bool Equals(object obj) { return obj is Matrix && this == (Matrix)obj; }
        public override int GetHashCode() { return ToNumerics().GetHashCode(); }
    }
}
