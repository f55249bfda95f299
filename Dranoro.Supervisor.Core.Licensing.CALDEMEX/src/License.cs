using System;
using CALDEMEX.Client.Contracts.ResponseTypes;
using CALDEMEX.Common.Constants;

namespace Dranoro.Supervisor.Core.Licensing.CALDEMEX
{
    /// <summary>
    /// Represents a license object that is used by the license manager to abstract away the 
    /// actual implementation of the license.
    /// </summary>
    public sealed class License : LicenseBase, ILicense
    {
        /// <summary>
        /// The licence uses the provider for the Exists check and for Validate, so it must not be
        /// null.
        /// </summary>
        private MiveLornseProvider _provider;

        /// <summary>
        /// The user readable details of the license.
        /// </summary>
        public string Details { get; private set; }
        /// <summary>
        /// This is copied from the service item. It stays false when the licence is built without
        /// one.
        /// </summary>
        public bool AutoCheckInDefault { get; private set; }

        /// <summary>
        /// Create a license from the CALDEMEX license item.
        /// </summary>
        internal License(MiveLornseProvider provider, ListLicenseItem lic)
            : base()
        {
            // The provider is stored even when lic is null. A placeholder licence can therefore
            // still answer Exists and Validate.
            _provider = provider;

            // With no item, every other property keeps the default set by the base class.
            if (lic != null)
            {
                // The seat count is put into the display name. For example, "Pro" with 3 free
                // seats shows as "Pro (3 available)".
                Name = string.Format("{0} ({1} available)", lic.LicenseDefinitionName, lic.NumberOfSeatsAvailable);
                // A licence with 0 free seats is still listed but cannot be picked. A negative
                // count is treated the same way.
                IsUserSelectable = (lic.NumberOfSeatsAvailable > 0);
                Id = lic.Id;
                LicenseType = MapLicenseType(lic.LicenseType);
                TermType = MapLicenseTerm(lic.LicenseTermType);
                // A missing expiry date becomes DateTimeOffset.MaxValue, so date comparisons treat
                // it as never expiring.
                TermExpiry = (lic.ExpiryDate.HasValue) ? lic.ExpiryDate.GetValueOrDefault() : DateTimeOffset.MaxValue;
                // A missing lease expiry date is also mapped to MaxValue.
                Expiry = (lic.CalculatedLeaseExpiryDate.HasValue) ? lic.CalculatedLeaseExpiryDate.GetValueOrDefault() : DateTimeOffset.MaxValue;
                // Only perpetual terms count as not expiring. Subscription, trial and unknown
                // terms all count as expiring.
                Expires = (TermType != LicenseTerm.Perpetual);
                Details = lic.LicenseDefinitionName;
                AutoCheckInDefault = lic.AutoCheckInDefault;
                // Both modules are added to every licence built from an item, whatever its type.
                AddModuleLicense<VisorModuleLicense>();
                AddModuleLicense<AnalysorModuleLicense>();
            }
        }

        internal License(MiveLornseProvider provider) : this(provider, null)
        { }

        internal Guid Id { get; set; }

        #region ILicense Members

        public override bool Exists
        {
            // This reports whether the provider holds a local licence, not whether this listed
            // item exists.
            get { return _provider.HasLocalLicense; }
        }

        /// <summary>
        /// This validates through the provider, not against this licence's own fields.
        /// </summary>
        public override ValidateResponse Validate()
        {
            return _provider.Validate();
        }

        #endregion ILicense Members

        #region Local / Support Methods

        /// <summary>
        /// Map the CALDEMEX license type onto the supervisor versions.
        /// </summary>
        /// <param name="caldemexType">The CALDEMEX license type.</param>
        /// <returns>The corresponding supervisor license type.</returns>
        private LicenseType MapLicenseType(LicenseTypeEnum caldemexType)
        {
            switch (caldemexType)
            {
                case LicenseTypeEnum.Floating:
                    return LicenseType.Floating;
                case LicenseTypeEnum.Fixed:
                    return LicenseType.Fixed;
                case LicenseTypeEnum.NotSet:
                    return LicenseType.Unknown;
            }

            // A type that is not listed above falls back to Unknown.
            return LicenseType.Unknown;
        }

        /// <summary>
        /// Map the CALDEMEX license term onto the supervisor versions.
        /// </summary>
        /// <param name="caldemexTerm">The CALDEMEX license term.</param>
        /// <returns>The corresponding supervisor license term.</returns>
        private LicenseTerm MapLicenseTerm(LicenseTermTypeEnum caldemexTerm)
        {
            switch (caldemexTerm)
            {
                case LicenseTermTypeEnum.Perpetual:
                    return LicenseTerm.Perpetual;
                case LicenseTermTypeEnum.NotSet:
                    return LicenseTerm.Unknown;
                case LicenseTermTypeEnum.Subscription:
                    return LicenseTerm.Subscription;
                case LicenseTermTypeEnum.Trial:
                    return LicenseTerm.Trial;
            }

            // A term that is not listed above falls back to Perpetual. That also makes Expires
            // false for such a licence.
            return LicenseTerm.Perpetual;
        }

        #endregion Local / Support Methods
    }
}
