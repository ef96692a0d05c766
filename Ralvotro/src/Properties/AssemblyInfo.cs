// Assembly information of the desktop program (its version is the product version).
using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("RALVOTRO")]
[assembly: AssemblyProduct("RALVOTRO Desktop HyperSearch")]
[assembly: AssemblyCompany("DorneRix")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("2.2.155.8")]
[assembly: AssemblyFileVersion("2.2.155.8")]
