using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.RequestTypes
{
	/// <summary>
	/// Lists the licences of the product and version.
	/// </summary>
	[DataContract]
	public sealed class ListLicensesRequest : BaseRequest
	{
		[DataMember]
		public bool IncludeUnavailableLicenses { get; set; }

		[DataMember]
		public string LicensedProductCode { get; set; }

		[DataMember]
		public string Version { get; set; }
	}
}
