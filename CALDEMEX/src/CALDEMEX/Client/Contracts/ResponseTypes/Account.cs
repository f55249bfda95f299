/*
 * Holds an account as carried in service replies: its id, user name, password, email-confirmation
 * flag and nested contact details. Each property reads and writes its own private field with no
 * checks.
 */
using System;
using System.Runtime.Serialization;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	public sealed class Account
	{
		private Guid _id;

		private string _userName;

		private string _password;

		private bool _emailConfirmed;

		private Contact _contactDetails;

		public Account()
		{
		}

		[DataMember]
		public Guid Id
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
		public string UserName
		{
			get
			{
				return this._userName;
			}
			set
			{
				this._userName = value;
			}
		}

		[DataMember]
		public string Password
		{
			get
			{
				return this._password;
			}
			set
			{
				this._password = value;
			}
		}

		[DataMember]
		public bool EmailConfirmed
		{
			get
			{
				return this._emailConfirmed;
			}
			set
			{
				this._emailConfirmed = value;
			}
		}

		/// <summary>
		/// Null unless contact details were supplied; callers must check before reading nested
		/// fields.
		/// </summary>
		[DataMember]
		public Contact ContactDetails
		{
			get
			{
				return this._contactDetails;
			}
			set
			{
				this._contactDetails = value;
			}
		}
	}
}
