/*
 * Turns Civil 3D profiles into offset feature lines. The click handler gets profiles from the
 * shared selection helper and keeps those whose name contains the match text. For every profile
 * view of each kept profile's alignment, it gathers points at the view's start, at interior PVI
 * stations and at the view's end, each raised by the typed offset. Those points become a temporary
 * 3D polyline in model space. A feature line is created from that polyline, and then the polyline
 * is erased. All of this runs in one transaction that is committed at the end.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using System.Linq;
using VELNODEX.Common;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace VELNODEX.MySoftware.Forms
{
    public class OffsetProfileToFeatureline : System.Windows.Forms.Form
    {
        // MdiActiveDocument and associated objects
        Document doc = Application.DocumentManager.MdiActiveDocument;
        /// <summary>
        /// db and editor are set only in the constructor, and only when an active document exists;
        /// without one the form's controls are not built either.
        /// </summary>
        Database db;
        Editor editor;
        // Civil Application and Document objects
        CivilDocument cDoc = CivilApplication.ActiveDocument;

        #region Form Controls
        // Form Constructor
        public OffsetProfileToFeatureline()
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
                // Text that does not parse leaves offset at 0, so the profile is traced at its own
                // elevations.
                double.TryParse(OffsetTB.Text, out offset);

                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Model space is opened for write because the temporary 3D polylines are appended
                // to it.
                BlockTableRecord btr = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                // Every selected object is cast to Profile; null entries are skipped in the loop
                // below.
                Profile[] profileArray = Common.Functions.GetDBObjects("Select Profiles", typeof(Profile)).Select(a => (Profile)a).ToArray();
                int i = 0;
                foreach (Profile p in profileArray)
                {
                    if (p == null) continue;
                    // The alignment is read so that each profile view drawn for it gets its own
                    // set of points.
                    Alignment profileAlignment = (Alignment)p.AlignmentId.GetObject(OpenMode.ForRead);
                    ProfilePVICollection profilePvis = p.PVIs;
                    // The match is a case-sensitive substring test: with the default "FG",
                    // "FG-Main" is kept and "fg-main" is skipped, and empty match text keeps every
                    // profile.
                    if (p.Name.Contains(ProfileMatchTB.Text))
                    {
                        foreach (ObjectId profileViewId in profileAlignment.GetProfileViewIds())
                        {
                            ProfileView pv = (ProfileView)profileViewId.GetObject(OpenMode.ForRead);
                            if (pv == null)
                                continue;
                            Point3dCollection offsetPoints = new Point3dCollection();
                            double x = 0;
                            double y = 0;
                            double stationTemp = 0;
                            double elevTemp = 0;
                            // The view's start point is added only when that station lies on the
                            // profile; for a view from 0 to 1000 and a profile from 100 to 900, 0
                            // < 100, so there is no start point.
                            if (pv.StationStart>= p.StartingStation && pv.StationStart <= p.EndingStation)
                            {
                                stationTemp = pv.StationStart;
                                elevTemp = p.ElevationAt(stationTemp) + offset;
                                // The station and raised elevation are converted to x, y in the
                                // view's grid, so the vertex sits on the view while Z holds the
                                // raised elevation.
                                pv.FindXYAtStationAndElevation(stationTemp, elevTemp, ref x, ref y);
                                offsetPoints.Add(new Point3d(x, y, elevTemp));
                            }

                            // PVIs are taken in collection order, and only those strictly inside
                            // the view are kept, so a PVI exactly at the view's start or end does
                            // not repeat an edge point.
                            foreach (ProfilePVI pvi in profilePvis)
                            {
                                stationTemp = pvi.Station;
                                elevTemp = pvi.Elevation;
                                if(stationTemp > pv.StationStart && stationTemp < pv.StationEnd)
                                {
                                    // The PVI's own elevation read above is replaced by the
                                    // profile's elevation at that station plus the offset; with
                                    // ElevationAt giving 52.0 and offset 1, Z is 53.0.
                                    elevTemp = p.ElevationAt(stationTemp) + offset;
                                    pv.FindXYAtStationAndElevation(stationTemp, elevTemp, ref x, ref y);
                                    offsetPoints.Add(new Point3d(x, y, elevTemp));
                                }
                            }
                            // The end point needs the view to end at or before the profile's end
                            // station.
                            if (pv.StationEnd <= p.EndingStation && pv.StationEnd >= p.StartingStation)
                            {
                                stationTemp = pv.StationEnd;
                                elevTemp = p.ElevationAt(stationTemp) + offset;
                                pv.FindXYAtStationAndElevation(stationTemp, elevTemp, ref x, ref y);
                                offsetPoints.Add(new Point3d(x, y, elevTemp));
                            }
                            // A view that yields no points produces no polyline and no feature
                            // line.
                            if (offsetPoints.Count > 0)
                            {
                                Polyline3d tempPolys = new Polyline3d();
                                tempPolys.SetDatabaseDefaults();
                                // The polyline goes into model space and the transaction before
                                // any vertex is appended, since AppendVertex works on a polyline
                                // that is already in the database.
                                btr.AppendEntity(tempPolys);
                                trans.AddNewlyCreatedDBObject(tempPolys, true);

                                foreach (Point3d i3d in offsetPoints)
                                {
                                    PolylineVertex3d pv3d = new PolylineVertex3d(i3d);
                                    tempPolys.AppendVertex(pv3d);
                                    trans.AddNewlyCreatedDBObject(pv3d, true);
                                }
                                string newName = p.Name + "-FLine";
                                string newName2 = newName;
                                // The name is the profile name plus "-FLine", e.g.
                                // "FG-Main-FLine", and every view of the same profile gets that
                                // same name.
                                Autodesk.Civil.DatabaseServices.FeatureLine.Create(newName2, tempPolys.ObjectId);
                                // Erasing the temporary polyline leaves only the feature line in
                                // the drawing.
                                tempPolys.Erase();
                            }
                        }
                    }
                    // i counts each non-null selected profile whose name matches.
                    if (p.Name.Contains(ProfileMatchTB.Text)) i++;
                }
                
                // The messages compare i with the number of selected objects; "Success" is shown
                // after the commit in every case.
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
        /// Builds the layout: the match text starts as "FG", the offset as "1", and only the two
        /// buttons get click handlers.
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
            // OffsetProfileToFeatureline
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(14F, 29F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(765, 384);
            this.Controls.Add(this.PickProfToOffsetBtn);
            this.Controls.Add(this.QuitBtn);
            this.Controls.Add(this.ParametersGB);
            this.Name = "OffsetProfileToFeatureline";
            this.Text = "Offset Profile To Featureline";
            this.ParametersGB.ResumeLayout(false);
            this.ParametersGB.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
