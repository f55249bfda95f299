using System;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.RequestTypes
{
	/// <summary>
	/// Returns the lease of the held licence.
	/// </summary>
	[DataContract]
	public sealed class CheckInRequest : BaseRequest
	{
		[DataMember]
		public Guid CheckOutId { get; set; }

		[DataMember]
		public string MachineIdentifierHash { get; set; }

		[DataMember]
		public string Signature { get; set; }
	}
}
