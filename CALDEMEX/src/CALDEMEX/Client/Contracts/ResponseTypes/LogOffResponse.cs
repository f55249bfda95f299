using CALDEMEX.Common.ErrorCodeEnums;
using CALDEMEX.Common.Services;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	/// <summary>
	/// IsLoggedOff reads false whenever the reply leaves it out.
	/// </summary>
	[DataContract]
	public sealed class LogOffResponse : BaseResponse<LogOffResponseErrorCodeEnum>
	{
		[DataMember]
		public bool IsLoggedOff { get; set; }
	}
}
