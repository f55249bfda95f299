/*
 * Keeps the licence key as raw bytes in one file. Each member implements ILicenseStorageProvider
 * explicitly, so it can only be reached through that interface. Initialise must run first, because
 * every other member uses the path it stores. When the file is missing, the readers return null or
 * false, and the writers turn any exception into false.
 */
namespace CALDEMEX.Client.StorageProviders
{
    using System;
    using System.IO;

    /// <summary>
    ///     Keeps the licence in one file at the path given to Initialise. Dates are UTC.
    /// </summary>
    public class LicenseStorageProviderFile : ILicenseStorageProvider
    {
        private string path;

        /// <summary>
        /// Stores any string as the path without checking it, so it always reports success.
        /// </summary>
        bool ILicenseStorageProvider.Initialise(string parameters)
        {
            path = parameters;
            return true;
        }

        /// <summary>
        ///     The creation time is set to the write time, so a file rewritten here reads as untouched.
        /// </summary>
        bool ILicenseStorageProvider.SaveLicenseKey(byte[] licenseKey)
        {
            try
            {
                File.WriteAllBytes(path, licenseKey);
                File.SetCreationTimeUtc(path, File.GetLastWriteTimeUtc(path));
                return true;
            }
            catch
            {
                // Any failure reports false, for example a missing folder. If only the time stamp
                // fails, the new bytes stay written.
                return false;
            }
        }

        byte[] ILicenseStorageProvider.GetLicenseKey()
        {
            // A missing file gives null, not an empty array.
            return File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        bool ILicenseStorageProvider.DeleteLicense()
        {
            try
            {
                // File.Delete does not throw for a missing file, so deleting an absent licence
                // still returns true.
                File.Delete(path);
                return true;
            }
            catch
            {
                return false;
            }
        }

        DateTime? ILicenseStorageProvider.GetLastAccessedDate()
        {
            return File.Exists(path) ? File.GetLastAccessTimeUtc(path) : (DateTime?)null;
        }

        bool ILicenseStorageProvider.Exists()
        {
            return File.Exists(path);
        }

        DateTime? ILicenseStorageProvider.GetCreatedDate()
        {
            return File.Exists(path) ? File.GetCreationTimeUtc(path) : (DateTime?)null;
        }

        DateTime? ILicenseStorageProvider.GetModifiedDate()
        {
            return File.Exists(path) ? File.GetLastWriteTimeUtc(path) : (DateTime?)null;
        }

        bool ILicenseStorageProvider.SupportsCreatedAndModifiedDates
        {
            // Always true, because both dates come from the file's own time stamps.
            get { return true; }
        }
    }
}
