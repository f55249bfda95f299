/*
 * Keeps the licence file under the user's local application data folder and creates its parent
 * folder on request, so the licence manager has somewhere to write.
 */
using System;
using System.IO;
using CALDEMEX.Client.StorageProviders;

namespace Dranoro.Supervisor.Core.Licensing.CALDEMEX
{
    internal class LocalLicenseStore : LicenseStorageProviderFile
    {
        private string _licenseStorePath;

        public LocalLicenseStore()
        {
            // The path has no extension yet; ChangeExtension turns …\Supervisor\Supervisor into
            // …\Supervisor\Supervisor.lic, and the base class is initialised with that file path.
            this._licenseStorePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Supervisor", "Supervisor");
            ((ILicenseStorageProvider)this).Initialise(Path.ChangeExtension(this._licenseStorePath, "lic"));
        }

        internal bool InitialiseStore()
        {
            // The directory of the extensionless path is the first Supervisor folder under local
            // application data, which holds the .lic file; any of the caught exceptions gives
            // false instead of throwing.
            string path = Path.GetDirectoryName(this._licenseStorePath);
            if (Directory.Exists(path))
            {
                return true;
            }

            try
            {
                Directory.CreateDirectory(path);
            }
            catch (IOException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (SystemException)
            {
                return false;
            }
            return true;
        }
    }
}
