/*
 * Module license types carry no data; the type itself names the licensed module. Every constructor
 * is internal, so only this assembly can create or derive them. LicenseBase.AddModuleLicense
 * creates them by reflection through the parameterless internal constructor.
 */
using System.Reflection;

namespace Dranoro.Supervisor.Core.Licensing
{
    #region Module Licenses

    public sealed class MaximisorModuleLicense : ModuleLicenseBase
    {
        internal MaximisorModuleLicense() { }
    }

    public sealed class AnalysorModuleLicense : ModuleLicenseBase
    {
        internal AnalysorModuleLicense() { }
    }

    public sealed class StopesizorModuleLicense : ModuleLicenseBase
    {
        internal StopesizorModuleLicense() { }
    }

    public sealed class VisorModuleLicense : ModuleLicenseBase
    {
        internal VisorModuleLicense() { }
    }

    public sealed class NoModuleLicense : ModuleLicenseBase
    {
        internal NoModuleLicense() { }
    }

    #endregion

    public abstract class ModuleLicenseBase : IModuleLicense
    {
        /// <summary>
        /// The internal constructor stops classes outside this assembly from deriving new module
        /// license types.
        /// </summary>
        internal ModuleLicenseBase()
        {
        }
    }
}
