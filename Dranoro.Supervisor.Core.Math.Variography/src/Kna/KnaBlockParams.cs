using System;
using System.Linq;
using Dranoro.Supervisor.Core.Math.Utils;

namespace Dranoro.Supervisor.Core.Math.Variography.Kna
{

    /// <summary>
    /// Block grid definition: centroid, discretisation and size, plus grid counts and a search
    /// margin when it is built from a data set.
    /// </summary>
    public class KnaBlockParams
    {
        public Point3d Centroid
        {
            get;
            set;
        }

        public Size3<int> Discretisation
        {
            get;
            private set;
        }

        public Size3<double> Size
        {
            get;
            private set;
        }

        /// <summary>
        /// Direct constructor. It leaves XYZTolerantDistance and NxNyNz at their defaults.
        /// </summary>
        public KnaBlockParams(Point3d centroid, Size3<int> discretisation, Size3<double> size)
        {
            Centroid = centroid;
            Discretisation = discretisation;
            Size = size;
        }

        /// <summary>
        /// Size of the margin outside which no samples are included.
        /// </summary>
        public Point3d XYZTolerantDistance { get; set; }

        /// <summary>
        /// Number of blocks in X, Y Z.
        /// </summary>
        public Size3<int> NxNyNz { get; set; }
        
        /// <summary>
        /// Construct a new Block.
        /// </summary>
        /// <param name="dataSet">pass the dataset.</param>
        /// <param name="xyzTolerantDistance">Size of tolerance allowed around the block.</param>
        /// <param name="discretisation">ndisc Discretisation (3 numbers).</param>
        /// <param name="size">Size of the block.</param>
        /// <remarks> This is just used to extract the origin block.</remarks>
        public KnaBlockParams(KnaDataSet dataSet, Point3d xyzTolerantDistance, Size3<int> discretisation, Size3<double> size)
        {
            XYZTolerantDistance = xyzTolerantDistance;
            // The block count and minimum corner must be computed before the centroid, because
            // OriginCentroid reads the minimum.
            NumberOfBlockInXYX(dataSet, xyzTolerantDistance, size, out nXnYnZ, out minXYZ);
            NxNyNz = nXnYnZ;
            // Find the centroid of the Origin block 
            Centroid = OriginCentroid(minXYZ, size, xyzTolerantDistance); //origin of block 

            Discretisation = discretisation;
            Size = size;
        }

        #region private members

        private Size3<int> nXnYnZ;
        private Point3d minXYZ;
        private Point3d maxXYZ;
        
        private void NumberOfBlockInXYX(KnaDataSet dataSet, Point3d _xyzTolerantDistance, Size3<double> _size, out Size3<int> _nXnYnZ, out Point3d _minXYZ)
        {
           
            var x_values = dataSet.Values.Select(v => v.X).ToArray();
            var y_values = dataSet.Values.Select(v => v.Y).ToArray();
            var z_values = dataSet.Values.Select(v => v.Z).ToArray();

            Array.Sort(x_values);
            Array.Sort(y_values);
            Array.Sort(z_values);

            // The arrays are sorted ascending, so the last element is the maximum and the first
            // the minimum on each axis. An empty data set throws here.
            var maxXYZ_point = new Point3d(x_values[x_values.Length - 1], y_values[y_values.Length - 1], z_values[z_values.Length - 1]);
            _minXYZ = new Point3d (x_values[0], y_values[0],z_values[0]);

            // Block count per axis is the sample extent plus a tolerance margin on both sides,
            // divided by block size. Convert.ToInt32 rounds to nearest (banker's rounding on .5),
            // so an extent of 95 with margin 5 and size 10 gives 105/10 = 10.5, which becomes 10
            // blocks.
            var numOfBlockInX = Convert.ToInt32 (System.Math.Abs (maxXYZ_point.X - _minXYZ.X + 2 * _xyzTolerantDistance.X) / _size.InX);
            var numOfBlockInY = Convert.ToInt32 (System.Math.Abs (maxXYZ_point.Y - _minXYZ.Y + 2 * _xyzTolerantDistance.Y) / _size.InY);
            var numOfBlockInZ = Convert.ToInt32 (System.Math.Abs (maxXYZ_point.Z - _minXYZ.Z + 2 * _xyzTolerantDistance.Z) / _size.InZ);
            _nXnYnZ = new Size3<int>(numOfBlockInX, numOfBlockInY, numOfBlockInZ);
        }

        private  Point3d OriginCentroid(Point3d _minXYZ, Size3<double> _size, Point3d _xyzTolerantDistance)
        {
                // The origin block centre sits half a block in from the lower corner of the padded
                // extent. For example, minimum X 100, size 10 and margin 5 give 100 + 5 - 5 = 100.
                var xc = _minXYZ.X + 0.5 * _size.InX - _xyzTolerantDistance.X ;
            var yc = _minXYZ.Y + 0.5 * _size.InY - _xyzTolerantDistance.Y ;
            var zc = _minXYZ.Z + 0.5 * _size.InZ -  _xyzTolerantDistance.Z ;
            return new Point3d (xc, yc, zc);
        }
        #endregion
    }

}
