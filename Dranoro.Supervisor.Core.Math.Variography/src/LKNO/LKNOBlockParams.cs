#region Imports
using System;
using Dranoro.Supervisor.Core.Math.Utils;

#endregion

namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    /// <summary>
    /// <see cref="LKNOBlockParams"/> is a container class used with <see cref="LKNOLocalTopcutCalculator"/>.
    /// </summary>
    /// <remarks>
    /// Container class that defines the size and centroid of the block being krigged.
    /// </remarks>
    public class LKNOBlockParams
    {
        /// <summary>
        /// Gets or sets the centroid.
        /// </summary>
        /// <value>The centroid.</value>
        public Point3d Centroid { get; set; }

        /// <summary>
        /// Number of blocks along each axis. The three-argument constructor leaves this unset.
        /// </summary>
        public Size3<int> NxNyNz { get; private set; }

        /// <summary>
        /// Gets or sets the discretisation.
        /// </summary>
        /// <value>The discretisation.</value>
        public Size3<int> Discretisation { get; private set; }
        /// <summary>
        /// Gets or sets the extent.
        /// </summary>
        /// <value>The extent.</value>
        public Size3<double> Size { get; private set; }

        /// <summary>
        /// Full form, which also records the block counts along each axis.
        /// </summary>
        public LKNOBlockParams(Point3d centroid, Size3<int> nxnynz, Size3<int> discretisation, Size3<double> size)
        {
            Centroid = centroid;
            Discretisation = discretisation;
            Size = size;
            NxNyNz = nxnynz;
        }

        /// <summary>
        /// Leaves NxNyNz unset, so callers that read it need the four-argument constructor.
        /// </summary>
        public LKNOBlockParams(Point3d centroid, Size3<int> discretisation, Size3<double> size)
        {
            Centroid = centroid;
            Discretisation = discretisation;
            Size = size;
        }

    }
}
