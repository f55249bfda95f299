/*
 * Reply to a license access query: the inherited error fields plus a yes/no access flag.
 */
using CALDEMEX.Common.ErrorCodeEnums;
using CALDEMEX.Common.Services;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	[DataContract]
	public sealed class CanAccessLicenseResponse : BaseResponse<CanAccessLicenseResponseErrorCodeEnum>
	{
		[DataMember]
		public bool CanAccessLicense { get; set; }
	}
}
