/*
 * Read-only description of one license as callers see it: existence, type, term, expiry dates,
 * version, licensed modules, and a Validate call that returns a ValidateResponse. LicenseBase
 * implements it with setters limited to its assembly. Its NullLicense reports Exists false and
 * always fails validation.
 */
using System;
using System.Collections.Generic;

namespace Dranoro.Supervisor.Core.Licensing
{
    public interface ILicense
    {
        // ***** Properties *****
        bool Exists
        {
            get;
        }

        LicenseType LicenseType
        {
            get;
        }

        LicenseTerm TermType
        {
            get;
        }

        DateTimeOffset TermExpiry
        {
            get;
        }

        DateTimeOffset Expiry
        {
            get;
        }

        bool Expires
        {
            get;
        }
        
        Version Version
        {
            get;
        }

        string Details
        {
            get;
        }

        bool AutoCheckInDefault
        {
            get;
        }


        IEnumerable<IModuleLicense> LicensedModules
        {
            get;
        }

        string Name
        {
            get;
        }

        bool IsUserSelectable
        {
            get;
        }

        // Methods
        ValidateResponse Validate();
    }

}
