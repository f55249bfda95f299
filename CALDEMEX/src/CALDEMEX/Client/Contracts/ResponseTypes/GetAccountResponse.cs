using System.Runtime.Serialization;
using CALDEMEX.Common.ErrorCodeEnums;
using CALDEMEX.Common.Services;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	/// <summary>
	/// DranoroAccount stays null when the reply carries no account.
	/// </summary>
	[DataContract]
	public sealed class GetAccountResponse : BaseResponse<GetAccountResponseErrorCodeEnum>
	{
		[DataMember]
		public Account DranoroAccount { get; set; }
	}
}
