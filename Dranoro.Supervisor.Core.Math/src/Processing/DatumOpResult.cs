/*
 * Immutable record of one operation's computed value, tagged with its op type and datum type. Op
 * collections and result stores yield these when enumerated.
 */
using System;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    public class DatumOpResult
    {
        private readonly DatumOpType _opType;
        private readonly DatumType _type;
        private readonly double _value;

        public DatumOpResult(DatumOpType opType, DatumType type, double value)
        {
            _opType = opType;
            _type = type;
            _value = value;
        }

        public DatumOpType OpType { get { return _opType; } }

        public DatumType Type { get { return _type; } }

        public double Value { get { return _value; } }
    }
}
