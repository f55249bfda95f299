namespace Dranoro.Supervisor.Core.Math.Utils
{
    /// <summary>
    /// An immutable point in a plane, such as an end of a plotted line.
    /// </summary>
    public class Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }
}
