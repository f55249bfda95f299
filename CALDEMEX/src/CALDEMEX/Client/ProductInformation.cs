/*
 * Pairs a product code with a Version and orders instances by major and minor numbers only,
 * through the < and > operators and IComparable, which all share CompareVersion. IsAtLeast instead
 * compares every part of the Version.
 */
using System;

namespace CALDEMEX.Client
{
    public class ProductInformation : IComparable
    {
        private string productCode;
        private Version version;
        public string ProductCode
        {
            get
            {
                return this.productCode;
            }
            set
            {
                this.productCode = value;
            }
        }
        public Version Version
        {
            get
            {
                return this.version;
            }
            set
            {
                this.version = value;
            }
        }
        /// <summary>
        /// Splits on '.', requires at least two parts and rebuilds major.minor as a decimal, so
        /// "8.1.3" gives 8.1 and any extra parts are ignored. Failures to parse either number are
        /// rethrown as ArgumentException.
        /// </summary>
        private decimal ParseVersionNumber(string versionText)
        {
            string[] array = versionText.Split(new char[]
            {
                '.'
            });
            if (array.Length < 2)
            {
                throw new ArgumentException("Version number needs to contain major and minor, e.g. 8.1.");
            }
            int major;
            try
            {
                major = int.Parse(array[0]);
            }
            catch
            {
                throw new ArgumentException("The major version number is invaid.");
            }
            int minor;
            try
            {
                minor = int.Parse(array[1]);
            }
            catch
            {
                throw new ArgumentException("The minor version number is invalid.");
            }
            return decimal.Parse(string.Format("{0}.{1}", major, minor));
        }
        public static bool operator <(ProductInformation p1, ProductInformation p2)
        {
            return p1.CompareVersion(p2) < 0;
        }
        public static bool operator >(ProductInformation p1, ProductInformation p2)
        {
            return p1.CompareVersion(p2) > 0;
        }
        /// <summary>
        /// Returns -1 whenever the product codes differ, so in that case p1 &lt; p2 and p2 &lt; p1
        /// are both true. A null Version on the other side counts as equal. Build and revision are
        /// dropped, so 2.3.5 and 2.3.9 compare as 0.
        /// </summary>
        private int CompareVersion(ProductInformation other)
        {
            if (other.ProductCode != this.ProductCode)
            {
                return -1;
            }
            if (other.Version == null)
            {
                return 0;
            }
            Version version = new Version(this.Version.Major, this.Version.Minor);
            Version value = new Version(other.Version.Major, other.Version.Minor);
            return version.CompareTo(value);
        }
        int IComparable.CompareTo(object obj)
        {
            return this.CompareVersion((ProductInformation)obj);
        }
        /// <summary>
        /// Compares every Version component, unlike the operators. Version.CompareTo ranks any
        /// instance above null, so a null minimum returns true.
        /// </summary>
        internal bool IsAtLeast(Version minimumVersion)
        {
            return this.Version.CompareTo(minimumVersion) >= 0;
        }
    }
}
