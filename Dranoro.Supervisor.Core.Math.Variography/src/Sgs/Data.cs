/*
 * Splits a sequence of SgsDatum into parallel arrays of value, coordinates and weight, so the same
 * index i in vr, x, y, z and wt always refers to the same sample.
 */
using System.Collections.Generic;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.Variography.Sgs
{
	public class Data
	{
		#region Public Fields

		public double[] x;
		public double[] y;
		public double[] z;
		public double[] vr;
		public double[] wt;
		public double[] dum1 = new double[1];

		#endregion

		#region Constructor

		public Data(IEnumerable<SgsDatum> values)
		{
			Initialise(values);
		}

		#endregion

		#region Private Methods

		private void Initialise(IEnumerable<SgsDatum> values)
		{
			vr = values.Select(v => v.Value).ToArray();
			x = values.Select(v => v.X).ToArray();
			y = values.Select(v => v.Y).ToArray();
			z = values.Select(v => v.Z).ToArray();
			wt = values.Select(v => v.Weight).ToArray();
		}

		#endregion
	}
}
