/*
 * Exposes the application version as a constant in a class that cannot be instantiated.
 */
namespace Versioning
{
    internal sealed class AppVersion
    {
        public const string Current = "1.3.0.1";

        private AppVersion()
        {
        }
    }
}
