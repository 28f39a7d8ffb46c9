/*
 * Defines four drawing commands that create COGO points through the shared AddCOGOPt helper, and
 * each one first reads its default point settings from GetPointSettings. AddStatCOGOPtsAlignment
 * steps along an alignment between two picked COGO points at a fixed increment and interpolates
 * elevations linearly. Text2COGOPoint and Node2COGOPoint turn selected single-line text values and
 * point nodes into COGO points on a layer named after the source layer with a "-Block" suffix.
 * AddCOGOPtHLLine intersects a grade line from the first picked point with one from the second and
 * places a point where they meet. Each command opens one transaction to read the picked objects
 * and commits it after all prompts, and a typed description becomes the default for later points
 * in the same run.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using AcAp = Autodesk.AutoCAD.ApplicationServices.Application; //Autodesk.AutoCAD.ApplicationServices
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcEd = Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices; //Defines the Document class.
using Autodesk.AutoCAD.EditorInput; //Defines the Editor class.
using Autodesk.AutoCAD.Geometry; //Defines the Point3d class.
using Autodesk.AutoCAD.Runtime; //Defines the CommandMethodAttribute class.
using Autodesk.AutoCAD.DatabaseServices; //Provides database transaction support.

using Autodesk.AutoCAD.Colors;
using Application = Autodesk.AutoCAD.ApplicationServices.Application; //Autodesk.AutoCAD.ApplicationServices
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Form = System.Windows.Forms.Form;
using System.Xml.Linq;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using System.Reflection.Emit;
using Autodesk.Civil.DatabaseServices;
using static Autodesk.AutoCAD.EditorInput.Editor;


namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Prompts in order for an alignment, a start COGO point, an end COGO point and a station
        /// increment. Any prompt that does not return OK skips everything after it, so only the
        /// commit runs. Stations are measured along the alignment with GetDistAtPoint and turned
        /// back into plan points with GetPointAtDist.
        /// </summary>
        [CommandMethod("AddStatCOGOPtsAlignment")]
        public static void AddStatCOGOPtsAlignment()
        {
            // Works on the drawing that has focus, and both the database and the editor below come
            // from that document.
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor editor = doc.Editor;

            // pointSettings is read by position: index 0 goes to AddCOGOPt as its last argument
            // and index 1 seeds the description prompt.
            string[] pointSettings = GetPointSettings();
            string setPtSetting = pointSettings[0];
            string defaultDesc = pointSettings[1];

            // A single transaction spans all prompts, so the picked alignment and COGO points stay
            // open for reading while the new points are added.
            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect an alignment:");
                PromptEntityResult res = editor.GetEntity(peo);
                if (res.Status == PromptStatus.OK)
                {
                    // The entity prompt accepts any entity and sets no type filter, so this cast
                    // is what requires the pick to be an alignment.
                    Alignment alignment = (Alignment)acTrans.GetObject(res.ObjectId, OpenMode.ForRead);

                    PromptEntityOptions peo2nd = new PromptEntityOptions("\nSelect a start COGO point:");
                    PromptEntityResult res2nd = editor.GetEntity(peo2nd);
                    if (res2nd.Status == PromptStatus.OK)
                    {
                        CogoPoint startCOGO = (CogoPoint)acTrans.GetObject(res2nd.ObjectId, OpenMode.ForRead);
                        Point3d p1 = startCOGO.Location;
                        double firstElev = startCOGO.Elevation;
                        // distAtP1 is the start point's distance along the alignment, and the
                        // stepping below works in these distances rather than in plan coordinates.
                        double distAtP1 = alignment.GetDistAtPoint(alignment.GetClosestPointTo(p1, false));

                        PromptEntityOptions peo3rd = new PromptEntityOptions("\nSelect an end COGO point:");
                        PromptEntityResult res3rd = editor.GetEntity(peo3rd);
                        if (res3rd.Status == PromptStatus.OK)
                        {
                            CogoPoint endCOGO = (CogoPoint)acTrans.GetObject(res3rd.ObjectId, OpenMode.ForRead);
                            Point3d p2 = endCOGO.Location;
                            double secondElev = endCOGO.Elevation;
                            // Comparing this with distAtP1 decides which of the two branches below
                            // runs.
                            double distAtP2 = alignment.GetDistAtPoint(alignment.GetClosestPointTo(p2, false));

                            PromptDoubleOptions pdInc = new PromptDoubleOptions("\nStation increment:");
                            pdInc.AllowZero = false;
                            PromptDoubleResult pdInc2 = editor.GetDouble(pdInc);
                            if (pdInc2.Status == PromptStatus.OK)
                            {
                                // sinInc is the step length along the alignment in drawing units,
                                // and it divides the span to give the step count.
                                double sinInc = pdInc2.Value;

                                // The two branches handle the points being picked in either order.
                                // When both points have the same station, neither branch runs and
                                // no point is placed.
                                if (distAtP2 > distAtP1)
                                {
                                    double totalDistAlignment = distAtP2 - distAtP1;
                                    double eleveDelta = secondElev - firstElev;
                                    // The count is not rounded, so the loop runs once for every
                                    // whole step that fits. With stations 100 and 150 and an
                                    // increment of 20, the count is 2.5 and points go at 120 and
                                    // 140. The start station never gets a point, and the end
                                    // station gets one only when the span is an exact multiple of
                                    // the increment. A negative increment gives a negative count,
                                    // so no point is placed.
                                    double totalIncCount = totalDistAlignment / sinInc;

                                    for (int i = 1; i <= totalIncCount; i++)
                                    {
                                        // Stations step forward from the start point, so i = 1
                                        // gives distAtP1 + sinInc.
                                        double incValue = (sinInc * i) + distAtP1;
                                        // Each station is turned back into a plan point on the
                                        // alignment, and the COGO point is placed there.
                                        Point3d incPt = alignment.GetPointAtDist(incValue);
                                        // Interpolates the elevation linearly by distance along
                                        // the alignment. With elevations 10 and 12 over a 50-unit
                                        // span the slope is 0.04, so station 120 (20 past 100)
                                        // gets 10.8 and station 140 gets 11.6.
                                        double eleveInc = ((eleveDelta / totalDistAlignment) * (incValue - distAtP1)) + firstElev;
                                        // Rounds to two decimals before the point is created. The
                                        // reverse branch below passes its elevation without
                                        // rounding.
                                        double eleveIncFinal = Math.Round(eleveInc, 2);

                                        // The description is asked at every station, so each point
                                        // can get its own description. The prompt shows the
                                        // current default between angle brackets.
                                        PromptStringOptions psoDesc = new PromptStringOptions("\nDESC<" + defaultDesc + ">: ");
                                        PromptResult prDesc = editor.GetString(psoDesc);
                                        if (prDesc.Status != PromptStatus.OK) break;
                                        // A non-empty reply labels this point and becomes the
                                        // default shown at the next station's prompt. An empty
                                        // reply reuses the current default.
                                        if (prDesc.StringResult != string.Empty)
                                        {
                                            defaultDesc = prDesc.StringResult;
                                            AddCOGOPt(incPt, defaultDesc, eleveIncFinal, setPtSetting);
                                            db.TransactionManager.QueueForGraphicsFlush(); //Update User Interface without having to break out of command
                                        }

                                        else if (prDesc.StringResult == string.Empty)
                                        {
                                            AddCOGOPt(incPt, defaultDesc, eleveIncFinal, setPtSetting);
                                            db.TransactionManager.QueueForGraphicsFlush(); //Update User Interface without having to break out of command
                                        }
                                    }
                                }

                                else if (distAtP1 > distAtP2)
                                {
                                    // Here the end point has the lower station, so the span is
                                    // measured from distAtP2 and stepping moves toward the start
                                    // point.
                                    double totalDistAlignment = distAtP1 - distAtP2;
                                    double eleveDelta = secondElev - firstElev;
                                    double totalIncCount = totalDistAlignment / sinInc;

                                    for (int i = 1; i <= totalIncCount; i++)
                                    {
                                        // i = 1 gives distAtP2 + sinInc, the first station past
                                        // the end point.
                                        double incValue = (sinInc * i) + distAtP2;
                                        Point3d incPt = alignment.GetPointAtDist(incValue);
                                        // The elevation starts at secondElev at distAtP2 and moves
                                        // toward firstElev. Because eleveDelta is secondElev -
                                        // firstElev, subtracting the full share gives firstElev at
                                        // distAtP1. With the end point at 12 on station 100, the
                                        // start point at 10 on station 150 and an increment of 20,
                                        // station 120 gets 12 - 0.04 × 20 = 11.2.
                                        double eleveInc = secondElev - ((eleveDelta / totalDistAlignment) * (incValue - distAtP2));

                                        PromptStringOptions psoDesc = new PromptStringOptions("\nDESC<" + defaultDesc + ">: ");
                                        PromptResult prDesc = editor.GetString(psoDesc);
                                        if (prDesc.Status != PromptStatus.OK) break;
                                        if (prDesc.StringResult != string.Empty)
                                        {
                                            // As in the forward branch, a typed description
                                            // replaces the default for the following stations.
                                            defaultDesc = prDesc.StringResult;
                                            AddCOGOPt(incPt, defaultDesc, eleveInc, setPtSetting);
                                            db.TransactionManager.QueueForGraphicsFlush(); //Update User Interface without having to break out of command
                                        }

                                        else if (prDesc.StringResult == string.Empty)
                                        {
                                            AddCOGOPt(incPt, defaultDesc, eleveInc, setPtSetting);
                                            db.TransactionManager.QueueForGraphicsFlush(); //Update User Interface without having to break out of command
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The commit runs whether the prompts succeeded or were cancelled. The objects
                // opened in this transaction are only read.
                acTrans.Commit();
            }
        }

        /// <summary>
        /// Converts each selected single-line text into a COGO point whose elevation is the text's
        /// numeric value. For each text it asks whether to use the insertion point or the alignment
        /// point, then asks for a description.
        /// </summary>
        [CommandMethod("Text2COGOPoint")]
        public static void Text2COGOPoint()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor editor = doc.Editor;

            // Only the description default comes from the settings here. In this command the last
            // AddCOGOPt argument is the name built from each text's layer, not pointSettings[0].
            string[] pointSettings = GetPointSettings();
            string defaultDesc = pointSettings[1];
            // The insert-or-attach choice starts at I, and like the description, a typed answer
            // carries over to the texts that follow.
            string defaultInsOrAtch = "I";

            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                // The filter keeps only entities whose DXF type is TEXT, so multiline text cannot
                // be selected and the DBText cast below matches every selected object.
                TypedValue[] filterList = new TypedValue[1];
                filterList.SetValue(new TypedValue((int)DxfCode.Start, "TEXT"), 0);
                SelectionFilter filter = new SelectionFilter(filterList);
                PromptSelectionResult selRes = editor.GetSelection(filter);

                if (selRes.Status == PromptStatus.OK)
                {
                    SelectionSet selSet = selRes.Value;
                    // Shows the selection count in a modal alert before any point is created.
                    Application.ShowAlertDialog(
                    "Number of objects selected: " +
                    selSet.Count.ToString());

                    foreach (ObjectId id in selSet.GetObjectIds())
                    {
                        DBText dBText = (DBText)acTrans.GetObject(id, OpenMode.ForRead);

                        //Getting Layer
                        string textLayer = dBText.Layer;
                        //Set Block layer equal to Text Layer
                        string blockLayer = textLayer + "-Block";
                        // blockLayer is the text's layer name with -Block appended, so TOPO gives
                        // TOPO-Block. CreateLayer is called for every text before its point is
                        // added.
                        CreateLayer(blockLayer);

                        string text1 = dBText.TextString;
                        double eleve;
                        if (!double.TryParse(text1, out eleve))
                        {
                            editor.WriteMessage("\nText is not a number: " + text1);
                            continue;
                        }

                        PromptStringOptions psoDesc = new PromptStringOptions($"\nSelect I to insert point at insertion point or A to insert point at attachment point<{defaultInsOrAtch}>:");
                        // If this choice prompt or a DESC prompt is cancelled, the text is skipped
                        // and the loop continues with the next selected text.
                        PromptResult prDesc = editor.GetString(psoDesc);

                        //Prompts
                        if (prDesc.Status == PromptStatus.OK)
                        {
                            if (prDesc.StringResult != string.Empty)
                            {
                                // The answer is upper-cased so that i and a are accepted. It then
                                // stays as the default for the next text.
                                defaultInsOrAtch = prDesc.StringResult;
                                defaultInsOrAtch = defaultInsOrAtch.ToUpper();

                                if (defaultInsOrAtch == "I")
                                {
                                    // Position is the text's insertion point. The full point is
                                    // passed as the location, and the elevation is passed
                                    // separately from the text value.
                                    Point3d inspt = dBText.Position;
                                    double InsptX = inspt.X;
                                    double InsptZ = inspt.Y;

                                    PromptStringOptions psoDesc2 = new PromptStringOptions($"\nDESC<{defaultDesc}>:");
                                    PromptResult prDesc2 = editor.GetString(psoDesc2);
                                    if (prDesc2.Status != PromptStatus.OK) continue;

                                    // A typed description replaces the default and an empty reply
                                    // keeps it, the same as in the other commands.
                                    if (prDesc2.StringResult != string.Empty)
                                    {
                                        defaultDesc = prDesc2.StringResult;
                                        AddCOGOPt(inspt, defaultDesc, eleve, blockLayer);
                                        db.TransactionManager.QueueForGraphicsFlush(); //Update User Interface without having to break out of command
                                    }

                                    else if (prDesc2.StringResult == string.Empty)
                                    {
                                        AddCOGOPt(inspt, defaultDesc, eleve, blockLayer);
                                        db.TransactionManager.QueueForGraphicsFlush(); //Update User Interface without having to break out of command
                                    }
                                }


                                else if (defaultInsOrAtch == "A")
                                {
                                    // AlignmentPoint is the point the text is justified about, so
                                    // the COGO point sits where the text is anchored rather than
                                    // at its insertion point. Left-baseline text is anchored at its
                                    // insertion point and has no alignment point of its own.
                                    Point3d attpt = dBText.IsDefaultAlignment ? dBText.Position : dBText.AlignmentPoint;
                                    double AttptX = attpt.X;
                                    double AttptZ = attpt.Y;

                                    PromptStringOptions psoDesc2 = new PromptStringOptions($"\nDESC<{defaultDesc}>:");
                                    PromptResult prDesc2 = editor.GetString(psoDesc2);
                                    if (prDesc2.Status != PromptStatus.OK) continue;

                                    if (prDesc2.StringResult != string.Empty)
                                    {
                                        defaultDesc = prDesc2.StringResult;
                                        AddCOGOPt(attpt, defaultDesc, eleve, blockLayer);
                                        db.TransactionManager.QueueForGraphicsFlush(); //Update User Interface without having to break out of command
                                    }


                                    else if (prDesc2.StringResult == string.Empty)
                                    {
                                        AddCOGOPt(attpt, defaultDesc, eleve, blockLayer);
                                        //Add point for attacht point
                                        db.TransactionManager.QueueForGraphicsFlush(); //Update User Interface without having to break out of command
                                    }
                                }
                                else
                                {
                                    editor.WriteMessage("Invalid option");
                                }
                            }
                            else if (prDesc.StringResult == string.Empty)
                            {
                                // An empty reply reuses the stored choice, and it is upper-cased
                                // again before the same I/A comparison as the typed path.
                                defaultInsOrAtch = defaultInsOrAtch.ToUpper();

                                if (defaultInsOrAtch == "I")
                                {
                                    // This empty-reply path repeats the typed-answer path above,
                                    // using the stored choice.
                                    Point3d inspt = dBText.Position;
                                    double InsptX = inspt.X;
                                    double InsptZ = inspt.Y;

                                    PromptStringOptions psoDesc2 = new PromptStringOptions($"\nDESC<{defaultDesc}>:");
                                    PromptResult prDesc2 = editor.GetString(psoDesc2);
                                    if (prDesc2.Status != PromptStatus.OK) continue;

                                    if (prDesc2.StringResult != string.Empty)
                                    {
                                        defaultDesc = prDesc2.StringResult;

                                        AddCOGOPt(inspt, defaultDesc, eleve, blockLayer);
                                        db.TransactionManager.QueueForGraphicsFlush(); //Update User Interface without having to break out of command
                                    }
                                    else if (prDesc2.StringResult == string.Empty)
                                    {
                                        AddCOGOPt(inspt, defaultDesc, eleve, blockLayer);
                                        db.TransactionManager.QueueForGraphicsFlush(); //Update User Interface without having to break out of command
                                    }
                                }

                                else if (defaultInsOrAtch == "A")
                                {
                                    // Uses the alignment point when the stored choice is A, with
                                    // the same description handling as the typed path.
                                    Point3d attpt = dBText.IsDefaultAlignment ? dBText.Position : dBText.AlignmentPoint;
                                    double AttptX = attpt.X;
                                    double AttptZ = attpt.Y;

                                    PromptStringOptions psoDesc2 = new PromptStringOptions($"\nDESC<{defaultDesc}>:");
                                    PromptResult prDesc2 = editor.GetString(psoDesc2);
                                    if (prDesc2.Status != PromptStatus.OK) continue;

                                    if (prDesc2.StringResult != string.Empty)
                                    {
                                        defaultDesc = prDesc2.StringResult;
                                        AddCOGOPt(attpt, defaultDesc, eleve, blockLayer);
                                        db.TransactionManager.QueueForGraphicsFlush(); //Update User Interface without having to break out of command
                                    }


                                    else if (prDesc2.StringResult == string.Empty)
                                    {
                                        AddCOGOPt(attpt, defaultDesc, eleve, blockLayer);
                                        db.TransactionManager.QueueForGraphicsFlush(); //Update User Interface without having to break out of command
                                    }
                                }
                                else
                                {
                                    editor.WriteMessage("Invalid option");
                                }
                            }
                        }
                    }
                }

                else
                {
                    // Reached when the selection is cancelled or nothing is selected, and no text
                    // is processed.
                    Application.ShowAlertDialog(
                    "Number of objects slected: 0");
                }

                // Commits after every selected text has been handled or skipped.
                acTrans.Commit();

            }
        }

        /// <summary>
        /// Converts each selected point node into a COGO point at the node's position, taking the
        /// elevation from the node's Z value.
        /// </summary>
        [CommandMethod("Node2COGOPoint")]
        public static void Node2COGOPoint()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor editor = doc.Editor;

            // Only the description default is used from the settings. The layer passed to
            // AddCOGOPt is built from each node's layer instead.
            string[] pointSettings = GetPointSettings();
            string defaultDesc = pointSettings[1];

            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                TypedValue[] filterList = new TypedValue[1];
                // POINT matches only point node entities, and the DBPoint cast below depends on
                // that.
                filterList.SetValue(new TypedValue((int)DxfCode.Start, "POINT"), 0);
                SelectionFilter filter = new SelectionFilter(filterList);
                PromptSelectionResult selRes = editor.GetSelection(filter);

                if (selRes.Status == PromptStatus.OK)
                {
                    SelectionSet selSet = selRes.Value;
                    Application.ShowAlertDialog(
                    "Number of objects selected: " +
                    selSet.Count.ToString());

                    foreach (ObjectId id in selSet.GetObjectIds())
                    {
                        AcDb.DBPoint oldPoint = (AcDb.DBPoint)acTrans.GetObject(id, OpenMode.ForRead);

                        //Getting Layer
                        string oldLayer = oldPoint.Layer;
                        //Set Block layer equal to Point Layer
                        string newLayer = oldLayer + "-Block";
                        // Each node's point goes on the source layer name plus -Block, so nodes
                        // from different layers end up on different layers.
                        CreateLayer(newLayer);

                        // The node's Z is both the elevation argument and part of the location
                        // passed on. A node drawn at Z = 0 produces a point at elevation 0.
                        double eleve = oldPoint.Position.Z;
                        Point3d Pt2Insert = oldPoint.Position;

                        //Command COGO Points
                        PromptStringOptions psoDesc = new PromptStringOptions($"\nDESC<{defaultDesc}>:");
                        // The description is asked for each node, and a typed value becomes the
                        // default for the nodes that follow.
                        PromptResult prDesc = editor.GetString(psoDesc);
                        if (prDesc.Status != PromptStatus.OK) break;

                        if (prDesc.StringResult != string.Empty)
                        {
                            defaultDesc = prDesc.StringResult;
                            AddCOGOPt(Pt2Insert, defaultDesc, eleve, newLayer);
                        }

                        else if (prDesc.StringResult == string.Empty)
                        {
                            AddCOGOPt(Pt2Insert, defaultDesc, eleve, newLayer);
                        }
                    }
                }

                else
                {
                    Application.ShowAlertDialog(
                    "Number of objects slected: 0");
                }

                // Commits after the loop, or after the empty-selection alert.
                acTrans.Commit();

                
            }

        }

        /// <summary>
        /// Finds where a grade line from the first COGO point meets a grade line from the second,
        /// in a profile whose horizontal axis is distance from the first point, and places a COGO
        /// point there. Only one point is created per run.
        /// </summary>
        [CommandMethod("AddCOGOPtHLLine")]
        public static void AddCOGOPtHLLine()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            string[] pointSettings = GetPointSettings();
            string setPtSetting = pointSettings[0];
            string defaultDesc = pointSettings[1];
            string defaultGradeIn = pointSettings[2];
            string defaultGradeOut = pointSettings[3];

            using (Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions peoStart = new PromptEntityOptions("\nSelect 1st COGO point: ");
                PromptEntityResult resStart = ed.GetEntity(peoStart);
                if (resStart.Status == PromptStatus.OK)
                {
                    CogoPoint cogoStart = (CogoPoint)acTrans.GetObject(resStart.ObjectId, OpenMode.ForRead);
                    Point3d start = cogoStart.Location;
                    double startX = start.X;
                    double startY = start.Y;
                    // The profile's station axis starts at the first point, so its station is 0.
                    double startS = 0;
                    double startE = cogoStart.Elevation;

                    PromptEntityOptions peoEnd = new PromptEntityOptions("\nSelect 2nd COGO point: ");
                    PromptEntityResult resEnd = ed.GetEntity(peoEnd);
                    if (resEnd.Status == PromptStatus.OK)
                    {
                        CogoPoint cogoEnd = (CogoPoint)acTrans.GetObject(resEnd.ObjectId, OpenMode.ForRead);
                        Point3d end = cogoEnd.Location;
                        double endX = end.X;
                        double endY = end.Y;
                        double endS = new Point2d(startX, startY).GetDistanceTo(new Point2d(endX, endY));
                        double endE = cogoEnd.Elevation;

                        // The plan bearing from the first point to the second, measured
                        // counterclockwise from the X axis in the range 0 to 2π. It is used later
                        // to turn the profile station back into a plan position.
                        double u = new Point2d(startX, startY).GetVectorTo(new Point2d(endX, endY)).Angle; //Get Angle in radians

                        // l is the run used to turn each grade into a second point far along its
                        // line. The first line goes from station 0 forward by l, and the second
                        // goes from endS backward by l.
                        double l = 99999999;

                        // Grades are entered as percent, so 2 means a 2% grade, which is 0.02 per
                        // unit after the division by 100 further on.
                        PromptStringOptions psoGradeIn = new PromptStringOptions("\nGrade in<" + defaultGradeIn + "%>:");
                        PromptResult prGradeIn = ed.GetString(psoGradeIn);

                        if (prGradeIn.Status == PromptStatus.OK)
                        {
                            if (prGradeIn.StringResult != string.Empty)
                            {
                                defaultGradeIn = prGradeIn.StringResult;
                                double dGI;
                                if (!double.TryParse(defaultGradeIn, out dGI))
                                {
                                    ed.WriteMessage("\nGrade in must be a number.");
                                    return;
                                }

                                PromptStringOptions psoGradeOut = new PromptStringOptions("\nGrade out<" + defaultGradeOut + "%>:");
                                PromptResult prGradeOut = ed.GetString(psoGradeOut);

                                if (prGradeOut.Status == PromptStatus.OK)
                                {
                                    if (prGradeOut.StringResult != string.Empty)
                                    {
                                        defaultGradeOut = prGradeOut.StringResult;
                                        double dGO;
                                        if (!double.TryParse(defaultGradeOut, out dGO))
                                        {
                                            ed.WriteMessage("\nGrade out must be a number.");
                                            return;
                                        }

                                        // The first line rises at dGI% going forward from (0,
                                        // startE). The second rises at dGO% going backward from
                                        // (endS, endE), so positive grades on both make a crest
                                        // between the points. With both elevations at 100, endS at
                                        // 100 and both grades at 2, the lines are E = 100 + 0.02s
                                        // and E = 100 + 0.02(100 - s), which meet at s = 50, E =
                                        // 101.
                                        double du = FindLineIntersection(startS, startE, startS + l, startE + (l * (dGI / 100)), endS, endE, endS - l, endE + (l * (dGO / 100)));

                                        //If there is no intersection between the two grade lines, du is returned as "-1"
                                        if (du != -1)
                                        {
                                            //Calculate elevation
                                            double dE = startE + ((dGI / (100)) * (du));
                                            // dE is the first grade line evaluated at du, so in
                                            // the example it is 100 + 0.02 × 50 = 101. It is
                                            // rounded to two decimals before the point is created.
                                            double dER = Math.Round(dE, 2);

                                            //d = PolarPt(p1,θ,distance)
                                            Point3d dome = PolarPoints(start, u, du);

                                            //Draw dome point
                                            PromptStringOptions psoDesc = new PromptStringOptions("\nDESC<" + defaultDesc + ">:");
                                            // The description is asked only after an intersection
                                            // is found, so no prompt appears when there is none.
                                            PromptResult prDesc = ed.GetString(psoDesc);
                                            if (prDesc.Status != PromptStatus.OK) { acTrans.Commit(); return; }

                                            if (prDesc.StringResult != string.Empty)
                                            {
                                                defaultDesc = prDesc.StringResult;
                                                // Passes pointSettings[0] as the last AddCOGOPt
                                                // argument, as the alignment command does.
                                                AddCOGOPt(dome, defaultDesc, dER, setPtSetting);
                                            }

                                            else if (prDesc.StringResult == string.Empty)
                                            {
                                                AddCOGOPt(dome, defaultDesc, dER, setPtSetting);
                                            }
                                        }

                                        else if (du == -1)
                                        {
                                            // No point is created in this case, and the
                                            // transaction still commits at the end.
                                            ed.WriteMessage("No intersection found using these two points");
                                        }
                                    }

                                    else if (prGradeOut.StringResult == string.Empty)
                                    {
                                        // An empty reply to Grade out parses the stored default
                                        // instead. From here on the steps match the typed-grade
                                        // path.
                                        double dGO = Convert.ToDouble(defaultGradeOut);
                                        double du = FindLineIntersection(startS, startE, startS + l, startE + (l * (dGI / 100)), endS, endE, endS - l, endE + (l * (dGO / 100)));

                                        //If there is no intersection between the two grade lines, du is returned as "-1"
                                        if (du != -1)
                                        {
                                            //Calculate elevation
                                            double dE = startE + ((dGI / (100)) * (du));
                                            double dER = Math.Round(dE, 2);

                                            //d = PolarPt(p1,θ,distance)
                                            Point3d dome = PolarPoints(start, u, du);

                                            //Draw dome point
                                            PromptStringOptions psoDesc = new PromptStringOptions("\nDESC<" + defaultDesc + ">:");
                                            PromptResult prDesc = ed.GetString(psoDesc);
                                            if (prDesc.Status != PromptStatus.OK) { acTrans.Commit(); return; }

                                            if (prDesc.StringResult != string.Empty)
                                            {
                                                defaultDesc = prDesc.StringResult;
                                                AddCOGOPt(dome, defaultDesc, dER, setPtSetting);
                                            }

                                            else if (prDesc.StringResult == string.Empty)
                                            {
                                                AddCOGOPt(dome, defaultDesc, dER, setPtSetting);
                                            }
                                        }

                                        else if (du == -1)
                                        {
                                            ed.WriteMessage("No intersection found using these two points");
                                        }
                                    }

                                }

                            }

                            else if (prGradeIn.StringResult == string.Empty)
                            {
                                // An empty reply to Grade in parses the stored default, which must
                                // itself be numeric text.
                                double dGI = Convert.ToDouble(defaultGradeIn);

                                PromptStringOptions psoGradeOut = new PromptStringOptions("\nGrade out<" + defaultGradeOut + "%>:");
                                PromptResult prGradeOut = ed.GetString(psoGradeOut);

                                if (prGradeOut.Status == PromptStatus.OK)
                                {
                                    if (prGradeOut.StringResult != string.Empty)
                                    {
                                        defaultGradeOut = prGradeOut.StringResult;
                                        double dGO;
                                        if (!double.TryParse(defaultGradeOut, out dGO))
                                        {
                                            ed.WriteMessage("\nGrade out must be a number.");
                                            return;
                                        }

                                        // Uses the default grade in together with a typed grade
                                        // out, and builds the same pair of lines as above.
                                        double du = FindLineIntersection(startS, startE, startS + l, startE + (l * (dGI / 100)), endS, endE, endS - l, endE + (l * (dGO / 100)));

                                        //If there is no intersection between the two grade lines, du is returned as "-1"
                                        if (du != -1)
                                        {
                                            //Calculate elevation
                                            double dE = startE + ((dGI / (100)) * (du));
                                            double dER = Math.Round(dE, 2);

                                            //d = PolarPt(p1,θ,distance)
                                            Point3d dome = PolarPoints(start, u, du);

                                            //Draw dome point
                                            PromptStringOptions psoDesc = new PromptStringOptions("\nDESC<" + defaultDesc + ">:");
                                            PromptResult prDesc = ed.GetString(psoDesc);
                                            if (prDesc.Status != PromptStatus.OK) { acTrans.Commit(); return; }

                                            if (prDesc.StringResult != string.Empty)
                                            {
                                                defaultDesc = prDesc.StringResult;
                                                AddCOGOPt(dome, defaultDesc, dER, setPtSetting);
                                            }

                                            else if (prDesc.StringResult == string.Empty)
                                            {
                                                AddCOGOPt(dome, defaultDesc, dER, setPtSetting);
                                            }
                                        }

                                        else if (du == -1)
                                        {
                                            ed.WriteMessage("No intersection found using these two points");
                                        }
                                    }

                                    else if (prGradeOut.StringResult == string.Empty)
                                    {
                                        double dGO = Convert.ToDouble(defaultGradeOut);
                                        // Both grades come from the settings defaults here, and
                                        // the intersection and elevation steps are unchanged.
                                        double du = FindLineIntersection(startS, startE, startS + l, startE + (l * (dGI / 100)), endS, endE, endS - l, endE + (l * (dGO / 100)));

                                        //If there is no intersection between the two grade lines, du is returned as "-1"
                                        if (du != -1)
                                        {
                                            //Calculate elevation
                                            double dE = startE + ((dGI / (100)) * (du));
                                            double dER = Math.Round(dE, 2);

                                            //d = PolarPt(p1,θ,distance)
                                            Point3d dome = PolarPoints(start, u, du);

                                            //Draw dome point
                                            PromptStringOptions psoDesc = new PromptStringOptions("\nDESC<" + defaultDesc + ">:");
                                            PromptResult prDesc = ed.GetString(psoDesc);
                                            if (prDesc.Status != PromptStatus.OK) { acTrans.Commit(); return; }

                                            if (prDesc.StringResult != string.Empty)
                                            {
                                                defaultDesc = prDesc.StringResult;
                                                AddCOGOPt(dome, defaultDesc, dER, setPtSetting);
                                            }

                                            else if (prDesc.StringResult == string.Empty)
                                            {
                                                AddCOGOPt(dome, defaultDesc, dER, setPtSetting);
                                            }
                                        }

                                        else if (du == -1)
                                        {
                                            ed.WriteMessage("No intersection found using these two points");
                                        }
                                    }

                                }

                            }

                        }

                    }

                }


                // Commits whether a point was placed, no intersection was found, or a prompt was
                // cancelled.
                acTrans.Commit();
            }
        }
    }
}
