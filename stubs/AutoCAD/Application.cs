// Stand-in for the CAD host's application services: documents, alerts and modal dialogs.
// Dialogs are answered from the runner's script (see StandIn.Host).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using StandIn;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
        public static void ShowAlertDialog(string message) => Core.Application.ShowAlertDialog(message);
        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.Form form) => Host.ShowDialog(form);
        public static System.Windows.Forms.DialogResult ShowModalDialog(System.Windows.Forms.IWin32Window owner, System.Windows.Forms.Form form, bool persist) => Host.ShowDialog(form);
        /// <summary>A WPF window, shown modally (WPF can't run under Mono: the caller fails first).</summary>
        public static bool? ShowModalWindow(System.Windows.Window window) => window.ShowDialog();
        public static object GetSystemVariable(string name) => Core.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Core.Application.SetSystemVariable(name, value);
        public static void UpdateScreen() { }
        public static string Version => "24.0";
    }

    public class DocumentCollection : IEnumerable
    {
        internal readonly List<Document> Documents = new List<Document>();
        public Document MdiActiveDocument { get; set; }
        public Document CurrentDocument => MdiActiveDocument;
        public int Count => Documents.Count;
        public Document GetDocument(Database db) => Documents.FirstOrDefault(d => d.Database == db);
        public Document Open(string fileName) => Open(fileName, false);
        public Document Open(string fileName, bool forReadOnly) => Host.Open(fileName);
        public IEnumerator GetEnumerator() => Documents.ToList().GetEnumerator();
    }

    public sealed class DocumentLock : IDisposable
    {
        public void Dispose() { }
    }

    public class Document : DisposableWrapper
    {
        internal Document(Database db, string name) { Database = db; Name = name; Editor = new Editor(this); }
        public Database Database { get; }
        public Editor Editor { get; }
        public string Name { get; internal set; }
        public TransactionManager TransactionManager => Database.TransactionManager;
        public bool IsReadOnly => false;
        public DocumentLock LockDocument() => new DocumentLock();
        public DocumentLock LockDocument(DocumentLockMode mode, string globalCommandName, string localCommandName, bool promptIfFails) => new DocumentLock();
        /// <summary>Display-only strings (zoom, regen) do nothing here; others run as commands after the current one.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand) => Host.Queue(command);
        public event DocumentBeginCloseEventHandler BeginDocumentClose { add { } remove { } }
        public void CloseAndDiscard() => Host.Close(this);
    }

    public enum DocumentLockMode { NotLocked = 0, Write = 4, ProtectedAutoWrite = 20, Read = 32, ExclusiveWrite = 64 }
    public class DocumentBeginCloseEventArgs : EventArgs { }
    public delegate void DocumentBeginCloseEventHandler(object sender, DocumentBeginCloseEventArgs e);
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static void ShowAlertDialog(string message) => Host.Print("[Alert] " + message + "\n");
        public static bool? ShowModalWindow(System.Windows.Window window) => window.ShowDialog();
        internal static readonly Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public static object GetSystemVariable(string name)
        {
            var db = DocumentManager.MdiActiveDocument?.Database;
            switch (name.ToUpperInvariant())
            {
                case "PDMODE": return db?.Pdmode ?? 0;
                case "PDSIZE": return db?.Pdsize ?? 0.0;
                case "DWGPREFIX": return System.IO.Path.GetDirectoryName(db?.Filename ?? "") + System.IO.Path.DirectorySeparatorChar;
                case "DWGNAME": return System.IO.Path.GetFileName(db?.Filename ?? "Drawing1.dwg");
                case "CLAYER": return db == null ? "0" : ((LayerTableRecord)db.Clayer.GetObject(OpenMode.ForRead)).Name;
                case "LOGINNAME": return Environment.UserName;
            }
            return Variables.TryGetValue(name, out var v) ? v : (object)(short)0;
        }
        public static void SetSystemVariable(string name, object value)
        {
            var db = DocumentManager.MdiActiveDocument?.Database;
            switch (name.ToUpperInvariant())
            {
                case "PDMODE": if (db != null) db.Pdmode = Convert.ToInt32(value); return;
                case "PDSIZE": if (db != null) db.Pdsize = Convert.ToDouble(value); return;
            }
            Variables[name] = value;
        }
        public static void UpdateScreen() { }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    /// <summary>Display only: nothing to flush.</summary>
    public static class Utils
    {
        public static void FlushGraphics() { }
    }
}
