using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.RequestTypes
{
	/// <summary>
	/// Asks whether the signed-in account can access a licence; carries nothing.
	/// </summary>
	[DataContract]
	public sealed class CanAccessLicenseRequest : BaseRequest
	{
	}
}
