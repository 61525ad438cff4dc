using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// Application.ProductName (the single-instance mutex, message titles) and
// Application.ProductVersion (the key of ClassStatic.SupportedAdm1266Firmware, the version stamped
// into saved projects) are read from these attributes; the assembly version is also written into
// the ADM1266 project header.
[assembly: AssemblyTitle("Super Sequencer Designer")]
[assembly: AssemblyProduct("Super Sequencer Designer")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("Tests")]
