using System;
using System.IO;

namespace Common
{
    public static class GlobalVariables
    {
        /// <summary>The user's Quaviren folder (Documents\Quaviren), where settings and exports go by default.</summary>
        public static string FennetiaQuavirenDirectory { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Quaviren");
    }
}
