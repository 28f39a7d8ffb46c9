/*
 * Adds AutoCAD commands that work from a 2D polyline and two existing point blocks carrying an
 * ELEV attribute, interpolating elevation linearly by distance along the polyline between the two
 * blocks. AddStatPtsPoly places numbered point blocks at a fixed spacing between the picked blocks
 * and asks for a description at each one. Create3DPolyFromCL writes station, elevation and
 * plan-coordinate records for the two blocks, the polyline vertices and regular stations that fall
 * between them into a temporary CSV through addRecord. It then calls sortCSV to produce a second
 * file and reads that file back into a new 3D polyline. Create3DPolyFromCSV rebuilds a 3D polyline
 * from the sorted file alone, and Offset3DPoly offsets a 3D polyline in plan and lifts each new
 * vertex to the matching original vertex's elevation plus a delta. Each command does its work
 * inside one transaction that is committed at the end.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using DataTable = System.Data.DataTable;
using View = Autodesk.AutoCAD.DatabaseServices.View;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Places point blocks along a lightweight polyline between two picked point blocks, at
        /// every multiple of a typed increment measured from the block with the smaller station.
        /// Each new point gets the next point number and an elevation interpolated from the two
        /// blocks' ELEV values.
        /// </summary>
        [CommandMethod("AddStatPtsPoly")]
        public static void AddStatPtsPoly()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acDB = acDoc.Database;
            Editor ed = acDoc.Editor;
            // The first entry of the point settings is the block name passed to AddBlock, and the
            // second is the starting default for the description prompt.
            string[] style = GetPointSettings();
            string blkname = style[0];
            string label = style[1];
            string val = "0.00";
            // This counter is incremented before each AddBlock call, so the first placed point is
            // numbered one above GetNextPtnum's result.
            int initialnumber = GetNextPtnum();
            using (Transaction trans = acDB.TransactionManager.StartTransaction())
            {
                PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect a polyline:");
                PromptEntityResult per1 = ed.GetEntity(peo1);

                if (per1.Status == PromptStatus.OK)
                {
                    // The cast throws if the picked entity is not a lightweight Polyline, so the
                    // user must pick that entity type.
                    Polyline pline = (Polyline) trans.GetObject(per1.ObjectId, OpenMode.ForRead);


                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect a startpoint:");
                    PromptEntityResult per2 = ed.GetEntity(peo2);

                    if (per2.Status == PromptStatus.OK)
                    {
                        BlockReference startpointA = (BlockReference) trans.GetObject(per2.ObjectId, OpenMode.ForRead);
                        // The block's insertion point must lie on the polyline, because
                        // GetDistAtPoint turns it into a station, a distance from the polyline's
                        // start.
                        Point3d endpointApos = startpointA.Position;
                        string endpointAelev = GetAttribute(trans, startpointA, "ELEV");
                        double endpointAelevdb = Convert.ToDouble(endpointAelev);
                        double lengthendA = pline.GetDistAtPoint(endpointApos);
                        PromptEntityOptions peo3 = new PromptEntityOptions("\nSelect an endpoint:");
                        PromptEntityResult per3 = ed.GetEntity(peo3);
                        if (per3.Status == PromptStatus.OK)
                        {
                            // The second pick is read the same way; its station and elevation
                            // bound the run of new points.
                            BlockReference endpointB = (BlockReference) trans.GetObject(per3.ObjectId, OpenMode.ForRead);
                            Point3d endpointBpos = endpointB.Position;
                            string endpointBelev = GetAttribute(trans, endpointB, "ELEV");
                            double endpointBelevdb = Convert.ToDouble(endpointBelev);
                            double lengthendB = pline.GetDistAtPoint(endpointBpos);

                            // An empty answer keeps val at its default, and any other answer
                            // replaces it.
                            PromptStringOptions pso = new PromptStringOptions($"\nStation increment<{val}>:");
                            PromptResult pr = ed.GetString(pso);
                            if (pr.Status == PromptStatus.OK)
                            {
                                if (pr.StringResult != string.Empty)
                                {
                                    val = pr.StringResult;
                                    double doubleval = Convert.ToDouble(val);
                                    //B LARGER THAN A
                                    if (lengthendB > lengthendA)
                                    {
                                        // Here B lies further along the polyline than A, so points
                                        // are stepped forward from A. Example: A at station 10
                                        // with elevation 100 and B at 50 with 104 give distance 40
                                        // and slope 0.1. An increment of 10 then gives how_many 4,
                                        // placing points at stations 20, 30, 40 and 50 with
                                        // elevations 101, 102, 103 and 104.
                                        double tworodistance = lengthendB - lengthendA;
                                        double elevdist = endpointBelevdb - endpointAelevdb;
                                        double slope = elevdist / tworodistance;
                                        // The zero guard keeps the count at zero and stops a
                                        // division by zero. A fractional count still works: an
                                        // increment of 15 over 40 gives 2.67, so only i = 1 and 2
                                        // run, placing stations 25 and 40 and stopping short of B.
                                        double how_many = doubleval == 0 ? 0 : tworodistance / doubleval;
                                        for (int i = 1; i <= how_many; i++)
                                        {
                                            double multiplication_by_i = doubleval * i;
                                            double division_of_value = multiplication_by_i + lengthendA;

                                            Point3d newpoint = pline.GetPointAtDist(division_of_value);

                                            double slope_mul = slope * multiplication_by_i;
                                            double slope_Add = slope_mul + endpointAelevdb;
                                            // Elevations in this branch are rounded to two
                                            // decimals before AddBlock gets them.
                                            double slope_Add_Round = Math.Round(slope_Add, 2);

                                            // Incremented before AddBlock, so numbers rise by one
                                            // for each point placed, in station order from A.
                                            initialnumber = initialnumber + 1;

                                            PromptStringOptions DESCOptions =
                                                new PromptStringOptions($"\nDESC<{label}>: ");


                                            PromptResult pr1;
                                            pr1 = ed.GetString(DESCOptions);
                                            // Cancelling a description prompt stops the run.
                                            // Points already added stay, because the commit below
                                            // is still reached.
                                            if (pr1.Status != PromptStatus.OK) break;
                                            if (pr1.StringResult != string.Empty)
                                            {
                                                // A typed description becomes the default shown at
                                                // the next prompt, so one entry carries forward
                                                // until it is changed.
                                                label = pr1.StringResult;

                                                AddBlock(blkname, newpoint, initialnumber, slope_Add_Round, label);


                                                // Queuing a graphics flush lets each new block show
                                                // on screen before the next description prompt.
                                                acDB.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pr1.StringResult == string.Empty)
                                            {
                                                // An empty answer reuses the current label, which is
                                                // the settings default or the last typed
                                                // description.
                                                AddBlock(blkname, newpoint, initialnumber, slope_Add_Round, label);


                                                acDB.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                    }
                                    //A LARGER THAN B
                                    else if (lengthendA > lengthendB)
                                    {
                                        // Here A lies further along than B, so points are stepped
                                        // forward from B and the elevation is worked back from B's
                                        // value. Example: A at station 50 with elevation 104 and B
                                        // at 10 with 100 give distance 40. elevdist is -4 and
                                        // slope -0.1, so i = 1 gives station 20 and elevation 100
                                        // - (-1) = 101. When both blocks have the same station,
                                        // neither branch runs and no points are placed.
                                        double tworodistance = lengthendA - lengthendB;
                                        double elevdist = endpointBelevdb - endpointAelevdb;
                                        double slope = elevdist / tworodistance;
                                        double how_many = doubleval == 0 ? 0 : tworodistance / doubleval;
                                        for (int i = 1; i <= how_many; i++)
                                        {
                                            double multiplication_by_i = doubleval * i;

                                            double division_of_value = multiplication_by_i + lengthendB;

                                            Point3d newpoint = pline.GetPointAtDist(division_of_value);

                                            double slope_mul = slope * multiplication_by_i;
                                            // Subtracting works because slope was built from B
                                            // minus A over a positive distance. That makes it the
                                            // negative of the per-unit change walking from B
                                            // toward A.
                                            double slope_Add = endpointBelevdb - slope_mul;
                                            initialnumber = initialnumber + 1;
                                            PromptStringOptions DESCOptions =
                                                new PromptStringOptions($"\nDESC<{label}>: ");


                                            PromptResult pr1;
                                            pr1 = ed.GetString(DESCOptions);
                                            if (pr1.Status != PromptStatus.OK) break;
                                            if (pr1.StringResult != string.Empty)
                                            {
                                                label = pr1.StringResult;

                                                // In this branch AddBlock receives the unrounded
                                                // elevation.
                                                AddBlock(blkname, newpoint, initialnumber, slope_Add, label);

                                                acDB.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pr1.StringResult == string.Empty)
                                            {
                                                AddBlock(blkname, newpoint, initialnumber, slope_Add, label);


                                                acDB.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                    }
                                }
                                else if
                                    (pr.StringResult == string.Empty)

                                {
                                    // Here val still holds its initial default, so doubleval is
                                    // zero and how_many is zero. The loops below therefore run no
                                    // iterations.
                                    double doubleval = Convert.ToDouble(val);
                                    //B LARGER THAN A
                                    if (lengthendB > lengthendA)
                                    {
                                        // This uses the same forward stepping from A as the
                                        // typed-increment branch above.
                                        double tworodistance = lengthendB - lengthendA;
                                        double elevdist = endpointBelevdb - endpointAelevdb;
                                        double slope = elevdist / tworodistance;
                                        double how_many = doubleval == 0 ? 0 : tworodistance / doubleval;
                                        for (int i = 1; i <= how_many; i++)
                                        {
                                            double multiplication_by_i = doubleval * i;
                                            double division_of_value = multiplication_by_i + lengthendA;

                                            Point3d newpoint = pline.GetPointAtDist(division_of_value);

                                            double slope_mul = slope * multiplication_by_i;
                                            double slope_Add = slope_mul + endpointAelevdb;
                                            double slope_Add_Round = Math.Round(slope_Add, 2);
                                            initialnumber = initialnumber + 1;
                                            PromptStringOptions DESCOptions =
                                                new PromptStringOptions($"\nDESC<{label}>: ");


                                            PromptResult pr1;
                                            pr1 = ed.GetString(DESCOptions);
                                            if (pr1.Status != PromptStatus.OK) break;
                                            if (pr1.StringResult != string.Empty)
                                            {
                                                label = pr1.StringResult;

                                                AddBlock(blkname, newpoint, initialnumber, slope_Add_Round, label);

                                                acDB.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pr1.StringResult == string.Empty)
                                            {
                                                AddBlock(blkname, newpoint, initialnumber, slope_Add_Round, label);


                                                acDB.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                    }
                                    //A LARGER THAN B
                                    else if (lengthendA > lengthendB)
                                    {
                                        // This uses the same stepping from B, with elevations
                                        // worked back from B, as the typed-increment branch above.
                                        double tworodistance = lengthendA - lengthendB;
                                        double elevdist = endpointBelevdb - endpointAelevdb;
                                        double slope = elevdist / tworodistance;
                                        double how_many = doubleval == 0 ? 0 : tworodistance / doubleval;
                                        for (int i = 1; i <= how_many; i++)
                                        {
                                            double multiplication_by_i = doubleval * i;
                                            double division_of_value = multiplication_by_i + lengthendB;

                                            Point3d newpoint = pline.GetPointAtDist(division_of_value);

                                            double slope_mul = slope * multiplication_by_i;
                                            double slope_Add = endpointBelevdb - slope_mul;
                                            initialnumber = initialnumber + 1;
                                            PromptStringOptions DESCOptions =
                                                new PromptStringOptions($"\nDESC<{label}>: ");


                                            PromptResult pr1;
                                            pr1 = ed.GetString(DESCOptions);
                                            if (pr1.Status != PromptStatus.OK) break;
                                            if (pr1.StringResult != string.Empty)
                                            {
                                                label = pr1.StringResult;

                                                AddBlock(blkname, newpoint, initialnumber, slope_Add, label);

                                                acDB.TransactionManager.QueueForGraphicsFlush();
                                            }
                                            else if (pr1.StringResult == string.Empty)
                                            {
                                                AddBlock(blkname, newpoint, initialnumber, slope_Add, label);


                                                acDB.TransactionManager.QueueForGraphicsFlush();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The commit is reached on every path that does not throw, including cancelled or
                // rejected prompts.
                trans.Commit();
            }
        }


        /// <summary>
        /// Builds a 3D polyline from the stretch of a 2D polyline between two picked point blocks.
        /// It records each block, each polyline vertex and each regular station inside that
        /// stretch, with elevations interpolated from the blocks' ELEV values. The records pass
        /// through a temporary CSV and a sorted copy, and the new 3D polyline is built from the
        /// sorted copy.
        /// </summary>
        [CommandMethod("Create3DPolyFromCL")]
        public static void Create3DPolyFromCL()
        {
            // Both temporary files are removed first so records from an earlier run are not mixed
            // in. File.Delete does not throw when a file is already absent.
            File.Delete(
                @"C:\Users\Melnovel\OneDrive\Development\Fennetia Add-Ons\Velnodex\TEMP-Sorted.csv");
            File.Delete(
                @"C:\Users\Melnovel\OneDrive\Development\Fennetia Add-Ons\Velnodex\TEMP.csv");
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            using (Transaction trans = acCurDb.TransactionManager.StartTransaction())
            {
                PromptEntityOptions peo1 = new PromptEntityOptions("\nSelect a 2D Polyline: ");


                PromptEntityResult per1 = ed.GetEntity(peo1);

                if (per1.Status == PromptStatus.OK)
                {
                    Polyline pline = (Polyline) trans.GetObject(per1.ObjectId, OpenMode.ForRead);


                    PromptEntityOptions peo2 = new PromptEntityOptions("\nSelect a STARTPOINT: ");


                    PromptEntityResult per2 = ed.GetEntity(peo2);

                    if (per2.Status == PromptStatus.OK)
                    {
                        BlockReference startpointA = (BlockReference) trans.GetObject(per2.ObjectId, OpenMode.ForRead);
                        Point3d startpointApos = startpointA.Position;
                        double sApointx = startpointApos.X;
                        double sApointy = startpointApos.Y;
                        // The start block's station, its distance along the polyline. The block
                        // must sit on the polyline for GetDistAtPoint to return it.
                        double lengthA = pline.GetDistAtPoint(startpointApos);
                        string startpointAelev = GetAttribute(trans, startpointA, "ELEV");
                        double startpointAelevdb = Convert.ToDouble(startpointAelev);


                        PromptEntityOptions peo3 = new PromptEntityOptions("\nSelect an ENDPOINT: ");
                        PromptEntityResult per3 = ed.GetEntity(peo3);
                        if (per3.Status == PromptStatus.OK)
                        {
                            BlockReference endpointB = (BlockReference) trans.GetObject(per3.ObjectId, OpenMode.ForRead);
                            Point3d endpointBpos = endpointB.Position;
                            double eBpointx = endpointBpos.X;
                            double eBpointy = endpointBpos.Y;
                            double lengthB = pline.GetDistAtPoint(endpointBpos);
                            string endpointBelev = GetAttribute(trans, endpointB, "ELEV");
                            double endpointBelevdb = Convert.ToDouble(endpointBelev);

                            // This distance and slope are signed: when B lies before A on the
                            // polyline, the distance is negative. Example: A at station 20 with
                            // elevation 100 and B at 60 with 102 give slope 2 / 40 = 0.05.
                            double tworodistance = lengthB - lengthA;
                            double elevdist = endpointBelevdb - startpointAelevdb;
                            double slope = elevdist / tworodistance;

                            PromptDoubleOptions pdo5 = new PromptDoubleOptions("\nStation increment: ");

                            PromptDoubleResult pdr5 = ed.GetDouble(pdo5);
                            if (pdr5.Status == PromptStatus.OK)
                            {
                                // The spacing of the regular stations collected below, counted
                                // from the polyline's start rather than from A.
                                double stationincrement = pdr5.Value;


                                string tempStationfilepath =
                                    @"C:\Users\Melnovel\OneDrive\Development\Fennetia Add-Ons\Velnodex\TEMP.csv";

                                var xypointA = new StationPointXY {station = lengthA, elev = startpointAelevdb, X = sApointx, Y = sApointy};
                                var xypointB = new StationPointXY {station = lengthB, elev = endpointBelevdb, X = eBpointx, Y = eBpointy};

                                var defaultxypoints = new List<StationPointXY>
                                {
                                    xypointA, xypointB
                                };


                                // The two picked blocks are written first. Their order in the file
                                // does not matter, because the file is sorted before it is read
                                // back.
                                addRecord(lengthA, startpointAelevdb, sApointx, sApointy, tempStationfilepath);
                                addRecord(lengthB, endpointBelevdb, eBpointx, eBpointy, tempStationfilepath);


                                int pline_numberofvertices = pline.NumberOfVertices;


                                // Each vertex of the 2D polyline is measured as a station. It is
                                // recorded only when it lies strictly between the stations of A
                                // and B.
                                for (int vertexnumber = 0;
                                    vertexnumber <= pline_numberofvertices - 1;
                                    vertexnumber++)
                                {
                                    Point3d pos = pline.GetPoint3dAt(vertexnumber);
                                    double x = pos.X;
                                    double y = pos.Y;
                                    double vertexlength = pline.GetDistAtPoint(pos);


                                    // Past A, the elevation runs forward from A. The range test
                                    // keeps it only when B lies further along, so the vertex falls
                                    // inside the A-to-B stretch.
                                    if (vertexlength > lengthA)
                                    {
                                        double totalstationdistance =
                                            vertexlength - lengthA;
                                        double vertexelev = startpointAelevdb + slope * totalstationdistance;
                                        if (vertexlength >= lengthA &
                                            vertexlength <= lengthB)
                                        {
                                            addRecord(vertexlength, vertexelev, x, y, tempStationfilepath);
                                        }
                                    }
                                    else if (vertexlength < lengthA)
                                    {
                                        // Before A, the elevation runs backward from A. The range
                                        // test keeps it only when B lies before A. Example: B at
                                        // station 20 with elevation 102 and A at 60 with 100 give
                                        // slope -0.05, so a vertex at 40 gets 100 - (-0.05 × 20) =
                                        // 101. A vertex exactly at A's station takes neither
                                        // branch, since A was already recorded.
                                        double backstation = lengthA - vertexlength;
                                        double vertexelevnewminus =
                                            startpointAelevdb - slope * backstation;
                                        if (vertexlength >= lengthB &
                                            vertexlength <= lengthA)
                                        {
                                            addRecord(vertexlength, vertexelevnewminus, x, y,
                                                tempStationfilepath);
                                        }
                                    }
                                }

                                // The count runs from station 0, so stations 0, 1×increment,
                                // 2×increment and so on up to the polyline length are tried.
                                // Example: length 95 with increment 10 gives 9.5, so stations 0
                                // through 90 are tested. Only those inside the A-to-B stretch are
                                // written.
                                double number_of_Increments = pline.Length / stationincrement;
                                for (int stationtoaddincrementss = 0;
                                    stationtoaddincrementss <= number_of_Increments;
                                    stationtoaddincrementss++)
                                {
                                    double stationvalueatindex =
                                        stationincrement * stationtoaddincrementss;
                                    Point3d sationpointatvalue = pline.GetPointAtDist(stationvalueatindex);
                                    double stationpointx = sationpointatvalue.X;
                                    double stationpointy = sationpointatvalue.Y;

                                    // The same forward and backward interpolation as the vertex
                                    // loop, applied to the regular stations.
                                    if (stationvalueatindex > lengthA)
                                    {
                                        double stationvalueatminusa =
                                            stationvalueatindex - lengthA;
                                        double stationelev =
                                            startpointAelevdb + slope * stationvalueatminusa;
                                        if (stationvalueatindex >= lengthA &&
                                            stationvalueatindex <= lengthB)
                                        {
                                            addRecord(stationvalueatindex, stationelev, stationpointx,
                                                stationpointy, tempStationfilepath);
                                        }
                                    }
                                    else if (stationvalueatindex < lengthA)
                                    {
                                        double stationvalueatminusa =
                                            lengthA - stationvalueatindex;
                                        double stationelev =
                                            startpointAelevdb - slope * stationvalueatminusa;
                                        if (stationvalueatindex >= lengthB &&
                                            stationvalueatindex <= lengthA)
                                        {
                                            addRecord(stationvalueatindex, stationelev, stationpointx,
                                                stationpointy, tempStationfilepath);
                                        }
                                    }
                                }


                                // Opening in append mode creates the file if no record reached it
                                // and leaves existing content unchanged. This guarantees sortCSV
                                // has a file to read.
                                using (StreamWriter w = new StreamWriter(tempStationfilepath, true))
                                {
                                    w.Close();
                                }


                                string tempStationSortedfilepath =
                                    @"C:\Users\Melnovel\OneDrive\Development\Fennetia Add-Ons\Velnodex\TEMP-Sorted.csv";

                                // sortCSV reads the unsorted records and writes the sorted copy
                                // that the reader below depends on. The sort order becomes the
                                // vertex order of the 3D polyline.
                                sortCSV(tempStationfilepath, tempStationSortedfilepath);


                                #region AddPt3dFeature

                                Point3dCollection vertices = new Point3dCollection();

                                // The new 3D polyline is appended to the current space before any
                                // vertex is added. AppendVertex needs the polyline to already
                                // belong to a database.
                                using (Polyline3d polyline3d = new Polyline3d())
                                {
                                    polyline3d.SetDatabaseDefaults();


                                    using (BlockTableRecord btr =
                                           trans.GetObject(acCurDb.CurrentSpaceId,
                                               OpenMode.ForWrite) as BlockTableRecord)
                                    {
                                        btr.AppendEntity(polyline3d);

                                        using (Microsoft.VisualBasic.FileIO.TextFieldParser csvReader =
                                               new Microsoft.VisualBasic.FileIO.TextFieldParser(
                                                   tempStationSortedfilepath))
                                        {
                                            // Lines starting with # are skipped, fields are split
                                            // on commas, and quoted fields may contain commas.
                                            csvReader.CommentTokens = new[] {"#"};
                                            csvReader.SetDelimiters(new[] {","});
                                            csvReader.HasFieldsEnclosedInQuotes = true;

                                            while (!csvReader.EndOfData)
                                            {
                                                // Each row is read as id, station, elevation and x.
                                                // Later fields are not read, and a row with fewer
                                                // than four fields throws on the index.
                                                string[] fields = csvReader.ReadFields();
                                                string id = fields[0];
                                                string station = fields[1];
                                                string elev = fields[2];
                                                string x = fields[3];
                                                double stationdoub = Convert.ToDouble(station);
                                                double elevdoub = Convert.ToDouble(elev);
                                                double xdoub = Convert.ToDouble(x);
                                                // The vertex takes the elevation as its X, the x
                                                // field as its Y and the station as its Z. For
                                                // example, a row with station 40, elevation 101 and
                                                // x 500 gives the point (101, 500, 40).
                                                Point3d stationpoints =
                                                    new Point3d(elevdoub, xdoub, stationdoub);
                                                vertices.Add(stationpoints);
                                            }


                                            // Vertices are appended in file order, so the sorted
                                            // order of the rows sets the sequence of the 3D
                                            // polyline.
                                            foreach (Point3d pt in vertices)
                                            {
                                                using (PolylineVertex3d vertex3d = new PolylineVertex3d(pt))
                                                {
                                                    polyline3d.AppendVertex(vertex3d);
                                                }
                                            }
                                        }
                                    }
                                }

                                #endregion
                            }
                        }
                    }
                }

                // The commit is reached on every path that does not throw, so the 3D polyline is
                // kept once the rows have been read.
                trans.Commit();
            }
        }

        /// <summary>
        /// Builds a 3D polyline from an already sorted CSV at a fixed path, with no prompts. It
        /// uses the same field layout and the same mapping into point coordinates as
        /// Create3DPolyFromCL, so the file must already exist with at least four fields per row.
        /// </summary>
        [CommandMethod("Create3DPolyFromCSV")]
        public static void Create3DPolyFromCSV()
        {
            Database acDB = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            Point3dCollection vertices = new Point3dCollection();

            string tempStationSortedfilepath =
                @"C:\Users\fielduser\OneDrive\Corporate\Development\Fennetia Add-Ons\Velnodex\TEMP-Sorted.csv";

            // The polyline is set up before the transaction so it can be appended to the current
            // space inside it.
            using (Polyline3d polyline3d = new Polyline3d())
            {
                polyline3d.SetDatabaseDefaults();
                Transaction trans = acDB.TransactionManager.StartTransaction();

                // Wrapping the already started transaction in using disposes it at the end, and
                // any work not committed is rolled back if reading the file throws.
                using (trans)
                {
                    using (BlockTableRecord btr =
                           trans.GetObject(acDB.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord)
                    {
                        // The polyline is appended before the vertices, because AppendVertex needs
                        // the polyline to already belong to a database.
                        btr.AppendEntity(polyline3d);

                        using (Microsoft.VisualBasic.FileIO.TextFieldParser csvReader =
                               new Microsoft.VisualBasic.FileIO.TextFieldParser(tempStationSortedfilepath))
                        {
                            csvReader.CommentTokens = new[] {"#"};
                            csvReader.SetDelimiters(new[] {","});
                            csvReader.HasFieldsEnclosedInQuotes = true;


                            while (!csvReader.EndOfData)
                            {
                                string[] fields = csvReader.ReadFields();
                                string id = fields[0];
                                string station = fields[1];
                                string elev = fields[2];
                                string x = fields[3];
                                double stationdoub = Convert.ToDouble(station);
                                double elevdoub = Convert.ToDouble(elev);
                                double xdoub = Convert.ToDouble(x);

                                // The elevation becomes X, the x field becomes Y and the station
                                // becomes Z, matching the layout read in Create3DPolyFromCL.
                                Point3d stationpoints = new Point3d(elevdoub, xdoub, stationdoub);
                                vertices.Add(stationpoints);
                            }


                            // Vertices are appended in the file's row order.
                            foreach (Point3d pt in vertices)
                            {
                                using (PolylineVertex3d vertex3d = new PolylineVertex3d(pt))
                                {
                                    polyline3d.AppendVertex(vertex3d);
                                }
                            }
                        }
                    }

                    // Committing keeps the polyline and all appended vertices.
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Offsets a picked 3D polyline in plan by a typed distance and raises or lowers the result
        /// by a typed Z delta. The vertices are flattened into a temporary 2D polyline, offset with
        /// GetOffsetCurves, and each offset curve is rebuilt as a 3D polyline. Each rebuilt vertex
        /// takes its Z from the original vertex at the same index.
        /// </summary>
        [CommandMethod("Offset3DPoly")]
        public static void Offset3DPoly()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = doc.Editor;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // The results are always added to model space, whatever space is current.
                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr =
                    trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                // Prompt user for a polyline to three-dimensional polyline
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect a 3D Polyline:");


                PromptEntityResult per = ed.GetEntity(peo);

                if (per.Status == PromptStatus.OK)
                {
                    // The cast throws if the picked entity is not a Polyline3d.
                    Polyline3d polyline3dvertex = (Polyline3d) trans.GetObject(per.ObjectId, OpenMode.ForRead);
                    PromptDoubleOptions pdooffset = new PromptDoubleOptions("\nOffset:");

                    PromptDoubleResult pdroffset = ed.GetDouble(pdooffset);
                    if (pdroffset.Status == PromptStatus.OK)
                    {
                        double offset = pdroffset.Value;


                        // The Z delta is added to every original vertex elevation. For example, an
                        // original Z of 100 with a delta of -0.5 gives 99.5.
                        PromptDoubleOptions pdoz = new PromptDoubleOptions("\n Z Delta: ");

                        PromptDoubleResult pdrz = ed.GetDouble(pdoz);
                        if (pdrz.Status == PromptStatus.OK)
                        {
                            double z = pdrz.Value;
                            Point2dCollection convertedPts = new Point2dCollection();
                            // Enumerating a Polyline3d yields the ObjectIds of its vertices.
                            // Copying them to an array allows indexed access in both loops below.
                            ObjectId[] vertextsp = polyline3dvertex.Cast<ObjectId>().ToArray();
                            int numberofchildren = vertextsp.Length;

                            // Only the plan X and Y of each vertex are kept for the offset.
                            for (int i = 0; i < numberofchildren; i++)
                            {
                                PolylineVertex3d v3d = trans.GetObject(vertextsp[i], OpenMode.ForRead) as PolylineVertex3d;
                                Point3d p3d = v3d.Position;
                                var p2d = new Point2d(p3d.X, p3d.Y);
                                convertedPts.Add(p2d);
                            }

                            // The temporary 2D polyline has one straight, zero-width segment per
                            // original vertex pair. It is never added to the database and is used
                            // only to compute the offsets.
                            var pline = new Polyline();
                            pline.SetDatabaseDefaults();

                            for (int i = 0; i < numberofchildren; i++)
                            {
                                pline.AddVertexAt(i, convertedPts[i], 0, 0, 0);
                            }

                            // The sign of the offset chooses the side. GetOffsetCurves can return
                            // more than one curve, and each one is rebuilt below.
                            DBObjectCollection curves = pline.GetOffsetCurves(offset);


                            foreach (Entity entity in curves)
                            {
                                // Each returned entity is treated as a lightweight polyline, so
                                // its vertices can be read by index.
                                Polyline polyLine = entity as Polyline;
                                Point3dCollection elevpoints = new Point3dCollection();


                                using (Polyline3d polyline3d = new Polyline3d())
                                {
                                    polyline3d.SetDatabaseDefaults();
                                    int vertexnum = polyLine.NumberOfVertices;

                                    // Offset vertices are paired with original vertices by index
                                    // to pick up their elevations. The offset curve's vertex count
                                    // must therefore not exceed the original count, or
                                    // vertextsp[i] runs past its end.
                                    for (int i = 0; i <= vertexnum - 1; i++)
                                    {
                                        PolylineVertex3d v3d = trans.GetObject(vertextsp[i], OpenMode.ForRead) as PolylineVertex3d;
                                        Point3d p3d = v3d.Position;
                                        Point3d newpoint = polyLine.GetPoint3dAt(i);
                                        double originalelev = p3d.Z;
                                        // The offset vertex keeps its plan position and takes the
                                        // matching original Z plus the delta.
                                        Point3d newpoint2 = new Point3d(newpoint.X, newpoint.Y, p3d.Z + z);

                                        elevpoints.Add(newpoint2);
                                    }

                                    // The polyline is appended before its vertices, because
                                    // AppendVertex needs the polyline to already belong to a
                                    // database.
                                    btr.AppendEntity(polyline3d);

                                    foreach (Point3d pt in elevpoints)
                                    {
                                        var vertex3d = new PolylineVertex3d(pt);
                                        polyline3d.AppendVertex(vertex3d);
                                    }
                                }
                            }
                        }
                    }
                }

                // Committing keeps every rebuilt 3D polyline added to model space.
                trans.Commit();
            }
        }
    }
}
