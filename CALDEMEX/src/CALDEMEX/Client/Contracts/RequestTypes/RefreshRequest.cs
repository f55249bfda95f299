using System;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.RequestTypes
{
	/// <summary>
	/// Asks for new check-out details of the held lease.
	/// </summary>
	[DataContract]
	public sealed class RefreshRequest : BaseRequest
	{
		[DataMember]
		public Guid CheckOutId { get; set; }

		[DataMember]
		public string MachineIdentifierHash { get; set; }

		[DataMember]
		public DateTime RequestDateTimeUTC { get; set; }
	}
}
