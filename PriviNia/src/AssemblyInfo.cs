using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("GraphExample")]
[assembly: InternalsVisibleTo("ScientificComputing.Tests")]
