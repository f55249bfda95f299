/*
 * Reply naming the session's user. Errors are reported through the check-login error code enum.
 */
using CALDEMEX.Common.ErrorCodeEnums;
using CALDEMEX.Common.Services;
using System;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	[DataContract]
	public sealed class GetSessionInfoResponse : BaseResponse<CheckLoginResponseErrorCodeEnum>
	{
		[DataMember]
		public string UserName { get; set; }

		/// <summary>
		/// Nullable: null when the reply carries no user id.
		/// </summary>
		[DataMember]
		public Guid? UserId { get; set; }
	}
}
