using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.RequestTypes
{
	/// <summary>
	/// Base of every request posted to the service; sent as JSON under the member names.
	/// </summary>
	[DataContract]
	public class BaseRequest
	{
	}
}
