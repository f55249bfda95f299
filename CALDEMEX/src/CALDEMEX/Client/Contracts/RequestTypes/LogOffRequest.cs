using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.RequestTypes
{
	/// <summary>
	/// Ends the session; carries nothing.
	/// </summary>
	[DataContract]
	public sealed class LogOffRequest : BaseRequest
	{
	}
}
