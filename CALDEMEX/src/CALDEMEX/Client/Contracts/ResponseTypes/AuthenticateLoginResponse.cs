/*
 * Reply to a login attempt: the inherited error code and message, plus whether authentication
 * succeeded.
 */
using CALDEMEX.Common.ErrorCodeEnums;
using CALDEMEX.Common.Services;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	[DataContract]
	public sealed class AuthenticateLoginResponse : BaseResponse<AuthenticateLoginResponseErrorCodeEnum>
	{
		[DataMember]
		public bool IsAuthenticated { get; set; }
	}
}
