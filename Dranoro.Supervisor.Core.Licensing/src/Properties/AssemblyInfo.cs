using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Dranoro.Supervisor.Core.Licensing.CALDEMEX")]
[assembly: InternalsVisibleTo("Dranoro.Supervisor.Core.Licensing.Sentinel")]
