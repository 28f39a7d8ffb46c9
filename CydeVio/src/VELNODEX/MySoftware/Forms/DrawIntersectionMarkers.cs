/*
 * Draws intersection markers for Civil 3D alignments picked in a checked list. On load the list is
 * filled with alignment names, and on Process each checked alignment is intersected with every
 * other listed alignment, recording each crossing's station on the checked alignment. Depending on
 * the two check boxes, block flags are inserted at the crossings in plan, and flags with rotated
 * labels are placed above the matching station in each profile view of that alignment. Every
 * marker carries MULTIFLAG XData holding the alignment name and a feature tag, which
 * DeleteRoadData matches to erase the previous markers of the same kind before new ones are drawn.
 */
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Common;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using BlockTable = Autodesk.AutoCAD.DatabaseServices.BlockTable;
using BlockTableRecord = Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using MText = Autodesk.AutoCAD.DatabaseServices.MText;
using OpenMode = Autodesk.AutoCAD.DatabaseServices.OpenMode;
using Surface = Autodesk.Civil.DatabaseServices.Surface;
using System.IO;

namespace VELNODEX.MySoftware.Forms
{
    public partial class DrawIntersectionMarkers : System.Windows.Forms.Form
    {
        public DrawIntersectionMarkers()
        {
            InitializeComponent();
        }

        private void DrawProfileFlags_Load(object sender, EventArgs e)
        {
            // Only names go into the list; ProcessBtn_Click turns each entry back into an
            // Alignment with GetAlignmentByName, so the name is the sole link between list item
            // and drawing object.
            List<Alignment> alignments = Functions.GetAlignments();
            foreach(Alignment alignment in alignments)
            {
                this.AlignmentCheckBox.Items.Add(alignment.Name);
            }
        }
        

        private void ProcessBtn_Click(object sender, EventArgs e)
        {
            
            
            // Items are walked by index so the same index can be used both to test the checked
            // state and to look up the alignment by its text.
            for (int i = 0; i < this.AlignmentCheckBox.Items.Count; i++)
            {
                // station and offset are filled by StationOffset for each crossing and reused as a
                // scratch variable in the profile loop below.
                double station = 0.0;
                double offset = 0.0;

                // Collected fresh for each checked alignment, so markers for one alignment never
                // include crossings found for another.
                List<IntersectionPoint> intersectionPoints = new List<IntersectionPoint>();

                if (this.AlignmentCheckBox.CheckedItems.Contains(this.AlignmentCheckBox.Items[i]))
                {
                    Alignment curAlign = Functions.GetAlignmentByName(this.AlignmentCheckBox.Items[i].ToString());
                    // The inner loop runs over every item, checked or not, so a checked alignment
                    // gets markers for crossings with all listed alignments.
                    for (int z = 0; z < this.AlignmentCheckBox.Items.Count; z++)
                    {
                        Alignment otherAlign = Functions.GetAlignmentByName(this.AlignmentCheckBox.Items[z].ToString());
                        // Skips the alignment itself by comparing names.
                        if (curAlign.Name != otherAlign.Name)
                        {
                            // Perform the intersect
                            Point3dCollection intersectPts = new Point3dCollection();
                            // Intersect.ExtendArgument lets the other alignment be treated as
                            // extended when finding crossings; all hits are appended to
                            // intersectPts.
                            curAlign.IntersectWith(otherAlign, Intersect.ExtendArgument, intersectPts, IntPtr.Zero, IntPtr.Zero);
                            
                            foreach (Point3d pt in intersectPts)
                            {
                                // Converts the crossing's plan X/Y into a station on the current
                                // alignment; that station decides later which profile views the
                                // crossing falls in.
                                curAlign.StationOffset(pt.X, pt.Y, ref station, ref offset);
                                intersectionPoints.Add(new IntersectionPoint() { Station = station, Elevation = pt.Z, X = pt.X, Y = pt.Y, AlignName = otherAlign.Name});
                            }
                        }
                    }

                    if (this.AddPlanViewFlagBool.Checked)
                    {
                        double PlanViewFlagScale = 0.0;
                        // If the text does not parse, processing stops and the user is told.
                        if (!double.TryParse(this.PlanViewScale.Text, out PlanViewFlagScale))
                        {
                            MessageBox.Show("Plan view scale is not a valid number.");
                            // Returning here ends the whole run: alignments already processed keep
                            // their new markers, later ones are skipped and the "Done Processing!"
                            // message is not shown.
                            return;
                        }

                        // Clearing earlier plan flags tagged INTFLAGPLAN for this alignment first
                        // means running Process again replaces markers rather than stacking
                        // duplicates.
                        DeleteRoadData(curAlign.Name, "INTFLAGPLAN");

                        foreach (IntersectionPoint intPt in intersectionPoints)
                        {
                            // Each crossing gets an INTFLAG block at its plan X/Y with rotation 45
                            // and the user's scale.
                            AddRoadFlag("INTFLAG",intPt.X, intPt.Y, curAlign.Name, "INTFLAGPLAN", "C-ROAD-FLAG", 45, PlanViewFlagScale);
                        }
                    }
                    
                    if (this.ProfileViewFlagBool.Checked)
                    {
                        double PvFlagScale = 0.0;
                        if (!double.TryParse(this.PViewFlagScaleTB.Text, out PvFlagScale))
                        {
                            MessageBox.Show("Profile view scale is not a valid number.");
                            return;
                        }

                        // Every profile view of the alignment is processed, so one crossing can be
                        // flagged in several views when their station ranges overlap.
                        List<ProfileView> pViews = Functions.GetProfileViews(curAlign);

                        foreach (ProfileView pView in pViews)
                        {
                            double startSta = pView.StationStart;
                            double EndSta = pView.StationEnd;

                            
                            // The feature tag includes the view name, so clearing flags in one
                            // profile view leaves those of other views untouched.
                            DeleteRoadData(curAlign.Name, "INTFLAG-" + pView.Name);
                            
                            
                            foreach (IntersectionPoint intPt in intersectionPoints)
                            {
                                string text = "C/L OF " + intPt.AlignName;
                                station = intPt.Station;
                                // Only crossings inside the view's station range are drawn; for
                                // example a view from station 100 to 500 accepts a crossing at 250
                                // and ignores one at 620, while 100 and 500 themselves are
                                // included.
                                if (station >= pView.StationStart 
                                    && station <= pView.StationEnd)
                                    {
                                    double elev = 0.0;
                                    double x = 0.0;
                                    double y = 0.0;

                                    // Using the view's top elevation places the flag at the top
                                    // edge of the grid rather than at the crossing's own
                                    // elevation.
                                    elev = pView.ElevationMax;
                                    
                                    // Turns station and elevation into drawing coordinates within
                                    // the profile view; x and y are updated through ref.
                                    pView.FindXYAtStationAndElevation(station, elev, ref x, ref y);
                                    double offcy;
                                    // If the offset text does not parse, TryParse leaves offcy at
                                    // 0 and the flag sits exactly at the top of the view; with
                                    // "10" at y = 2000 the flag goes to 2010.
                                    double.TryParse(this.OffsetTextBox.Text, out offcy);
                                    y = y + offcy;

                                    AddRoadFlag("INTFLAG",x, y, curAlign.Name, "INTFLAG-" + pView.Name, "C-ROAD-FLAG", 90, PvFlagScale);
                                    // The label uses the same point as the flag, height 1 and
                                    // width 7.5, and a rotation of 1.5708 radians (about 90
                                    // degrees), so it reads vertically up the view; for a crossing
                                    // with alignment Main it reads "C/L OF Main".
                                    AddRoadText(text, x, y, 1, 7.50, curAlign.Name, "INTFLAG-" + pView.Name, "C-PROF-TEXT", 1.5708);
                                }
                            }
                        }
                    }
                    
                }

            }

            
            
            MessageBox.Show("Done Processing!");


        }


        /// <summary>
        /// Creates one MText in model space in its own transaction, committed at once, and tags it
        /// with MULTIFLAG XData so DeleteRoadData can find and erase it later by xname and xtype.
        /// </summary>
        public static void AddRoadText(string s, double x, double y, double hgt,
            double wid, string xname, string xtype, string layer, double rotation)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;

            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(doc.Database.BlockTableId,
                    OpenMode.ForRead) as BlockTable;

                BlockTableRecord btr = (BlockTableRecord)tr.GetObject
                    (bt[BlockTableRecord.ModelSpace],
                    OpenMode.ForWrite);

                // The layer must exist before mtext.Layer is set to it.
                Functions.CreateLayer(layer);
                //Define point for new mtext:
                Point3d pt = new Point3d(x, y, 0);

                //create mtext
                MText mtext = new MText();
                mtext.SetDatabaseDefaults();
                mtext.Location = pt;
                mtext.Width = wid;
                mtext.Contents = s;
                // With BottomCenter attachment, Location is the bottom-centre of the text box, so
                // the text rises from the given point.
                mtext.Attachment = AttachmentPoint.BottomCenter;
                mtext.Layer = layer;
                mtext.Rotation = rotation;
                mtext.Height = hgt;
                ResultBuffer rBuf = new ResultBuffer(
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, "MULTIFLAG"),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, xname),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, xtype));
                mtext.XData = rBuf;

                btr.AppendEntity(mtext);
                tr.AddNewlyCreatedDBObject(mtext, true);
                tr.Commit();

            }
            return;
        }

        /// <summary>
        /// Makes a COGO point at x/y/z through Functions.AddCOGOPt, carrying the same three-value
        /// MULTIFLAG XData layout as the flags and text.
        /// </summary>
        public static void AddRoadPoint(double x, double y, double z, string xname, string xtype, string desc, string layer, double rotation)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            CivilDocument civDoc = CivilApplication.ActiveDocument;

            Functions.CreateLayer(layer);

            ResultBuffer rBuf = new ResultBuffer(
                    new TypedValue((int)DxfCode.ExtendedDataRegAppName, "MULTIFLAG"),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, xname),
                    new TypedValue((int)DxfCode.ExtendedDataAsciiString, xtype)
                );
            Functions.AddCOGOPt(new Point3d(x, y, z), desc, layer, rBuf);
            return;
        }

        /// <summary>
        /// Returns the id of the named text style, falling back to the "Standard" style when the
        /// name is not in the table.
        /// </summary>
        private static ObjectId GetTextStyleId(string styleName, Transaction tr)
        {
            // Get the active database, as we need to fool around with some graphics
            Document doc = Application.DocumentManager.MdiActiveDocument;
            TextStyleTable txtStyleTbl = tr.GetObject(
              doc.Database.TextStyleTableId,
              OpenMode.ForRead
            ) as TextStyleTable;
            // Text style was found, return its Id

            if (txtStyleTbl.Has(styleName))
            {
                return txtStyleTbl[styleName];
            }
            else
            {
                return txtStyleTbl["Standard"];
            }
        }


        /// <summary>
        /// Inserts a block read from a DWG file in the Support folder next to the running assembly,
        /// such as ...\Support\INTFLAG.DWG for blkName "INTFLAG", on the given layer with MULTIFLAG
        /// XData.
        /// </summary>
        private void AddRoadFlag(string blkName, double x, double y, string xName, string xType, string layer, int rotation, double scale)
        {
            Functions.CreateLayer(layer);

            Point3d pt = new Point3d(x, y, 0);
            string filename;
            string assemblypath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\Support\\";

            // A missing folder only shows a message; execution continues and AddDWGBlock is still
            // called with the built path.
            if (!System.IO.Directory.Exists(assemblypath))
                System.Windows.Forms.MessageBox.Show("Support Folder not Found");

            filename = assemblypath + blkName + ".DWG";
            // The MULTIFLAG application name is registered before the XData that names it is
            // attached to the block.
            Functions.AddRegAppTableRecord("MULTIFLAG");
            ResultBuffer rb = new ResultBuffer();
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, "MULTIFLAG")); //app name is required
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, xName));
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, xType));

            Functions.AddDWGBlock(filename, layer, pt, "MultiFlag", rb, rotation, false, scale);
        }

        /// <summary>
        /// Erases every model-space entity whose XData begins with MULTIFLAG followed by exactly
        /// this alignment name and feature type, matching the layout AddRoadFlag and AddRoadText
        /// write.
        /// </summary>
        private void DeleteRoadData(string alnname, string featuretype)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction tr =
                db.TransactionManager.StartTransaction())
            {
                BlockTable bt =
                    tr.GetObject(doc.Database.BlockTableId,
                        OpenMode.ForRead) as BlockTable;

                BlockTableRecord btr =
                    (BlockTableRecord)tr.GetObject
                    (bt[BlockTableRecord.ModelSpace],
                    OpenMode.ForWrite);

                //loop the modelspace
                foreach (ObjectId btrId in btr)
                {
                    // Entities are opened read-only and upgraded only when they match, so
                    // non-matching objects are never opened for write.
                    Entity ent = tr.GetObject(btrId, OpenMode.ForRead) as Entity;
                    //IF not null proceed:
                    if (ent != null)
                    {
                        //Get the xdata
                        ResultBuffer rb = ent.XData;
                        //if not null, proceed
                        if (rb != null)
                        {
                            TypedValue[] rbArray = rb.AsArray();
                            //check it contains data
                            if (rbArray.Length != 0)
                            {
                                //get the first value of xdata and check for the multiflag text
                                string typechk = rbArray[0].Value.ToString();
                                //If we have multiflag data then proceed:
                                if (typechk == "MULTIFLAG")
                                {
                                    //Check the array size to avoid crashes
                                    if (rbArray.Length > 2)
                                    {
                                        //get the other values
                                        string tmpalnName = rbArray[1].Value.ToString();
                                        // Index 1 holds the alignment name and index 2 the feature
                                        // tag, in the order the ResultBuffers are built in this
                                        // class.
                                        string tmptype = rbArray[2].Value.ToString();
                                        //if the value is matching, proceed and erase
                                        if (tmpalnName == alnname && tmptype == featuretype)
                                        {
                                            ent.UpgradeOpen();
                                            ent.Erase();
                                        }
                                    }

                                }
                            }

                        }

                    }
                }
                // Erasures take effect only on commit.
                tr.Commit();
            }
        }

        private class Flag
        {
            public double station { get; set; }
            public double Z { get; set; }
            public double V { get; set; }
        }

        /// <summary>
        /// One crossing found on the current alignment: its station there, the crossing point's
        /// coordinates and Z, and the name of the alignment it crosses, used for the label text.
        /// </summary>
        private class IntersectionPoint
        {
            public double Station { get; set; }
            public double Elevation { get; set; }
            public double X { get; set; }
            public double Y { get; set; }
            public string AlignName { get; set; }
        }

    }

}
