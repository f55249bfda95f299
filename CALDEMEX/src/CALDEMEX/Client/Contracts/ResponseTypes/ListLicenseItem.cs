/*
 * Describes one licence entry with members matched to the reply by property name. Missing members
 * keep their defaults: the nullable dates stay null, the flags false and the seat count 0. The two
 * enum types come from the shared constants.
 */
using CALDEMEX.Common.Constants;
using System;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	/// <summary>
	/// One licence of a listing, or the held licence as CurrentLicense describes it.
	/// </summary>
	[DataContract]
	public sealed class ListLicenseItem
	{
		[DataMember]
		public Guid Id { get; set; }

		[DataMember]
		public string LicenseDefinitionName { get; set; }

		[DataMember]
		public int NumberOfSeatsAvailable { get; set; }

		[DataMember]
		public LicenseTypeEnum LicenseType { get; set; }

		[DataMember]
		public LicenseTermTypeEnum LicenseTermType { get; set; }

		/// <summary>
		/// Null means the reply gave no expiry date, which differs from any real date.
		/// </summary>
		[DataMember]
		public DateTime? ExpiryDate { get; set; }

		[DataMember]
		public DateTime? CalculatedLeaseExpiryDate { get; set; }

		[DataMember]
		public string LicenseProviderCode { get; set; }

		[DataMember]
		public string MaximumVersion { get; set; }

		[DataMember]
		public bool IsPerpetual { get; set; }

		[DataMember]
		public bool AutoCheckInDefault { get; set; }
	}
}
