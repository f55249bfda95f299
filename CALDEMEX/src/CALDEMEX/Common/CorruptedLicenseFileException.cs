using System;

namespace CALDEMEX.Common
{
	/// <summary>
	/// The stored licence could not be read back as a licence file.
	/// </summary>
	public class CorruptedLicenseFileException : Exception
	{
		public CorruptedLicenseFileException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
