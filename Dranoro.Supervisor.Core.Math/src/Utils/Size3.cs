namespace Dranoro.Supervisor.Core.Math.Utils
{
    /// <summary>
    /// An immutable triple of sizes or counts along X, Y and Z.
    /// </summary>
    public class Size3<T>
    {
        public Size3(T inX, T inY, T inZ)
        {
            InX = inX;
            InY = inY;
            InZ = inZ;
        }

        public T InX { get; }
        public T InY { get; }
        public T InZ { get; }
    }
}
