/*
 * Converts between plain strings and SecureString in both directions. Null or empty input gives an
 * empty result either way, and the empty SecureString is left writable. Filled SecureStrings are
 * made read-only.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;

namespace App.Security
{
	[SuppressUnmanagedCodeSecurity]
	internal static class SecureStringConverter
	{
		internal static unsafe SecureString ConvertToSecureString(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				return new SecureString();
			}
			SecureString result;
			fixed (char* source = value)
			{
				result = new SecureString(source, value.Length);
				result.MakeReadOnly();
			}
			return result;
		}

		internal static string ConvertToString(SecureString secureString)
		{
			string result;
			IntPtr intPtr = IntPtr.Zero;
			if (secureString != null && secureString.Length != 0)
			{
				try
				{
					// The finally block zeroes the unmanaged BSTR before freeing it, even when the
					// copy throws.
					intPtr = Marshal.SecureStringToBSTR(secureString);
					result = Marshal.PtrToStringBSTR(intPtr);
				}
				finally
				{
					if (intPtr != IntPtr.Zero)
					{
						Marshal.ZeroFreeBSTR(intPtr);
					}
				}
				return result;
			}
			return string.Empty;
		}
	}
}
