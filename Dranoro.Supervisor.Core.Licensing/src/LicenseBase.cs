/*
 * Common base for concrete licenses. It stores the ILicense values behind setters visible only
 * inside this assembly and keeps the list of module licenses. Module licenses are added by type:
 * AddModuleLicense asks CreateModuleLicense to find the type's parameterless non-public
 * constructor by reflection and invoke it, so module classes need no public constructor. The
 * nested NullLicense, shared through Default, stands in for an absent license.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Dranoro.Supervisor.Core.Licensing.Resources;

namespace Dranoro.Supervisor.Core.Licensing
{
    public abstract class LicenseBase : ILicense
    {
        // ### ILicense Implementation ###

        public virtual bool Exists { get; internal set; }

        public LicenseType LicenseType { get; internal set; }

        public LicenseTerm TermType { get; internal set; }

        public DateTimeOffset TermExpiry { get; internal set; }

        public DateTimeOffset Expiry { get; internal set; }

        public bool Expires { get; internal set; }

        public Version Version { get; internal set; }

        public string Details { get; internal set; }

        public bool AutoCheckInDefault { get; internal set; }

        public string Name { get; internal set; }

        public bool IsUserSelectable { get; internal set; }

        /// <summary>
        /// Returns a read-only wrapper over the internal list, so callers cannot add modules, and
        /// modules added later still show up.
        /// </summary>
        public IEnumerable<IModuleLicense> LicensedModules { get { return _moduleLicenses.AsReadOnly(); } }

        public virtual ValidateResponse Validate()
        {
            // The base implementation never validates. Subclasses override it; without an
            // override, every license reports UnknownError with IsValid false.
            return ValidateResponse.UnknownError(false, "LicenseBase is not a valid license");
        }
        
        // ### Constructor and Destructor ###

        internal LicenseBase() { }

        // ### Members ###

        private static readonly Type[] CtorSignature = Type.EmptyTypes;
        /// <summary>
        /// Matches instance constructors that are not public, which includes the internal
        /// constructors of the module license classes. Combined with CtorSignature's empty type
        /// list, it selects the parameterless constructor.
        /// </summary>
        private const BindingFlags CtorBinding = BindingFlags.Instance | BindingFlags.NonPublic;

        // ### Children ##
        internal class NullLicense : LicenseBase, ILicense
        {
            internal NullLicense()
                : base()
            {
                Exists = false;
            }

            public override ValidateResponse Validate()
            {
                return ValidateResponse.UnknownError(false, "NullLicense is not a valid license");
            }
        }

        // ### Static Members ##
        private static ILicense _default = null;
        internal static ILicense Default
        {
            get
            {
                // Created on the first read and reused, so every caller gets the same NullLicense
                // instance.
                if (_default == null)
                {
                    _default = new NullLicense();
                }

                return _default;
            }
        }

        private List<IModuleLicense> _moduleLicenses = new List<IModuleLicense>();

        internal void AddModuleLicense<T>() where T : ModuleLicenseBase
        {
            // There is no duplicate check: calling this twice for the same type adds two separate
            // instances.
            _moduleLicenses.Add(CreateModuleLicense<T>());
        }

        protected bool CheckVersion(Version applicationVersion) 
        {
            // True when the license's major version is higher than the application's, or equal
            // with a minor version at least as high. For example, license 2.1 against application
            // 2.3 gives false, and license 3.0 against 2.9 gives true. Build and revision are
            // ignored, and both versions are dereferenced, so neither may be null.
            return Version.Major > applicationVersion.Major || (Version.Major == applicationVersion.Major && Version.Minor >= applicationVersion.Minor);
        }

        private T CreateModuleLicense<T>() where T : ModuleLicenseBase
        {
            var ctor = typeof(T).GetConstructor(LicenseBase.CtorBinding, null, LicenseBase.CtorSignature, null);
            if (ctor == null)
            {
                // Reached when T has no parameterless non-public instance constructor, for example
                // a module type that declares only a public one.
                throw new NotSupportedException(Errors.CannotCreateSpecifiedLicense);
            }

            return (T)ctor.Invoke(null);
        }

    }
}
