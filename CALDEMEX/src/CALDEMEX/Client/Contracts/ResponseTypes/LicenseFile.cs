using CALDEMEX.Common.Constants;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace CALDEMEX.Client.Contracts.ResponseTypes
{
	/// <summary>
	/// The held licence: the check-out details as the service signed them, with that signature.
	/// Only the service holds the private key, so only its files verify.
	/// </summary>
	[DataContract]
	public sealed class LicenseFile
	{
		public LicenseFile(CheckOutDetails checkOutDetails, string signature, bool autoCheckInOnSessionEnd)
		{
			CheckOutDetails = checkOutDetails;
			Signature = signature;
			AutoCheckInOnSessionEnd = autoCheckInOnSessionEnd;
		}

		[DataMember]
		public CheckOutDetails CheckOutDetails { get; set; }

		[DataMember]
		public string Signature { get; set; }

		[DataMember]
		public bool AutoCheckInOnSessionEnd { get; private set; }

		public bool IsSignatureValid
		{
			get { return VerifySignature(CheckOutDetails, Signature); }
		}

		/// <summary>
		/// The file as DataContractSerializer XML, UTF-8 text.
		/// </summary>
		public string ToXml()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new DataContractSerializer(typeof(LicenseFile)).WriteObject(stream, this);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		/// <summary>
		/// Reads what ToXml wrote; throws on anything else.
		/// </summary>
		public static LicenseFile FromXml(string xml)
		{
			using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
			{
				return (LicenseFile)new DataContractSerializer(typeof(LicenseFile)).ReadObject(reader);
			}
		}

		/// <summary>
		/// Checks the service's SHA-256 RSA signature of the serialized details with its public key.
		/// </summary>
		public static bool VerifySignature(CheckOutDetails checkOutDetails, string signature)
		{
			if (checkOutDetails == null || string.IsNullOrEmpty(signature))
				return false;

			try
			{
				using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
				using (MemoryStream stream = new MemoryStream())
				{
					rsa.ImportCspBlob(Convert.FromBase64String(SecurityConstants.PublicCspBlob));
					new DataContractSerializer(typeof(CheckOutDetails)).WriteObject(stream, checkOutDetails);
					return rsa.VerifyData(stream.ToArray(), "SHA256", Convert.FromBase64String(signature));
				}
			}
			catch (FormatException)
			{
				return false;
			}
			catch (CryptographicException)
			{
				return false;
			}
		}
	}
}
