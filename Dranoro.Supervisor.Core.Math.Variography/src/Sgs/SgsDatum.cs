namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
    /// <summary>
    /// A single sample. The Domain value is "1" unless one is given, and Weight is 1 unless one is
    /// given.
    /// </summary>
    public class SgsDatum
    {
        #region Public Properties

        /// <summary>
        /// Drill hole identifier.
        /// </summary>
        public string DrillHoleId { get; private set; }

        /// <summary>
        /// X coordinate position.
        /// </summary>
        public double X { get; private set; }

        /// <summary>
        /// Y coordinate position.
        /// </summary>
        public double Y { get; private set; }

        /// <summary>
        /// Z coordinate position.
        /// </summary>
        public double Z { get; private set; }

        /// <summary>
        /// Data value.
        /// </summary>
        public double Value { get; private set; }

        /// <summary>
        /// Weight.
        /// </summary>
        public double Weight { get; private set; }

        /// <summary>
        /// Domain description.
        /// </summary>
        public string Domain { get; private set; }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="_dhid">Drill hole identifier.</param>
        /// <param name="_x">X coordinate position.</param>
        /// <param name="_y">Y coordinate position.</param>
        /// <param name="_z">Z coordinate position.</param>
        /// <param name="_grade">Value of datum.</param>
        /// <param name="_weight">Weight.</param>
        public SgsDatum(string _dhid, double _x, double _y, double _z, double _grade, double _weight)
        {
            DrillHoleId = _dhid;
            X = _x;
            Y = _y;
            Z = _z;
            Value = _grade;
            Weight = _weight;
            // The default domain is "1".
            Domain = "1";
        }
        public SgsDatum(string _dhid, double _x, double _y, double _z, double _grade, string _dom)
        {
            DrillHoleId = _dhid;
            X = _x;
            Y = _y;
            Z = _z;
            Value = _grade;
            Weight = 1;
            Domain = _dom;
        }
        /// <summary>
        /// Constructors without a drill hole identifier leave DrillHoleId null.
        /// </summary>
        public SgsDatum(double _x, double _y, double _z, double _grade, double _weight, string _dom)
        {
            X = _x;
            Y = _y;
            Z = _z;
            Value = _grade;
            Weight = _weight;
            Domain = _dom;
        }
        public SgsDatum(double _x, double _y, double _z, double _grade, string _dom)
        {
            X = _x;
            Y = _y;
            Z = _z;
            Value = _grade;
            Weight = 1;
            Domain = _dom;
        }
		public SgsDatum(double _x, double _y, double _z, double _grade, double _weight)
		{
			X = _x;
			Y = _y;
			Z = _z;
			Value = _grade;
			Weight = _weight;
			Domain = "1";
		}
		public SgsDatum(double _x, double _y, double _z, double _grade)
		{
			X = _x;
			Y = _y;
			Z = _z;
			Value = _grade;
			Weight = 1;
			Domain = "1";
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public SgsDatum()
        {

        }

        #endregion Constructors
    }

}
