/*
 * Four Civil 3D commands that create COGO points from drawing data. The first places points at a
 * fixed station increment along an alignment between two picked COGO points, with elevations
 * interpolated linearly between theirs. The second reads the elevation from numeric single-line
 * text. The third takes point entities and uses their own Z. The fourth finds where a grade line
 * from each of two COGO points meets the other and places one point there. Each command reads its
 * defaults from GetPointSettings, works inside one transaction, and passes every new point to
 * AddCOGOPt as a location, description, elevation and a fourth string. A description typed at a
 * prompt becomes the default for the next point in the same run.
 */
using System;
using System.Text;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Prompts in turn for an alignment, a start COGO point, an end COGO point and a station
        /// increment. Both COGO points are projected onto the alignment to get their stations.
        /// Points are then placed at each whole increment beyond the lower station, up to the
        /// higher one. Every placed point asks for a description first. Declining any of the first
        /// four prompts skips to the commit and adds nothing.
        /// </summary>
        [CommandMethod("AddStatCOGOPtsAlignment")]

        public static void AddStatCOGOPtsAlignment()
        {
            //get active document and database
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database acDb = doc.Database;
            Editor ed = doc.Editor;

            // Index 0 of the settings array is passed as AddCOGOPt's last argument, and index 1 is
            // the first default description shown at the prompt.
            string[] PointInfo = GetPointSettings();

            string strDeftblP = PointInfo[0];
            string strDefDescP = PointInfo[1];


            //start transaction
            using (Transaction acTrans = acDb.TransactionManager.StartTransaction())
            {
                PromptEntityOptions pEntOpts = new PromptEntityOptions("\nSelect an alignment:");
                PromptEntityResult pEntRes;
                pEntRes = ed.GetEntity(pEntOpts);
                if (pEntRes.Status == PromptStatus.OK)
                {
                    // A direct cast, so picking an entity that is not an alignment throws
                    // InvalidCastException and the command leaves the using block without reaching
                    // Commit.
                    Alignment currentAlignment = (Alignment)acTrans.GetObject(pEntRes.ObjectId, OpenMode.ForRead);

                    //select start cogo point
                    PromptEntityOptions startEntOpts = new PromptEntityOptions("\nSelect a start COGO point:");
                    PromptEntityResult startCogoPointResult;
                    startCogoPointResult = ed.GetEntity(startEntOpts);
                    if (startCogoPointResult.Status == PromptStatus.OK)
                    {
                        // Same cast rule as the alignment: only a CogoPoint can be picked here
                        // without an exception.
                        CogoPoint startCOGOPoint = (CogoPoint)acTrans.GetObject(startCogoPointResult.ObjectId, OpenMode.ForRead);
                        
                        Point3d startCOGOPointLoc = startCOGOPoint.Location;
                        // The elevations used for interpolation come from the COGO points'
                        // Elevation property, not from any alignment or profile data.
                        double startCOGOPointElev = startCOGOPoint.Elevation;
                        // Station of the start point as a distance along the alignment, measured at
                        // the point's closest position on it.
                        double startStationAlignment = currentAlignment.GetDistAtPoint(currentAlignment.GetClosestPointTo(startCOGOPointLoc, false));


                        //select end cogo point
                        PromptEntityOptions endEntOpts = new PromptEntityOptions("\nSelect an end COGO point:");
                        PromptEntityResult endCogoPointResult;
                        endCogoPointResult = ed.GetEntity(endEntOpts);
                        if (endCogoPointResult.Status == PromptStatus.OK)
                        {
                            CogoPoint endCOGOPoint = (CogoPoint)acTrans.GetObject(endCogoPointResult.ObjectId, OpenMode.ForRead);
                            Point3d endCOGOPointLoc = endCOGOPoint.Location;
                            double endCOGOPointElev = endCOGOPoint.Elevation;
                            // Projected the same way as the start point, with extend set to false,
                            // so a point beyond either end of the alignment maps onto the nearest
                            // part of the alignment itself.
                            double endStationAlignment = currentAlignment.GetDistAtPoint(currentAlignment.GetClosestPointTo(endCOGOPointLoc, false));

                            //select stations
                            PromptDoubleOptions stationOpts = new PromptDoubleOptions("\nStation increment:");
                            // Zero is refused at the prompt. A negative increment is still
                            // accepted, gives a negative count below, and so makes the loop add
                            // nothing.
                            stationOpts.AllowZero = false;
                            PromptDoubleResult stationResult;
                            stationResult = ed.GetDouble(stationOpts);

                            if (stationResult.Status == PromptStatus.OK)
                            {
                                // When both stations are equal, neither branch below runs and no
                                // point is added.
                                double stationInc = stationResult.Value;

                                

                                //if the station of starting point is smaller than the station of the end point
                                if (endStationAlignment > startStationAlignment)
                                {

                                    // Slope is elevation change per unit of station. For example,
                                    // a start at station 100 with elevation 100.00 and an end at
                                    // station 200 with elevation 102.00 gives a distance of 100
                                    // and a slope of 0.02.
                                    double distStationAlignment = endStationAlignment - startStationAlignment;
                                    double slope = (endCOGOPointElev - startCOGOPointElev) / distStationAlignment;
                                    // The count is left fractional and compared against the int
                                    // counter, so the last point falls on the highest whole
                                    // increment that fits. A distance of 100 with increment 25
                                    // gives 4 points at 25, 50, 75 and 100, so the end point's
                                    // station is included and the start's is not. A distance of 90
                                    // gives 3.6, and therefore points at 25, 50 and 75.
                                    double numPoints = distStationAlignment / stationInc;

                                    for (int i = 1; i <= numPoints; i++)
                                    {
                                        double PointInc = stationInc * i;

                                        // The offset is added to the start point's station because
                                        // GetPointAtDist measures from the beginning of the
                                        // alignment.
                                        double totalStation = PointInc + startStationAlignment;

                                        // The XY position comes from the alignment at that
                                        // distance; the elevation is supplied separately to
                                        // AddCOGOPt.
                                        Point3d incPoint = currentAlignment.GetPointAtDist(totalStation);

                                        // Linear interpolation from the start point. In the
                                        // example above, increment 1 (offset 25) gives 100.00 +
                                        // 0.02 × 25 = 100.50.
                                        double elevationCalc = slope * PointInc + startCOGOPointElev;
                                        // Rounded to two decimals with Math.Round's default
                                        // midpoint rule, so 100.4567 becomes 100.46.
                                        double elevation = System.Math.Round(elevationCalc, 2);


                                        // The prompt shows the current default description in
                                        // angle brackets, so an empty reply accepts it.
                                        PromptStringOptions pStrOptsD = new PromptStringOptions("\nDESC<" + strDefDescP + ">: ");
                                        PromptResult pStrResD = ed.GetString(pStrOptsD);
                                        // Cancelling stops placing further points. Points already
                                        // added stay, and the transaction is still committed
                                        // below.
                                        if (pStrResD.Status != PromptStatus.OK) break;

                                        // A non-empty reply replaces the default, so it is offered
                                        // again for every following point in this run.
                                        if (pStrResD.StringResult != string.Empty)
                                        {
                                            strDefDescP = pStrResD.StringResult;
                                            AddCOGOPt(incPoint, strDefDescP, elevation, strDeftblP);
                                            acDb.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pStrResD.StringResult == string.Empty)
                                        {
                                            
                                            
                                            AddCOGOPt(incPoint, strDefDescP, elevation, strDeftblP);
                                            acDb.TransactionManager.QueueForGraphicsFlush();
                                            
                                        }
                                    }
                                }

                                //if the station the end point is smallers than the station of the start point
                                else if (startStationAlignment > endStationAlignment)
                                {

                                    // Here the end point has the lower station, so stepping starts
                                    // from the end point's station and still runs toward
                                    // increasing station. The start point's station is reached on
                                    // the last step when the distance is an exact multiple of the
                                    // increment.
                                    double distStationAlignment = startStationAlignment - endStationAlignment;
                                    // Slope is still end elevation minus start elevation over the
                                    // positive distance, so it is negative when the start point is
                                    // higher.
                                    double slope = (endCOGOPointElev - startCOGOPointElev) / distStationAlignment;
                                    double numPoints = distStationAlignment / stationInc;
                                    for (int i = 1; i <= numPoints; i++)
                                    {
                                        double PointInc = stationInc * i;

                                        double totalStation = PointInc + endStationAlignment;

                                        Point3d incPoint = currentAlignment.GetPointAtDist(totalStation);

                                        // Elevation is counted back from the end point. For
                                        // example, a start at station 200 with elevation 102.00
                                        // and an end at station 100 with elevation 100.00 give a
                                        // slope of -0.02. Offset 25, at station 125, then gives
                                        // 100.00 + 0.02 × 25 = 100.50.
                                        double elevation = endCOGOPointElev - slope * PointInc;

                                        PromptStringOptions pStrOptsD = new PromptStringOptions("\nDESC<" + strDefDescP + ">: ");
                                        PromptResult pStrResD = ed.GetString(pStrOptsD);
                                        // Same as the other branch: cancelling ends the loop and
                                        // keeps the points already placed.
                                        if (pStrResD.Status != PromptStatus.OK) break;

                                        if (pStrResD.StringResult != string.Empty)
                                        {
                                            strDefDescP = pStrResD.StringResult;
                                            AddCOGOPt(incPoint, strDefDescP, elevation, strDeftblP);
                                            acDb.TransactionManager.QueueForGraphicsFlush();
                                        }
                                        else if (pStrResD.StringResult == string.Empty)
                                        {
                                            
                                            
                                            AddCOGOPt(incPoint, strDefDescP, elevation, strDeftblP);
                                            acDb.TransactionManager.QueueForGraphicsFlush();
                                            
                                        }

                                    }

                                }
                            }

                        }
                    }
                }

                // Reached on every path except an exception, including when any prompt was
                // declined.
                acTrans.Commit();
            }


        }


        /// <summary>
        /// Builds COGO points from single-line text whose whole string is a number, which is used
        /// as the elevation. For each text, the user chooses whether the point goes at the text's
        /// insertion point or its alignment point, and then gives a description.
        /// </summary>
        [CommandMethod("Text2COGOPoint")]
        public static void Text2COGOPoint()
        {
            //get active document and database
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database acDb = doc.Database;
            Editor ed = doc.Editor;

            string[] PointInfo = GetPointSettings();

            // In this command strDeftblP holds the description default, taken from settings index
            // 1. strDefDescP holds the placement choice, starting at I.
            string strDeftblP = PointInfo[1];
            string strDefDescP = "I";




            //start transaction
            using (Transaction acTrans = acDb.TransactionManager.StartTransaction())
            {
                PromptSelectionResult selectionText;
                //prompt user to select text values to use as point

                TypedValue[] valueText = new TypedValue[]
                {
                new TypedValue(((int)DxfCode.Start), "TEXT")
                };

                // DxfCode.Start with TEXT selects only single-line text entities, so the DBText
                // cast in the loop holds; multiline text cannot be selected.
                SelectionFilter filterText = new SelectionFilter(valueText);

                selectionText = ed.GetSelection(filterText);

                // A cancelled or empty selection goes to the else branch, which reports zero
                // objects.
                if (selectionText.Status == PromptStatus.OK)
                {
                    SelectionSet currentText = selectionText.Value;

                    Application.ShowAlertDialog("Number of objects selected: " + currentText.Count.ToString());

                    foreach (ObjectId id in currentText.GetObjectIds())
                    {
                        DBText currenttxt = (DBText)acTrans.GetObject(id, OpenMode.ForRead);
                        string currLayer = currenttxt.Layer;
                        // Each text gets a name derived from its own layer. For example, a text on
                        // layer SPOTS gives SPOTS-Block, which is passed to CreateLayer and then
                        // as AddCOGOPt's last argument for that text's point.
                        string strDeftbl = currLayer + "-Block";

                        CreateLayer(strDeftbl);


                        string elev = currenttxt.TextString;
                        // The whole text string has to parse as a number in the current culture;
                        // text such as "EL 12.5" is reported and skipped.
                        double elevD;
                        // The whole text string has to parse as a number in the current culture;
                        // text such as EL 12.5 is reported and skipped.
                        if (!double.TryParse(elev, out elevD))
                        {
                            ed.WriteMessage("\nText is not a number: " + elev);
                            continue;
                        }

                        // Asked once per text, with the previous choice as the default, so a run
                        // over many texts can keep pressing Enter.
                        PromptStringOptions pStrOptsD = new PromptStringOptions(
                            "\nSelect I to insert point at insertion point or A to insert point at attachment point<" + strDefDescP + ">:");
                        PromptResult pStrResD = ed.GetString(pStrOptsD);

                        // A declined choice prompt adds nothing for this text and moves on to the
                        // next one.
                        if (pStrResD.Status == PromptStatus.OK)
                        {

                            if (pStrResD.StringResult != string.Empty)
                            {
                                // Upper-casing lets a or i be typed. The value becomes the default
                                // even when it is neither letter.
                                strDefDescP = pStrResD.StringResult.ToUpper();

                                if (strDefDescP == "I")
                                {

                                    //write text value to COGO Point in current layer with block


                                    Point3d txtInsPnt = currenttxt.Position;

                                    double x = txtInsPnt.X;
                                    double y = txtInsPnt.Y;

                                    PromptStringOptions pStrOptsD1 = new PromptStringOptions("\nDESC<" + strDeftblP + ">:");
                                    PromptResult pStrResD1 = ed.GetString(pStrOptsD1);
                                    // Cancelling the description skips only this text; later texts
                                    // are still processed.
                                    if (pStrResD1.Status != PromptStatus.OK) continue;

                                    if (pStrResD1.StringResult != string.Empty)
                                    {
                                        // Here a typed description replaces the description
                                        // default for all later texts, not just this one.
                                        strDeftblP = pStrResD1.StringResult;
                                        // The elevation passed is the parsed text value, not the Z
                                        // of the text's position.
                                        AddCOGOPt(txtInsPnt, strDeftblP, elevD, strDeftbl);
                                        acDb.TransactionManager.QueueForGraphicsFlush();
                                    }
                                    else if (pStrResD1.StringResult == string.Empty)
                                    {
                                        
                                        AddCOGOPt(txtInsPnt, strDeftblP, elevD, strDeftbl);
                                        acDb.TransactionManager.QueueForGraphicsFlush();
                                        
                                    }
                                }
                                else if (strDefDescP == "A")
                                {

                                    //write text value to COGO Point in current layer with block

                                    Point3d txtInsPnt = currenttxt.IsDefaultAlignment ? currenttxt.Position : currenttxt.AlignmentPoint;

                                    double x = txtInsPnt.X;
                                    double y = txtInsPnt.Y;

                                    PromptStringOptions pStrOptsD1 = new PromptStringOptions("\nDESC<" + strDeftblP + ">:");
                                    PromptResult pStrResD1 = ed.GetString(pStrOptsD1);
                                    if (pStrResD1.Status != PromptStatus.OK) continue;

                                    if (pStrResD1.StringResult != string.Empty)
                                    {
                                        strDeftblP = pStrResD1.StringResult;
                                        AddCOGOPt(txtInsPnt, strDeftblP, elevD, strDeftbl);
                                        acDb.TransactionManager.QueueForGraphicsFlush();
                                    }
                                    else if (pStrResD1.StringResult == string.Empty)
                                    {
                                        
                                        AddCOGOPt(txtInsPnt, strDeftblP, elevD, strDeftbl);
                                        acDb.TransactionManager.QueueForGraphicsFlush();
                                        
                                    }
                                }
                                else
                                {
                                    // No point is added for this text. The invalid letter stays as
                                    // the default, so an empty reply at the next text gives this
                                    // message again.
                                    ed.WriteMessage("Invalid option");
                                }

                            }
                            else if (pStrResD.StringResult == string.Empty)
                            {
                                // An empty reply reuses the previous choice, upper-cased so the
                                // comparisons below match.
                                strDefDescP = strDefDescP.ToUpper();

                                if (strDefDescP == "I")
                                {

                                    //write text value to COGO Point in current layer with block

                                    Point3d txtInsPnt = currenttxt.Position;

                                    double x = txtInsPnt.X;
                                    double y = txtInsPnt.Y;

                                    PromptStringOptions pStrOptsD1 = new PromptStringOptions("\nDESC<" + strDeftblP + ">:");
                                    PromptResult pStrResD1 = ed.GetString(pStrOptsD1);
                                    // As in the typed-choice branch, cancelling here skips only
                                    // the current text.
                                    if (pStrResD1.Status != PromptStatus.OK) continue;

                                    if (pStrResD1.StringResult != string.Empty)
                                    {
                                        strDeftblP = pStrResD1.StringResult;
                                        AddCOGOPt(txtInsPnt, strDeftblP, elevD, strDeftbl);
                                        acDb.TransactionManager.QueueForGraphicsFlush();
                                    }
                                    else if (pStrResD1.StringResult == string.Empty)
                                    {
                                        
                                        AddCOGOPt(txtInsPnt, strDeftblP, elevD, strDeftbl);
                                        acDb.TransactionManager.QueueForGraphicsFlush();
                                        
                                    }

                                }
                                else if (strDefDescP == "A")
                                {
                                    //write text value to COGO Point in current layer with block

                                    Point3d txtInsPnt = currenttxt.IsDefaultAlignment ? currenttxt.Position : currenttxt.AlignmentPoint;

                                    double x = txtInsPnt.X;
                                    double y = txtInsPnt.Y;

                                    PromptStringOptions pStrOptsD1 = new PromptStringOptions("\nDESC<" + strDeftblP + ">:");
                                    PromptResult pStrResD1 = ed.GetString(pStrOptsD1);
                                    // Cancelling here also only skips to the next text.
                                    if (pStrResD1.Status != PromptStatus.OK) continue;

                                    if (pStrResD1.StringResult != string.Empty)
                                    {
                                        strDeftblP = pStrResD1.StringResult;
                                        AddCOGOPt(txtInsPnt, strDeftblP, elevD, strDeftbl);
                                        acDb.TransactionManager.QueueForGraphicsFlush();
                                    }
                                    else if (pStrResD1.StringResult == string.Empty)
                                    {
                                        
                                        AddCOGOPt(txtInsPnt, strDeftblP, elevD, strDeftbl);
                                        acDb.TransactionManager.QueueForGraphicsFlush();
                                        
                                    }
                                }
                                else
                                {
                                    ed.WriteMessage("Invalid option");
                                }
                            }
                        }
                    }
                }
                else
                {
                    Application.ShowAlertDialog("Number of objects slected: 0");
                }
                // Committed after the loop whether every text produced a point or not.
                acTrans.Commit();
            }
        }


        /// <summary>
        /// Creates one COGO point per selected point entity. It uses the entity's own position and
        /// its Z as the elevation, and asks for a description each time.
        /// </summary>
        [CommandMethod("Node2COGOPoint")]

        public static void Node2COGOPoint()
        {
            //get active document and database
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database acDb = doc.Database;
            Editor ed = doc.Editor;

            string[] PointInfo = GetPointSettings();

            // Settings index 1 is the default description, as in the text command.
            string strDeftblP = PointInfo[1];

            //start transaction
            using (Transaction acTrans = acDb.TransactionManager.StartTransaction())
            {
                PromptSelectionResult selectionText;
                //prompt user to select points

                TypedValue[] valueText = new TypedValue[]
                {
                new TypedValue(((int)DxfCode.Start), "POINT")
                };

                // DxfCode.Start with POINT selects only point entities, which makes the DBPoint
                // cast below hold.
                SelectionFilter filterText = new SelectionFilter(valueText);

                selectionText = ed.GetSelection(filterText);

                if (selectionText.Status == PromptStatus.OK)
                {
                    SelectionSet currentText = selectionText.Value;

                    Application.ShowAlertDialog("Number of objects selected: " + currentText.Count.ToString());

                    foreach (ObjectId id in currentText.GetObjectIds())
                    {
                        DBPoint currentpnt = (DBPoint)acTrans.GetObject(id, OpenMode.ForRead);
                        string currLayer = currentpnt.Layer;
                        // As in the text command, the name derived from the entity's layer goes to
                        // CreateLayer and then as AddCOGOPt's last argument.
                        string strDeftbl = currLayer + "-Block";

                        CreateLayer(strDeftbl);

                        // Elevation is the Z of the entity's position, and the full 3D position is
                        // passed as the location.
                        double elevD = currentpnt.Position.Z;
                        Point3d pntLoc = currentpnt.Position;

                        PromptStringOptions pStrOptsD1 = new PromptStringOptions("\nDESC<" + strDeftblP + ">:");
                        PromptResult pStrResD1 = ed.GetString(pStrOptsD1);

                        // Cancelling ends the whole loop, so the remaining selected points get no
                        // COGO point; those already made are kept.
                        if (pStrResD1.Status != PromptStatus.OK)
                            break;

                        if (pStrResD1.StringResult != string.Empty)
                        {
                            // A typed description becomes the default shown for the following
                            // points.
                            strDeftblP = pStrResD1.StringResult;
                            AddCOGOPt(pntLoc, strDeftblP, elevD, strDeftbl);
                        }
                        else if (pStrResD1.StringResult == string.Empty)
                        {
                            AddCOGOPt(pntLoc, strDeftblP, elevD, strDeftbl);
                        }
                    }
                }
                else
                {
                    Application.ShowAlertDialog("Number of objects slected: 0");
                }
                // Reached after the loop, including after a cancelled description prompt.
                acTrans.Commit();
            }
        }

        /// <summary>
        /// Treats two picked COGO points as the ends of a section and works in a local profile.
        /// Station 0 is the first point, the second point sits at their plan distance, and
        /// elevations are the points' own. A grade in rises from the first point; a grade out is
        /// projected back from the second point. The point is placed where the two grade lines
        /// meet, in plan on the straight line between the points.
        /// </summary>
        [CommandMethod("AddCOGOPtHLLine")]

        public static void AddCOGOPtHLLine()
        {

            //get active document and database
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database acDb = doc.Database;




            // Index 0 is passed as AddCOGOPt's last argument, index 1 is the default description,
            // and indexes 2 and 3 are the default grade in and grade out, in percent.
            string[] PointInfo = GetPointSettings();

            //reset variables to match POINTS template
            string strDeftblP = PointInfo[0];
            string strDefDescP = PointInfo[1];
            string strGrade = PointInfo[2];
            string strGradeOut = PointInfo[3];


            //start transaction
            using (Transaction acTrans = acDb.TransactionManager.StartTransaction())
            {
                PromptEntityOptions startEntOpts = new PromptEntityOptions("\nSelect 1st COGO point: ");
                PromptEntityResult startPointResult;
                startPointResult = ed.GetEntity(startEntOpts);

                if (startPointResult.Status == PromptStatus.OK)
                {

                    CogoPoint startPoint = (CogoPoint)acTrans.GetObject(startPointResult.ObjectId, OpenMode.ForRead);

                    Point3d startPointLoc = startPoint.Location;
                    double startPointX = startPointLoc.X;
                    double startPointY = startPointLoc.Y;
                    // The first point is the origin of the local stationing, so every distance
                    // below is measured from it.
                    double startPointStation = 0.0;
                    double startPointElev = startPoint.Elevation;

                    PromptEntityOptions endEntOpts = new PromptEntityOptions("\nSelect 2nd COGO point: ");
                    PromptEntityResult endPointResult;
                    endPointResult = ed.GetEntity(endEntOpts);

                    if (endPointResult.Status == PromptStatus.OK)
                    {
                        CogoPoint endPoint = (CogoPoint)acTrans.GetObject(endPointResult.ObjectId, OpenMode.ForRead);
                        Point3d endPointLoc = endPoint.Location;
                        double endPointX = endPointLoc.X;
                        double endPointY = endPointLoc.Y;
                        // Plan distance between the two points, ignoring their Z values.
                        double endPointStation = new Point2d(startPointX, startPointY).GetDistanceTo(new Point2d(endPointX, endPointY));
                        double endPointElev = endPoint.Elevation;

                        // Plan direction from the first to the second point, in radians
                        // counter-clockwise from the X axis. It is used later to turn the
                        // intersection's station back into a drawing location.
                        double angle = new Point2d(startPointX,startPointY).GetVectorTo(new Point2d(endPointX,endPointY)).Angle;

                        



                        // A long run length. Each grade line is given to FindLineIntersection as a
                        // two-point segment, and this puts the far end well beyond the section so
                        // the lines can meet anywhere along it.
                        double nVar = 99999999.0;


                        

                        PromptStringOptions pStrGrade = new PromptStringOptions("\nGrade in<" + strGrade + "%>:");
                        PromptResult pStrResGrade = ed.GetString(pStrGrade);

                        // Declining the grade-in prompt skips straight to the commit without
                        // adding a point.
                        if (pStrResGrade.Status == PromptStatus.OK)
                        {


                            if (pStrResGrade.StringResult != string.Empty)
                            {
                                strGrade = pStrResGrade.StringResult;
                                // Grades are typed in percent; 2 means a rise of 0.02 per unit of
                                // distance. Non-numeric input ends the command.
                                double dGrade;
                                if (!double.TryParse(strGrade, out dGrade))
                                {
                                    ed.WriteMessage("\nGrade in must be a number.");
                                    // Returning here leaves the using block without Commit, so the
                                    // transaction is aborted on dispose. Only reads were made
                                    // through it.
                                    return;
                                }

                                

                                // Offered only after the grade in was accepted; its default is
                                // settings index 3 or the earlier typed value.
                                PromptStringOptions pStrGradeOut = new PromptStringOptions("\nGrade out<" + strGradeOut + "%>:");
                                PromptResult pStrResGradeOut = ed.GetString(pStrGradeOut);

                                if (pStrResGradeOut.Status == PromptStatus.OK)
                                {
                                    if (pStrResGradeOut.StringResult != string.Empty)
                                    {
                                        strGradeOut = pStrResGradeOut.StringResult;
                                        double dGradeOut;
                                        if (!double.TryParse(strGradeOut, out dGradeOut))
                                        {
                                            ed.WriteMessage("\nGrade out must be a number.");
                                            // Leaves without Commit in the same way as the
                                            // grade-in check.
                                            return;
                                        }

                                        // The first segment runs from (0, start elevation) forward
                                        // with elevation changing at dGrade percent per unit of
                                        // station. The second runs from (second point's station,
                                        // end elevation) backward, rising at dGradeOut percent per
                                        // unit moved back toward the first point. Its elevation
                                        // therefore falls at that rate as station increases. For
                                        // example, with both points at 100.00 and 20 apart, 2% in
                                        // and 2% out meet 10 units from the first point.
                                        double size = FindLineIntersection(startPointStation,startPointElev, startPointStation + nVar, startPointElev + nVar * (dGrade / 100), endPointStation, endPointElev, endPointStation - nVar, endPointElev + nVar * (dGradeOut /100) );


                                        // The result is used as the station of the meeting point
                                        // measured from the first point, with -1 treated as no
                                        // intersection.
                                        if (size != -1)
                                        {

                                            // Elevation taken on the grade-in line. In the example
                                            // above, 100.00 + 0.02 × 10 = 100.20, rounded to two
                                            // decimals on the next line.
                                            double elev = startPointElev + (dGrade / 100) * size;
                                            double elevRound = System.Math.Round(elev, 2);

                                            //calculate worldpoint of intersection on HLLine
                                            Point3d CenterLine = PolarPoints(startPointLoc, angle, size);


                                            // CenterLine is built by PolarPoints from the first
                                            // point's location, the plan angle and the station
                                            // size, and is where the new point is placed.
                                            PromptStringOptions pStrOptsD = new PromptStringOptions("\nDESC<" + strDefDescP + ">:");
                                            PromptResult pStrResD = ed.GetString(pStrOptsD);
                                            // A cancelled description still commits before
                                            // returning, unlike the grade-parse exits above.
                                            if (pStrResD.Status != PromptStatus.OK) { acTrans.Commit(); return; }

                                            if (pStrResD.StringResult != string.Empty)
                                            {
                                                strDefDescP = pStrResD.StringResult;
                                                AddCOGOPt(CenterLine, strDefDescP, elevRound, strDeftblP);

                                            }
                                            else if (pStrResD.StringResult == string.Empty)
                                            {
                                                AddCOGOPt(CenterLine, strDefDescP, elevRound, strDeftblP);
                                            }


                                        }
                                        else if (size == -1)
                                        {
                                            // Nothing is added; the command continues to the final
                                            // commit.
                                            ed.WriteMessage("No intersection found using these two points");
                                        }

                                    }
                                    else if (pStrResGradeOut.StringResult == string.Empty)
                                    {
                                        double dGradeOut = Convert.ToDouble(strGradeOut);

                                        // Same two grade lines as in the typed grade-out branch,
                                        // now using the default grade out.
                                        double size = FindLineIntersection(startPointStation, startPointElev, startPointStation + nVar, startPointElev + nVar * (dGrade / 100), endPointStation, endPointElev, endPointStation - nVar, endPointElev + nVar * (dGradeOut / 100));

                                        if (size != -1)
                                        {

                                            double elev = startPointElev + (dGrade / 100) * size;
                                            double elevRound = System.Math.Round(elev, 2);

                                            //calculate worldpoint of intersection on HLLine
                                            Point3d CenterLine = PolarPoints(startPointLoc, angle, size);


                                            PromptStringOptions pStrOptsD = new PromptStringOptions("\nDESC<" + strDefDescP + ">:");
                                            PromptResult pStrResD = ed.GetString(pStrOptsD);
                                            // Same exit as the other branches: commit first, then
                                            // return.
                                            if (pStrResD.Status != PromptStatus.OK) { acTrans.Commit(); return; }

                                            if (pStrResD.StringResult != string.Empty)
                                            {
                                                strDefDescP = pStrResD.StringResult;
                                                AddCOGOPt(CenterLine, strDefDescP, elevRound, strDeftblP);

                                            }
                                            else if (pStrResD.StringResult == string.Empty)
                                            {
                                                AddCOGOPt(CenterLine, strDefDescP, elevRound, strDeftblP);
                                            }


                                        }
                                        else if (size == -1)
                                        {
                                            ed.WriteMessage("No intersection found using these two points");
                                        }
                                    }
                                }
                            }
                            else if (pStrResGrade.StringResult == string.Empty)
                            {

                                double dGrade = Convert.ToDouble(strGrade);



                                PromptStringOptions pStrGradeOut = new PromptStringOptions("\nGrade out<" + strGradeOut + "%>:");
                                PromptResult pStrResGradeOut = ed.GetString(pStrGradeOut);

                                if (pStrResGradeOut.Status == PromptStatus.OK)
                                {
                                    if (pStrResGradeOut.StringResult != string.Empty)
                                    {
                                        strGradeOut = pStrResGradeOut.StringResult;
                                        double dGradeOut;
                                        if (!double.TryParse(strGradeOut, out dGradeOut))
                                        {
                                            ed.WriteMessage("\nGrade out must be a number.");
                                            return;
                                        }

                                        // Default grade in combined with a typed grade out; the
                                        // intersection is built exactly as above.
                                        double size = FindLineIntersection(startPointStation, startPointElev, startPointStation + nVar, startPointElev + nVar * (dGrade / 100), endPointStation, endPointElev, endPointStation - nVar, endPointElev + nVar * (dGradeOut / 100));

                                        if (size != -1)
                                        {

                                            double elev = startPointElev + (dGrade / 100) * size;
                                            double elevRound = System.Math.Round(elev, 2);

                                            //calculate worldpoint of intersection on HLLine
                                            Point3d CenterLine = PolarPoints(startPointLoc, angle, size);


                                            PromptStringOptions pStrOptsD = new PromptStringOptions("\nDESC<" + strDefDescP + ">:");
                                            PromptResult pStrResD = ed.GetString(pStrOptsD);
                                            // Cancelling the description commits and ends the
                                            // command without a point.
                                            if (pStrResD.Status != PromptStatus.OK) { acTrans.Commit(); return; }

                                            if (pStrResD.StringResult != string.Empty)
                                            {
                                                strDefDescP = pStrResD.StringResult;
                                                AddCOGOPt(CenterLine, strDefDescP, elevRound, strDeftblP);

                                            }
                                            else if (pStrResD.StringResult == string.Empty)
                                            {
                                                AddCOGOPt(CenterLine, strDefDescP, elevRound, strDeftblP);
                                            }


                                        }
                                        else if (size == -1)
                                        {
                                            ed.WriteMessage("No intersection found using these two points");
                                        }

                                    }
                                    else if (pStrResGradeOut.StringResult == string.Empty)
                                    {
                                        // Both grades come from their defaults here, so pressing
                                        // Enter at each prompt repeats the previous settings.
                                        double dGradeOut = Convert.ToDouble(strGradeOut);

                                        // With both defaults the segments are the same shape as in
                                        // every other branch; only the grade values differ.
                                        double size = FindLineIntersection(startPointStation, startPointElev, startPointStation + nVar, startPointElev + nVar * (dGrade / 100), endPointStation, endPointElev, endPointStation - nVar, endPointElev + nVar * (dGradeOut / 100));

                                        if (size != -1)
                                        {

                                            double elev = startPointElev + (dGrade / 100) * size;
                                            double elevRound = System.Math.Round(elev, 2);

                                            //calculate worldpoint of intersection on HLLine
                                            Point3d CenterLine = PolarPoints(startPointLoc, angle, size);


                                            PromptStringOptions pStrOptsD = new PromptStringOptions("\nDESC<" + strDefDescP + ">:");
                                            PromptResult pStrResD = ed.GetString(pStrOptsD);
                                            // Same commit-then-return exit as in the other
                                            // branches.
                                            if (pStrResD.Status != PromptStatus.OK) { acTrans.Commit(); return; }

                                            if (pStrResD.StringResult != string.Empty)
                                            {
                                                strDefDescP = pStrResD.StringResult;
                                                AddCOGOPt(CenterLine, strDefDescP, elevRound, strDeftblP);

                                            }
                                            else if (pStrResD.StringResult == string.Empty)
                                            {
                                                AddCOGOPt(CenterLine, strDefDescP, elevRound, strDeftblP);
                                            }


                                        }
                                        else if (size == -1)
                                        {
                                            // Reports that the two grade lines gave no usable
                                            // meeting point; no COGO point is created.
                                            ed.WriteMessage("No intersection found using these two points");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Reached when a prompt is declined at the grade stage, or after a point was added
                // or no intersection was found.
                acTrans.Commit();
            }
        }
    }
}
