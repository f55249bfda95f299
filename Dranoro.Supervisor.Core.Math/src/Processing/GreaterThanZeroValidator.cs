/*
 * Passes a datum only when its value is strictly positive; what happens on failure is left to
 * whoever reads FailureAction.
 */
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    public class GreaterThanZeroValidator : IDatumValidator
    {
        private const string DescriptionString = "Datum value > 0.0";
        private readonly DatumValidationFailureAction _failureAction;

        public GreaterThanZeroValidator(DatumValidationFailureAction failureAction)
        {
            _failureAction = failureAction;
        }

        public string Description { get { return DescriptionString; } }

        public DatumValidationFailureAction FailureAction { get { return _failureAction; } }

        public bool Validate(Datum d)
        {
            // Zero, negative values and NaN all fail, since any comparison with NaN is false.
            return d.Value > 0.0;
        }
    }
}
