// Stand-in for the CAD host's own file dialogs: the path comes from the runner's script.
using System;
using StandIn;

namespace Autodesk.AutoCAD.Windows
{
    public class OpenFileDialog
    {
        [Flags]
        public enum OpenFileDialogFlags { None = 0, DefaultIsFolder = 8, ForceDefaultFolder = 16, DoNotTransferRemoteFiles = 32, AllowMultiple = 128, NoUrls = 512, SearchPath = 2048 }
        private readonly string title;
        private string[] files = new string[0];
        public OpenFileDialog(string title, string defaultName, string extension, string dialogName, OpenFileDialogFlags flags) { this.title = title; }
        public string Filename => files.Length > 0 ? files[0] : "";
        public string[] GetFilenames() => files;
        /// <summary>The answer is a path, or several joined by '|'; an empty line cancels.</summary>
        public System.Windows.Forms.DialogResult ShowDialog()
        {
            var line = Host.Answer(title + ": ");
            if (string.IsNullOrEmpty(line)) return System.Windows.Forms.DialogResult.Cancel;
            files = line.Split('|');
            return System.Windows.Forms.DialogResult.OK;
        }
    }

    public class SaveFileDialog
    {
        [Flags]
        public enum SaveFileDialogFlags { None = 0, DefaultIsFolder = 8, ForceDefaultFolder = 16, DoNotTransferRemoteFiles = 32, NoUrls = 512 }
        private readonly string title;
        public SaveFileDialog(string title, string defaultName, string extension, string dialogName, SaveFileDialogFlags flags) { this.title = title; }
        public string Filename { get; private set; } = "";
        public System.Windows.Forms.DialogResult ShowDialog()
        {
            var line = Host.Answer(title + ": ");
            if (string.IsNullOrEmpty(line)) return System.Windows.Forms.DialogResult.Cancel;
            Filename = line;
            return System.Windows.Forms.DialogResult.OK;
        }
    }

    /// <summary>A palette window: the code keeps one in a field; nothing is shown.</summary>
}
