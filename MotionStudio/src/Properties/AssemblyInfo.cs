using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyProduct("MotionStudio")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyInformationalVersion("1.0.0.0")]
[assembly: InternalsVisibleTo("Tests")]
