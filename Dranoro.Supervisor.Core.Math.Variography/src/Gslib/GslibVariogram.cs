/*
 * Holds a nugget and up to four nested structures; TotalSill adds them up, and Scale builds a new
 * variogram whose sills keep their proportions but sum to a target.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dranoro.Supervisor.Core.Math.Variography.Gslib
{
    public class GslibVariogram
    {
        private List<GslibStructure> _structures = new List<GslibStructure>();
        private const int MaxStructureCount = 4;
        private const int MaxRotationMatrixCount = 5;

        public int StructureCount { get { return _structures.Count(); } }

        public double Nugget { get; set; }
        public double TotalSill { get { return Nugget + _structures.Sum(s => s.Sill); } }

        public void Add(GslibStructure structure)
        {
            // Adding a fifth structure throws.
            if (StructureCount >= MaxStructureCount)
            {
                throw new ArgumentException(string.Format("GSLIB Variogram: error adding structure: max structure count ({0}) exceeded", MaxStructureCount));
            }

            _structures.Add(structure);
        }

        public IEnumerable<GslibStructure> Structures()
        {
            foreach(var s in _structures)
            {
                yield return s;
            }
        }

        /// <summary>
        /// Returns the internal list itself, so changes made through it alter this variogram
        /// directly.
        /// </summary>
        public List<GslibStructure> GetStructures()
        {
            return _structures;
        }

        // scales sill contributions such that sum is equal to scaleFactor
        public GslibVariogram Scale(double scaleFactor)
        {
            GslibVariogram scaled = new GslibVariogram();
            // Each component is multiplied by scaleFactor / TotalSill; nugget 0.2 with sills 0.3
            // and 0.5, scaled to 4, gives 0.8, 1.2 and 2.0. A zero total sill divides by zero.
            scaled.Nugget = Nugget * scaleFactor / TotalSill;
            foreach (GslibStructure st in _structures)
            {
                double scaledSill = st.Sill * scaleFactor / TotalSill;
                scaled.Add(new GslibStructure(st.Type, scaledSill,
                    st.Angle1, st.Angle2, st.Angle3,
                    st.Range1, st.Range2, st.Range3));
            }
            return scaled;
        }
    }
}
