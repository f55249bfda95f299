using System;

namespace Dranoro.Supervisor.Core.Licensing.Sentinel
{
    /// <summary>
    /// Module bits of the key's activation cell, one per licensed module.
    /// </summary>
    [Flags]
    internal enum AppType
    {
        ANALYSOR = 1,
        VISOR = 2,
        MAXIMISOR = 4,
        STOPESIZOR = 8
    }
}
