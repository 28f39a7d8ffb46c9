/*
 * Creates a surface profile for each of several chosen Civil 3D alignments, from one dialog. The
 * constructor gets the active drawing, fills the surface, profile style and label set combo boxes
 * with names, and loads a name-to-ObjectId alignment dictionary that also fills the list box.
 * Process checks the combo box text, then calls ProcessSurfaceProfiles once per selected
 * alignment. Each call makes sure a "C-PROF-" layer exists and builds the profile by name inside
 * its own transaction. The alignments dictionary is shared state between the constructor, the
 * click handler and ProcessSurfaceProfiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Common;

namespace VELNODEX.MySoftware.Forms
{
    public class CreateSurfProfilesMultiAligns : Form
    {
        private Document doc;
        private Database db;
        private Editor editor;
        private CivilDocument cDoc;
        /// <summary>
        /// Alignment names mapped to their ObjectIds, filled once in the constructor and not
        /// refreshed while the form stays open.
        /// </summary>
        private Dictionary<string, ObjectId> alignments;

        private GroupBox AlignmentParametersGB;
        private Label ProfileNameSuffixLbl;
        private Label ProfileStyleLbl;
        private ComboBox ProfileStyleCB;
        private Label SurfaceLbl;
        private ComboBox SurfaceCB;
        private TextBox ProfileNameSuffixTB;
        private GroupBox SelAlignmentGB;
        private ListBox AlignmentsLB;
        private Button ProcessBtn;
        private ComboBox ProfileLabelSetCB;
        private Label ProfLabelSetLbl;
        private IContainer components = null;

        public CreateSurfProfilesMultiAligns()
        {
            // MdiActiveDocument is null when no drawing is active, which the check below handles.
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application
                .DocumentManager.MdiActiveDocument;

            // The Civil document is read before the null check and later supplies the Civil
            // document and label set styles that profile creation uses.
            cDoc = Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument;

            // On a null document the constructor returns before InitializeComponent, so the
            // controls stay null and the form must not be shown.
            if (doc == null)
            {
                MessageBox.Show("No valid document found",
                               "Point Tools Message",
                               MessageBoxButtons.OK,
                               MessageBoxIcon.Error);
                return;
            }

            db = doc.Database;
            editor = doc.Editor;

            InitializeComponent();

            SurfaceCB.Items.AddRange(
                Functions.GetSurfaces()
                         .Select(a => a.Name)
                         .ToArray());

            ProfileStyleCB.Items.AddRange(
                Functions.GetProfileStyles()
                         .Select(a => a.Name)
                         .ToArray());

            ProfileLabelSetCB.Items.AddRange(
                Functions.GetProfileLabelSetStyles()
                         .Select(a => a.Name)
                         .ToArray());

            // The dictionary is read once here, so alignments added or renamed after the form
            // opens are not listed.
            alignments = Functions.GetAlignmentsInDict();

            // List box items are the dictionary keys, which keeps the lookup by name in
            // ProcessSurfaceProfiles consistent with what the user picks.
            AlignmentsLB.Items.AddRange(alignments.Keys.ToArray());
        }

        private void ProcessBtn_Click(object sender, EventArgs e)
        {
            // Typed text must be non-empty and match a listed surface, style or label set name.
            if (string.IsNullOrWhiteSpace(SurfaceCB.Text) ||
                string.IsNullOrWhiteSpace(ProfileStyleCB.Text) ||
                string.IsNullOrWhiteSpace(ProfileLabelSetCB.Text) ||
                !HasItem(SurfaceCB) ||
                !HasItem(ProfileStyleCB) ||
                !HasItem(ProfileLabelSetCB))
            {
                MessageBox.Show("Invalid surface, profile style, or profile label set selection");
                return;
            }

            // With MultiSimple selection each click toggles an item, so any number of alignments
            // can be chosen at once.
            if (AlignmentsLB.SelectedIndices.Count == 0)
            {
                MessageBox.Show("No alignment selected");
                return;
            }

            // Each selected alignment runs in its own transaction, so profiles made before a later
            // failure stay committed.
            foreach (int index in AlignmentsLB.SelectedIndices)
            {
                // The profile name is the alignment name plus the suffix, for example "Main" with
                // "_EG" gives "Main_EG". An empty suffix gives the profile the alignment's own
                // name.
                ProcessSurfaceProfiles(
                    SurfaceCB.Text,
                    (string)AlignmentsLB.Items[index],
                    AlignmentsLB.Items[index] + ProfileNameSuffixTB.Text,
                    ProfileStyleCB.Text,
                    ProfileLabelSetCB.Text );
            }

            MessageBox.Show("Success");
        }

        private void ProcessSurfaceProfiles(
            string surfName,
            string alignName,
            string profName,
            string profStyle,
            string profLabelSet)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // For the example profile "Main_EG", the layer is "C-PROF-Main_EG", so each
                // alignment and suffix pair gets its own layer.
                string layerName = "C-PROF-" + profName;

                LayerTable lt =
                    tr.GetObject(db.LayerTableId,
                                 OpenMode.ForRead) as LayerTable;

                // The layer is added only when missing, so running twice with the same name reuses
                // the existing layer rather than failing on a duplicate.
                if (!lt.Has(layerName))
                {
                    LayerTableRecord ltr =
                        new LayerTableRecord
                        {
                            Name = layerName
                        };

                    // The table is opened for read and upgraded only when a record must be added.
                    lt.UpgradeOpen();
                    lt.Add(ltr);
                    tr.AddNewlyCreatedDBObject(ltr, true);
                }

                // The layer is created before this check, so an unknown name still leaves a new
                // layer behind; returning here also skips Commit, which rolls the layer back when
                // the transaction is disposed.
                if (!alignments.Keys.Contains(alignName))
                {
                    MessageBox.Show("Unknown alignment selection");
                    return;
                }

                // The alignment is opened only for reading, and the profile below is created by
                // alignment name.
                Alignment align =
                    (Alignment)alignments[alignName]
                        .GetObject(OpenMode.ForRead);

                ObjectId styleId =
                    cDoc.Styles.LabelSetStyles.ProfileLabelSetStyles[0];

                ProfileLabelSetStyle PLstyle =
                    (ProfileLabelSetStyle)styleId.GetObject(OpenMode.ForRead);

                // The surface, style and label set are passed by name, so they must match existing
                // names in the drawing.
                ObjectId ProfId =
                    Autodesk.Civil.DatabaseServices.Profile.CreateFromSurface(
                       profName,
                       cDoc,
                       alignName,
                       surfName,
                       layerName,
                       profStyle,
                       profLabelSet);

                // Without Commit, disposing the transaction aborts it and discards both the new
                // layer and the profile.
                tr.Commit();
            }
        }

        /// <summary>
        /// The match ignores case: typed "existing" matches the item "Existing". The caller still
        /// passes the text exactly as typed, not the matched item.
        /// </summary>
        private static bool HasItem(ComboBox cb)
        {
            return cb.Items.Cast<object>().Any(i =>
                string.Equals(Convert.ToString(i), cb.Text, StringComparison.OrdinalIgnoreCase));
        }

        private void QuitBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Disposes the designer container only when called from Dispose(true). The base call then
        /// disposes the form and its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places the controls and wires only ProcessBtn's Click. ProfileLabelSetCB
        /// starts with the text "_No Labels", which passes validation only if a label set of that
        /// name is among its items. AlignmentsLB uses MultiSimple selection.
        /// </summary>
        private void InitializeComponent()
        {

            this.AlignmentParametersGB = new System.Windows.Forms.GroupBox();
            this.ProfileLabelSetCB = new System.Windows.Forms.ComboBox();
            this.ProfLabelSetLbl = new System.Windows.Forms.Label();
            this.ProfileNameSuffixTB = new System.Windows.Forms.TextBox();
            this.ProfileNameSuffixLbl = new System.Windows.Forms.Label();
            this.ProfileStyleLbl = new System.Windows.Forms.Label();
            this.ProfileStyleCB = new System.Windows.Forms.ComboBox();
            this.SurfaceLbl = new System.Windows.Forms.Label();
            this.SurfaceCB = new System.Windows.Forms.ComboBox();
            this.SelAlignmentGB = new System.Windows.Forms.GroupBox();
            this.AlignmentsLB = new System.Windows.Forms.ListBox();
            this.ProcessBtn = new System.Windows.Forms.Button();
            this.AlignmentParametersGB.SuspendLayout();
            this.SelAlignmentGB.SuspendLayout();
            this.SuspendLayout();

            // AlignmentParametersGB
            this.AlignmentParametersGB.Controls.Add(this.ProfileLabelSetCB);
            this.AlignmentParametersGB.Controls.Add(this.ProfLabelSetLbl);
            this.AlignmentParametersGB.Controls.Add(this.ProfileNameSuffixTB);
            this.AlignmentParametersGB.Controls.Add(this.ProfileNameSuffixLbl);
            this.AlignmentParametersGB.Controls.Add(this.ProfileStyleLbl);
            this.AlignmentParametersGB.Controls.Add(this.ProfileStyleCB);
            this.AlignmentParametersGB.Controls.Add(this.SurfaceLbl);
            this.AlignmentParametersGB.Controls.Add(this.SurfaceCB);
            this.AlignmentParametersGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AlignmentParametersGB.Location = new System.Drawing.Point(9, 18);
            this.AlignmentParametersGB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.AlignmentParametersGB.Name = "AlignmentParametersGB";
            this.AlignmentParametersGB.Padding = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.AlignmentParametersGB.Size = new System.Drawing.Size(412, 145);
            this.AlignmentParametersGB.TabIndex = 2;
            this.AlignmentParametersGB.TabStop = false;
            this.AlignmentParametersGB.Text = "Profile Options:";

            // ProfileLabelSetCB
            this.ProfileLabelSetCB.FormattingEnabled = true;
            this.ProfileLabelSetCB.Location = new System.Drawing.Point(139, 87);
            this.ProfileLabelSetCB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.ProfileLabelSetCB.Name = "ProfileLabelSetCB";
            this.ProfileLabelSetCB.Size = new System.Drawing.Size(263, 23);
            this.ProfileLabelSetCB.TabIndex = 19;
            this.ProfileLabelSetCB.Text = "_No Labels";

            // ProfLabelSetLbl
            this.ProfLabelSetLbl.AutoSize = true;
            this.ProfLabelSetLbl.Location = new System.Drawing.Point(9, 87);
            this.ProfLabelSetLbl.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.ProfLabelSetLbl.Name = "ProfLabelSetLbl";
            this.ProfLabelSetLbl.Size = new System.Drawing.Size(100, 15);
            this.ProfLabelSetLbl.TabIndex = 18;
            this.ProfLabelSetLbl.Text = "Profile Label Set:";

            // ProfileNameSuffixTB
            this.ProfileNameSuffixTB.Location = new System.Drawing.Point(139, 115);
            this.ProfileNameSuffixTB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.ProfileNameSuffixTB.Name = "ProfileNameSuffixTB";
            this.ProfileNameSuffixTB.Size = new System.Drawing.Size(263, 21);
            this.ProfileNameSuffixTB.TabIndex = 17;

            // ProfileNameSuffixLbl
            this.ProfileNameSuffixLbl.AutoSize = true;
            this.ProfileNameSuffixLbl.Location = new System.Drawing.Point(10, 117);
            this.ProfileNameSuffixLbl.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.ProfileNameSuffixLbl.Name = "ProfileNameSuffixLbl";
            this.ProfileNameSuffixLbl.Size = new System.Drawing.Size(115, 15);
            this.ProfileNameSuffixLbl.TabIndex = 16;
            this.ProfileNameSuffixLbl.Text = "Profile Name Suffix:";

            // ProfileStyleLbl
            this.ProfileStyleLbl.AutoSize = true;
            this.ProfileStyleLbl.Location = new System.Drawing.Point(10, 59);
            this.ProfileStyleLbl.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.ProfileStyleLbl.Name = "ProfileStyleLbl";
            this.ProfileStyleLbl.Size = new System.Drawing.Size(74, 15);
            this.ProfileStyleLbl.TabIndex = 14;
            this.ProfileStyleLbl.Text = "Profile Style:";

            // ProfileStyleCB
            this.ProfileStyleCB.FormattingEnabled = true;
            this.ProfileStyleCB.Location = new System.Drawing.Point(139, 58);
            this.ProfileStyleCB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.ProfileStyleCB.Name = "ProfileStyleCB";
            this.ProfileStyleCB.Size = new System.Drawing.Size(263, 23);
            this.ProfileStyleCB.TabIndex = 13;

            // SurfaceLbl
            this.SurfaceLbl.AutoSize = true;
            this.SurfaceLbl.Location = new System.Drawing.Point(10, 33);
            this.SurfaceLbl.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.SurfaceLbl.Name = "SurfaceLbl";
            this.SurfaceLbl.Size = new System.Drawing.Size(52, 15);
            this.SurfaceLbl.TabIndex = 12;
            this.SurfaceLbl.Text = "Surface:";

            // SurfaceCB
            this.SurfaceCB.FormattingEnabled = true;
            this.SurfaceCB.Location = new System.Drawing.Point(139, 32);
            this.SurfaceCB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.SurfaceCB.Name = "SurfaceCB";
            this.SurfaceCB.Size = new System.Drawing.Size(263, 23);
            this.SurfaceCB.TabIndex = 11;

            // SelAlignmentGB
            this.SelAlignmentGB.Controls.Add(this.AlignmentsLB);
            this.SelAlignmentGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SelAlignmentGB.Location = new System.Drawing.Point(9, 177);
            this.SelAlignmentGB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.SelAlignmentGB.Name = "SelAlignmentGB";
            this.SelAlignmentGB.Padding = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.SelAlignmentGB.Size = new System.Drawing.Size(412, 227);
            this.SelAlignmentGB.TabIndex = 3;
            this.SelAlignmentGB.TabStop = false;
            this.SelAlignmentGB.Text = "Select Alignments:";

            // AlignmentsLB
            this.AlignmentsLB.FormattingEnabled = true;
            this.AlignmentsLB.ItemHeight = 15;
            this.AlignmentsLB.Location = new System.Drawing.Point(9, 25);
            this.AlignmentsLB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.AlignmentsLB.Name = "AlignmentsLB";
            this.AlignmentsLB.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.AlignmentsLB.Size = new System.Drawing.Size(393, 184);
            this.AlignmentsLB.TabIndex = 4;

            // ProcessBtn
            this.ProcessBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ProcessBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProcessBtn.Location = new System.Drawing.Point(264, 423);
            this.ProcessBtn.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.ProcessBtn.Name = "ProcessBtn";
            this.ProcessBtn.Size = new System.Drawing.Size(147, 43);
            this.ProcessBtn.TabIndex = 20;
            this.ProcessBtn.Text = "Process";
            this.ProcessBtn.UseVisualStyleBackColor = false;
            this.ProcessBtn.Click += new System.EventHandler(this.ProcessBtn_Click);

            // CreateSurfProfilesMultiAligns
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(431, 476);
            this.Controls.Add(this.ProcessBtn);
            this.Controls.Add(this.SelAlignmentGB);
            this.Controls.Add(this.AlignmentParametersGB);
            this.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.Name = "CreateSurfProfilesMultiAligns";
            this.Text = "Create Surface Profile For Multiple Alignments";

            this.AlignmentParametersGB.ResumeLayout(false);
            this.AlignmentParametersGB.PerformLayout();
            this.SelAlignmentGB.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
