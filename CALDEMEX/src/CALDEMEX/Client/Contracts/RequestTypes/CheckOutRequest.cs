/*
 * Serialized as a data contract under its member names, it identifies the machine, the licence and
 * the product version, and stamps when the request was made.
 */
using System;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.RequestTypes
{
	/// <summary>
	/// Asks for a lease of the licence on this machine.
	/// </summary>
	[DataContract]
	public sealed class CheckOutRequest : BaseRequest
	{
		[DataMember]
		public string HostName { get; set; }

		[DataMember]
		public string IPAddress { get; set; }

		/// <summary>
		/// Sent as a single string, whereas check-in and refresh requests send a
		/// MachineIdentifierHash instead.
		/// </summary>
		[DataMember]
		public string MachineIdentifiers { get; set; }

		[DataMember]
		public Guid LicenseId { get; set; }

		[DataMember]
		public string ProductCode { get; set; }

		[DataMember]
		public string ProductVersion { get; set; }

		[DataMember]
		public DateTime RequestDateTimeUTC { get; set; }
	}
}
