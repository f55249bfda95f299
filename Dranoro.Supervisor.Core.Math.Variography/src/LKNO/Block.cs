namespace Dranoro.Supervisor.Core.Math.Variography.LKNO
{
    using Supervisor.Core.Math.Utils;
    using Supervisor.Core.Math.Variography.Kna;
    using System;
    using System.Linq;

    /// <summary>
    /// Blank cell object
    /// </summary>
    public class BlankCell
    {
        /// <summary>
        /// Gets or sets the centroid.
        /// </summary>
        /// <value>
        /// The centroid.
        /// </value>
        public Point3d Centroid { get; set; }

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public Size3<double> Size { get; set; }

        /// <summary>
        /// Gets or sets the domain.
        /// </summary>
        /// <value>
        /// The domain.
        /// </value>
        public string Domain { get; set; }

        /// <summary>
        /// Gets or sets the density.
        /// </summary>
        /// <value>
        /// The density.
        /// </value>
        public double Density { get; set; }

        /// <summary>
        /// Gets or sets the IJK.
        /// </summary>
        /// <value>
        /// The IJK.
        /// </value>
        public int IJK { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlankCell"/> class.
        /// </summary>
        /// <param name="_centroid">The centroid.</param>
        public BlankCell(Point3d _centroid)
        {
            // Properties not taken by a constructor keep their defaults, e.g. Domain stays null
            // and IJK and Density stay 0.
            Centroid = _centroid;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BlankCell"/> class.
        /// </summary>
        /// <param name="_centroid">The centroid.</param>
        /// <param name="_domain">The domain.</param>
        public BlankCell(Point3d _centroid, string _domain)
        {
            Centroid = _centroid;
            Domain = _domain;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BlankCell"/> class.
        /// </summary>
        public BlankCell(Point3d _centroid, Size3<double> _blockSize,
         double _den, int ijk)
        {
            // IJK defaults to 0 in the constructors without it, which cannot be told apart from a
            // real index of 0.
            Centroid = _centroid;
            Size = _blockSize;
            Density = _den;
            IJK = ijk;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BlankCell"/> class.
        /// </summary>
        public BlankCell(Point3d _centroid, Size3<double> _blockSize,
         double _den, string _domain, int ijk)
        {
            Centroid = _centroid;
            Size = _blockSize;
            Density = _den;
            IJK = ijk;
            Domain = _domain;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="BlankCell"/> class.
        /// </summary>
        public BlankCell(Point3d _centroid, Size3<double> _blockSize,
         double _den, string _domain)
        {
            Centroid = _centroid;
            Size = _blockSize;
            Density = _den;
            Domain = _domain;
        }
    }
    /// <summary>
    /// Container for Data information
    /// </summary>
    public class Data
    {
        /// <summary>
        /// Parallel arrays: index i in x, y, z, vr, dh and record refers to the same sample. An
        /// empty data set gives arrays of length 0.
        /// </summary>
        public double[] x;
        public double[] y;
        public double[] z;
        public double[] vr;
        public double[] record;
        public string[] dh;

        public Data(KnaDataSet dataSet)
        {
            Initialise(dataSet);
        }

        private void Initialise(KnaDataSet dataSet)
        {
            vr = dataSet.Values.Select(v => v.Value).ToArray();
            x = dataSet.Values.Select(v => v.X).ToArray();
            y = dataSet.Values.Select(v => v.Y).ToArray();
            z = dataSet.Values.Select(v => v.Z).ToArray();
            // Drill-hole ids are trimmed, and null ids stay null instead of becoming empty
            // strings.
            dh = dataSet.Values.Select(v => v.DrillHoleId == null ? (string)null : v.DrillHoleId.Trim()).ToArray();

            // The original sample position as a double, e.g. three samples give {0, 1, 2}.
            record = Enumerable.Range(0, vr.Length).Select(i => (double)i).ToArray();
        }
    }
}
