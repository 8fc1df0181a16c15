using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("XQScheduler")]
[assembly: AssemblyDescription("Support classes of the XQScheduler task scheduler for Accpac")]
[assembly: AssemblyCompany("TaiRox")]
[assembly: AssemblyProduct("XQScheduler")]
[assembly: AssemblyCopyright("Copyright © TaiRox")]
[assembly: ComVisible(false)]

// Build and Revision are filled in by the compiler: days since 2000-01-01 and seconds since
// midnight divided by two. Helper.BuildDate reads the build date back from them.
[assembly: AssemblyVersion("1.0.*")]

[assembly: InternalsVisibleTo("XQScheduler.Tests")]
