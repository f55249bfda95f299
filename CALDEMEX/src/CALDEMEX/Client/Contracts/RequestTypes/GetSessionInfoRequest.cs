using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.RequestTypes
{
	/// <summary>
	/// Asks for the signed-in user of the session; carries nothing.
	/// </summary>
	[DataContract]
	public sealed class GetSessionInfoRequest : BaseRequest
	{
	}
}
