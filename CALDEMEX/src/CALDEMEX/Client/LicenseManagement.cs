using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.IO;
using CALDEMEX.Client.Contracts.RequestTypes;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using CALDEMEX.Common;
using CALDEMEX.Client.Contracts.ResponseTypes;
using CALDEMEX.Client.StorageProviders;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.IO.Compression;
using Newtonsoft.Json.Serialization;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Linq;
using Newtonsoft.Json.Converters;
using CALDEMEX.Common.ErrorCodeEnums;
using CALDEMEX.Common.Constants;
using System.Text;
using Fingerprinting;
using ns135;
using PriorityLevels;
using PromptOptions;

namespace CALDEMEX.Client
{
    /// <summary>
    /// Provides methods for handling the management of licenses issued by
    /// CALDEMEX (Dranoro Access Management Service)
    /// </summary>
    public class LicenseManagement : ILicenseManagement
    {		
        #region Private Members
		
		private bool licenseRefreshed = false;
		private DateTime? _wantedOfflineNoAccessTimer = null;
		private ILicenseStorageProvider _storageProvider;
		private ProductInformation _productInformation;
		private bool _isLoggedInCached = false;
		
		private ValidateResponse cachedValidateResponse;
		private LicenseFile cachedLicenseFile;
		private FingerprintData fingerprint;
		
		private bool fingerPrintValidationBypassed;
		private DateTime cachedValidateResponseCheckedAtDateTime;

		public LicenseManagement()
		{
		}

		public LicenseManagement(string productCode, Version assemblyVersion, string endPointAddress, ILicenseStorageProvider storageProvider)
		{
			((ILicenseManagement)this).WebApiEndPointRoot = endPointAddress;
			((ILicenseManagement)this).ProductInformation.ProductCode = productCode;
			((ILicenseManagement)this).ProductInformation.Version = assemblyVersion;
			((ILicenseManagement)this).StorageProvider = storageProvider;
		}

		public LicenseManagement(string productCode, string productVersion, string endPointAddress, ILicenseStorageProvider storageProvider)
		{
			((ILicenseManagement)this).WebApiEndPointRoot = endPointAddress;
			((ILicenseManagement)this).ProductInformation.ProductCode = productCode;
			((ILicenseManagement)this).ProductInformation.Version = new Version(productVersion);
			((ILicenseManagement)this).StorageProvider = storageProvider;
		}
		
		#region Bin Tools Fix
		private byte[] ConvertStringToBytes(string str)
		{
			// Two bytes per UTF-16 code unit, with no encoding applied. Example: "abc" gives 6
			// bytes.
			byte[] bytes = new byte[str.Length * sizeof(char)];
			Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
			return bytes;
		}
		
		private string ConvertBytesToString(byte[] bytes)
		{
			// With an odd byte count, chars holds one byte less than bytes.Length, so BlockCopy
			// throws.
			char[] chars = new char[bytes.Length / sizeof(char)];
			Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
			return new string(chars);
		}
		#endregion
		
		#region GZip methods
		
		/// <summary>
		/// Copy up to 4K at a time from source to target.
		/// </summary>
		/// <param name="source">Must not be null.</param>
		/// <param name="target">Must not be null.</param>
		private void Copy(Stream source, Stream target) 
		{
			byte[] buf = new byte[4096];
			int bytesRead;
			// Copies until Read returns 0, so source must reach its end.
			while ((bytesRead = source.Read(buf, 0, buf.Length)) != 0) 
			{
				target.Write(buf, 0, bytesRead);
			
			}
		}
				
		/// <summary>
		/// Compress a UTF-8 string into an array of bytes using GZIP
		/// </summary>
		/// <param name="value">String of text to be compressed</param>
		/// <returns>Array of bytes representing the GZIPped string</returns>
		private byte[] Compress( string value ) 
		{
			byte[] encodedBytes = System.Text.Encoding.UTF8.GetBytes(value);
            
			using ( MemoryStream inMemoryStream = new MemoryStream(encodedBytes) )
            {
				using ( MemoryStream outMemoryStream = new MemoryStream() )
				{				
					// The GZipStream must be disposed before ToArray so its final block and footer
					// reach outMemoryStream.
					using ( GZipStream compressOutStream = new GZipStream(outMemoryStream, CompressionMode.Compress) )
					{
						Copy(inMemoryStream, compressOutStream);
					}
					return outMemoryStream.ToArray();
				}
			}            
        }    
		            
		/// <summary>
		/// Decompresses the supplied array of bytes using GZIP into UTF-8 text.
		/// </summary>
		/// <param name="bytesToDecompress">Array of bytes representing the GZIP compressed version of the text to be decompressed.</param>
		/// <returns>Decompressed text</returns>
		private string Decompress( byte[] bytesToDecompress ) 
		{		
			using ( MemoryStream inMemoryStream = new MemoryStream(bytesToDecompress) )
            {
				using ( MemoryStream outMemoryStream = new MemoryStream() )
				{				
					using ( GZipStream compressOutStream = new GZipStream(inMemoryStream, CompressionMode.Decompress) )
					{
						Copy(compressOutStream, outMemoryStream);
					}
					// The decompressed bytes are read as UTF-8, matching Compress.
					return System.Text.Encoding.UTF8.GetString(outMemoryStream.ToArray());
				}
			}
        }
		
		#endregion
		
		
		/// <summary>
		/// Returns the license file contents. If the contents are not in memory
		/// nor are stored in the StorageProvider, then a null value is returned.
		/// If the contents exists in the StorageProvider then the contents from the
		/// StorageProvider is loaded into memory, and this is returned.
		/// </summary>
		/// <param name="useCachedIfAvailable">Return the license file held in memory, if there is one.</param>
		/// <returns></returns>
		private LicenseFile GetLicenseFile(bool useCachedIfAvailable = true)
		{				
			// The cache is used only when the caller allows it. Validate passes false to force a
			// fresh read.
			if ((cachedLicenseFile != null) && useCachedIfAvailable)
				return cachedLicenseFile;

			if (_storageProvider == null)
				throw new ApplicationException("StorageProvider has not been initialised.");

			if (((ILicenseManagement)this).HasLocalLicense == false)
				return null;

			byte[] content = _storageProvider.GetLicenseKey();
			if (content == null)
				return null;

			LicenseFile file = null;
			try
			{
				// Stored content is GZip-compressed UTF-8 XML. Any failure in either step surfaces
				// as CorruptedLicenseFileException, which callers answer by deleting the license.
				file = LicenseFile.FromXml(this.Decompress(content));
			}
			catch (Exception ex)
			{
				throw new CorruptedLicenseFileException("The license file appears to be corrupt.", ex);
			}
			// Every read from storage replaces the in-memory copy.
			cachedLicenseFile = file;
			return file;
		}

		private bool ReleaseLicense()
		{
			var deletedOk = this._storageProvider.DeleteLicense();
			if (deletedOk)
			{
				// The caches are cleared only when the delete succeeded. Otherwise they keep
				// describing the stored license.
				cachedValidateResponse = null;
				cachedLicenseFile = null;
			}

			return deletedOk;
		}

		private Contracts.ResponseTypes.ValidateResponse ValidateLicenseFile(LicenseFile licenseFile, bool skipRefresh)
		{
			// The environment check comes before any refresh or file check.
			if (!FingerPrint.IsValidEnvironment)
				return new ValidateResponse()
				{
					Error = "A unique machine identifier could not determined in this environment",
					ErrorCode = ValidateResponseErrorCodeEnum.MachineIdentificationFailedInvalidEnvironment
				};

			//THIS ALSO PREVENTS INVALID LICENSING FILES THAT HAVE BEEN MODIFIED, BUT NOT IF THE USER HAS WORKED OFFLINE
			if (licenseFile.CheckOutDetails.NextRefreshRequiredAfterUTC <= DateTime.UtcNow || (licenseFile.IsSignatureValid == false) || licenseRefreshed == false)
			{
				// With skipRefresh set, or with WorkOffline on (IsConnectedToInternet is then
				// false), the checks below run on the local file alone.
				if ((skipRefresh == false) && ((ILicenseManagement)this).IsConnectedToInternet)
				{										
					var refreshResponse = this.Refresh(licenseFile);
					if (CheckOutResponseErrorCodeEnum.UnauthorizedAccess == refreshResponse.ErrorCode)
					{
						ReleaseLicense();
						return new ValidateResponse()
						{
							Error = "Your access to this license has been revoked. Please Check Out a new license.",
							ErrorCode = ValidateResponseErrorCodeEnum.LicenseAccessRevoked
						};
					}
					else if (CheckOutResponseErrorCodeEnum.NoCheckOutFound == refreshResponse.ErrorCode)
					{
						ReleaseLicense();
						return new ValidateResponse()
						{
							Error = "Your Check Out is no longer valid, it may have been revoked by an administrator. Please Check Out a new license.",
							ErrorCode = ValidateResponseErrorCodeEnum.LeaseCheckedInByAdministrator
						};
					}
					else if ((CheckOutResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService == refreshResponse.ErrorCode) || (CheckOutResponseErrorCodeEnum.NotLoggedIn == refreshResponse.ErrorCode))
					{
						//network may not have dropped out if got a bad response, just that we are not logged in, so work offline for a while
						fingerPrintValidationBypassed = true;
						_wantedOfflineNoAccessTimer = DateTime.Now;
					}

					// InvalidResponseFromCALDEMEXService and NotLoggedIn fall through to the else
					// branch and mark the license as refreshed. Later calls therefore retry only
					// when the deadline passes or the signature fails.
					if ((refreshResponse.ErrorCode != CheckOutResponseErrorCodeEnum.NoError) && (refreshResponse.ErrorCode != CheckOutResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService) && (refreshResponse.ErrorCode != CheckOutResponseErrorCodeEnum.NotLoggedIn))
					{
						//an error occured during this process.
						return new ValidateResponse()
						{
							ErrorCode = ValidateResponseErrorCodeEnum.RefreshFailed,
							RefreshResponse = refreshResponse,
							Error = string.Format("An error occurred refreshing the license from CALDEMEX, review the refresh response error: {0}", refreshResponse.Error)
						};
					}
					else
					{
						licenseRefreshed = true;
					}
				}
			}

			// This check comes after the refresh because a successful Refresh replaces
			// CheckOutDetails and Signature in memory. A file with a bad signature can still pass
			// if the server returns freshly signed details.
			if (licenseFile.IsSignatureValid == false)
			{
				//licensing file has been tampered with
				ReleaseLicense();
				return new ValidateResponse()
				{
					ErrorCode = ValidateResponseErrorCodeEnum.CorruptLicenseFile,
					Error = "Unable to verify the authenticity of this license."
				};
			}				

			SetFingerPrint();
			// The stored hash is lower-cased before the lookup, so it matches only if
			// AllFingerprintVersionsHashed holds lower-case hashes. Any fingerprint version
			// computed for this machine is accepted.
			if (!fingerprint.AllFingerprintVersionsHashed.Contains(licenseFile.CheckOutDetails.MachineIdentifierHash.ToLower()))
			{								
				return new ValidateResponse()
				{
					ErrorCode = ValidateResponseErrorCodeEnum.MachineIdentificationFailed,
					Error = "This license was checked out to another computer and cannot be used for this computer."
				};
			}

			if (licenseFile.CheckOutDetails.LicenseExpiryDate != null)
			{
				// DateTimeAsUTC relabels the Kind without shifting the clock, so the stored value
				// is read as UTC wall-clock time.
				if (DateTimeAsUTC(licenseFile.CheckOutDetails.LicenseExpiryDate.Value) < DateTime.UtcNow)
				{
					return new ValidateResponse()
					{
						ErrorCode = ValidateResponseErrorCodeEnum.LicenseExpired,
						Error = "This license has expired, please renew your license."
					};
				}
			}
				
			if (licenseFile.CheckOutDetails.LeaseExpiryDate != null)
			{
				if (DateTimeAsUTC(licenseFile.CheckOutDetails.LeaseExpiryDate.Value) < DateTime.UtcNow)
				{
					((ILicenseManagement)this).CheckIn();
					return new ValidateResponse()
					{
						ErrorCode = ValidateResponseErrorCodeEnum.LeaseExpired,
						Error = "This Check Out session has expired, please Check Out another license."
					};
				}
			}

			// A license without a product version is always rejected. The message repeats the
			// empty version.
			if (String.IsNullOrEmpty(licenseFile.CheckOutDetails.ProductVersion))
			{
				// this license is missing required product information to operate
				return new ValidateResponse()
				{
					Error = string.Format("This license is for product {0} version {1} and cannot be used for {2} version {3}.",
					licenseFile.CheckOutDetails.ProductCode,
					licenseFile.CheckOutDetails.ProductVersion,
					((ILicenseManagement)this).ProductInformation.ProductCode,
					((ILicenseManagement)this).ProductInformation.Version.ToString(2)),
					ErrorCode = ValidateResponseErrorCodeEnum.InvalidProductOrVersion
				};
			}
			else
			{
				var licensedVersion = new ProductInformation()
				{
					ProductCode = licenseFile.CheckOutDetails.ProductCode,
					Version = new System.Version(licenseFile.CheckOutDetails.ProductVersion)
				};

				// Rejects a license whose product and version compare lower than the running
				// product, using ProductInformation's own operator. A malformed ProductVersion
				// makes new Version throw. ValidateStoredLicenseFile reports that as
				// UnhandledException.
				if (licensedVersion < ((ILicenseManagement)this).ProductInformation)
				{
					return new ValidateResponse()
					{
						Error = string.Format("This license is for product {0} version {1} and cannot be used for {2} version {3}.", 
							licenseFile.CheckOutDetails.ProductCode, 
							licenseFile.CheckOutDetails.ProductVersion, 
							((ILicenseManagement)this).ProductInformation.ProductCode,
							((ILicenseManagement)this).ProductInformation.Version.ToString(2)),
						ErrorCode = ValidateResponseErrorCodeEnum.InvalidProductOrVersion			
					};
				}
			}
				
			return new ValidateResponse()
			{
				IsValid = true,
				ErrorCode = ValidateResponseErrorCodeEnum.NoError
			};
		}
		/// <summary>
		/// Compare the supplied dates up to a specifed resolution.
		/// </summary>
		/// <param name="date1">One of the dates.</param>
		/// <param name="date2">The other date.</param>
		/// <param name="tolerance">The time span which should be used as the tollerance, i.e. compare down to this time span, if the difference is greater than the tolerance specified, then the dates a deemed different.</param>
		/// <returns>Boolean to indicate if the dates are the same within the tollerance specified.</returns>
		public bool CompareDates(Nullable<DateTime> date1, Nullable<DateTime> date2, TimeSpan tolerance)
		{
			// A missing date on either side always counts as different.
			if ((date1.HasValue == false) || (date2.HasValue == false))
				return false;

			// Example: 10:00:00.4 and 10:00:01.2 differ by 0.8 s, within a 1 s tolerance, so they
			// count as equal.
			var difference = new TimeSpan(date1.Value.Ticks - date2.Value.Ticks);
			return Math.Abs(difference.TotalSeconds) <= tolerance.TotalSeconds;
		}

		private bool LicenseIsFloating(LicenseFile licenseFile)
		{
			if (licenseFile == null)
				return false;

			return licenseFile.CheckOutDetails.LicenseType == LicenseTypeEnum.Floating;
		}

		private bool CanCheckInLicense(LicenseFile licenseFile)
		{
			if (licenseFile == null)
				return false;

			// Check in requires a floating license and an active login. The login check posts a
			// request to the server.
			return LicenseIsFloating(licenseFile) && (((ILicenseManagement)this).IsLoggedIn == true);
		}

		private Contracts.ResponseTypes.CheckInResponse DoCheckIn(LicenseFile licenseFile)
		{
			if (((ILicenseManagement)this).IsLoggedIn == false)
				return new CheckInResponse()
				{
					ErrorCode = CheckInResponseErrorCodeEnum.NotLoggedIn,
					Error = "Not logged into CALDEMEX."
				};

			if (CanCheckInLicense(licenseFile) == false)
			{
				return new CheckInResponse()
				{
					Error = "Check In operation is not available for this License Type, or not logged into CALDEMEX.",
					ErrorCode = CheckInResponseErrorCodeEnum.LicenseCannotBeCheckedIn
				};
			}

			var request = new CheckInRequest()
			{
				CheckOutId = licenseFile.CheckOutDetails.CheckOutId,
				MachineIdentifierHash = ((ILicenseManagement)this).MachineIdentifierHash,
				Signature = licenseFile.Signature
			};

			var response = JSONHelper.PostApiRequest<CheckInRequest, CheckInResponse, CheckInResponseErrorCodeEnum>(1.ToString(),
				"CheckIn", request, CheckInResponseErrorCodeEnum.NotLoggedIn,
				CheckInResponseErrorCodeEnum.InternetDetectionFailed, CheckInResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService);

			// The local license is deleted only after the server confirms the check in.
			if (response.ErrorCode == CheckInResponseErrorCodeEnum.NoError)
			{
				ReleaseLicense();
			}

			return response;
		}

		private Contracts.ResponseTypes.RefreshResponse Refresh(LicenseFile licenseFile)
		{
			if (((ILicenseManagement)this).IsLoggedIn == false)
				return new RefreshResponse()
				{
					ErrorCode = CheckOutResponseErrorCodeEnum.NotLoggedIn,
					Error = "Not logged into CALDEMEX."
				};

			var request = new RefreshRequest()
			{
				CheckOutId = licenseFile.CheckOutDetails.CheckOutId,
				MachineIdentifierHash = licenseFile.CheckOutDetails.MachineIdentifierHash,
				RequestDateTimeUTC = DateTime.UtcNow
			};

			var response = JSONHelper.PostApiRequest<RefreshRequest, RefreshResponse, CheckOutResponseErrorCodeEnum>(1.ToString(),
				"Refresh", request, CheckOutResponseErrorCodeEnum.NotLoggedIn,
				CheckOutResponseErrorCodeEnum.InternetDetectionFailed, CheckOutResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService);
			if (response.ErrorCode == CheckOutResponseErrorCodeEnum.NoError)
			{
				// The in-memory file changes only when the returned details carry a valid
				// signature.
				if (LicenseFile.VerifySignature(response.CheckOutDetails, response.CheckOutDetailsSignature))
				{
					//alter in memory License File if found valid signature.
					licenseFile.CheckOutDetails = response.CheckOutDetails;
					licenseFile.Signature = response.CheckOutDetailsSignature;

					//store the new check out details.
					if (!this._storageProvider.SaveLicenseKey(this.Compress(licenseFile.ToXml())))
					{
						return new RefreshResponse()
						{
							ErrorCode = CheckOutResponseErrorCodeEnum.UnableToSaveLicenseFile,
							Error = "There was an error refreshing the license."
						};
					}
				}
				else
				{
					return new RefreshResponse()
					{
						Error = "Unable to verify the authenticity of this license.",
						ErrorCode = CheckOutResponseErrorCodeEnum.InvalidSignature
					};
				}
			}

			return response;
		}

		private bool ClearStoredLogin()
		{
			var credentialStorage = new CredentialStore()
		    {
		        Target = ((ILicenseManagement)this).WebApiEndPointRoot
		    };

		    // Succeeds when nothing is stored as well as when the delete works.
		    return ((credentialStorage.CredentialExists() == false) || (credentialStorage.DeleteCredentials() == true));
		}

		private CredentialStore GetStoredLogin()
		{
			CredentialStore credentialStorage = new CredentialStore()
			{
				Target = ((ILicenseManagement)this).WebApiEndPointRoot
			};

			if (credentialStorage.CredentialExists() == true)
			{
				// Populates Username and Password on this instance before it is returned.
				credentialStorage.GetCredentials();
				return credentialStorage;
			}
			else
				return null;
		}

		private bool StoreLogin(string username, string password)
		{
			var credentialStorage = new CredentialStore()
			{
				Target = ((ILicenseManagement)this).WebApiEndPointRoot,
				Username = username,
				Password = password,
				PersistanceType = OptionCode.Two,
				Description = "Dranoro Account Login",
				Type = PriorityLevel.One
			};
						
			return (credentialStorage.ModifyCredential() == true);
		}

		/*
		 * Returns an IPv4 address of this host (the last one found), or "?" if there is none.
		 * It is sent along with a check out request.
		 */
		private string GetHostMachineIdentifier()
		{
			string ipAddress = "?";

			// The last IPv4 address in the host entry wins. Without one, "?" is returned.
			foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
			{
				if (address.AddressFamily == AddressFamily.InterNetwork)
				{
					ipAddress = address.ToString();
				}
			}

			return ipAddress;
		}

		private void LogException(Exception ex)
		{
		}
		#endregion
		#region ILicenseManagement Members

		#region Retrieve CALDEMEX System Attrbutes

		bool ILicenseManagement.BypassNetworkDetection
		{
			get
			{
				// JSONHelper members are static, so this setting is shared by every instance in
				// the process.
				return JSONHelper.BypassNetworkDetection;
			}
			set
			{
				JSONHelper.BypassNetworkDetection = value;
			}
		}

		/// <summary>
		/// The URL of the web service of the CALDEMEX.
		/// </summary>
		string ILicenseManagement.WebApiEndPointRoot
		{
			// Static JSONHelper state; constructing another instance with a different endpoint
			// changes it for all instances.
			get { return JSONHelper.WebApiEndPointAddress; }
			set { JSONHelper.WebApiEndPointAddress = value; }
		}
		#endregion

		#region License Storage Provider

		/// <summary>
		/// A storage provider for storing and retrieving the license
		/// </summary>
		ILicenseStorageProvider ILicenseManagement.StorageProvider
		{
			get
			{
				return _storageProvider;
			}

			set
			{
				// An existing license is carried over to the new provider: read, deleted from the
				// old one, then saved to the new one. Setting null just drops the provider.
				if (_storageProvider != null && _storageProvider.Exists() && value != null) // the product has already has an existing license and they are changing the storage provider
				{
					// copy license from current storage to new storage
					var existingFileContent = _storageProvider.GetLicenseKey();

					// release it from the previous providers storage
					_storageProvider.DeleteLicense();
					_storageProvider = value;

					// now save to the new storage provider
					this._storageProvider.SaveLicenseKey(existingFileContent);
				}
				else
				{
					_storageProvider = value;
				}
			}
		}
		ProductInformation ILicenseManagement.ProductInformation
		{
			get
			{
				// Created on first access, so the constructors can assign ProductCode and Version
				// directly.
				if (_productInformation == null)
				{
					_productInformation = new ProductInformation();
				}

				return _productInformation;
			}
		}

		#endregion

		/// <summary>
		/// Return the username of the user currently logged into CALDEMEX.
		/// <para />
		/// This will return a non empty string if the IsLoggedIn is true
		/// </summary>
		/// <returns>Username or null</returns>
		string ILicenseManagement.GetLoggedInUserName()
		{
			GetSessionInfoResponse response = JSONHelper.PostApiRequest<GetSessionInfoRequest, GetSessionInfoResponse, CheckLoginResponseErrorCodeEnum>(1.ToString(),
				"GetSessionInfo", new GetSessionInfoRequest(), CheckLoginResponseErrorCodeEnum.NotLoggedIn,
				CheckLoginResponseErrorCodeEnum.InternetDetectionFailed, CheckLoginResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService);

			return response.UserName;
		}

		/// <summary>
		/// Returns a boolean to indicate if the user is logged into CALDEMEX
		/// </summary>
		bool ILicenseManagement.IsLoggedIn
		{
			get
			{
				try
				{
					if (JSONHelper.IsInternetAvailable() == false)
					{
						_isLoggedInCached = false;
					}
					else
					{
						// Each read of IsLoggedIn posts a session request when the internet is
						// available. The getter only ever clears the flag; AuthenticateLogin is
						// the only place that sets it true.
						if (string.IsNullOrEmpty(((ILicenseManagement)this).GetLoggedInUserName()))
							_isLoggedInCached = false;
					}
					
					// When no internet is detected, this returns false without contacting the
					// server.
					return _isLoggedInCached;
				}
				catch
				{
					return false;
				}
			}
		}

		/// <summary>
		/// This Logs out the user that has authenticated against CALDEMEX.
		/// </summary>
		/// <returns>Returns a LogOffResponse, with ErrorCode of LogOffResponseErrorCodeEnum.NoError in the successful, or some error in the Error property of the LogOffResponse.</returns>
		LogOffResponse ILicenseManagement.LogOff()
		{
			try
			{
				var request = new LogOffRequest();

				LogOffResponse response = JSONHelper.PostApiRequest<LogOffRequest, LogOffResponse, LogOffResponseErrorCodeEnum>(1.ToString(),
				"Logoff", request, LogOffResponseErrorCodeEnum.NotLoggedIn,
				LogOffResponseErrorCodeEnum.InternetDetectionFailed, LogOffResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService);

				// The flag is cleared and the HTTP session reset both on a confirmed log off and
				// on any error code.
				if (response.IsLoggedOff || response.ErrorCode != LogOffResponseErrorCodeEnum.NoError)
				{
					_isLoggedInCached = false;
					// start a fresh http session

					JSONHelper.ResetHttpClient();
				}

				return response;
			}
			catch (Exception ex)
			{
				LogException(ex);
				return new LogOffResponse()
				{
					Error = ex.Message,
					ErrorCode = LogOffResponseErrorCodeEnum.UnhandledException
				};
			}			

		}

		CheckInResponse ILicenseManagement.SessionEnd()
		{
			try
			{
				// IsLoggedIn is read again below and each read posts a request, so a session end
				// can make several server calls.
				if (((ILicenseManagement)this).HasLocalLicense == true && ((ILicenseManagement)this).IsLoggedIn == true && ((ILicenseManagement)this).AutoCheckInOnSessionEnd == true)
				{					
					var licenseFile = this.GetLicenseFile();

					if (CanCheckInLicense(licenseFile) && ((ILicenseManagement)this).IsLoggedIn == true)
					{
						return this.DoCheckIn(licenseFile);
					}
				}
		
				return new CheckInResponse()
				{
					ErrorCode = CheckInResponseErrorCodeEnum.NoError
				};
			}
			catch (Exception ex )
			{
				LogException(ex);
				return new CheckInResponse()
				{
					Error = ex.Message,
					ErrorCode = CheckInResponseErrorCodeEnum.UnhandledException				
				};


			}
		}
		/// <summary>
		/// This logs in the user against CALDEMEX using the stored credentials.
		/// </summary>
		/// <returns>Returns an AuthenticateLoginResponse, with ErrorCode of AuthenticateLoginResponseErrorCodeEnum.NoCredentialsStored if there are no stored credentials.</returns>
		AuthenticateLoginResponse ILicenseManagement.AuthenticateLogin()
		{
			try
			{				
				CredentialStore credentialStorage = this.GetStoredLogin();

				if (credentialStorage == null)
				{
					return new AuthenticateLoginResponse()
					{
						Error = "No credentials stored.",
						ErrorCode = AuthenticateLoginResponseErrorCodeEnum.NoCredentialsStored
					};
				}

				return ((ILicenseManagement)this).AuthenticateLogin(credentialStorage.Username, credentialStorage.Password, true);
			}
			catch (Exception ex)
			{
				LogException(ex);
				return new AuthenticateLoginResponse()
				{
					Error = ex.Message,
					ErrorCode = AuthenticateLoginResponseErrorCodeEnum.UnhandledException	
				};
			}
		}

		/// <summary>
		/// This logs in the user against CALDEMEX.
		/// </summary>
		/// <param name="username">The user name of the CALDEMEX account.</param>
		/// <param name="password">The password of the CALDEMEX account.</param>
		/// <param name="storeCredentials">Indicates if CALDEMEX should store the login credentials in PersistenceType.LocalComputer.</param>
		/// <returns>Returns an AuthenticateLoginResponse, with ErrorCode of AuthenticateLoginResponseErrorCodeEnum.NoError in the successful, or some error in the Error property of the AuthenticateLoginResponse.</returns>		
		AuthenticateLoginResponse ILicenseManagement.AuthenticateLogin(string username, string password, bool storeCredentials)
		{
			try
			{
				
				// A new HTTP client is created before each login, so no earlier session carries
				// over.
				JSONHelper.ResetHttpClient();

				if (storeCredentials == false)
				{
					// Declining to store credentials also deletes any credentials stored earlier
					// for this endpoint.
					this.ClearStoredLogin();
				}
				
				var request = new AuthenticateLoginRequest()
				{
					UserName = username,
					Password = password
				};

				var response = JSONHelper.PostApiRequest<AuthenticateLoginRequest, AuthenticateLoginResponse, AuthenticateLoginResponseErrorCodeEnum>(1.ToString(),
				"AuthenticateLogin", request, AuthenticateLoginResponseErrorCodeEnum.NotLoggedIn,
				AuthenticateLoginResponseErrorCodeEnum.InternetDetectionFailed, AuthenticateLoginResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService);

				// Credentials are stored only after successful authentication. If storing fails,
				// the error code changes but IsAuthenticated stays true, so the user is still
				// treated as logged in.
				if (storeCredentials == true && response.IsAuthenticated == true)
				{
					if (StoreLogin(username,password) == false)
					{
						response.ErrorCode = AuthenticateLoginResponseErrorCodeEnum.CredentialsCouldNotBeSaved;
						response.Error = "There was an error storing the credentials.";
					}
				}

				_isLoggedInCached = response.IsAuthenticated;
				return response;
			}
			catch (Exception ex)
			{
				LogException(ex);
				return new AuthenticateLoginResponse()
				{
					Error = ex.Message,
					ErrorCode = AuthenticateLoginResponseErrorCodeEnum.UnhandledException	
				};
			}
		}		

		#region License (Operations)

		bool ILicenseManagement.HasLocalLicense
		{
			get
			{
				// Throws if no storage provider has been set.
				return ((ILicenseManagement)this).StorageProvider.Exists();
			}
		}
		/// <summary>
		/// Indicates whether the cached ValidateResponse has expired based on the
		/// time defined in the LicenseFileCheckOutDetails. ValidateRefreshIntervalInSeconds.
		/// A cached ValidateResponse will expire if the date time now exceeds the
		/// last checking datetime plus the ValidateRefreshIntervalInSeconds.
		/// <para />
		/// If there is no ValidateResponse cached, this will return true.
		/// </summary>
		public bool CachedValidateResponseIsStale
		{
			get
			{
				// Without a cached license file the interval cannot be read, so the response
				// counts as stale.
				if (cachedLicenseFile == null)
				{
					return true;
				}

				if (cachedValidateResponse == null)
				{
					return true;
				}

				// Uses local time on both sides. Example: checked at 10:00:00 with
				// ValidateRefreshIntervalInSeconds of 300, the cache goes stale after 10:05:00.
				if (DateTime.Now > cachedValidateResponseCheckedAtDateTime.AddSeconds(this.cachedLicenseFile.CheckOutDetails.ValidateRefreshIntervalInSeconds))
				{
					return true; // refresh as too old
				}

				return false; // you can use the cached ValidateResponse
			}
		}

		/// <summary>
		/// Validate's the ability for the application to operate.
		/// </summary>
		/// <returns></returns>
		ValidateResponse ILicenseManagement.Validate()
		{
			// Only NoError results are cached (see below). Failures are recomputed on every call,
			// and a fresh success is returned without touching storage or the network.
			if (this.CachedValidateResponseIsStale == false)
				return cachedValidateResponse;

			Contracts.ResponseTypes.LicenseFile licenseFile = null;

			try
			{
				// Reads storage even when a copy is cached, so changes to the stored file are seen
				// each time the cache goes stale.
				licenseFile = this.GetLicenseFile(false);
			}
			catch (CorruptedLicenseFileException ex)
			{
				// A license that cannot be decompressed or parsed is deleted, so the next call
				// reports NoLicense.
				this.ReleaseLicense();
			
				return new ValidateResponse()
				{
					ErrorCode = ValidateResponseErrorCodeEnum.CorruptLicenseFile,
					Error = ex.Message
				};
			}
			

			if (licenseFile == null)
			{
				return new ValidateResponse()
				{
					ErrorCode = ValidateResponseErrorCodeEnum.NoLicense,
					Error = "Product has no license file, connect to CALDEMEX and retrieve a license."
				};
			}

			// working offline was switched on after a failed refresh, switch it off again after 5 minutes
			if (fingerPrintValidationBypassed == true && _wantedOfflineNoAccessTimer != null)
			{
				// Example: offline mode switched on at 10:00 is cleared by the first Validate
				// after 10:05. Nothing clears it between Validate calls.
				if (DateTime.Now > _wantedOfflineNoAccessTimer.Value.AddMinutes(5))
				{
					_wantedOfflineNoAccessTimer = null;
					fingerPrintValidationBypassed = false;
				};
			}
						
			// Refresh is skipped only when offline and the signature is valid. An invalid
			// signature still attempts a refresh, and IsConnectedToInternet returns false while
			// offline anyway.
			var skipRefresh = ((ILicenseManagement)this).WorkOffline && licenseFile.IsSignatureValid == true;
			var result = this.ValidateStoredLicenseFile(licenseFile, skipRefresh);
			if (result.ErrorCode == ValidateResponseErrorCodeEnum.NoError)
			{
				// cache positve response so only 1 check is made instead of 5 checks.
				cachedValidateResponse = result;
				cachedValidateResponseCheckedAtDateTime = DateTime.Now;

				// also cache the licensefile as loading each time is 2x slower then caching in memory
				cachedLicenseFile = licenseFile;
			}

			return result;

		}
		private ValidateResponse ValidateStoredLicenseFile(LicenseFile licenseFile, bool skipRefresh)
		{
			try
			{
				var response = this.ValidateLicenseFile(licenseFile, skipRefresh);
				// The storage tamper checks run only on a result that is otherwise valid.
				if (response.ErrorCode == ValidateResponseErrorCodeEnum.NoError)
				{

					// check if the wall clock timestamp has been tampered with (i.e. saved into the future)

					// check if the created date and modified dates are still the same
					// this depends on the license storage provider if it supports the
					// created and modified dates on whatever object stores the license
					if (((ILicenseManagement)this).StorageProvider.SupportsCreatedAndModifiedDates == true)
					{
						// Created and modified dates must lie within one second of each other. If
						// the provider returns null for either date, CompareDates is false and the
						// license is deleted.
						if (CompareDates(this._storageProvider.GetCreatedDate(), this._storageProvider.GetModifiedDate(), TimeSpan.FromSeconds(1)) == false)
						{
							this.ReleaseLicense();
							return new ValidateResponse()
							{
								ErrorCode = ValidateResponseErrorCodeEnum.CreatedAndModifiedDateMismatch,
								Error = "The license file has been manipulated outside of the application."
							};

						}
					}

					// check if the last access date is greater than the current date (license has been accessed in the future)
					if (this._storageProvider.GetLastAccessedDate() != null)
					{
						// Compared with UtcNow, so the provider is expected to return UTC. Unlike
						// the date mismatch above, this result keeps the license in storage.
						if (this._storageProvider.GetLastAccessedDate() > DateTime.UtcNow)
						{
							return new ValidateResponse()
							{
								ErrorCode = ValidateResponseErrorCodeEnum.TimeTampering,
								Error = "The license was accesed in the future and cannot be used."
							};
						}
					}
				}

				return response;
			}
			catch (CorruptedLicenseFileException ex)
			{
				this.ReleaseLicense();
				return new ValidateResponse()
				{
					Error = ex.Message,
					ErrorCode = ValidateResponseErrorCodeEnum.CorruptLicenseFile
				};
			}
			catch (Exception ex)
			{
				return new ValidateResponse()
				{
					Error = ex.Message,
					ErrorCode = ValidateResponseErrorCodeEnum.UnhandledException
				};
			}
		}

		/// <summary>
		/// Indicates if this product session can be checked in against CALDEMEX or not
		/// </summary>
		/// <returns>A boolean indicating whether the License can be checked in.</returns>
		bool ILicenseManagement.CanCheckIn()
		{			
			var licenseFile = this.GetLicenseFile();
			return CanCheckInLicense(licenseFile);
		}

		/// <summary>
		/// Checks in the session's used leases.
		/// </summary>
		/// <returns></returns>
		Contracts.ResponseTypes.CheckInResponse ILicenseManagement.CheckIn()
		{
			try
			{
				if (((ILicenseManagement)this).HasLocalLicense == false)
				{
					return new CheckInResponse()
					{
						Error = "Product has no license file to CheckIn.",
						ErrorCode = CheckInResponseErrorCodeEnum.NoLicense
					};
				}

				LicenseFile licenseFile = this.GetLicenseFile();
				return this.DoCheckIn(licenseFile);
			}
			catch (Exception ex)
			{
				LogException(ex);
				return new CheckInResponse()
				{
					Error = ex.Message,
					ErrorCode = CheckInResponseErrorCodeEnum.UnhandledException				
				};
			}
		}			

		/// <summary>
		/// Peform a check out against the CALDEMEX by validating the file contents of the stipulated file object.
		/// </summary>
		/// <param name="file">The FileInfo object of the check out file to check out.</param>
		/// <returns>A valid validateresponse indicates the calling application can execute normally.</returns>
		ValidateResponse ILicenseManagement.OfflineCheckOut(System.IO.FileInfo file)
		{
			try
			{
				// FileMode.Open throws when the file is missing; the catch below turns that into
				// UnhandledException.
				using (FileStream fs = new FileStream(file.FullName, System.IO.FileMode.Open))
				{
					using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.Unicode))
					{
						// Read as UTF-16 little-endian unless a byte order mark says otherwise.
						return ((ILicenseManagement)this).OfflineCheckOut(sr.ReadToEnd());
					}
				}
			}
			catch (Exception ex)
			{
				LogException(ex);
				return new ValidateResponse()
				{
					Error = ex.Message,
					ErrorCode = ValidateResponseErrorCodeEnum.UnhandledException
				};
			}
		}
		/// <summary>
		/// Peform a check out against the CALDEMEX by validating the fileContents.
		/// </summary>
		/// <param name="fileContents">
		/// Validate the file contents of a previously downloaded check out file. This is useful when the computer is
		/// not connected to a network that enables you to reach the Licensing service, so you can download a check out
		/// file from another computer and use it on a computer off the network.
		/// </param>
		/// <returns>A valid validateresponse indicates the calling application can execute normally.</returns>
		ValidateResponse ILicenseManagement.OfflineCheckOut(string fileContents)
		{
			try
			{
				LicenseFile file = null;
				try
				{
					// convert file contents to a LicenseFile object
					file = LicenseFile.FromXml(fileContents);
				}
				catch (Exception)
				{
					return new ValidateResponse()
					{
						ErrorCode = ValidateResponseErrorCodeEnum.CorruptLicenseFile,
						Error = "The license file appears to be corrupt."
					};
				}

				// Validated with skipRefresh true, so no network call is made for an offline check
				// out file.
				var validateLicenseFileResult = ValidateLicenseFile(file, true);
				if (validateLicenseFileResult.ErrorCode == ValidateResponseErrorCodeEnum.NoError)
				{
					// save the file to storage.

					// release the current license
					this.ReleaseLicense();

					// save the new one.
					if (!this._storageProvider.SaveLicenseKey(this.Compress(fileContents)))
					{
						return new ValidateResponse()
						{
							ErrorCode = ValidateResponseErrorCodeEnum.UnableToSaveLicenseFile,
							Error = "Unable to save the licese file."
						};
					}											
				}
				return validateLicenseFileResult;
			}
			catch (Exception ex)
			{
				LogException(ex);
				return new ValidateResponse()
				{
					Error = ex.Message,
					ErrorCode = ValidateResponseErrorCodeEnum.UnhandledException
				};
			}

		}

		/// <summary>
		/// Checks out the system for the use of the calling application's license
		/// </summary>
		/// <param name="licenseId">The unique identifier of the license to check out as defined in CALDEMEX Administration.</param>
		/// <param name="autoCheckInOnSessionEnd">Indicates if checked out leases should be checked back in when the SessionEnd method is called.</param>
		/// <returns>A CheckOutResponse without error indicates the calling application can execute normally.</returns>
		Contracts.ResponseTypes.CheckOutResponse ILicenseManagement.CheckOut(Guid licenseId, bool autoCheckInOnSessionEnd)
		{
			try
			{
				// Only one license may be held locally. The caller must check in or release the
				// current one first.
				if (((ILicenseManagement)this).HasLocalLicense)
				{
					return new CheckOutResponse()
					{
						ErrorCode = CheckOutResponseErrorCodeEnum.LicenseAlreadyCheckedOut,
						Error = "A license already exists, Check In the current license."
					};
				}

				if (((ILicenseManagement)this).IsLoggedIn == false)
					return new CheckOutResponse()
					{
						ErrorCode = CheckOutResponseErrorCodeEnum.NotLoggedIn,
						Error = "Not logged into CALDEMEX."
					};



				var request = new CheckOutRequest()
				{
					HostName = Environment.MachineName,
					IPAddress = this.GetHostMachineIdentifier(),
					MachineIdentifiers = ((ILicenseManagement)this).MachineIdentifierHash,
					LicenseId = licenseId,
					ProductCode = ((ILicenseManagement)this).ProductInformation.ProductCode,
					ProductVersion = ((ILicenseManagement)this).ProductInformation.Version.ToString(2),
					RequestDateTimeUTC = DateTime.UtcNow
				};

				var response = JSONHelper.PostApiRequest<CheckOutRequest, CheckOutResponse, CheckOutResponseErrorCodeEnum>(1.ToString(),
				"CheckOut", request, CheckOutResponseErrorCodeEnum.NotLoggedIn,
				CheckOutResponseErrorCodeEnum.InternetDetectionFailed, CheckOutResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService);

				if (response.ErrorCode == CheckOutResponseErrorCodeEnum.NoError)
				{
					// license file is valid when checked out, but not re-read by ValidateLicenseFile so may have been tampered with                    
					var checkOutFile = new LicenseFile(response.CheckOutDetails, response.Signature, autoCheckInOnSessionEnd);

					if (!checkOutFile.IsSignatureValid)
					{
						response.ErrorCode = CheckOutResponseErrorCodeEnum.InvalidSignature;
						response.Error = "Unable to verify the authenticity of this license.";
						return response;
					}

					if (!this._storageProvider.SaveLicenseKey(this.Compress(checkOutFile.ToXml())))
					{
						return new CheckOutResponse()
						{
							ErrorCode = CheckOutResponseErrorCodeEnum.UnableToSaveLicenseFile,
							Error = "Unable to save the licese file."
						};
					}

					// The conversion to local time happens after saving. The stored file keeps the
					// server values; only the returned response carries local times.
					response.CheckOutDetails.CheckOutDate = this.LocalTimeFromDateTimeMarkedAsUTC(response.CheckOutDetails.CheckOutDate);
					response.CheckOutDetails.LeaseExpiryDate = this.LocalTimeFromDateTimeMarkedAsUTC(response.CheckOutDetails.LeaseExpiryDate);
					response.CheckOutDetails.LicenseExpiryDate = this.LocalTimeFromDateTimeMarkedAsUTC(response.CheckOutDetails.LicenseExpiryDate);
				}

				return response;
			}
			catch (Exception ex)
			{
				LogException(ex);
				return new CheckOutResponse()
				{
					Error = ex.Message,
					ErrorCode = CheckOutResponseErrorCodeEnum.UnhandledException
				};
			}
		}

		/// <summary>
		/// Provides a list of available licenses filtered on the Product Code and Major Version of the program instantiating this class.
		/// </summary>
		/// <param name="includeUnavailableLicenses">When set to true, indicates that this list should include licenses that do not have any available seat for checking out.</param>
		/// <returns>The Licenses property will return a list of licenses.</returns>
		ListLicensesResponse ILicenseManagement.ListLicenses(bool includeUnavailableLicenses)
		{
			try
			{				
				if (((ILicenseManagement)this).IsLoggedIn == false)
					return new ListLicensesResponse()
					{
						ErrorCode = ListLicensesResponseErrorCodeEnum.NotLoggedIn,
						Error = "Not logged into CALDEMEX."
					};

				var request = new ListLicensesRequest()
				{
					IncludeUnavailableLicenses = includeUnavailableLicenses,
					LicensedProductCode = ((ILicenseManagement)this).ProductInformation.ProductCode,
					Version = ((ILicenseManagement)this).ProductInformation.Version.ToString(2)
				};

				var response = JSONHelper.PostApiRequest<ListLicensesRequest, ListLicensesResponse, ListLicensesResponseErrorCodeEnum>(1.ToString(),
				"ListLicenses", request, ListLicensesResponseErrorCodeEnum.NotLoggedIn,
				ListLicensesResponseErrorCodeEnum.InternetDetectionFailed, ListLicensesResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService);

				if (response.Licenses != null)
				{
					foreach (ListLicenseItem license in response.Licenses)
					{
						if (license.ExpiryDate != null)
						{
							// Marked as UTC without conversion to local time, unlike
							// CurrentLicense.
							license.ExpiryDate = DateTimeAsUTC(license.ExpiryDate);
						}
					}
				}

				return response;
			}
			catch (Exception ex)
			{
				LogException(ex);
				return new ListLicensesResponse()
				{
					Error = ex.Message,
					ErrorCode = ListLicensesResponseErrorCodeEnum.UnhandledException
				};
			}
		}

		#endregion

		bool ILicenseManagement.HasStoredCredentials
		{
			get
			{
				try
				{
					var credentialStorage = new CredentialStore()
					{
						Target = ((ILicenseManagement)this).WebApiEndPointRoot
					};

					return credentialStorage.CredentialExists();
				}
				catch
				{
					return false;
				}
			}
		}		

		string ILicenseManagement.MachineIdentifierHash
		{
			get
			{
				try
				{
					SetFingerPrint();
					return this.fingerprint.FingerprintHash;	
				}
				catch (Exception ex)
				{
					LogException(ex);
					// Callers receive a plain Exception carrying only the message.
					throw new Exception(ex.Message);
				}
			}
		}

		void SetFingerPrint()
		{
			// The fingerprint is computed once per instance and reused afterwards.
			if (fingerprint == null)
				fingerprint = FingerPrint.GetFingerprint();
		}

		Client.Contracts.ResponseTypes.ListLicenseItem ILicenseManagement.FirstAvailableLicense(IEnumerable<ListLicenseItem> enumerable, bool onlyIfOneAvailable)
		{
			if (enumerable == null)
				return null;

			ListLicenseItem firstAvailableLicense = null;
			var totalFound = 0;

			foreach (var item in enumerable)
			{
				// The non-short-circuit | evaluates both sides. With onlyIfOneAvailable false,
				// only floating licenses with free seats count. With it true, any license type
				// with a free seat counts. Example: one floating and one other license, each with
				// a seat. With true, totalFound is 2 and null is returned. With false, the
				// floating one is returned.
				if ((item.NumberOfSeatsAvailable > 0) && ((item.LicenseType == LicenseTypeEnum.Floating) | onlyIfOneAvailable == true))
				{
					totalFound += 1;
					if (firstAvailableLicense == null)
						firstAvailableLicense = item;
				}
			}

			if (firstAvailableLicense != null)
			{
				// When onlyIfOneAvailable is true, a license is returned only if exactly one
				// candidate was found.
				if (totalFound == 1 || onlyIfOneAvailable == false)
					return firstAvailableLicense;
			}

			return null;
		}
		Client.Contracts.ResponseTypes.ListLicenseItem ILicenseManagement.FirstAvailableLicense(bool onlyIfOneAvailable)
		{
			var response = ((ILicenseManagement)this).ListLicenses(true);
			// Unavailable licenses are requested too; seat filtering happens above. If the list
			// call fails and Licenses is null, the result is null.
			return ((ILicenseManagement)this).FirstAvailableLicense(response.Licenses as IEnumerable<ListLicenseItem>, onlyIfOneAvailable);
		}




		string ILicenseManagement.GetStoredUsername()
		{
			if (((ILicenseManagement)this).HasStoredCredentials)
			{
				return GetStoredLogin().Username;                
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Converts a datetime that has the "Kind" or DateTimeKind marked as Unspecified to the same clock time marked as UTC.
		/// </summary>
		/// <param name="nullableDateTime"></param>
		/// <param name="dateTimeKind"></param>
		/// <returns></returns>
		Nullable<DateTime> DateTimeAsUTC(Nullable<DateTime> nullableDateTime, DateTimeKind dateTimeKind = DateTimeKind.Utc)
		{
			// Example: 14:00 with Kind Unspecified or Local comes back as 14:00 with Kind Utc.
			if (nullableDateTime == null)
				return nullableDateTime;

			return DateTimeAsUTC(nullableDateTime.Value, dateTimeKind);
		}

		/// <summary>
		/// Converts a datetime that has the "Kind" or DateTimeKind marked as Unspecified to the same clock time marked as UTC.
		/// </summary>
		/// <param name="value"></param>
		/// <param name="dateTimeKind"></param>
		/// <returns></returns>
		private DateTime DateTimeAsUTC(DateTime value, DateTimeKind dateTimeKind = DateTimeKind.Utc)
		{
			if (value.Kind == dateTimeKind)
				return value;

			return DateTime.SpecifyKind(value, dateTimeKind);
		}

		Nullable<DateTime> LocalTimeFromDateTimeMarkedAsUTC(Nullable<DateTime> dateTime)
		{
			if (dateTime == null)
				return null;

			return LocalTimeFromDateTimeMarkedAsUTC(dateTime.Value);
		}
		DateTime LocalTimeFromDateTimeMarkedAsUTC(DateTime dateTime)
		{
			// Example: 14:00 marked UTC becomes 16:00 in a UTC+2 time zone.
			return this.DateTimeAsUTC(dateTime, DateTimeKind.Utc).ToLocalTime();
		}			
		ListLicenseItem ILicenseManagement.CurrentLicense
		{
			get
			{
				if (((ILicenseManagement)this).HasLocalLicense == false)
					return null;
					
				var licenseFile = this.GetLicenseFile();

				return new ListLicenseItem()
				{
					Id = licenseFile.CheckOutDetails.CheckOutId,
					IsPerpetual = licenseFile.CheckOutDetails.LicenseTermType == LicenseTermTypeEnum.Perpetual,
					ExpiryDate = LocalTimeFromDateTimeMarkedAsUTC(licenseFile.CheckOutDetails.LicenseExpiryDate),
						CalculatedLeaseExpiryDate = LocalTimeFromDateTimeMarkedAsUTC(licenseFile.CheckOutDetails.LeaseExpiryDate),
					LicenseDefinitionName = licenseFile.CheckOutDetails.LicenseDefinitionName,
					LicenseProviderCode = licenseFile.CheckOutDetails.LicenseProviderCode,
					LicenseTermType = licenseFile.CheckOutDetails.LicenseTermType,
					LicenseType = licenseFile.CheckOutDetails.LicenseType,
					MaximumVersion = licenseFile.CheckOutDetails.ProductVersion

				};
			}
		}

		bool ILicenseManagement.IsConnectedToInternet
		{
			get
			{
				// Offline mode reports no connection without probing the network.
				if (((ILicenseManagement)this).WorkOffline)
					return false;
			
				return JSONHelper.IsInternetAvailable();
			}
		}

		bool ILicenseManagement.AutoCheckInOnSessionEnd
		{
			get
			{
				// The flag is read from the stored license, where CheckOut recorded it.
				if (((ILicenseManagement)this).HasLocalLicense == true)
				{
					var licenseFile = this.GetLicenseFile();
					return licenseFile.AutoCheckInOnSessionEnd;
				}
							
				return false;
			}
		}

		int ILicenseManagement.OperationTimeOut
		{
			get
			{
				return JSONHelper.TimeOut;
			}
			set
			{
				JSONHelper.TimeOut = value;
			}
		}

		#region WorkOffline
		bool ILicenseManagement.WorkOffline
		{
			get
			{
				return fingerPrintValidationBypassed;
			}
			set
			{
				// Clearing the timer means offline mode set here stays on until set again. The
				// 5-minute expiry in Validate applies only to mode switched on after a failed
				// refresh.
				_wantedOfflineNoAccessTimer = null;
				fingerPrintValidationBypassed = value;
			}
		}

		ProxyConfiguration ILicenseManagement.ProxyConfiguration
		{
			get
			{
				return JSONHelper.ProxyConfiguration;
			}
			set
			{
				JSONHelper.ProxyConfiguration = value;
			}
		}
		#endregion WorkOffline

		CanAccessLicenseResponse ILicenseManagement.CanAccessLicense(CanAccessLicenseRequest request)
		{
			return JSONHelper.PostApiRequest<CanAccessLicenseRequest, CanAccessLicenseResponse, CanAccessLicenseResponseErrorCodeEnum>(1.ToString(),
			"CanAccessLicense", request, CanAccessLicenseResponseErrorCodeEnum.NotConnected,
			CanAccessLicenseResponseErrorCodeEnum.InternetDetectionFailed, CanAccessLicenseResponseErrorCodeEnum.InvalidResponseFromCALDEMEXService);
		}
		#endregion

		ReleaseExpiredLicenseResponse ILicenseManagement.ReleaseExpiredLicense()
		{
			var response = new ReleaseExpiredLicenseResponse();

			// A fresh cached response is NoError, so this branch also reports a license as not
			// expired until the cache goes stale.
			if (((ILicenseManagement)this).Validate().ErrorCode != ValidateResponseErrorCodeEnum.LicenseExpired)
			{
				response.ErrorCode = ReleaseExpiredLicenseResponseErrorCodeEnum.LicenseNotExpired;
				response.Error = "This license has not expired.";
				return response;
			}

			// Uses the in-memory copy, which Validate may have refreshed.
			var localFile = this.GetLicenseFile(true);
			if (this.LicenseIsFloating(localFile))
			{
				//floating license.
				var checkIn = ((ILicenseManagement)this).CheckIn();
				if (checkIn.ErrorCode != CheckInResponseErrorCodeEnum.NoError)
				{
					response.ErrorCode = ReleaseExpiredLicenseResponseErrorCodeEnum.CheckInFailed;
					response.Error = checkIn.Error;
				}
				else
				{
					response.ErrorCode = ReleaseExpiredLicenseResponseErrorCodeEnum.NoError;
					response.Error = null;
				}

				return response;
			}

			// A non-floating license is only deleted locally; the server is not contacted.
			if (this.ReleaseLicense())
			{
				response.ErrorCode = ReleaseExpiredLicenseResponseErrorCodeEnum.NoError;
				response.Error = null;
			}
			else
			{
				response.ErrorCode = ReleaseExpiredLicenseResponseErrorCodeEnum.DeleteLicenseFailed;
				response.Error = "There was an error deleting the expired license.";
			}


			return response;
		}
}
}
