using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("DorneRix.Ralvotro.Engine.Data")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("DorneRix.Ralvotro.Engine.Data")]
[assembly: AssemblyCopyright("Copyright Â©  2012")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

[assembly: ComVisible(false)]
[assembly: Guid("9797c346-ed2e-44cd-8cce-719c11e50333")]
[assembly: AssemblyVersion("2.0.175.0")]
