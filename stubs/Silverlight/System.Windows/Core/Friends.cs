// Silverlight stand-in: the SDK stand-in assemblies that take part in the stand-in's element tree (not Silverlight's code).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("System.Windows.Controls")]
[assembly: InternalsVisibleTo("Microsoft.Windows.Controls")]
[assembly: InternalsVisibleTo("System.Windows.Controls.Data")]
