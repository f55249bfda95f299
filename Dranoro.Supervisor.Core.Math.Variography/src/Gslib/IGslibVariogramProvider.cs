using System;

namespace Dranoro.Supervisor.Core.Math.Variography.Gslib;

/// <summary>
/// An interface for supplying a GSLIB variogram
/// </summary>
public interface IGslibVariogramProvider
{
    /// <summary>
    /// A method to supply a variogram
    /// </summary>
    /// <returns></returns>
    GslibVariogram GetVariogram();
}
