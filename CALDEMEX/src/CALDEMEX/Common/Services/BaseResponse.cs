/*
 * Shared reply base: a per-reply error code type E plus an error message string.
 */
using System.Runtime.Serialization;

namespace CALDEMEX.Common.Services
{
	[DataContract]
	public class BaseResponse<E>
	{
		private string _error;

		[DataMember]
		public E ErrorCode { get; set; }

		[DataMember]
		public string Error
		{
			get
			{
				return this._error;
			}
			set
			{
				this._error = value;
			}
		}
	}
}
