namespace Dranoro.Supervisor.Core.Licensing
{
    /// <summary>
    /// Default is 0, matching the value the default proxy settings report.
    /// </summary>
    public enum ProxyType
    {
        Default = 0,
        Custom
    }
}
