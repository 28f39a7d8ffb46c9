// NorriLix.MiscUtil (an internal class) is built into CydeVio.dll; NorriLix.dll calls it too.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("NorriLix")]
