/*
 * Returns assembly names as strings: the calling assembly's simple name, or the file name without
 * extension of the assembly containing qNGeom or of the running Windows Forms executable.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace WelveTra
{
    public partial class qNGeom
    {
        public static string ddd()
        {
            return Assembly.GetCallingAssembly().GetName().Name;
        }

        public static string hrjups()
        {
            return Path.GetFileNameWithoutExtension(Assembly.GetAssembly(typeof(qNGeom)).Location.ToString());
        }

        public static string hrjups_old()
        {
            return Path.GetFileNameWithoutExtension(Application.ExecutablePath);
        }

        public static string hrjups_old111()
        {
            return Assembly.GetCallingAssembly().GetName().Name.ToString();
        }
    }
}
