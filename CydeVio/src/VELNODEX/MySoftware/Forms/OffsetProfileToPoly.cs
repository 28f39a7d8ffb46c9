/*
 * Draws offset copies of Civil 3D profiles as 2D polylines on their profile views. Profiles
 * selected through the shared helper are kept only when their name contains the match text. Each
 * kept profile is traced across every profile view of its alignment. It gets a point at the view's
 * start station, one point per PVI strictly inside the view, and one at the view's end, each at
 * the profile elevation plus the offset and converted to view coordinates. Each non-empty point
 * set becomes a lightweight polyline in model space, and one transaction is committed at the end.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace VELNODEX.MySoftware.Forms
{
    public class OffsetProfileToPoly : System.Windows.Forms.Form
    {
        // MdiActiveDocument and associated objects
        Document doc = Application.DocumentManager.MdiActiveDocument;
        /// <summary>
        /// Assigned only when the constructor finds an active document; the controls are created in
        /// that same branch.
        /// </summary>
        Database db;
        Editor editor;
        // Civil Application and Document objects
        CivilDocument cDoc = CivilApplication.ActiveDocument;

        #region Form Controls
        // Form Constructor
        public OffsetProfileToPoly()
        {
            // Check to see that MdiActiveDocument is not null
            if (doc == null)
            {
                // Error message to stop processing
                MessageBox.Show("Error Loading AutoCAD Application Objects!", "Point Tools Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                // Application is loaded
                db = doc.Database;
                editor = doc.Editor;
                InitializeComponent();
            }
        }

        private void PickProfToOffsetBtn_Click(object sender, EventArgs e)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //offset
                double offset;
                // An unparsable offset becomes 0, which draws the profile at its own elevations.
                double.TryParse(OffsetTB.Text, out offset);

                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Opened for write because each new polyline is appended here and stays in the
                // drawing.
                BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                Profile[] profileArray = Common.Functions.GetDBObjects("Select Profiles", typeof(Profile)).Select(a => (Profile)a).ToArray();
                int i = 0;
                foreach (Profile p in profileArray)
                {
                    // Null entries from the selection are skipped without being counted.
                    if (p == null) continue;
                    Alignment profileAlignment = (Alignment)p.AlignmentId.GetObject(OpenMode.ForRead);
                    ProfilePVICollection profilePvis = p.PVIs;
                    // Case-sensitive substring test on the profile name; empty match text keeps
                    // all profiles.
                    if (p.Name.Contains(ProfileMatchTB.Text))
                    {
                        foreach (ObjectId profileViewId in profileAlignment.GetProfileViewIds())
                        {
                            ProfileView pv = (ProfileView)profileViewId.GetObject(OpenMode.ForRead);
                            if (pv == null)
                                continue;
                            Point2dCollection offsetPoints = new Point2dCollection();
                            double x = 0;
                            double y = 0;
                            double stationTemp = 0;
                            double elevTemp = 0;
                            // The start point is drawn only when the view's start station falls
                            // within the profile's station range.
                            if (pv.StationStart >= p.StartingStation && pv.StationStart <= p.EndingStation)
                            {
                                stationTemp = pv.StationStart;
                                elevTemp = p.ElevationAt(stationTemp) + offset;
                                // Only x and y in the view's grid are kept, so the raised
                                // elevation shows as height on the view and the polyline has no Z.
                                pv.FindXYAtStationAndElevation(stationTemp, elevTemp, ref x, ref y);
                                offsetPoints.Add(new Point2d(x, y));
                            }
                            foreach (ProfilePVI pvi in profilePvis)
                            {
                                stationTemp = pvi.Station;
                                elevTemp = pvi.Elevation;
                                // Strict bounds keep PVIs at the view edges from duplicating the
                                // start and end points; e.g. for a view from 0 to 1000, PVIs at 0,
                                // 400 and 1000 give only the 400 vertex here.
                                if (stationTemp > pv.StationStart && stationTemp < pv.StationEnd)
                                {
                                    // The elevation comes from ElevationAt on the profile rather
                                    // than from the PVI's own value, and then the offset is added.
                                    elevTemp = p.ElevationAt(stationTemp) + offset;
                                    pv.FindXYAtStationAndElevation(stationTemp, elevTemp, ref x, ref y);
                                    offsetPoints.Add(new Point2d(x, y));
                                }
                            }
                            // The end point is added when the view's end station is at or before
                            // the profile's end and at or after the profile's start.
                            if (pv.StationEnd <= p.EndingStation && pv.StationEnd >= p.StartingStation)
                            {
                                stationTemp = pv.StationEnd;
                                elevTemp = p.ElevationAt(stationTemp) + offset;
                                pv.FindXYAtStationAndElevation(stationTemp, elevTemp, ref x, ref y);
                                offsetPoints.Add(new Point2d(x, y));
                            }
                            // No points means no polyline for this view.
                            if (offsetPoints.Count > 0)
                            {
                                Polyline tempPolys = new Polyline();
                                tempPolys.SetDatabaseDefaults();
                                int vertNumber = 0;
                                foreach (Point2d i2d in offsetPoints)
                                {
                                    // Indices 0, 1, 2… append each point at the end; zero bulge
                                    // and widths give straight, thin segments.
                                    tempPolys.AddVertexAt(vertNumber, i2d, 0, 0, 0);
                                    vertNumber++;
                                }
                                
                                // Added to model space and the transaction only after all vertices
                                // are set.
                                btr.AppendEntity(tempPolys);
                                trans.AddNewlyCreatedDBObject(tempPolys, true);
                            }

                        }
                    }
                    // i counts each non-null profile whose name matches, and feeds the messages
                    // below.
                    if (p.Name.Contains(ProfileMatchTB.Text)) i++;
                }
                // A "Success" message follows the commit whatever these checks showed.
                if (i == 0) MessageBox.Show("No valid profile was selected");
                else if (i < profileArray.Count()) MessageBox.Show("Some invalid object selections or non-matching profiles were not processed");
                trans.Commit();
                MessageBox.Show("Success");
            }
        }
        private void QuitBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }
        #endregion


        #region Windows Form Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private System.Windows.Forms.GroupBox ParametersGB;
        private System.Windows.Forms.TextBox OffsetTB;
        private System.Windows.Forms.Label OffsetLbl;
        private System.Windows.Forms.TextBox ProfileMatchTB;
        private System.Windows.Forms.Label ProfileMatchLbl;
        private System.Windows.Forms.Button PickProfToOffsetBtn;
        private System.Windows.Forms.Button QuitBtn;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the layout with defaults "FG" for the match and "1" for the offset, and wires the
        /// two buttons.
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
        #endregion
    }
}
