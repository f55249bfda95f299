namespace Dranoro.Supervisor.Core.Math.Variography
{
    /// <summary>
    /// Groups the ranges of one model in three directions; the set is valid only when all
    /// directions agree.
    /// </summary>
    public class ModelRangeSet
    {
        private readonly ModelRange _dir1Range;
        private readonly ModelRange _dir2Range;
        private readonly ModelRange _dir3Range;

        public ModelRange Dir1
        {
            get { return _dir1Range; }
        }

        public ModelRange Dir2
        {
            get { return _dir2Range; }
        }

        public ModelRange Dir3
        {
            get { return _dir3Range; }
        }

        /// <summary>
        /// Returns True if the set is a valid set
        /// </summary>
        public bool Valid
        {
            // Throws NullReferenceException if any direction was built as null.
            get
            {
                // if any of the directions has a different structure count, 
                // this is an invalid set
                if(Dir1.StructureCount != Dir2.StructureCount ||
                    Dir2.StructureCount != Dir3.StructureCount)
                {
                    return false;
                }
               
                // condition 2: each of the direction ranges should be valid
                return Dir1.Valid && Dir2.Valid && Dir3.Valid;
            }            
        }

        public ModelRangeSet(ModelRange dir1Range, ModelRange dir2Range, ModelRange dir3Range)
        {
            _dir1Range = dir1Range;
            _dir2Range = dir2Range;
            _dir3Range = dir3Range;
        }
    }
}
