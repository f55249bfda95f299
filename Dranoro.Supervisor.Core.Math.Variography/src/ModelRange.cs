using System;

namespace Dranoro.Supervisor.Core.Math.Variography
{
    /// <summary>
    /// Immutable representation of all the ranges of a model.
    /// </summary>
    public class ModelRange
    {
        /// <summary>
        /// Creates an instance of <see cref="ModelRange"/> with one structure.
        /// </summary>
        /// <param name="structure1Range">The range of the first structure.</param>
        public ModelRange(double structure1Range)
        {
            // The other structure ranges stay null, so HasStructure2 and HasStructure3 are false.
            _structure1Range = structure1Range;
        }

        /// <summary>
        /// Creates an instance of <see cref="ModelRange"/> with two structures.
        /// </summary>
        /// <param name="structure1Range">The range of the first structure.</param>
        /// <param name="structure2Range">the range of the second structure.</param>
        public ModelRange(double structure1Range, double structure2Range)
        {
            _structure1Range = structure1Range;
            _structure2Range = structure2Range;
        }

        /// <summary>
        /// Creates an instance of <see cref="ModelRange"/> with three structures.
        /// </summary>
        /// <param name="structure1Range">The range of the first structure.</param>
        /// <param name="structure2Range">the range of the second structure.</param>
        /// <param name="structure3Range">the range of the third structure.</param>
        public ModelRange(double structure1Range, double structure2Range, double structure3Range)
        {
            _structure1Range = structure1Range;
            _structure2Range = structure2Range;
            _structure3Range = structure3Range;
        }

        /// <summary>
        /// A null value marks a structure that was not supplied; the fields are readonly, so an
        /// instance never changes after construction.
        /// </summary>
        readonly double? _structure1Range;
        readonly double? _structure2Range;
        readonly double? _structure3Range;

        /// <summary>
        /// True if the value of the range for structure 1 has been supplied.
        /// </summary>
        public bool HasStructure1
        {
            get { return _structure1Range.HasValue; }
        }

        /// <summary>
        /// True if the value of the range for structure 2 has been supplied.
        /// </summary>
        public bool HasStructure2
        {
            get { return _structure2Range.HasValue; }
        }

        /// <summary>
        /// True if the value of the range for structure 3 has been supplied.
        /// </summary>
        public bool HasStructure3
        {
            get { return _structure3Range.HasValue; }
        }

        /// <summary>
        /// The range for structure 1, if any.
        /// </summary>
        public double Structure1
        {
            // Throws InvalidOperationException when structure 1 was not supplied, so check
            // HasStructure1 first. The same rule holds for Structure2 and Structure3.
            get { return _structure1Range.Value; }
        }

        /// <summary>
        /// The range for structure 2, if any.
        /// </summary>
        public double Structure2
        {
            get { return _structure2Range.Value; }
        }

        /// <summary>
        /// The range for structure 3, if any.
        /// </summary>
        public double Structure3
        {
            get { return _structure3Range.Value; }
        }

        /// <summary>
        /// The total range of the model i.e. the highest structure supplied.
        /// Returns 0 if no range are supplied
        /// </summary>
        public double TotalRange
        {
            get
            {
                // Returns the last supplied structure. This matches the highest range only when
                // the instance is Valid (monotonic).
                if (!_structure1Range.HasValue)
                {
                    return 0;
                }

                if (!_structure2Range.HasValue)
                {
                    return _structure1Range.Value;
                }

                if (!_structure3Range.HasValue)
                {
                    return _structure2Range.Value;
                }

                return _structure3Range.Value;
            }
        }

        /// <summary>
        /// The number of structures supplied in these ranges.
        /// </summary>
        public int StructureCount
        {
            get
            {
                int count = 0;
                if (HasStructure1)
                {
                    count++;
                }
                if (HasStructure2)
                {
                    count++;
                }
                if (HasStructure3)
                {
                    count++;
                }
                return count;
            }
        }

        /// <summary>
        /// Returns True if this instance of <see cref="ModelRange"/> is valid i.e.,
        /// non-zero and monotonic increasing. A value of zero or null is not considered valid.
        /// </summary>
        public bool Valid
        {
            get
            {
                // A model with no structures is never valid.
                if (!HasStructure1)
                {
                    return false;
                }

                // A gap, where structure 3 is present but structure 2 is missing, is rejected
                // here. This also protects the comparison below from reading a null previous
                // value.
                if (HasStructure3 && !HasStructure2)
                {
                    return false;
                }

                // Only structure 1 is checked against zero. Later structures are implied positive
                // by being at least as large as the one before. Equal ranges are allowed: (5, 5,
                // 8) is valid.
                return
                    IsGreaterThanZero(_structure1Range) &&
                    IsGreaterThanEqualToPreviousRangeIfPresent(_structure1Range, _structure2Range) &&
                    IsGreaterThanEqualToPreviousRangeIfPresent(_structure2Range, _structure3Range);
            }
        }

        private bool IsGreaterThanZero(double? structure)
        {
            if (!structure.HasValue)
            {
                return false;
            }

            return structure.Value > 0;
        }

        /// <summary>
        /// An absent structure counts as passing. The caller must make sure previousStructure has a
        /// value whenever structure does, or .Value throws.
        /// </summary>
        private bool IsGreaterThanEqualToPreviousRangeIfPresent(double? previousStructure, double? structure)
        {
            if(!structure.HasValue)
            {
                return true;
            }

            return structure.Value >= previousStructure.Value;
        }
    }
}
