/*
 * Contract that validates and loads a license file, each reporting success as a bool.
 */
using CALDEMEX.Client.Contracts.ResponseTypes;

namespace CALDEMEX.Client
{
    public interface ILicenseProvider
    {
        bool Validate(LicenseFile licFile);

        bool Load(LicenseFile licFile);
    }

   
}
