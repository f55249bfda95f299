/*
 * A mutable 3D point with public coordinates, used as the endpoints in Vector3d.MakeVector.
 */
namespace PriviNia
{
    public class Vertex3d
    {
        public double X;
        public double Y;
        public double Z;

        public Vertex3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Gives the origin (0,0,0).
        /// </summary>
        public Vertex3d()
        {
            X = 0;
            Y = 0;
            Z = 0;
        }
    }
}
