using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// General Information about an assembly is controlled through the following 
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: AssemblyTitle("Yargis")]
[assembly: AssemblyDescription("The Yargis Game")]
[assembly: AssemblyConfiguration("Release")]
[assembly: AssemblyCompany("Sample Studio")]
[assembly: AssemblyProduct("Yargis")]
[assembly: AssemblyCopyright("Copyright © 2010, Sample Developer")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyCulture("")]

// Setting ComVisible to false makes the types in this assembly not visible 
// to COM components.  If you need to access a type in this assembly from 
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]
[assembly: InternalsVisibleTo("Yargis.Tests")]

// Version information for an assembly consists of the following four values:
//
//      Major Version
//      Minor Version 
//      Build Number
//      Revision
//
[assembly: AssemblyVersion("1.8.6.9")]
[assembly: AssemblyFileVersion("1.8.6.9")]
