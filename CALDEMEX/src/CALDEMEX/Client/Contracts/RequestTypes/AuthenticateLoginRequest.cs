using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.RequestTypes
{
	/// <summary>
	/// Signs in with the account's user name and password.
	/// </summary>
	[DataContract]
	public sealed class AuthenticateLoginRequest : BaseRequest
	{
		[DataMember]
		public string UserName { get; set; }

		[DataMember]
		public string Password { get; set; }
	}
}
