namespace Dranoro.Supervisor.Core.Math.Utils
{
    public static class ClampExtensions
    {
        /// <summary>
        /// Limits the value to the range min to max, both included. For example, 12 in 1 to 10
        /// gives 10.
        /// </summary>
        public static int Clamp(this int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }
    }
}
