using CALDEMEX.Common.ErrorCodeEnums;
using CALDEMEX.Common.Services;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	/// <summary>
	/// Answers a refresh with new check-out details and their signature; it shares its error codes with check-out.
	/// </summary>
	[DataContract]
	public sealed class RefreshResponse : BaseResponse<CheckOutResponseErrorCodeEnum>
	{
		[DataMember]
		public CheckOutDetails CheckOutDetails { get; set; }

		[DataMember]
		public string CheckOutDetailsSignature { get; set; }
	}
}
