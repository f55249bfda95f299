/*
 * Reply to a license check-in; it carries only the inherited error code and message.
 */
using CALDEMEX.Common.ErrorCodeEnums;
using CALDEMEX.Common.Services;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	[DataContract]
	public sealed class CheckInResponse : BaseResponse<CheckInResponseErrorCodeEnum>
	{
	}
}
