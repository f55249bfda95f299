namespace CALDEMEX.Client.StorageProviders
{
    using System;

    /// <summary>
    ///     Responsible for storing and retrieving the license information
    /// </summary>
    public interface ILicenseStorageProvider
    {
        /// <summary>
        ///     Initializes the specified parameters.
        /// </summary>
        /// <param name="parameters">string.Empty can be used if the implementor exposes single use functionality</param>
        /// <returns>false if unable to retrieve license information</returns>
        bool Initialise(string parameters);

        /// <summary>
        ///     Saves the license key to the data store
        /// </summary>
        /// <param name="licenseKey"></param>
        /// <returns></returns>
        bool SaveLicenseKey(byte[] licenseKey);

        /// <summary>
        ///     Gets the license key from data storage
        /// </summary>
        /// <returns></returns>
        byte[] GetLicenseKey();

        /// <summary>
        ///     Deletes the stored license.
        /// </summary>
        /// <returns></returns>
        bool DeleteLicense();

        /// <summary>
        /// Provides access to when the license was last accessed
        /// </summary>
        /// <returns></returns>
        DateTime? GetLastAccessedDate();

        /// <summary>
        /// Indicates whether or not a license exists
        /// </summary>
        /// <returns></returns>
        bool Exists();

        /// <summary>
        /// Provides access to the date the licence was created
        /// </summary>
        /// <returns></returns>
        DateTime? GetCreatedDate();

        /// <summary>
        /// Provides access to the date the licence was modified
        /// </summary>
        /// <returns></returns>
        DateTime? GetModifiedDate();

        /// <summary>
        /// If the underlying has no support for date created or date modified, this should return false, and getcreateddate and getmodifieddate
        /// should return null
        /// </summary>
        bool SupportsCreatedAndModifiedDates { get; }
    }

    /// <summary>
    /// File is 0, so a default or uninitialised value of this type selects File. Reordering or
    /// inserting members changes the number behind every existing name, including any values
    /// already stored as numbers.
    /// </summary>
    public enum LicenseStorageProviderTypes
    {
        File,
        Registry
    }
}
