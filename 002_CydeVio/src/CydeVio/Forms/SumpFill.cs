/*
 * Prompts the user to pick a Civil 3D profile view in the drawing, then opens each pipe listed in
 * its pipe overrides inside one transaction. The document, database and editor are captured when
 * the form is constructed, so the button works on whichever drawing was active at that moment.
 * Nothing is opened for write.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;

using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Exception = System.Exception;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using CydeVio.Common;

namespace CydeVio.Forms
{
    public class SumpFill : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button ProcessBtn;
        /// <summary>
        /// These are set once, when the form is created, so switching to another drawing later does
        /// not change which document is used.
        /// </summary>
        Document doc = Application.DocumentManager.MdiActiveDocument;
        Database db = Application.DocumentManager.MdiActiveDocument.Database;
        Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
        private System.ComponentModel.IContainer components = null;
        public SumpFill()
        {
            InitializeComponent();
        }
        private void ProcessBtn_Click(object sender, EventArgs e)
        {
            using (Transaction transaction = doc.TransactionManager.StartTransaction())
            {
                PromptEntityOptions options = new PromptEntityOptions("\nSelect a ProfileView: ");
                options.SetRejectMessage("\nOnly Profile Views are allowed.");
                // True requests an exact class match, so only ProfileView entities are accepted,
                // not classes derived from it.
                options.AddAllowedClass(typeof(ProfileView), true);
                PromptEntityResult result = ed.GetEntity(options);
                // Only go on when the user picked a profile view
                if (result.Status == PromptStatus.OK)
                {
                    var prof = (transaction.GetObject(result.ObjectId, OpenMode.ForRead) as ProfileView);
                    if(prof != null)
                    {
                        // Each PipeOverrides entry carries a PipeId, and each one is opened
                        // read-only as a plain entity.
                        for (int i = 0; i < prof.PipeOverrides.Count; i++)
                        {
                            var pipe = (transaction.GetObject(prof.PipeOverrides[i].PipeId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity);
                        }
                    }
                }
                // Commit runs even when the prompt is cancelled; with nothing opened for write, it
                // only ends the transaction.
                transaction.Commit();
            }
        }

        private void SumpFill_Load(object sender, EventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ProcessBtn = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ProcessBtn
            // 
            this.ProcessBtn.Location = new System.Drawing.Point(53, 124);
            this.ProcessBtn.Name = "ProcessBtn";
            this.ProcessBtn.Size = new System.Drawing.Size(297, 23);
            this.ProcessBtn.TabIndex = 0;
            this.ProcessBtn.Text = "button1";
            this.ProcessBtn.UseVisualStyleBackColor = true;
            this.ProcessBtn.Click += new System.EventHandler(this.ProcessBtn_Click);
            // 
            // SumpFill
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(413, 184);
            this.Controls.Add(this.ProcessBtn);
            this.Name = "SumpFill";
            this.Text = "SumpFill";
            this.Load += new System.EventHandler(this.SumpFill_Load);
            this.ResumeLayout(false);
        }
    }
}
