using System;
using System.IO;
using System.Windows.Forms;

namespace QuaviRen
{
    /// <summary>
    /// File names for the QuaviRen screens (written for the build: missing from the first
    /// commit). The dialogs return "" when cancelled.
    /// </summary>
    public static class qmsIO
    {
        /// <summary>
        /// The local file of a configuration kind: "MATERIALLIST" is the material library,
        /// Settings.qMaterialList or else Documents\Quaviren\DirtDemon\MaterialList.xml (folder created).
        /// </summary>
        public static string GetFileNameLocalCFG(string kind)
        {
            string file = kind == "MATERIALLIST" ? Properties.Settings.Default.qMaterialList : "";
            if (string.IsNullOrEmpty(file))
                file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Quaviren", "DirtDemon", kind == "MATERIALLIST" ? "MaterialList.xml" : kind + ".cfg");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            return file;
        }

        public static string GetFileNameDialogOpen(string title, string suffix, string ext, string filterDesc, string defaultPath)
        {
            using (var dlg = new OpenFileDialog())
            {
                Prepare(dlg, title, ext, filterDesc, defaultPath);
                return dlg.ShowDialog() == DialogResult.OK ? dlg.FileName : "";
            }
        }

        public static string GetFileNameDialogSave(string title, string suffix, string ext, string filterDesc, string defaultPath)
        {
            using (var dlg = new SaveFileDialog())
            {
                Prepare(dlg, title, ext, filterDesc, defaultPath);
                return dlg.ShowDialog() == DialogResult.OK ? dlg.FileName : "";
            }
        }

        /// <summary>As GetFileNameDialogSave; the default name is the given path (the drawing's name with the suffix).</summary>
        public static string GetFileNameDialogSaveNoDWG(string title, string suffix, string ext, string filterDesc, string defaultPath) =>
            GetFileNameDialogSave(title, suffix, ext, filterDesc, defaultPath);

        private static void Prepare(FileDialog dlg, string title, string ext, string filterDesc, string defaultPath)
        {
            dlg.Title = title;
            dlg.Filter = filterDesc.TrimEnd('*', ' ') + " (*." + ext + ")|*." + ext + "|All files (*.*)|*.*";
            dlg.DefaultExt = ext;
            if (!string.IsNullOrEmpty(defaultPath))
            {
                dlg.FileName = Path.GetFileName(defaultPath);
                if (Directory.Exists(Path.GetDirectoryName(defaultPath))) dlg.InitialDirectory = Path.GetDirectoryName(defaultPath);
            }
        }
    }
}
