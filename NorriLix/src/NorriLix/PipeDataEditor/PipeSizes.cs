/*
 * Dialog that shows a pipe's name and part family, lists the family's sizes, and swaps the pipe to
 * the chosen size. SelectedPipe must be set before the form is shown, because Load reads it.
 * ShowDialogAsync shows the form without blocking and returns a task. That task completes with
 * IsProcessSuccessful when the form closes, so the caller learns whether a swap was committed.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

namespace NorriLix.PipeDataEditor
{
    public partial class PipeSizes : Form
    {
        // Fields
        TaskCompletionSource<bool> _completionSource;

        // Properties        
        Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        /// <summary>
        /// This is the active drawing's database at the moment the form is constructed, and both
        /// transactions below run against it.
        /// </summary>
        Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        CivilDocument civilDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;
        public Autodesk.Civil.DatabaseServices.Pipe SelectedPipe { get; set; }
        public bool IsProcessSuccessful { get; private set; }
        
        public PipeSizes()
        {
            InitializeComponent();

            MaximizeBox = false;
            MinimizeBox = false;
        }

        private void PipeSizes_Load(object sender, EventArgs e)
        {
            PipeNameTB.Text = SelectedPipe.Name;
            PFNameTB.Text = SelectedPipe.PartFamilyName;

            // The transaction is only read from and is disposed without a commit.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                PartFamily pf = tr.GetObject(SelectedPipe.PartFamilyId, OpenMode.ForRead) as PartFamily;
                var sizes = Common.Functions.GetPartSizes(pf);

                // Each PartSize is shown by its Name property, and SelectedItem later returns the
                // PartSize object itself.
                PartSizeCB.DataSource = sizes;
                PartSizeCB.DisplayMember = "Name";
                PartSizeCB.Text = SelectedPipe.PartSizeName;
                PartSizeCB.SelectedText = SelectedPipe.PartSizeName;
            }
        }

        /// <summary>
        /// The form is shown with Show rather than ShowDialog, so the caller awaits the returned
        /// task instead of being blocked.
        /// </summary>
        public Task<bool> ShowDialogAsync()
        {
            _completionSource = new TaskCompletionSource<bool>();
            FormClosed += OnFormClosed;

            base.Show();

            return _completionSource.Task;
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            // TrySetResult ignores a second completion. The null check covers a form that was
            // closed without going through ShowDialogAsync.
            _completionSource?.TrySetResult(IsProcessSuccessful);
        }

        private void ProcessBTN_Click(object sender, EventArgs e)
        {
            // With nothing selected the cast yields null and the click does nothing.
            PartSize selected = PartSizeCB.SelectedItem as PartSize;

            if (selected != null)
            {
                try
                {
                    using (doc.LockDocument())
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        Pipe pipe = tr.GetObject(SelectedPipe.ObjectId, OpenMode.ForWrite) as Pipe;
                        PartFamily pf = tr.GetObject(SelectedPipe.PartFamilyId, OpenMode.ForRead) as PartFamily;

                        pipe.UpgradeOpen();
                        pipe.SwapPartFamilyAndSize(pf.ObjectId, selected.ObjectId);

                        tr.Commit();
                        
                    }
                    // This is reached only after the commit; closing the form then completes the
                    // task with true.
                    IsProcessSuccessful = true;
                    Close();
                }
                catch
                {
                    // On failure the form stays open and the user can pick again.
                    System.Windows.Forms.MessageBox.Show("Error while swapping pipe size. Please try again.");
                    IsProcessSuccessful = false;
                }

                

            }

            
        }

        private void groupBox1_Enter(object sender, EventArgs e)
        {

        }
    }
}
