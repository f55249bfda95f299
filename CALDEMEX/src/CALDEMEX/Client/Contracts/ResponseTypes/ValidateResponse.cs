using CALDEMEX.Common.ErrorCodeEnums;
using CALDEMEX.Common.Services;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	/// <summary>
	/// Built by the client from the held licence; RefreshResponse is set when a refresh failed.
	/// </summary>
	[DataContract]
	public sealed class ValidateResponse : BaseResponse<ValidateResponseErrorCodeEnum>
	{
		[DataMember]
		public bool IsValid { get; set; }

		[DataMember]
		public RefreshResponse RefreshResponse { get; set; }
	}
}
