/*
 * The Process button has SumpFillManager ask for a Civil 3D profile view and outline and hatch the
 * sump of each structure shown in it, as lp-SumpFill does, in the drawing active at the click.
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
    /// <summary>
    /// A one-button dialog: each click on ProcessBtn hands all the work to a SumpFillManager by
    /// calling its GetProfileViewParts, and the form itself holds no drawing data.
    /// </summary>
    public class SumpFill : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button ProcessBtn;
        private System.ComponentModel.IContainer components = null;
        public SumpFill()
        {
            InitializeComponent();
        }
        private void ProcessBtn_Click(object sender, EventArgs e)
        {
            // A new manager is created on every click, so no manager instance is reused between
            // clicks; any exception it throws is not caught in this handler.
            new CydeVio.Services.SumpFillManager().GetProfileViewParts();
        }

        private void SumpFill_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Disposing the form through the base call also disposes its child controls, including
        /// ProcessBtn.
        /// </summary>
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
