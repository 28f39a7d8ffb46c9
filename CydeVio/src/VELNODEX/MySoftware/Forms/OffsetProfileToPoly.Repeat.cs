/*
 * A Civil 3D form takes an elevation offset and a name-match string, asks the user to select
 * profiles, and draws model-space polylines tracing each matching profile raised by that offset.
 * The constructor caches the active document, database and editor, which the pick button's handler
 * needs to open its transaction. Each matching profile is drawn once in every profile view of its
 * alignment that yields points, and all polylines are committed in one transaction.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;

using DB = Autodesk.AutoCAD.DatabaseServices;
using DataTable = System.Data.DataTable;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Common;
using AcSize = System.Drawing.Size;
using AcPoint = System.Drawing.Point;

namespace VELNODEX.MySoftware.Forms
{
    public class OffsetProfileToPoly : System.Windows.Forms.Form
    {
        private Document doc;
        private Database db;
        private Editor editor;
        private CivilDocument cDoc;

        public OffsetProfileToPoly()
        {
            // If there is no active document, the constructor returns before InitializeComponent,
            // so the form is left without its controls and db and editor stay unset.
            doc = AcAp.DocumentManager.MdiActiveDocument;
            cDoc = CivilApplication.ActiveDocument;
            if (doc == null)
            {
                System.Windows.Forms.MessageBox.Show("Error Loading AutoCAD Application Objects!", "Point Tools Message",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            db = doc.Database;
            editor = doc.Editor;
            InitializeComponent();
        }

        private void PickProfToOffsetBtn_Click(object sender, EventArgs e)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                //get matching parameters
                double offset;
                // When the text does not parse, TryParse leaves offset at 0, so the polylines
                // trace the profile's own elevations.
                double.TryParse(OffsetTB.Text, out offset);
                //get Blocktable and modelspace
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Model space is opened for write because each new polyline is appended to it.
                BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                //get profiles to transform
                Autodesk.Civil.DatabaseServices.Profile[] profs = Functions.GetDBObjects("Select Profiles", typeof(Autodesk.Civil.DatabaseServices.Profile)).Select(a=>(Autodesk.Civil.DatabaseServices.Profile)a).ToArray();
                //check selection - if invalid profiles selected we need to alert user
                var validated_profiles = 0;
                //loop through selected profiles
                foreach (var profile in profs)
                {
                    // Null entries are skipped but still count toward profs.Count(), so they
                    // trigger the partial-selection warning below.
                    if (profile == null) continue;
                    //get alignment and pvi collection
                    Alignment align = profile.AlignmentId.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Alignment;
                    // Only profiles whose name contains the match text are drawn; Contains is
                    // case-sensitive, and empty match text matches every name.
                    ProfilePVICollection pvis = profile.PVIs;

                    //check if profile is one meant for transform
                    if (profile.Name.Contains(this.ProfileMatchTB.Text)) 
                    {
                        //get profile views for alignment
                        foreach(var pView_id in align.GetProfileViewIds())
                        {
                            //get profile view for this loop
                            var pView = pView_id.GetObject(OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.ProfileView;
                            if (pView == null) continue;
                            //instantiate array of points to get start, end point, pvis, and extraneous intersections
                            var pArray = new Point2dCollection();
                            // X and Y are filled by each FindXYAtStationAndElevation call and then
                            // copied into a new point, so reusing them between calls is harmless.
                            double X = 0, Y = 0;
                            //get profile view range points so we can determine which pvis we want
                            if (pView.StationStart >= profile.StartingStation && pView.StationStart <= profile.EndingStation)
                            {
                                // The view's start is used only when it lies inside the profile's
                                // station range. For example, with a profile from 100 to 500 and a
                                // view from 0 to 300, this point is skipped, interior PVIs are
                                // added, and the end at 300 is kept.
                                var sta = pView.StationStart;
                                var ele = profile.ElevationAt(sta) + offset;
                                pView.FindXYAtStationAndElevation(sta, ele, ref X, ref Y);
                                pArray.Add(new Point2d(X, Y));
                            }
                            //check for extraneous elevation breaks between start and end interesections
                            foreach (ProfilePVI pvi in pvis)
                            {
                                var sta = pvi.Station;
                                var ele = pvi.Elevation;
                                // The strict comparisons keep a PVI that sits exactly on the
                                // view's start or end from adding a second vertex there. The PVI's
                                // own Elevation is read and then replaced by ElevationAt plus the
                                // offset.
                                if (sta > pView.StationStart && sta < pView.StationEnd)
                                {
                                    ele = profile.ElevationAt(sta) + offset;
                                    pView.FindXYAtStationAndElevation(sta, ele, ref X, ref Y);
                                    pArray.Add(new Point2d(X, Y));
                                }
                            }
                            //end point
                            if (pView.StationEnd <= profile.EndingStation && pView.StationEnd >= profile.StartingStation)
                            {
                                // The end point uses the same range test as the start, so a view
                                // that runs past the profile's end stops at the last interior PVI.
                                var sta = pView.StationEnd;
                                var ele = profile.ElevationAt(sta) + offset;
                                pView.FindXYAtStationAndElevation(sta, ele, ref X, ref Y);
                                pArray.Add(new Point2d(X, Y));
                            }
                            //Only create an polyline if there are points.
                            if (pArray.Count > 0)
                            {
                                //create polyline
                                var poly = new DB.Polyline();
                                poly.SetDatabaseDefaults();
                                int count = 0;
                                foreach (Point2d point in pArray)
                                {
                                    // A bulge of 0 and widths of 0 give straight, zero-width
                                    // segments. count appends each vertex after the previous one,
                                    // in pArray order.
                                    poly.AddVertexAt(count, point, 0, 0, 0);
                                    count += 1;
                                }
                                ms.AppendEntity(poly);
                                // Registering the polyline with the transaction is what makes
                                // Commit keep it in the drawing.
                                tr.AddNewlyCreatedDBObject(poly, true);
                            }
                        }
                    }
                    //completed processing a validly selected profile
                    if (profile.Name.Contains(this.ProfileMatchTB.Text)) ++validated_profiles;
                }
                //Check if any objects were valid
                if (validated_profiles == 0) MessageBox.Show("No valid profile was selected");
                else if (validated_profiles < profs.Count()) MessageBox.Show("Some invalid object selections or non-matching profiles were not processed");
                // The commit happens even when nothing matched, and "Success" is shown after any
                // warning.
                tr.Commit();
                MessageBox.Show("Success");
                return;
            }
        }

        private void QuitBtn_Click(object sender, EventArgs e)
        {
            // Closing the form leads to Dispose, which releases the designer components.
            this.Close();
            return;
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned by InitializeComponent, so it stays null and this
            // branch is skipped.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox ParametersGB;
        private System.Windows.Forms.TextBox OffsetTB;
        private System.Windows.Forms.Label OffsetLbl;
        private System.Windows.Forms.TextBox ProfileMatchTB;
        private System.Windows.Forms.Label ProfileMatchLbl;
        private System.Windows.Forms.Button PickProfToOffsetBtn;
        private System.Windows.Forms.Button QuitBtn;
        /// <summary>
        /// Builds the controls with defaults of "FG" for the match text and "1" for the offset;
        /// only the pick and quit buttons have click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.ParametersGB = new System.Windows.Forms.GroupBox();
            this.OffsetTB = new System.Windows.Forms.TextBox();
            this.OffsetLbl = new System.Windows.Forms.Label();
            this.ProfileMatchTB = new System.Windows.Forms.TextBox();
            this.ProfileMatchLbl = new System.Windows.Forms.Label();
            this.PickProfToOffsetBtn = new System.Windows.Forms.Button();
            this.QuitBtn = new System.Windows.Forms.Button();
            this.ParametersGB.SuspendLayout();
            this.SuspendLayout();
            // 
            // ParametersGB
            // 
            this.ParametersGB.Controls.Add(this.OffsetTB);
            this.ParametersGB.Controls.Add(this.OffsetLbl);
            this.ParametersGB.Controls.Add(this.ProfileMatchTB);
            this.ParametersGB.Controls.Add(this.ProfileMatchLbl);
            this.ParametersGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ParametersGB.Location = new System.Drawing.Point(26, 38);
            this.ParametersGB.Name = "ParametersGB";
            this.ParametersGB.Size = new System.Drawing.Size(714, 212);
            this.ParametersGB.TabIndex = 1;
            this.ParametersGB.TabStop = false;
            this.ParametersGB.Text = " Parameters: ";
            // 
            // OffsetTB
            // 
            this.OffsetTB.Location = new System.Drawing.Point(251, 129);
            this.OffsetTB.Name = "OffsetTB";
            this.OffsetTB.Size = new System.Drawing.Size(327, 38);
            this.OffsetTB.TabIndex = 3;
            this.OffsetTB.Text = "1";
            // 
            // OffsetLbl
            // 
            this.OffsetLbl.AutoSize = true;
            this.OffsetLbl.Location = new System.Drawing.Point(65, 132);
            this.OffsetLbl.Name = "OffsetLbl";
            this.OffsetLbl.Size = new System.Drawing.Size(96, 31);
            this.OffsetLbl.TabIndex = 2;
            this.OffsetLbl.Text = "Offset:";
            // 
            // ProfileMatchTB
            // 
            this.ProfileMatchTB.Location = new System.Drawing.Point(251, 63);
            this.ProfileMatchTB.Name = "ProfileMatchTB";
            this.ProfileMatchTB.Size = new System.Drawing.Size(327, 38);
            this.ProfileMatchTB.TabIndex = 1;
            this.ProfileMatchTB.Text = "FG";
            // 
            // ProfileMatchLbl
            // 
            this.ProfileMatchLbl.AutoSize = true;
            this.ProfileMatchLbl.Location = new System.Drawing.Point(65, 66);
            this.ProfileMatchLbl.Name = "ProfileMatchLbl";
            this.ProfileMatchLbl.Size = new System.Drawing.Size(180, 31);
            this.ProfileMatchLbl.TabIndex = 0;
            this.ProfileMatchLbl.Text = "Profile Match:";
            // 
            // PickProfToOffsetBtn
            // 
            this.PickProfToOffsetBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.PickProfToOffsetBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PickProfToOffsetBtn.Location = new System.Drawing.Point(26, 278);
            this.PickProfToOffsetBtn.Name = "PickProfToOffsetBtn";
            this.PickProfToOffsetBtn.Size = new System.Drawing.Size(377, 76);
            this.PickProfToOffsetBtn.TabIndex = 5;
            this.PickProfToOffsetBtn.Text = "Pick Profile To Offset";
            this.PickProfToOffsetBtn.UseVisualStyleBackColor = false;
            this.PickProfToOffsetBtn.Click += new System.EventHandler(this.PickProfToOffsetBtn_Click);
            // 
            // QuitBtn
            // 
            this.QuitBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.QuitBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.QuitBtn.Location = new System.Drawing.Point(518, 278);
            this.QuitBtn.Name = "QuitBtn";
            this.QuitBtn.Size = new System.Drawing.Size(222, 76);
            this.QuitBtn.TabIndex = 4;
            this.QuitBtn.Text = "Quit";
            this.QuitBtn.UseVisualStyleBackColor = false;
            this.QuitBtn.Click += new System.EventHandler(this.QuitBtn_Click);
            // 
            // OffsetProfileToPoly
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(14F, 29F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(765, 384);
            this.Controls.Add(this.PickProfToOffsetBtn);
            this.Controls.Add(this.QuitBtn);
            this.Controls.Add(this.ParametersGB);
            this.Name = "OffsetProfileToPoly";
            this.Text = "Offset Profile To Polyline";
            this.ParametersGB.ResumeLayout(false);
            this.ParametersGB.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
