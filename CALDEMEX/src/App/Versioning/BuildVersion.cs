/*
 * Exposes the build version as a compile-time constant; the class cannot be instantiated.
 */
namespace App.Versioning
{
	internal sealed class BuildVersion
	{
		public const string Version = "1.3.0.1";

		private BuildVersion()
		{
		}
	}
}
