/*
 * A mutable 3D vector with public components, computing length, in-place unit normalization, dot
 * and cross products, and a vector built from two Vertex3d points. Normalize changes the instance
 * it is called on, and Dot with normalize set changes both of its argument vectors.
 */
using System;

namespace PriviNia
{
    public class Vector3d
    {
        public double X;
        public double Y;
        public double Z;

        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double Length()
        {
            double Val;
            double z;
            double x;
            double y;

            x = X;
            y = Y;
            z = Z;

            Val = Math.Sqrt((x * x) + (y * y) + (z * z));

            return Val;

        }

        /// <summary>
        /// Divides each component by the length, so (3,0,4) becomes (0.6,0,0.8); a zero vector
        /// stays unchanged because dividing by zero would fill it with NaN.
        /// </summary>
        public void Normalize()
        {
            double len;
            double x, y, z;

            x = X;
            y = Y;
            z = Z;

            len = Math.Sqrt(x * x + y * y + z * z);
            if (len != 0)
            {
                X = X / len;
                Y = Y / len;
                Z = Z / len;
            }
        }

        /// <summary>
        /// When normalize is true, both arguments are normalized in place, so callers see them
        /// changed, and the result is the cosine of the angle between them.
        /// </summary>
        public static double Dot(Vector3d v1, Vector3d v2, bool normalize)
        {
            if (normalize)
            {
                v1.Normalize();
                v2.Normalize();
            }

            double dotProduct = v1.Y * v2.Y + v1.X * v2.X + v1.Z * v2.Z;

            return dotProduct;

        }

        /// <summary>
        /// (1,0,0)×(0,1,0) gives (0,0,1); only the new result is normalized, never the inputs.
        /// </summary>
        public static Vector3d Cross(Vector3d v1, Vector3d v2, bool normalize)
        {
            Vector3d result;
            double x, y, z;

            x = v1.Y * v2.Z - v1.Z * v2.Y;
            y = v1.Z * v2.X - v1.X * v2.Z;
            z = v1.X * v2.Y - v1.Y * v2.X;

            result = new Vector3d(x, y, z);

            if (normalize)
            {
                result.Normalize();
            }

            return result;
        }


        /// <summary>
        /// Points from p1 to p2: p2 minus p1.
        /// </summary>
        public static Vector3d MakeVector(Vertex3d p1, Vertex3d p2, bool normalize)
        {
            Vector3d result;
            double x, y, z;

            x = p2.X - p1.X;
            y = p2.Y - p1.Y;
            z = p2.Z - p1.Z;

            result = new Vector3d(x, y, z);

            if (normalize)
            {
                result.Normalize();
            }

            return result;
        }
    }
}
