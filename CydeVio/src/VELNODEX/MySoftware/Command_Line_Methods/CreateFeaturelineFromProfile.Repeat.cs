/*
 * Builds a Civil 3D feature line that follows a user-picked profile at a user-given offset from
 * the profile's alignment. The command collects 3D points in one shared StagePapers value. It adds
 * the profile start first. For each PVI, it either samples the whole paired range of the
 * alignment's lot stations the PVI falls in or adds the PVI's own point, and it adds the profile
 * end last. The points become a temporary 3D polyline in model space, a feature line is created
 * from it under a unique name, and the polyline is erased before the transaction commits.
 */
using Autodesk.AutoCAD.ApplicationServices;
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Collections.Generic;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
using System.Linq;
using Common;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using DBObject = Autodesk.AutoCAD.DatabaseServices.DBObject;

namespace VELNODEX.MySoftware.Command_Line_Methods
{
    public class CreateFeaturelineFromProfile
    {
        static Document doc = Application.DocumentManager.MdiActiveDocument;
        static Database db = doc.Database;
        static Editor editor = doc.Editor;
        static CivilDocument cDoc = CivilApplication.ActiveDocument;

        /// <summary>
        /// Carries the profile, its alignment, the offset, the x/y slots that PointLocation writes
        /// into, and the growing point list between the command and its sampling helper.
        /// </summary>
        struct StagePapers
        {
            public Profile profile;
            public Alignment align;
            public double offset;
            public double x, y;
            public Point3dCollection point3dCollection;
        }

        public static void CreateFLineFromProfile()
        {
            // Static initializers run only once per type, so the fields are reassigned here to
            // follow whichever document is active when the command runs.
            doc = Application.DocumentManager.MdiActiveDocument;
            db = doc.Database;
            editor = doc.Editor;
            cDoc = CivilApplication.ActiveDocument;
            Transaction tr;
            List<string> lstStrings = new List<string>();
            StagePapers sp = new StagePapers();

            using (tr = db.TransactionManager.StartTransaction())
            {
                DBObject entity = Functions.GetDBObject("Select a profile", typeof(Profile));
                                               
                if (entity == null)
                {
                    MessageBox.Show("Invalid object selection");
                    return;
                }
                sp.profile = (Profile)entity;

                PromptStringOptions pOptions = new PromptStringOptions("\nEnter an offset");
                pOptions.AllowSpaces = false;
                PromptResult offsetResult = editor.GetString(pOptions);
                if (offsetResult.Status != PromptStatus.OK)
                    return;
                // TryParse leaves the offset at 0 when the text is not a number, so every point
                // then falls on the alignment itself.
                double.TryParse(offsetResult.StringResult, out sp.offset);

                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                // Existing feature line names are gathered before anything is created, so the new
                // name can be checked against them later.
                foreach (ObjectId entId in btr)
                    if (tr.GetObject(entId, OpenMode.ForRead) is FeatureLine existingFLine)
                        lstStrings.Add(existingFLine.Name);

                sp.align = (Alignment)sp.profile.AlignmentId.GetObject(OpenMode.ForRead);
                sp.point3dCollection = new Point3dCollection();
                sp.x = 0;
                sp.y = 0;

                double sStation = sp.profile.StartingStation;
                double elevation = sp.profile.ElevationAt(sStation);
                // The station becomes a plan x/y at the offset, while the elevation comes from the
                // profile; together they give the first vertex.
                sp.align.PointLocation(sStation, sp.offset, ref sp.x, ref sp.y);
                sp.point3dCollection.Add(new Point3d(sp.x, sp.y, elevation));

                List<(double, double)> tupleList = new List<(double, double)>();
                // Stations are read in pairs as start and end of a range; an unpaired last
                // station is skipped.
                Station[] StationSet = sp.align.GetStationSet(StationTypes.Lot, sp.align.StationIndexIncrement);

                for (int i = 0; i + 1 < StationSet.Count(); i += 2)
                    tupleList.Add((StationSet[i].RawStation, StationSet[i + 1].RawStation));

                List<(double, double)> MyAddedTuples = new List<(double, double)>();
                // A PVI inside a lot range samples that range once, on the first PVI found in it,
                // and MyAddedTuples records this. Any other PVI adds its own point, and points are
                // added in PVI order. Example: with ranges (100,110) and (200,210) and PVIs at
                // 105, 108 and 150, PVI 105 samples 100..110, 108 adds nothing, and 150 adds one
                // point.
                foreach (ProfilePVI pvi in sp.profile.PVIs)
                {
                    sStation = pvi.Station;
                    bool inTuple = false;

                    foreach ((double, double) tuple in tupleList)
                    {
                        // Both bounds are inclusive, so a PVI exactly on a range end counts as
                        // inside that range.
                        if (tuple.Item1 <= sStation && sStation <= tuple.Item2)
                        {
                            if (!MyAddedTuples.Contains(tuple))
                            {
                                StagePapersGetProfElev(tuple,2,ref sp);
                                MyAddedTuples.Add(tuple);
                            }
                            inTuple = true;
                            break;
                        }
                    }

                    if (inTuple)
                        continue;

                    // The start point was added before the loop and the end point is added after
                    // it, so PVIs on those stations are skipped.
                    if (sStation == sp.profile.StartingStation || sStation == sp.profile.EndingStation)
                        continue;

                    elevation = pvi.Elevation;
                    sp.align.PointLocation(sStation, sp.offset, ref sp.x, ref sp.y);
                    sp.point3dCollection.Add(new Point3d(sp.x, sp.y, elevation));
                }

                // The profile end is always added last; a last PVI on the ending station was
                // skipped above, so the point does not repeat.
                sStation = sp.profile.EndingStation;
                elevation = sp.profile.ElevationAt(sStation);
                sp.align.PointLocation(sStation, sp.offset, ref sp.x, ref sp.y);
                sp.point3dCollection.Add(new Point3d(sp.x, sp.y, elevation));

                if (sp.point3dCollection.Count > 0)
                {
                    // The polyline only hands its vertices to FeatureLine.Create. It is appended
                    // to model space and given every vertex before that call reads it by ObjectId,
                    // and it is erased afterwards.
                    Polyline3d polyline3D = new Polyline3d();
                    polyline3D.SetDatabaseDefaults();

                    btr.AppendEntity(polyline3D);
                    tr.AddNewlyCreatedDBObject(polyline3D, true);

                    foreach (Point3d pt in sp.point3dCollection)
                    {
                        PolylineVertex3d v = new PolylineVertex3d(pt);
                        polyline3D.AppendVertex(v);
                        tr.AddNewlyCreatedDBObject(v, true);
                    }

                    string name = sp.profile.Name + "-FLine";
                    string fLineName = name;
                    // Example: with "P1-FLine" and "P1-FLine_1" both taken, the loop settles on
                    // "P1-FLine_2".
                    int i = 1;
                    // The list holds the drawing's feature line names, so a taken name gets a
                    // numbered suffix.
                    while (lstStrings.Contains(fLineName))
                    {
                        fLineName = name + $"_{i}";
                        i++;
                    }

                    FeatureLine.Create(fLineName, polyline3D.ObjectId);
                    // The list is updated so it stays a full record of the names in use.
                    lstStrings.Add(fLineName);

                    polyline3D.Erase();
                }


                tr.Commit();
            }
            MessageBox.Show("Success");
        }
        
        /// <summary>
        /// Samples a lot range at a fixed station step: the range start, each step that lies
        /// strictly before the end, then the end itself. Example: range (100, 105) with step 2
        /// yields stations 100, 102, 104 and 105. sp is passed by ref so the x/y updates land in
        /// the caller's copy.
        /// </summary>
        private static void StagePapersGetProfElev((double, double) range, double incr, ref StagePapers sp)
        {
            
            double elevation = sp.profile.ElevationAt(range.Item1);
            sp.align.PointLocation(range.Item1, sp.offset, ref sp.x, ref sp.y);
            sp.point3dCollection.Add(new Point3d(sp.x, sp.y, elevation));
            
            double incrInStation = range.Item1 + incr;
            // The strict comparison keeps a step that lands exactly on the end from being added
            // twice; for example, (100, 104) gives 100, 102 and 104.
            while (incrInStation < range.Item2)
            {
                sp.align.PointLocation(incrInStation, sp.offset, ref sp.x, ref sp.y);
                double incrElevation = sp.profile.ElevationAt(incrInStation);
                sp.point3dCollection.Add(new Point3d(sp.x, sp.y, incrElevation));
                incrInStation += incr;
            }

            double sTation = range.Item2;
            elevation = sp.profile.ElevationAt(sTation);
            sp.align.PointLocation(range.Item2, sp.offset, ref sp.x, ref sp.y);
            sp.point3dCollection.Add(new Point3d(sp.x, sp.y, elevation));

        }
    }
}
