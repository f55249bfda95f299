/*
 * Represents a value with an optional weight, where a null weight marks the datum as unweighted;
 * Type, IsWeighted and ToString all follow from that.
 */
using System;

namespace Dranoro.Supervisor.Core.Data
{
    public enum DatumType { Weighted, Unweighted }

    public class Datum
    {
        private readonly double _value;
        
        private readonly double? _weight;

        public double Value { get { return _value; } }

        /// <summary>
        /// Unweighted data reports 0 here, so use IsWeighted to tell a zero weight from no weight.
        /// </summary>
        public double Weight { get { return _weight ?? 0; } }

        public DatumType Type { get { return IsWeighted ? DatumType.Weighted : DatumType.Unweighted; } }

        public bool IsWeighted { get { return _weight.HasValue; } }

        public Datum(double value)
        {
            this._value = value;
            this._weight = null;
        }

        public Datum(double value, double weight)
        {
            this._value = value;
            this._weight = weight;
        }

        public override string ToString()
        {
            return IsWeighted ? 
                string.Format("Datum <{0}, {1}>", Value, Weight) :
                string.Format("Datum <{0}>", Value);
        }
    }
}
