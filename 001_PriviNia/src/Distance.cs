using System;
using Direct3D;

namespace PriviNia
{
    /// <summary>
    /// Measures the distance between two picked points.
    /// </summary>
    internal class Distance : IDisposable
    {
        internal Distance(GraphCtrl graphCtrl)
        {
        }

        /// <summary>
        /// Begins measuring.
        /// </summary>
        internal void b()
        {
        }

        /// <summary>
        /// Ends measuring and clears the points.
        /// </summary>
        internal void h()
        {
        }

        internal void Draw(Direct3DDevice device)
        {
        }

        public void Dispose()
        {
        }
    }
}
