/*
 * Describes one license checkout: the product, account and license definition it covers, the
 * license type and term, the machine hash it is tied to, and when it expires or must next be
 * refreshed.
 */
using CALDEMEX.Common.Constants;
using System;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	[DataContract]
	public sealed class CheckOutDetails
	{
		[DataMember]
		public Guid CheckOutId { get; set; }

		[DataMember]
		public DateTime CheckOutDate { get; set; }

		/// <summary>
		/// Nullable, so a checkout without a lease end keeps null here.
		/// </summary>
		[DataMember]
		public DateTime? LeaseExpiryDate { get; set; }

		[DataMember]
		public string LicenseProviderCode { get; set; }

		[DataMember]
		public int LicenseProviderProductId { get; set; }

		[DataMember]
		public LicenseTypeEnum LicenseType { get; set; }

		[DataMember]
		public LicenseTermTypeEnum LicenseTermType { get; set; }

		[DataMember]
		public string MachineIdentifierHash { get; set; }

		[DataMember]
		public DateTime? LicenseExpiryDate { get; set; }

		[DataMember]
		public Guid AccountId { get; set; }

		[DataMember]
		public string ProductCode { get; set; }

		[DataMember]
		public string ProductVersion { get; set; }

		[DataMember]
		public string LicenseDefinitionName { get; set; }

		/// <summary>
		/// Held in seconds as a double, so fractional intervals such as 1.5 fit.
		/// </summary>
		[DataMember]
		public double ValidateRefreshIntervalInSeconds { get; set; }

		[DataMember]
		public DateTime NextRefreshRequiredAfterUTC { get; set; }
	}
}
