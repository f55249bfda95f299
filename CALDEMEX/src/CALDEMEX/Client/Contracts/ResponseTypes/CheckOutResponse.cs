/*
 * Reply to a checkout request: the inherited error fields, the checkout details, and a signature
 * string sent alongside them.
 */
using CALDEMEX.Common.ErrorCodeEnums;
using CALDEMEX.Common.Services;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	[DataContract]
	public sealed class CheckOutResponse : BaseResponse<CheckOutResponseErrorCodeEnum>
	{
		[DataMember]
		public CheckOutDetails CheckOutDetails { get; set; }

		[DataMember]
		public string Signature { get; set; }
	}
}
