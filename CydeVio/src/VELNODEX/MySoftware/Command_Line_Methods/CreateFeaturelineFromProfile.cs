/*
 * Samples a profile at a user-entered offset from its alignment and turns the samples into a named
 * feature line. Points are taken at the start station, at each PVI and at the end station, and the
 * alignment places each one in plan. A PVI that falls inside a station-equation range is replaced
 * by points every 2 units across that range, added once per range. The points form a temporary 3D
 * polyline, which FeatureLine.Create uses as its source before the polyline is erased.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System;
using System.Windows.Forms;
using Common;
namespace VELNODEX.MySoftware.Command_Line_Methods
{
    public class CreateFeaturelineFromProfile
    {
        private static Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        private static Database db = doc.Database;
        private static Editor editor = doc.Editor;
        private static CivilDocument cDoc = CivilApplication.ActiveDocument;

        public static void CreateFLineFromProfile()
        {
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            db = doc.Database;
            editor = doc.Editor;
            cDoc = CivilApplication.ActiveDocument;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                var obj = Functions.GetDBObject("Select a profile", typeof(Profile));

                if (obj is null)
                {
                    MessageBox.Show("Invalid object selection");
                    return;
                }

                Profile profile = (Profile)obj;

                PromptStringOptions pso = new PromptStringOptions("\nEnter an offset") { AllowSpaces = false };
                // A failed parse leaves offset at 0, so any non-numeric entry samples along the
                // alignment itself.
                PromptResult offsetResult = editor.GetString(pso);
                if (offsetResult.Status != PromptStatus.OK)
                    return;
                double.TryParse(offsetResult.StringResult, out double offset);

                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord ms = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                List<string> fLineNames = new List<string>();
                foreach (ObjectId entId in ms)
                    if (trans.GetObject(entId, OpenMode.ForRead) is FeatureLine existingFLine)
                        fLineNames.Add(existingFLine.Name);


                // Get the profile
                Alignment align = (Alignment)profile.AlignmentId.GetObject(OpenMode.ForRead);
                Point3dCollection point3dCollection = new Point3dCollection();
                // x and y are shared with the local function below, which overwrites them on every
                // PointLocation call.
                double x = 0.0;
                double y = 0.0;
                double sta = profile.StartingStation;
                double ele = profile.ElevationAt(sta);

                align.PointLocation(sta, offset, ref x, ref y);
                point3dCollection.Add(new Point3d(x, y, ele));

                List<(double, double)> equations = new List<(double, double)>();
                // Equation stations are read in consecutive pairs: entries 0 and 1 form the first
                // range, entries 2 and 3 the next, and each pair's raw stations bound one range; an
                // unpaired last station is skipped.
                Station[] stationSet = align.GetStationSet(StationTypes.Equation, align.StationIndexIncrement);
                for (int i = 0; i + 1 < stationSet.Count(); i += 2)
                    equations.Add((stationSet[i].RawStation, stationSet[i + 1].RawStation));
                var equationsDone = new List<(double, double)>();
                foreach (ProfilePVI pvi in profile.PVIs)
                {
                    sta = pvi.Station;
                    bool doesNotExist = false;
                    foreach (var equation in equations)
                    {
                        // The range bounds are inclusive, so a PVI lying exactly on either bound
                        // also triggers the sampled points instead of its own point.
                        if (equation.Item1 <= sta && sta <= equation.Item2)
                        {
                            // The done list stops a range that holds several PVIs from being
                            // sampled more than once.
                            if (equationsDone.Contains(equation) == false)
                            {
                                addEquationPoints(equation);
                                equationsDone.Add(equation);
                            }
                            doesNotExist = true;
                            break;
                        }
                    }
                    if (doesNotExist)
                        continue;
                    if (sta == profile.StartingStation || sta == profile.EndingStation)
                        continue;

                    ele = pvi.Elevation;
                    align.PointLocation(sta, offset, ref x, ref y);
                    point3dCollection.Add(new Point3d(x, y, ele));
                }
                sta = profile.EndingStation;
                ele = profile.ElevationAt(sta);
                align.PointLocation(sta, offset, ref x, ref y);
                point3dCollection.Add(new Point3d(x, y, ele));

                if (point3dCollection.Count > 0)
                {
                    // The polyline is added to model space before its vertices, and each vertex is
                    // registered with the same transaction as it is appended.
                    Polyline3d pline = new Polyline3d();
                    pline.SetDatabaseDefaults();
                    ms.AppendEntity(pline);
                    trans.AddNewlyCreatedDBObject(pline, true);

                    foreach (Point3d point in point3dCollection)
                    {
                        PolylineVertex3d vertex = new PolylineVertex3d(point);
                        pline.AppendVertex(vertex);
                        trans.AddNewlyCreatedDBObject(vertex, true);
                    }
                    string fLineName = profile.Name + "-FLine";
                    string nameCopy = fLineName;
                    int i = 1;
                    while (fLineNames.Contains(nameCopy))
                    {
                        nameCopy = fLineName + string.Format("_{0}", i);
                        i++;
                    }

                    // The feature line is built from the polyline's ObjectId. The polyline is then
                    // erased, so after the commit only the feature line remains.
                    FeatureLine.Create(nameCopy, pline.ObjectId);
                    fLineNames.Add(nameCopy);
                    pline.Erase();
                }

                trans.Commit();
                // This is a local function, so it can be declared after the commit and still be
                // called earlier. It captures profile, align, offset, x, y and the point
                // collection.
                void addEquationPoints((double, double) range, double incr = 2)
                {
                    var startEle = profile.ElevationAt(range.Item1);
                    align.PointLocation(range.Item1, offset, ref x, ref y);
                    point3dCollection.Add(new Point3d(x, y, startEle));
                    // With the default increment of 2, the range (100, 107) gives stations 100,
                    // 102, 104 and 106, and then 107. The end of the range is always added
                    // separately after the loop stops.
                    double station = range.Item1 + incr;
                    while (station < range.Item2)
                    {
                        align.PointLocation(station, offset, ref x, ref y);
                        double elevation = profile.ElevationAt(station);
                        point3dCollection.Add(new Point3d(x, y, elevation));
                        station += incr;
                    }
                    var endEle = profile.ElevationAt(range.Item2);
                    align.PointLocation(range.Item2, offset, ref x, ref y);
                    point3dCollection.Add(new Point3d(x, y, endEle));
                }
            }
            MessageBox.Show("Success");
        }
    }
}
