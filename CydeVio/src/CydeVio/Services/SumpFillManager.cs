/*
 * Outlines and hatches the sump of each structure shown in a picked profile view.
 * GetProfileViewParts collects the pipes and structures the view lists, then ManagePoints walks
 * both ends of each pipe and calls FindPipeConnectionPoint, which turns invert positions into view
 * drawing coordinates and, on a structure's first visit, adds lowest-pipe and floor corners
 * through FindLowestPipePt and strBoundryPt. All of them write into the shared strPtDict, keyed by
 * structure name, and drawPolygon turns each entry into a closed polyline with a solid hatch. The
 * nested transactions persist their entities only when the outermost one in GetProfileViewParts
 * commits.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using CydeVio.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Document = Autodesk.AutoCAD.ApplicationServices.Document;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Structure = Autodesk.Civil.DatabaseServices.Structure;
using Transaction = Autodesk.AutoCAD.DatabaseServices.Transaction;

namespace CydeVio.Services
{
    public class SumpFillManager
    {
        /// <summary>
        /// The document, database and editor come from whichever drawing is active when the
        /// instance is constructed, so later calls act on that drawing even if another becomes
        /// active.
        /// </summary>
        Document doc = Application.DocumentManager.MdiActiveDocument;
        Database db = Application.DocumentManager.MdiActiveDocument.Database;
        Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
        List<Point3d> ptList = new List<Point3d>();
        /// <summary>
        /// Pipes and structures resolved from the picked view's overrides; ManagePoints uses only
        /// pipe ends whose structure is in visibleStructures, and FindLowestPipePt reacts only to a
        /// lowest pipe that is not in visiblePipes.
        /// </summary>
        List<Pipe> visiblePipes = new List<Pipe>();
        List<Structure> visibleStructures = new List<Structure>();
        /// <summary>
        /// Structures whose lowest-pipe and floor points were already added, so that work runs once
        /// per structure although every connected pipe end reaches FindPipeConnectionPoint.
        /// </summary>
        List<Structure> completedStructures = new List<Structure>();
        /// <summary>
        /// Outline vertices per structure name, in profile view drawing coordinates with Z set to
        /// 0; every method that adds points skips a point already in the list.
        /// </summary>
        Dictionary<string, List<Point3d>> strPtDict = new Dictionary<string, List<Point3d>>();
        public void GetProfileViewParts()
        {
            // Start a transaction
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                // Select the profile view entity
                PromptEntityOptions opts = new PromptEntityOptions("\nSelect a ProfileView: ");
                // The AutoCAD API requires the reject message to be set before AddAllowedClass is
                // called; passing true admits ProfileView itself and not classes derived from it.
                opts.SetRejectMessage("\nOnly Profile Views are allowed.");
                opts.AddAllowedClass(typeof(ProfileView), true);

                PromptEntityResult res = ed.GetEntity(opts);

                if (res.Status == PromptStatus.OK)
                {
                    ProfileView profileView = tr.GetObject(res.ObjectId, OpenMode.ForRead) as ProfileView;
                    Alignment alignment = tr.GetObject(profileView.AlignmentId, OpenMode.ForRead) as Alignment;
                    // Process pipes and structures in the profile view
                    if (profileView != null)
                    {
                        // Each pipe override refers to a pipe displayed in the view; the part is
                        // resolved to the drawing's Pipe by its name through
                        // Functions.GetPipeByName, and a null result is skipped.
                        for (int i = 0; i < profileView.PipeOverrides.Count; i++)
                        {
                            ProfileViewPart pvPart = tr.GetObject(profileView.PipeOverrides[i].PipeId, OpenMode.ForRead) as ProfileViewPart;
                            // Use the pipeName to find the corresponding Pipe object in the document
                            if (pvPart != null)
                            {
                                string pipeName = pvPart.Name;
                                Pipe matchedPipe = Functions.GetPipeByName(pipeName);
                                if (matchedPipe != null)
                                {
                                    visiblePipes.Add(matchedPipe);
                                }
                            }
                        }
                        // Structures are resolved the same way, and only those found are added to
                        // visibleStructures.
                        for (int i = 0; i < profileView.StructureOverrides.Count; i++)
                        {
                            ProfileViewPart str = tr.GetObject(profileView.StructureOverrides[i].StructId, OpenMode.ForRead) as ProfileViewPart;
                            // Use the Name to find the corresponding Structure object in the document
                            if (str != null)
                            {
                                string structureName = str.Name;
                                Structure matchedStructure = Functions.GetStructureByName(structureName);
                                if (matchedStructure != null)
                                {
                                    visibleStructures.Add(matchedStructure);
                                }
                            }
                        }
                    }
                    ManagePoints(visiblePipes, visibleStructures, profileView, alignment);
                    ptList = Functions.OrderPoints(ptList);
                }
                // ManagePoints and drawPolygon open nested transactions, so the polyline and hatch
                // entities they create become permanent only when this outer commit runs.
                tr.Commit();
            }
        }
        private void ManagePoints(List<Pipe> pipeList, List<Structure> strList, ProfileView profileView, Alignment alignment)
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                int pipeCount = 0;
                bool isFirstLast = false;
                foreach (Pipe pipeObj in pipeList)
                {
                    // pipeCount counts processed pipe ends, so with n pipes whose ends all reach
                    // listed structures the ends are numbered 0 to 2n-1. With 3 pipes: pipe 1
                    // start is 0 and flagged, pipe 1 end is 1 and not flagged, pipe 2 gives 2 and
                    // 3, pipe 3 start is 4, equal to 2n-2, and flagged, pipe 3 end is 5, equal to
                    // 2n-1, and flagged. Each skipped end shifts the later numbers down by one.
                    if (pipeCount == 0 || pipeCount == pipeList.Count * 2-2)
                    {
                        isFirstLast = true;
                    }
                    else
                    {
                        isFirstLast = false;
                    }
                    // Only ends attached to an existing structure that the view also lists are
                    // processed, and only those ends advance pipeCount.
                    if (pipeObj.StartStructureId != ObjectId.Null && !pipeObj.StartStructureId.IsErased)
                    {
                        Structure str = tr.GetObject(pipeObj.StartStructureId, OpenMode.ForRead) as Structure;
                        if (str != null && strList.Contains(str))
                        {
                            Point3d pt = pipeObj.StartPoint;
                            FindPipeConnectionPoint(profileView, alignment, pipeObj, str, pt, false, isFirstLast);
                            pipeCount++;
                        }
                    }
                    if (pipeCount == 0 || pipeCount == pipeList.Count * 2 - 1)
                    {
                        isFirstLast = true;
                    }
                    else
                    {
                        isFirstLast = false;
                    }
                    if (pipeObj.EndStructureId != ObjectId.Null && !pipeObj.EndStructureId.IsErased)
                    {
                        Structure str = tr.GetObject(pipeObj.EndStructureId, OpenMode.ForRead) as Structure;
                        if (str != null && strList.Contains(str))
                        {
                            Point3d pt = pipeObj.EndPoint;
                            FindPipeConnectionPoint(profileView, alignment, pipeObj, str, pt, true, isFirstLast);
                            pipeCount++;
                        }
                    }
                }
                // Runs after every pipe end has been processed, so each structure's point list is
                // complete; it draws one polyline and one hatch per strPtDict entry.
                drawPolygon();
                tr.Commit();
            }
        }
        private void FindPipeConnectionPoint(ProfileView profileView, Alignment alignment, Pipe pipeObj, Structure str, Point3d pt, bool isEnd, bool isFirstLast)
        {
            ptList.Clear();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                double startStation = 0;
                double endStation = 0;
                double offsetValue = 0;
                double allowedTolerance = 0.01;
                // The stations of both pipe ends set the direction: startStationIsWalker is true
                // when the pipe runs against increasing stationing, for example with the start at
                // station 150 and the end at 100.
                alignment.StationOffset(pipeObj.StartPoint.X, pipeObj.StartPoint.Y, allowedTolerance, ref startStation, ref offsetValue);
                alignment.StationOffset(pipeObj.EndPoint.X, pipeObj.EndPoint.Y, allowedTolerance, ref endStation, ref offsetValue);
                bool startStationIsWalker;
                if (startStation > endStation)
                {
                    startStationIsWalker = true;
                }
                else
                {
                    startStationIsWalker = false;
                }
                double pipeStation = 0;
                double pipeOffset = 0;
                alignment.StationOffset(pt.X, pt.Y, allowedTolerance, ref pipeStation, ref pipeOffset);
                // Invert elevation at this end is pt's Z less half the inner height; for example,
                // Z 101.0 with inner height 0.6 gives 100.7.
                double pipeElevation = pt.Z - (pipeObj.InnerHeight / 2);
                double strPipeSize = str.DiameterOrWidth;
                // Outside the view's station range nothing is added for this end, but the
                // first-visit work further down still runs.
                if (IsWithinProfileViewRange(profileView, pipeStation))
                {
                    // Moves the station half the structure's diameter or width from pt toward the
                    // pipe's other end. Example: a start connection at 100 on a pipe ending at 150
                    // with DiameterOrWidth 1.2 gives 100 + 0.6 = 100.6.
                    pipeStation += isEnd ? (startStationIsWalker ? strPipeSize / 2 : -strPipeSize / 2) : (startStationIsWalker ? -strPipeSize / 2 : strPipeSize / 2);
                    double outX1 = 0;
                    double outY1 = 0;
                    profileView.FindXYAtStationAndElevation(pipeStation, pipeElevation, ref outX1, ref outY1);
                    Point3d newPt = new Point3d(outX1, outY1, 0);
                    // A point joins an existing list only if it is new and the list holds at most
                    // 4 points, so this path can bring a list to 5; when the name has no entry
                    // yet, a list is started with this point.
                    if (strPtDict.ContainsKey(str.Name) && !strPtDict[str.Name].Contains(newPt) && strPtDict[str.Name].Count <= 4)
                    {
                        strPtDict[str.Name].Add(newPt);
                    }
                    else if (!strPtDict.ContainsKey(str.Name))
                    {
                        strPtDict[str.Name] = new List<Point3d> { newPt };
                    }
                    // For flagged ends a second point is placed one full structure size back from
                    // the shifted station, which is half a size beyond pt on the side away from
                    // the pipe; in the example above, 100.6 - 1.2 = 99.4.
                    if (isFirstLast)
                    {
                        double added = pipeStation;
                        added += isEnd ? (startStationIsWalker ? -strPipeSize : strPipeSize) : (startStationIsWalker ? strPipeSize : -strPipeSize);
                        profileView.FindXYAtStationAndElevation(added, pipeElevation, ref outX1, ref outY1);
                        Point3d newPt1 = new Point3d(outX1, outY1, 0);
                        if (strPtDict.ContainsKey(str.Name) && strPtDict[str.Name].Count <= 4)
                        {
                            if (!strPtDict[str.Name].Contains(newPt1))
                            {
                                strPtDict[str.Name].Add(newPt1);
                            }
                        }
                    }
                }
                // Runs on the first pipe end that reaches this structure, after that end's points
                // were added; FindLowestPipePt may then clear them.
                if (!completedStructures.Contains(str))
                {
                    // Only structures with more than two connected pipes are checked for a lower
                    // pipe that the view does not list.
                    if (str.ConnectedPipesCount > 2)
                    {
                        FindLowestPipePt(profileView, alignment, str, pipeObj);
                    }
                    strBoundryPt(profileView, alignment, str);
                    completedStructures.Add(str);
                }
                tr.Commit();
            }
        }
        private bool IsWithinProfileViewRange(ProfileView profileView, double station)
        {
            return station >= profileView.StationStart && station <= profileView.StationEnd;
        }
        /// <summary>
        /// Finds the connected pipe with the lowest invert at this structure and, when that pipe is
        /// not in visiblePipes, rebuilds the structure's points around it.
        /// </summary>
        private void FindLowestPipePt(ProfileView profileView, Alignment alignment, Structure str, Pipe pipeObj)
        {
            double station = 0;
            double offset = 0;
            double allowedTolerance = 0.01;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                double lowestPt = double.MaxValue;
                double pipeSize = 0;
                Point3d pt = default(Point3d);
                Pipe pipe = null;
                bool isInvertStart = false;
                for (int i = 0; i < str.ConnectedPipesCount; i++)
                {
                    Pipe connectedPipeId = tr.GetObject(str.get_ConnectedPipe(i), OpenMode.ForRead) as Pipe;
                    // The invert is taken at the end touching this structure, from the start
                    // point's Z if the pipe starts here and from the end point's otherwise, less
                    // half the inner diameter or width; only a strictly lower value replaces the
                    // current one, so on a tie the pipe read first is kept.
                    if (connectedPipeId.StartStructureId == str.ObjectId)
                    {
                        pipeSize = connectedPipeId.StartPoint.Z - (connectedPipeId.InnerDiameterOrWidth * .5);
                        if (pipeSize < lowestPt)
                        {
                            lowestPt = pipeSize;
                            pipe = connectedPipeId;
                            pt = connectedPipeId.StartPoint;
                        }
                    }
                    else
                    {
                        pipeSize = connectedPipeId.EndPoint.Z - (connectedPipeId.InnerDiameterOrWidth * .5);
                        if (pipeSize < lowestPt)
                        {
                            lowestPt = pipeSize;
                            pipe = connectedPipeId;
                            pt = connectedPipeId.EndPoint;
                            isInvertStart = true;
                        }
                    }
                }
                // If the lowest pipe differs from the pipe being processed, the points already
                // collected for this structure are discarded before the lowest pipe's points are
                // added.
                if (pipe != null && !visiblePipes.Contains(pipe))
                {
                    if (!strPtDict.ContainsKey(str.Name))
                    {
                        strPtDict[str.Name] = new List<Point3d>();
                    }
                    if (pipe != pipeObj)
                    {
                        strPtDict[str.Name].Clear();
                    }
                    alignment.StationOffset(pt.X, pt.Y, allowedTolerance, ref station, ref offset);
                    if (IsWithinProfileViewRange(profileView, station))
                    {

                        double outX1 = 0;
                        double outY1 = 0;
                        profileView.FindXYAtStationAndElevation(station, lowestPt, ref outX1, ref outY1);
                        Point3d newPt = new Point3d(outX1, outY1, 0);
                        // The two side points, half the structure's diameter or width to either
                        // side of the lowest pipe's station, are added only when the centre point
                        // was new; station 200 and width 1.5 give 199.25 and 200.75, all at the
                        // lowest invert elevation.
                        if (!strPtDict[str.Name].Contains(newPt))
                        {
                            strPtDict[str.Name].Add(newPt);
                            profileView.FindXYAtStationAndElevation(station - str.DiameterOrWidth/2, lowestPt, ref outX1, ref outY1);
                            newPt = new Point3d(outX1, outY1, 0);
                            if (!strPtDict[str.Name].Contains(newPt))
                            {
                                strPtDict[str.Name].Add(newPt);
                            }
                            profileView.FindXYAtStationAndElevation(station + str.DiameterOrWidth / 2, lowestPt, ref outX1, ref outY1);
                            newPt = new Point3d(outX1, outY1, 0);
                            if (!strPtDict[str.Name].Contains(newPt))
                            {
                                strPtDict[str.Name].Add(newPt);
                            }
                        }
                    }
                }
                tr.Commit();
            }
        }
        /// <summary>
        /// Adds the two bottom corners of the outline, half the structure's diameter or width to
        /// either side of its start point's station, at the sump elevation less the floor
        /// thickness.
        /// </summary>
        private void strBoundryPt(ProfileView profileView, Alignment alignment, Structure str)
        {
            double strStation = 0;
            double offset = 0;
            double allowedTolerance = 0.01;
            double outX1 = 0;
            double outY1 = 0;
            double floorThickness = 0;

            alignment.StationOffset(str.StartPoint.X, str.StartPoint.Y, allowedTolerance, ref strStation, ref offset);
            double sumpElevation = 0;
            // If reading FloorThickness throws any exception, the structure's height is subtracted
            // instead.
            try
            {
                sumpElevation = str.SumpElevation - str.FloorThickness;
            }
            catch
            {
                sumpElevation = str.SumpElevation - str.Height;
            }
            // floorThickness holds a station here. Example: station 200, width 1.2, SumpElevation
            // 95.0 and FloorThickness 0.2 give corners at stations 199.4 and 200.6, both at
            // elevation 94.8.
            floorThickness = strStation - str.DiameterOrWidth / 2;
            profileView.FindXYAtStationAndElevation(floorThickness, sumpElevation, ref outX1, ref outY1);
            Point3d newPt = new Point3d(outX1, outY1, 0);
            if (!strPtDict.ContainsKey(str.Name))
            {
                strPtDict[str.Name] = new List<Point3d>();
            }
            if (!strPtDict[str.Name].Contains(newPt))
            {
                strPtDict[str.Name].Add(newPt);
            }
            floorThickness = strStation + str.DiameterOrWidth / 2;
            profileView.FindXYAtStationAndElevation(floorThickness, sumpElevation, ref outX1, ref outY1);
            newPt = new Point3d(outX1, outY1, 0);
            if (!strPtDict[str.Name].Contains(newPt))
            {
                strPtDict[str.Name].Add(newPt);
            }
        }

        /// <summary>
        /// Writes one closed polyline and one yellow solid hatch to model space for each
        /// structure's point list, all in a single transaction.
        /// </summary>
        private void drawPolygon()
        {
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Open the Block table for read
                BlockTable blockTable = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;

                // Open the Block table record Model space for write
                BlockTableRecord blockTableRecord = tr.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                foreach (var kvp in strPtDict)
                {
                    Polyline polyline = new Polyline();
                    // For two or more points, OrderPoints returns a new angle-sorted list that
                    // already repeats its first point at the end, so kvp.Value itself is not
                    // changed.
                    List<Point3d> points = OrderPoints(kvp.Value);
                    if (points.Count > 1 && !points[0].Equals(points[points.Count - 1]))
                    {
                        points.Add(points[0]);
                    }
                        for (int i = 0; i < points.Count; i++)
                        {
                            polyline.AddVertexAt(i, new Point2d(points[i].X, points[i].Y), 0, 0, 0);
                        }
                    polyline.Closed = true;
                    // Add the new Polyline to the database
                    blockTableRecord.AppendEntity(polyline);
                    // AppendLoop below takes ObjectIds, and the polyline has one only after it is
                    // appended, so the polyline is added to the database before the hatch is
                    // built.
                    tr.AddNewlyCreatedDBObject(polyline, true);

                    // Create a new hatch object
                    Hatch hatch = new Hatch();
                    hatch.SetDatabaseDefaults();

                    // Create a new ObjectIdCollection
                    ObjectIdCollection collection = new ObjectIdCollection();
                    collection.Add(polyline.ObjectId);

                    hatch.AppendLoop(HatchLoopTypes.Default, collection);
                    // The predefined Solid pattern gives a full fill, and EvaluateHatch computes
                    // that fill from the loop before the hatch is appended.
                    hatch.SetHatchPattern(HatchPatternType.PreDefined, "Solid");

                    // Set the hatch object color to yellow
                    hatch.ColorIndex = 2;

                    hatch.EvaluateHatch(true);

                    // Add the hatch object to the database
                    blockTableRecord.AppendEntity(hatch);

                    tr.AddNewlyCreatedDBObject(hatch, true);
                }
                tr.Commit();
            }
        }
        /// <summary>
        /// Orders points counterclockwise by their angle around the centroid. Example: (0,0),
        /// (2,0), (2,2) and (0,2) have centroid (1,1) and angles -135, -45, 45 and 135 degrees, so
        /// they stay in that order and (0,0) is appended again at the end.
        /// </summary>
        public static List<Point3d> OrderPoints(List<Point3d> points)
        {
            // With fewer than two points the same list instance comes back, unsorted.
            if (points.Count < 2)
                return points;

            // Calculate the centroid of the points
            double centroidX = points.Average(p => p.X);
            double centroidY = points.Average(p => p.Y);

            // Sort points based on their polar angles around the centroid
            var orderedByPolarAngle = points
                .OrderBy(p => Math.Atan2(p.Y - centroidY, p.X - centroidX))
                .ToList();

            // Ensure the first point is connected to the last point
            if (!orderedByPolarAngle[0].Equals(orderedByPolarAngle[orderedByPolarAngle.Count - 1]))
            {
                // The last point is the start of the list repeated, so consumers receive a ring
                // that ends where it begins.
                orderedByPolarAngle.Add(orderedByPolarAngle[0]);
            }

            return orderedByPolarAngle;
        }
    }
}
