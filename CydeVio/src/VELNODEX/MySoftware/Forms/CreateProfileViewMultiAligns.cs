/*
 * Runs inside AutoCAD Civil 3D as a WinForms dialog whose constructor fills a style list, a band
 * set list and an alignment list from Common.Functions, and keeps the band sets and alignments as
 * name-to-ObjectId dictionaries. ProcessBtn_Click checks the entries and asks for one point. It
 * then walks the selected alignments in list order, working out each insertion point and elevation
 * range before handing off to CreateProfileViews. All views of one run share a single outer
 * transaction, and the per-view transactions nest inside it, so a run reaches the drawing only
 * when that outer commit runs. The form keeps the drawing, database and editor that were active
 * when it was built.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace VELNODEX.MySoftware.Forms
{
    /// <summary>
    /// Dialog that stacks one profile view per selected alignment downward from a picked point,
    /// each with its elevation range starting at the lowest profile point.
    /// </summary>
    public class CreateProfileViewMultiAligns : Form
    {
        private Autodesk.AutoCAD.ApplicationServices.Document doc;
        private Database db;
        private Editor editor;
        private CivilDocument cDoc;
        /// <summary>
        /// Maps each alignment list item's text to its ObjectId, so a selected name can be turned
        /// back into an alignment at process time.
        /// </summary>
        private Dictionary<string, ObjectId> alignments;
        /// <summary>
        /// Maps band set style names to ObjectIds; the keys fill the band set combo box, and the
        /// values are what CreateProfileViews imports.
        /// </summary>
        private Dictionary<string, ObjectId> profileBandSetStyles;

        private System.Windows.Forms.GroupBox AlignmentParametersGB;
        private System.Windows.Forms.Label ProfileViewSpacingLbl;
        private System.Windows.Forms.Label ProfileViewBandSetLbl;
        private System.Windows.Forms.ComboBox ProfileViewBandSetCB;
        private System.Windows.Forms.Label ProfileViewStyleLbl;
        private System.Windows.Forms.ComboBox ProfileViewStyleCB;
        private System.Windows.Forms.TextBox ProfileViewSpacingTB;
        private System.Windows.Forms.GroupBox SelAlignmentGB;
        private System.Windows.Forms.ListBox AlignmentsLB;
        private System.Windows.Forms.Button ProcessBtn;
        private System.Windows.Forms.TextBox ProfileViewHeightTB;
        private System.Windows.Forms.Label ProfileViewHeightLbl;
        private System.ComponentModel.IContainer components = null;

        public CreateProfileViewMultiAligns()
        {
            // The form is tied to the drawing that is active at construction, because db and
            // editor are read from this document once and never refreshed.
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            cDoc = CivilApplication.ActiveDocument;
            // Returning before InitializeComponent leaves the controls and lists unset, so the
            // form must not be shown in this case.
            if (doc == null)
            {
                MessageBox.Show("No valid document found", "Point Tools Message",  MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            db = doc.Database;
            editor = doc.Editor;
            InitializeComponent();

            // Only style names are loaded here; the chosen text is later assigned straight to
            // StyleName, unlike band sets, which are resolved to ids.
            ProfileViewStyleCB.Items.AddRange(Common.Functions.GetProfileViewStyles().ToArray());

            profileBandSetStyles = Common.Functions.GetProfileBandSetStyles();
            ProfileViewBandSetCB.Items.AddRange(profileBandSetStyles.Keys.ToArray());

            // The list items are the dictionary keys, so each item's text is a valid lookup key
            // for alignments.
            alignments = Common.Functions.GetAlignmentsInDict();
            AlignmentsLB.Items.AddRange(alignments.Keys.ToArray());
        }

        private void ProcessBtn_Click(object sender, EventArgs e)
        {
            // ObjectId.GetObject calls below run under this top transaction, so every object
            // opened in the loop belongs to it.
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                double.TryParse(ProfileViewSpacingTB.Text, out double PVWSpacing);
                double.TryParse(ProfileViewHeightTB.Text, out double PVWHeight);

                // TryParse leaves 0 for unparsable text, so this single product test rejects a
                // blank, invalid or zero value in either box. Negative values still pass.
                if ((PVWSpacing * PVWHeight) == 0)
                {
                    MessageBox.Show("Missing Profile View Spacing or Height");
                    return;
                }

                if (AlignmentsLB.SelectedItems.Count == 0)
                {
                    MessageBox.Show("No Alignments Selected");
                    return;
                }

                // The combo box accepts typed text, so only names present in profileBandSetStyles
                // get past this check.
                if (!profileBandSetStyles.ContainsKey(ProfileViewBandSetCB.Text))
                {
                    MessageBox.Show("No Band Set Selected");
                    return;
                }

                bool first = true;

                // The point prompt comes after every input check, so bad entries never ask the
                // user for a pick.
                Autodesk.AutoCAD.EditorInput.PromptPointResult result = editor.GetPoint("Pick Profile View Lower Left Corner For First Profile View");
                if (result.Status != PromptStatus.OK)
                {
                    MessageBox.Show("No Selected Point");
                    return;
                }
                // insPoint is overwritten on each pass, so every offset is measured from the
                // previous view's corner, not from the picked point.
                Point3d insPoint = result.Value;

                // SelectedIndices are in ascending list order, so the views stack in list order,
                // not in click order.
                foreach (int selIndex in AlignmentsLB.SelectedIndices)
                {
                    string alignmentName = (string)AlignmentsLB.Items[selIndex];
                    if (!alignments.Keys.Contains(alignmentName))
                    {
                        MessageBox.Show("Unknown alignment selection");
                        // Returning here disposes the outer transaction without a commit, which
                        // also discards the views already created in this run.
                        return;
                    }
                    ObjectId alignmentId = alignments[alignmentName];
                    // Opened for read only; ProfileView.Create takes the alignment's ObjectId, so
                    // the alignment is never written here.
                    Autodesk.Civil.DatabaseServices.Alignment alignment = (Autodesk.Civil.DatabaseServices.Alignment)alignmentId.GetObject(OpenMode.ForRead);

                    // The first view sits at the picked point. Each later one moves down by
                    // (spacing + height) * 10, e.g. spacing 5 and height 20 gives 250 drawing
                    // units.
                    if (first) first = false;
                    else insPoint = insPoint.Add(new Vector3d(0, ((-1) * PVWSpacing - PVWHeight) * 10, 0));

                    // Every PVI of every profile on the alignment lowers this start value. If all
                    // PVIs lie above 10000, the range starts at 10000.
                    double minelev = 10000;

                    ObjectIdCollection idc = alignment.GetProfileIds();
                    // An alignment with no profiles gets the range 0 to the entered height.
                    if (idc.Count > 0)
                    {
                        foreach (ObjectId id in idc)
                        {
                            Profile profile = (Profile)id.GetObject(OpenMode.ForRead);
                            ProfilePVICollection pvis = profile.PVIs;
                            foreach (ProfilePVI pvi in pvis)
                                if (pvi.Elevation <= minelev)
                                    minelev = pvi.Elevation;
                        }
                    }
                    else
                        minelev = 0.0;

                    // Rounding down gives 123 for 123.7 and -5 for -4.6, so the range starts at
                    // or below the lowest point.
                    minelev = Math.Floor(minelev);
                    // The range always spans exactly the entered height in elevation units.
                    double maxelev = minelev + PVWHeight;

                    // The base name is "PV-" plus the alignment name; CreateProfileViews may still
                    // append a count suffix.
                    CreateProfileViews(alignment, "PV-" + alignmentName, ProfileViewStyleCB.Text, ProfileViewBandSetCB.Text, insPoint, minelev, maxelev);
                }
                // Only this commit makes the layer and all views of the run permanent, including
                // those committed by the nested transactions.
                acTrans.Commit();
            }
            // Reached only when the loop finishes, because every earlier failure returns from the
            // method.
            MessageBox.Show("Success");
        }

        /// <summary>
        /// Creates one profile view at insPoint with the given style, band set and user-specified
        /// elevation range.
        /// </summary>
        private void CreateProfileViews(Autodesk.Civil.DatabaseServices.Alignment alignment, string pvname, string pvstyle, string pvband, Point3d insPoint, double minelev, double maxelev)
        {
            // This transaction nests inside the caller's, so its commit only takes effect when the
            // outer transaction commits.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // If the layer is missing, it is created with default properties and reused on
                // later calls.
                string layerName = "C-PROF-VIEW";
                LayerTable acLyrTbl = trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                if (!acLyrTbl.Has(layerName))
                {
                    LayerTableRecord acLyrTblRec = new LayerTableRecord();
                    acLyrTblRec.Name = layerName;
                    // The table was opened for read, so it must be upgraded to write before a
                    // record can be added.
                    acLyrTbl.UpgradeOpen();
                    acLyrTbl.Add(acLyrTblRec);
                    // Registers the new record with the transaction so it is committed or
                    // discarded along with it.
                    trans.AddNewlyCreatedDBObject(acLyrTblRec, true);
                }

                // The count is taken before the new view exists, so the first extra view on an
                // alignment that already has one view is named with "(2)".
                int numProfileViews = alignment.GetProfileViewIds().Count;
                // Existing views on the alignment set the suffix, e.g. two existing views give
                // "PV-Main(3)".
                if (numProfileViews > 0) pvname += String.Format("({0})", numProfileViews + 1);

                // Create places a view with default settings at insPoint; the assignments that
                // follow replace its name, layer, style, range and bands.
                ObjectId pViewId = ProfileView.Create(alignment.ObjectId, insPoint);
                ProfileView profileView = pViewId.GetObject(OpenMode.ForWrite) as ProfileView;
                profileView.Name = pvname;
                profileView.Layer = layerName;
                profileView.StyleName = pvstyle;
                profileView.ElevationRangeMode = ElevationRangeType.UserSpecified;
                // The mode must be UserSpecified before the minimum and maximum are assigned, or
                // the view keeps its automatic range.
                profileView.ElevationMin = minelev;
                profileView.ElevationMax = maxelev;
                // ProcessBtn_Click has checked that pvband is a key loaded into
                // profileBandSetStyles.
                profileView.Bands.ImportBandSetStyle(profileBandSetStyles[pvband]);

                trans.Commit();
            }
        }

        private void QuitBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void CreateProfileViewMultiAligns_Load(object sender, EventArgs e)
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

        /// <summary>
        /// Builds the controls with layout suspended while they are added. AlignmentsLB uses
        /// MultiSimple, so each click toggles one item. Only ProcessBtn's Click and the form's Load
        /// are wired to handlers here.
        /// </summary>
        private void InitializeComponent()
        {
            this.AlignmentParametersGB = new System.Windows.Forms.GroupBox();
            this.ProfileViewHeightTB = new System.Windows.Forms.TextBox();
            this.ProfileViewHeightLbl = new System.Windows.Forms.Label();
            this.ProfileViewSpacingTB = new System.Windows.Forms.TextBox();
            this.ProfileViewSpacingLbl = new System.Windows.Forms.Label();
            this.ProfileViewBandSetLbl = new System.Windows.Forms.Label();
            this.ProfileViewBandSetCB = new System.Windows.Forms.ComboBox();
            this.ProfileViewStyleLbl = new System.Windows.Forms.Label();
            this.ProfileViewStyleCB = new System.Windows.Forms.ComboBox();
            this.SelAlignmentGB = new System.Windows.Forms.GroupBox();
            this.AlignmentsLB = new System.Windows.Forms.ListBox();
            this.ProcessBtn = new System.Windows.Forms.Button();
            this.AlignmentParametersGB.SuspendLayout();
            this.SelAlignmentGB.SuspendLayout();
            this.SuspendLayout();
            // 
            // AlignmentParametersGB
            // 
            this.AlignmentParametersGB.Controls.Add(this.ProfileViewHeightTB);
            this.AlignmentParametersGB.Controls.Add(this.ProfileViewHeightLbl);
            this.AlignmentParametersGB.Controls.Add(this.ProfileViewSpacingTB);
            this.AlignmentParametersGB.Controls.Add(this.ProfileViewSpacingLbl);
            this.AlignmentParametersGB.Controls.Add(this.ProfileViewBandSetLbl);
            this.AlignmentParametersGB.Controls.Add(this.ProfileViewBandSetCB);
            this.AlignmentParametersGB.Controls.Add(this.ProfileViewStyleLbl);
            this.AlignmentParametersGB.Controls.Add(this.ProfileViewStyleCB);
            this.AlignmentParametersGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AlignmentParametersGB.Location = new System.Drawing.Point(9, 18);
            this.AlignmentParametersGB.Margin = new System.Windows.Forms.Padding(1);
            this.AlignmentParametersGB.Name = "AlignmentParametersGB";
            this.AlignmentParametersGB.Padding = new System.Windows.Forms.Padding(1);
            this.AlignmentParametersGB.Size = new System.Drawing.Size(412, 111);
            this.AlignmentParametersGB.TabIndex = 2;
            this.AlignmentParametersGB.TabStop = false;
            this.AlignmentParametersGB.Text = "Layout Options:";
            // 
            // ProfileViewHeightTB
            // 
            this.ProfileViewHeightTB.Location = new System.Drawing.Point(347, 79);
            this.ProfileViewHeightTB.Margin = new System.Windows.Forms.Padding(1);
            this.ProfileViewHeightTB.Name = "ProfileViewHeightTB";
            this.ProfileViewHeightTB.Size = new System.Drawing.Size(49, 21);
            this.ProfileViewHeightTB.TabIndex = 19;
            // 
            // ProfileViewHeightLbl
            // 
            this.ProfileViewHeightLbl.AutoSize = true;
            this.ProfileViewHeightLbl.Location = new System.Drawing.Point(228, 81);
            this.ProfileViewHeightLbl.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.ProfileViewHeightLbl.Name = "ProfileViewHeightLbl";
            this.ProfileViewHeightLbl.Size = new System.Drawing.Size(113, 15);
            this.ProfileViewHeightLbl.TabIndex = 18;
            this.ProfileViewHeightLbl.Text = "Profile View Height:";
            // 
            // ProfileViewSpacingTB
            // 
            this.ProfileViewSpacingTB.Location = new System.Drawing.Point(160, 79);
            this.ProfileViewSpacingTB.Margin = new System.Windows.Forms.Padding(1);
            this.ProfileViewSpacingTB.Name = "ProfileViewSpacingTB";
            this.ProfileViewSpacingTB.Size = new System.Drawing.Size(49, 21);
            this.ProfileViewSpacingTB.TabIndex = 17;
            // 
            // ProfileViewSpacingLbl
            // 
            this.ProfileViewSpacingLbl.AutoSize = true;
            this.ProfileViewSpacingLbl.Location = new System.Drawing.Point(10, 81);
            this.ProfileViewSpacingLbl.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.ProfileViewSpacingLbl.Name = "ProfileViewSpacingLbl";
            this.ProfileViewSpacingLbl.Size = new System.Drawing.Size(122, 15);
            this.ProfileViewSpacingLbl.TabIndex = 16;
            this.ProfileViewSpacingLbl.Text = "Profile View Spacing:";
            // 
            // ProfileViewBandSetLbl
            // 
            this.ProfileViewBandSetLbl.AutoSize = true;
            this.ProfileViewBandSetLbl.Location = new System.Drawing.Point(10, 54);
            this.ProfileViewBandSetLbl.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.ProfileViewBandSetLbl.Name = "ProfileViewBandSetLbl";
            this.ProfileViewBandSetLbl.Size = new System.Drawing.Size(144, 15);
            this.ProfileViewBandSetLbl.TabIndex = 14;
            this.ProfileViewBandSetLbl.Text = "Profile View Banding Set:";
            // 
            // ProfileViewBandSetCB
            // 
            this.ProfileViewBandSetCB.FormattingEnabled = true;
            this.ProfileViewBandSetCB.Location = new System.Drawing.Point(160, 53);
            this.ProfileViewBandSetCB.Margin = new System.Windows.Forms.Padding(1);
            this.ProfileViewBandSetCB.Name = "ProfileViewBandSetCB";
            this.ProfileViewBandSetCB.Size = new System.Drawing.Size(236, 23);
            this.ProfileViewBandSetCB.TabIndex = 13;
            // 
            // ProfileViewStyleLbl
            // 
            this.ProfileViewStyleLbl.AutoSize = true;
            this.ProfileViewStyleLbl.Location = new System.Drawing.Point(10, 28);
            this.ProfileViewStyleLbl.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.ProfileViewStyleLbl.Name = "ProfileViewStyleLbl";
            this.ProfileViewStyleLbl.Size = new System.Drawing.Size(103, 15);
            this.ProfileViewStyleLbl.TabIndex = 12;
            this.ProfileViewStyleLbl.Text = "Profile View Style:";
            // 
            // ProfileViewStyleCB
            // 
            this.ProfileViewStyleCB.FormattingEnabled = true;
            this.ProfileViewStyleCB.Location = new System.Drawing.Point(160, 27);
            this.ProfileViewStyleCB.Margin = new System.Windows.Forms.Padding(1);
            this.ProfileViewStyleCB.Name = "ProfileViewStyleCB";
            this.ProfileViewStyleCB.Size = new System.Drawing.Size(236, 23);
            this.ProfileViewStyleCB.TabIndex = 11;
            // 
            // SelAlignmentGB
            // 
            this.SelAlignmentGB.Controls.Add(this.AlignmentsLB);
            this.SelAlignmentGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SelAlignmentGB.Location = new System.Drawing.Point(9, 146);
            this.SelAlignmentGB.Margin = new System.Windows.Forms.Padding(1);
            this.SelAlignmentGB.Name = "SelAlignmentGB";
            this.SelAlignmentGB.Padding = new System.Windows.Forms.Padding(1);
            this.SelAlignmentGB.Size = new System.Drawing.Size(412, 259);
            this.SelAlignmentGB.TabIndex = 3;
            this.SelAlignmentGB.TabStop = false;
            this.SelAlignmentGB.Text = "Select Alignments:";
            // 
            // AlignmentsLB
            // 
            this.AlignmentsLB.FormattingEnabled = true;
            this.AlignmentsLB.ItemHeight = 15;
            this.AlignmentsLB.Location = new System.Drawing.Point(9, 25);
            this.AlignmentsLB.Margin = new System.Windows.Forms.Padding(1);
            this.AlignmentsLB.Name = "AlignmentsLB";
            this.AlignmentsLB.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this.AlignmentsLB.Size = new System.Drawing.Size(387, 199);
            this.AlignmentsLB.TabIndex = 4;
            // 
            // ProcessBtn
            // 
            this.ProcessBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ProcessBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProcessBtn.Location = new System.Drawing.Point(274, 419);
            this.ProcessBtn.Margin = new System.Windows.Forms.Padding(1);
            this.ProcessBtn.Name = "ProcessBtn";
            this.ProcessBtn.Size = new System.Drawing.Size(147, 43);
            this.ProcessBtn.TabIndex = 20;
            this.ProcessBtn.Text = "Process";
            this.ProcessBtn.UseVisualStyleBackColor = false;
            this.ProcessBtn.Click += new System.EventHandler(this.ProcessBtn_Click);
            // 
            // CreateProfileViewMultiAligns
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(430, 472);
            this.Controls.Add(this.ProcessBtn);
            this.Controls.Add(this.SelAlignmentGB);
            this.Controls.Add(this.AlignmentParametersGB);
            this.Margin = new System.Windows.Forms.Padding(1);
            this.Name = "CreateProfileViewMultiAligns";
            this.Text = "Create Multiple Profile Views";
            this.Load += new System.EventHandler(this.CreateProfileViewMultiAligns_Load);
            this.AlignmentParametersGB.ResumeLayout(false);
            this.AlignmentParametersGB.PerformLayout();
            this.SelAlignmentGB.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
