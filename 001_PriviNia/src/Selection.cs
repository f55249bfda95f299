using System;
using Direct3D;

namespace PriviNia
{
    /// <summary>
    /// A selection boundary drawn with the mouse: a line, a rectangle or a polygon, by mode.
    /// </summary>
    internal class Selection : IDisposable
    {
        internal Selection(GraphCtrl graphCtrl)
        {
        }

        /// <summary>
        /// True once the boundary encloses or divides something.
        /// </summary>
        internal bool Defined { get; }

        /// <summary>
        /// Starts a boundary of the given mode.
        /// </summary>
        internal void a(SelectMode mode)
        {
        }

        /// <summary>
        /// Ends the selection.
        /// </summary>
        internal void f()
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
