/*
 * Alr starts at 1, so Clr is 2, Ilr is 3 and 0 is unnamed.
 */
using System;

namespace Dranoro.Supervisor.Core.Math.LogRatioTransform
{
    public enum LRTransformType
    {
        Alr = 1,
        Clr,
        Ilr
    }
}
