/*
 * Contact details for an account, serialized as a data contract. They hold identity, name,
 * company, email, position, title, country and post codes, and a CRMId value. Every property reads
 * and writes its own backing field with no validation, so any string, including null or empty,
 * passes through unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	[DataContract]
	public sealed class Contact
	{
		/// <summary>
		/// Nullable, so a contact whose reply omits the id keeps null here.
		/// </summary>
		private Guid? _id;

		private string _firstName;

		private string _lastName;

		private string _company;

		private string _email;

		private string _position;

		private string _title;

		private string _countryCode;

		/// <summary>
		/// Kept as a string so letters and leading zeros survive, for example "01234".
		/// </summary>
		private string _postCode;

		private string _crmId;

		[DataMember]
		public Guid? Id
		{
			get
			{
				return this._id;
			}
			set
			{
				this._id = value;
			}
		}

		[DataMember]
		public string FirstName
		{
			get
			{
				return this._firstName;
			}
			set
			{
				this._firstName = value;
			}
		}

		[DataMember]
		public string LastName
		{
			get
			{
				return this._lastName;
			}
			set
			{
				this._lastName = value;
			}
		}

		[DataMember]
		public string Company
		{
			get
			{
				return this._company;
			}
			set
			{
				this._company = value;
			}
		}

		[DataMember]
		public string Email
		{
			get
			{
				return this._email;
			}
			set
			{
				this._email = value;
			}
		}

		[DataMember]
		public string Position
		{
			get
			{
				return this._position;
			}
			set
			{
				this._position = value;
			}
		}

		[DataMember]
		public string Title
		{
			get
			{
				return this._title;
			}
			set
			{
				this._title = value;
			}
		}

		[DataMember]
		public string CountryCode
		{
			get
			{
				return this._countryCode;
			}
			set
			{
				this._countryCode = value;
			}
		}

		[DataMember]
		public string PostCode
		{
			get
			{
				return this._postCode;
			}
			set
			{
				this._postCode = value;
			}
		}

		[DataMember]
		public string CRMId
		{
			get
			{
				return this._crmId;
			}
			set
			{
				this._crmId = value;
			}
		}
	}
}
