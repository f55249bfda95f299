/*
 * Keeps four op collections, one per datum type and rolling flag. Each op is filed after its
 * required ops, into the collection matching that op's own type and flag.
 */
using System;
using System.Collections.Generic;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    internal class DatumOpCollectionBuilder
    {
        private readonly Dictionary<DatumType, DatumOpCollection> _rollingOpMap;
        private readonly Dictionary<DatumType, DatumOpCollection> _nonRollingOpMap;

        /// <summary>
        /// All four collections exist from the start, so GetOpCollection finds them for both datum
        /// types before any op is added.
        /// </summary>
        public DatumOpCollectionBuilder()
        {
            _rollingOpMap = new Dictionary<DatumType, DatumOpCollection>();
            _rollingOpMap[DatumType.Weighted] = new DatumOpCollection();
            _rollingOpMap[DatumType.Unweighted] = new DatumOpCollection();

            _nonRollingOpMap = new Dictionary<DatumType, DatumOpCollection>();
            _nonRollingOpMap[DatumType.Weighted] = new DatumOpCollection();
            _nonRollingOpMap[DatumType.Unweighted] = new DatumOpCollection();
        }

        public void Add(DatumOpType opType, DatumType type)
        {
            IDatumOp op = DatumOpFactory.Create(opType, type);
            Add(op);
        }

        public void Add(IDatumOp op)
        {
            AddWithDependancies(op);
        }

        public void ResetOps()
        {
            GetOpCollection(DatumType.Weighted, true).ResetOps();
            GetOpCollection(DatumType.Unweighted, true).ResetOps();
            GetOpCollection(DatumType.Weighted, false).ResetOps();
            GetOpCollection(DatumType.Unweighted, false).ResetOps();
        }

        public DatumOpCollection GetOpCollection(DatumType type, bool supportsRollingCalc)
        {
            return (!supportsRollingCalc) ? _nonRollingOpMap[type] : _rollingOpMap[type];
        }

        /// <summary>
        /// Works depth-first: required ops are created with the parent's datum type and added
        /// before it. For example, CV adds PopulationMean and StandardDeviation, and their own
        /// requirements, first. A dependency may land in a collection whose rolling flag differs
        /// from its parent's.
        /// </summary>
        private void AddWithDependancies(IDatumOp op)
        {
            foreach (DatumOpType requiredOpType in op.RequiredOps)
            {
                IDatumOp dependancyOp = DatumOpFactory.Create(requiredOpType, op.Type);
                AddWithDependancies(dependancyOp);
            }
            GetOpCollection(op.Type, op.SupportsRollingCalc).Add(op);
        }
    }
}
