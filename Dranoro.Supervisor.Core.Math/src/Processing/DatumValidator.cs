/*
 * Declares a datum check: Validate returns pass or fail, and each validator has a description and
 * says whether processing continues or halts.
 */
using System;
using Dranoro.Supervisor.Core.Data;

namespace Dranoro.Supervisor.Core.Math.Processing
{
    public enum DatumValidationFailureAction
    {
        ContinueProcessing,
        HaltProcessing
    }

    public interface IDatumValidator
    {
        string Description { get; }
        DatumValidationFailureAction FailureAction { get; }

        bool Validate(Datum d);

    }
}
