namespace Dranoro.Supervisor.Core.Math.Utils
{
    /// <summary>
    /// An immutable point, or a block size, in 3-D. The parameterless form is the origin.
    /// </summary>
    public class Point3d
    {
        public Point3d()
        {
        }

        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }
}
