namespace Dranoro.Supervisor.Core.Licensing.CALDEMEX
{
    internal static class SupervisorProductInformation
    {
        /// <summary>
        /// Product Code for Supervisor
        /// </summary>
        public const string ProductCode = "SPV";
    }
}
