// Stand-in for SlimDX's Matrix (SlimDX is not served): a 4x4 float matrix in Direct3D's row-vector
// convention (v' = v * M, translation in the fourth row), so Multiply(a, b) applies a, then b.
// Only what SpectrumPC's code calls; the arithmetic is real.
using System;

namespace SlimDX {

    /// <summary>
    /// A 4x4 matrix of floats, row-major, for row vectors.
    /// </summary>
    public struct Matrix {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        /// <summary>
        /// Gets the identity matrix.
        /// </summary>
        public static Matrix Identity {
            get {
                return new Matrix { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };
            }
        }

        /// <summary>
        /// Creates a rotation about the Y axis by the given angle in radians.
        /// </summary>
        public static Matrix RotationY(float angle) {
            float cos = (float)Math.Cos(angle);
            float sin = (float)Math.Sin(angle);
            Matrix result = Identity;
            result.M11 = cos;
            result.M13 = -sin;
            result.M31 = sin;
            result.M33 = cos;
            return result;
        }

        /// <summary>
        /// Creates a scaling along each axis.
        /// </summary>
        public static Matrix Scaling(float x, float y, float z) {
            return new Matrix { M11 = x, M22 = y, M33 = z, M44 = 1 };
        }

        /// <summary>
        /// Creates a translation.
        /// </summary>
        public static Matrix Translation(float x, float y, float z) {
            Matrix result = Identity;
            result.M41 = x;
            result.M42 = y;
            result.M43 = z;
            return result;
        }

        /// <summary>
        /// Multiplies two matrices: the result applies left, then right.
        /// </summary>
        public static Matrix Multiply(Matrix left, Matrix right) {
            float[,] a = left.toArray();
            float[,] b = right.toArray();
            float[,] c = new float[4, 4];
            for(int i = 0; i < 4; i++) {
                for(int j = 0; j < 4; j++) {
                    c[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
                }
            }
            return new Matrix {
                M11 = c[0, 0], M12 = c[0, 1], M13 = c[0, 2], M14 = c[0, 3],
                M21 = c[1, 0], M22 = c[1, 1], M23 = c[1, 2], M24 = c[1, 3],
                M31 = c[2, 0], M32 = c[2, 1], M33 = c[2, 2], M34 = c[2, 3],
                M41 = c[3, 0], M42 = c[3, 1], M43 = c[3, 2], M44 = c[3, 3]
            };
        }

        private float[,] toArray() {
            return new float[,] {
                { M11, M12, M13, M14 },
                { M21, M22, M23, M24 },
                { M31, M32, M33, M34 },
                { M41, M42, M43, M44 }
            };
        }
    }
}
