// CydeVio's code names the shared functions CydeVio.Common.Functions (the namespace was missing
// from the first commit); they are Common.Functions, in Common.dll. It also calls NorriLix's
// MiscUtil by its bare name: that file is built into CydeVio.dll (NorriLix.MiscUtil).
global using MiscUtil = NorriLix.MiscUtil;

namespace CydeVio.Common
{
    public class Functions : global::Common.Functions { }
}
