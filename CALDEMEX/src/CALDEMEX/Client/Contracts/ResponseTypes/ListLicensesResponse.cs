using CALDEMEX.Common.ErrorCodeEnums;
using CALDEMEX.Common.Services;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	/// <summary>
	/// Licenses stays null when the reply carries none.
	/// </summary>
	[DataContract]
	public sealed class ListLicensesResponse : BaseResponse<ListLicensesResponseErrorCodeEnum>
	{
		[DataMember]
		public List<ListLicenseItem> Licenses { get; set; }
	}
}
