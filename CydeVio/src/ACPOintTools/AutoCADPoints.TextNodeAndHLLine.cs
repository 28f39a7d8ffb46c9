/*
 * Implements AutoCAD commands that create numbered survey point blocks. Text2Point and Node2Point
 * turn selected elevation text or point nodes into blocks. AddPtHLLine and AddPtHLLinePoly place a
 * block where a grade rising from one existing point block meets a grade rising back from a second
 * one, measured along a straight line or along a polyline. SXD tags any entity with link xdata.
 * Every point command reads defaults from GetPointSettings and a starting number from
 * GetNextPtnum, then adds one before each AddBlock call, so the first block gets GetNextPtnum() +
 * 1. The last description typed becomes the default for the next point in the same run.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System.Runtime.Remoting;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Command that converts single-line elevation text into point blocks. It asks once for a
        /// selection, then prompts separately for each text for the position option and the
        /// description, so the number of prompts grows with the selection size.
        /// </summary>
        [CommandMethod("Text2Point")]
        public static void Text2Point()
        {
            
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Only index 1, the default description, is used here, because the layer comes from
            // each text's own layer.
            string[] PointSettings = GetPointSettings();
            string desc = PointSettings[1];
            // The option is declared outside the loop, so the answer given for one text is shown
            // and reused as the default for the next; "I" applies only to the first text.
            string option = "I";

            // This is the base number; it is incremented before each block, so blocks are numbered
            // consecutively in selection order.
            int ptnum = GetNextPtnum();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Check for a selection set of DBText objects
                TypedValue[] filterlist = new TypedValue[1];
                // DXF start code "TEXT" matches only single-line DBText, not MTEXT, which is what
                // makes the cast to DBText below hold for every selected id.
                filterlist.SetValue(new TypedValue((int)DxfCode.Start, "TEXT"), 0);

                SelectionFilter filter = new SelectionFilter(filterlist);

                PromptSelectionResult ss = ed.GetSelection(filter);

                // A cancelled or empty selection only shows a zero count; the transaction is still
                // committed below with nothing changed.
                if (ss.Status == PromptStatus.OK)
                {
                    //Convert PromptSelectionResult to SelectionSet
                    SelectionSet ssSet = ss.Value;

                    //Display the number of selected DBText objects
                    Application.ShowAlertDialog("Number of objects selected: " + ssSet.Count.ToString());

                    //Determine selected point properties for each DBText oject selected
                    foreach (ObjectId dbTextID in ssSet.GetObjectIds())
                    {
                        // Opened for read only, because the text itself is never changed; all new
                        // geometry goes through AddBlock.
                        DBText dbText = (DBText)tr.GetObject(dbTextID, OpenMode.ForRead);

                        string layerdbText = dbText.Layer;
                        // Blocks go on a layer derived from the text's layer, so text on layer
                        // "SPOT" yields blocks on "SPOT-Block". CreateLayer is called once per
                        // text, including repeats of the same layer name.
                        string layerToUse = layerdbText + "-Block";
                        CreateLayer(layerToUse);

                        string strtextValue = dbText.TextString;
                        // The whole text string must parse as a number in the current culture:
                        // "102.35" gives z = 102.35, while "EL 102.35" is reported and skipped.
                        double z;
                        if (!double.TryParse(strtextValue, out z))
                        {
                            ed.WriteMessage("\nText is not a number: " + strtextValue);
                            continue;
                        }

                        //Determine which option to use to create the point
                        PromptStringOptions pso = new PromptStringOptions("\nSelect I to insert point at insertion point or A to insert point at attachment point<" + option + ">:");

                        // If this prompt is cancelled, Status is not OK and the current text is
                        // skipped without a block or a number; the loop then moves on and prompts
                        // for the next text.
                        PromptResult resulty = ed.GetString(pso);

                        if (resulty.Status == PromptStatus.OK)
                        {
                            // A non-empty reply replaces the stored option; an empty reply,
                            // handled in the else branch, keeps the previous one.
                            if (resulty.StringResult != string.Empty)
                            {
                                // Upper-casing lets "i" and "a" be accepted. An unrecognised reply
                                // is still stored, so it also becomes the shown default for the
                                // next text.
                                option = resulty.StringResult.ToUpper();

                                if (option == "I")
                                {
                                    // Position is the text's insertion point; x and y are read out
                                    // but only the Point3d itself is passed to AddBlock.
                                    Point3d position = dbText.Position;
                                    double x = position.X;
                                    double y = position.Y;
                                    // The number is consumed only on the valid "I" and "A" paths,
                                    // so skipped or invalid texts leave no gap in the numbering.
                                    ptnum = ptnum + 1;

                                    PromptStringOptions prompt = new PromptStringOptions("\nDESC<" + desc + ">:");
                                    PromptResult result = ed.GetString(prompt);
                                    // An empty reply keeps the current description; a typed one
                                    // replaces it and becomes the default for every later text in
                                    // this run.
                                    if (result.StringResult != string.Empty)
                                    {
                                        desc = result.StringResult;
                                        AddBlock(layerToUse, position, ptnum, z, desc);
                                        // Queues a redraw so the new block shows while the command
                                        // is still prompting for the next text.
                                        db.TransactionManager.QueueForGraphicsFlush();
                                    }
                                    else if (result.StringResult == string.Empty)
                                    {
                                        AddBlock(layerToUse, position, ptnum, z, desc);
                                        db.TransactionManager.QueueForGraphicsFlush();
                                    }
                                }
                                else if (option == "A")
                                {
                                    // AlignmentPoint follows the text's justification setting,
                                    // unlike Position, which is the baseline insertion point.
                                    Point3d position = dbText.AlignmentPoint;
                                    double x = position.X;
                                    double y = position.Y;
                                    ptnum = ptnum + 1;

                                    PromptStringOptions prompt = new PromptStringOptions("\nDESC<" + desc + ">:");
                                    PromptResult result = ed.GetString(prompt);
                                    if (result.StringResult != string.Empty)
                                    {
                                        desc = result.StringResult;
                                        AddBlock(layerToUse, position, ptnum, z, desc);
                                        db.TransactionManager.QueueForGraphicsFlush();
                                    }
                                    else if (result.StringResult == string.Empty)
                                    {
                                        AddBlock(layerToUse, position, ptnum, z, desc);
                                        db.TransactionManager.QueueForGraphicsFlush();
                                    }

                                }
                                else
                                {
                                    // The text is skipped with no block; the bad option remains
                                    // stored and is offered as the default next time.
                                    ed.WriteMessage("Invalid option");
                                }
                            }
                            else if (resulty.StringResult == string.Empty)
                            {
                                // Enter at the option prompt reuses the stored option, which is
                                // "I" for the first text or the last reply given.
                                option = option.ToUpper();
                                if (option == "I")
                                {
                                    Point3d position = dbText.Position;
                                    double x = position.X;
                                    double y = position.Y;
                                    ptnum = ptnum + 1;

                                    PromptStringOptions prompt = new PromptStringOptions("\nDESC<" + desc + ">:");
                                    PromptResult result = ed.GetString(prompt);
                                    if (result.StringResult != string.Empty)
                                    {
                                        desc = result.StringResult;
                                        AddBlock(layerToUse, position, ptnum, z, desc);
                                        db.TransactionManager.QueueForGraphicsFlush();
                                    }
                                    else if (result.StringResult == string.Empty)
                                    {
                                        AddBlock(layerToUse, position, ptnum, z, desc);
                                        db.TransactionManager.QueueForGraphicsFlush();
                                    }

                                }
                                else if (option == "A")
                                {
                                    Point3d position = dbText.AlignmentPoint;
                                    double x = position.X;
                                    double y = position.Y;
                                    ptnum = ptnum + 1;

                                    PromptStringOptions prompt = new PromptStringOptions("\nDESC<" + desc + ">:");
                                    PromptResult result = ed.GetString(prompt);
                                    if (result.StringResult != string.Empty)
                                    {
                                        desc = result.StringResult;
                                        AddBlock(layerToUse, position, ptnum, z, desc);
                                        db.TransactionManager.QueueForGraphicsFlush();
                                    }
                                    else if (result.StringResult == string.Empty)
                                    {
                                        AddBlock(layerToUse, position, ptnum, z, desc);
                                        db.TransactionManager.QueueForGraphicsFlush();
                                    }
                                }
                                else
                                {
                                    // Reached when the stored option is itself invalid, for
                                    // example after an earlier typo, so pressing Enter repeats
                                    // this message for each following text.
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
                // Commits in every path that reaches here, including after skipped texts, so
                // blocks added for earlier texts are kept.
                tr.Commit();
            }
        }

        /// <summary>
        /// Command that converts point nodes into point blocks, taking each block's elevation from
        /// the node's own Z and its position unchanged from the node.
        /// </summary>
        [CommandMethod("Node2Point")]
        public static void Node2Point()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // Only index 1, the default description, is used; the layer comes from each node's
            // layer.
            string[] PointSetting = GetPointSettings();
            string desc = PointSetting[1];

            int ptnum = GetNextPtnum();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Check for a selection set of DBPoint objects
                TypedValue[] filterlist = new TypedValue[1];
                // DXF start code "POINT" matches DBPoint nodes only, so the cast inside the loop
                // holds for every id.
                filterlist.SetValue(new TypedValue((int)DxfCode.Start, "POINT"), 0);

                SelectionFilter filter = new SelectionFilter(filterlist);

                PromptSelectionResult ss = ed.GetSelection(filter);

                if (ss.Status == PromptStatus.OK)
                {
                    //Convert PromptSelectionResult to SelectionSet
                    SelectionSet ssSet = ss.Value;

                    //Display the number of selected DBPoint objects
                    Application.ShowAlertDialog("Number of objects selected: " + ssSet.Count.ToString());

                    //Determine selected point properties for each DBPoint object selected
                    foreach (ObjectId dbpointID in ssSet.GetObjectIds())
                    {
                        DBPoint dbPoint = (DBPoint)tr.GetObject(dbpointID, OpenMode.ForRead);

                        string ptnumLayer = dbPoint.Layer;
                        string layerToUse = ptnumLayer + "-Block";
                        // A node on layer "PNT" gives a block on "PNT-Block"; CreateLayer is
                        // called for every node.
                        CreateLayer(layerToUse);

                        // The node's Z is used as the elevation value, and the full 3D position is
                        // passed too, so a node at (10, 20, 95.4) yields a block with elevation
                        // 95.4 inserted at that point.
                        double z = dbPoint.Position.Z;
                        Point3d position = dbPoint.Position;

                        // Unlike Text2Point there is no option prompt, so every node consumes
                        // exactly one number.
                        ptnum = ptnum + 1;
                        PromptStringOptions prompt = new PromptStringOptions("\nDESC<" + desc + ">:");
                        PromptResult result = ed.GetString(prompt);
                        // Empty input keeps the current description; new input replaces it for
                        // this and later nodes. No graphics flush is queued here, unlike
                        // Text2Point.
                        if (result.StringResult != string.Empty)
                        {
                            desc = result.StringResult;
                            AddBlock(layerToUse, position, ptnum, z, desc);
                        }
                        else if (result.StringResult == string.Empty)
                        {
                            AddBlock(layerToUse, position, ptnum, z, desc);
                        }
                    }
                }
                else
                {
                    // Cancelled or empty selections end here, and the transaction still commits
                    // with no change.
                    Application.ShowAlertDialog("Number of objects slected: 0");
                }

                tr.Commit();
            }
        }

        /// <summary>
        /// Command that places a point where two grades meet on the straight line between two
        /// existing point blocks. It builds an elevation profile in which x is distance from the
        /// first block and y is elevation, intersects a grade-in line starting at the first block
        /// with a grade-out line starting at the second, and then lays the result out in plan along
        /// the direction from the first block to the second.
        /// </summary>
        [CommandMethod("AddPtHLLine")]
        public static void AddPtHLLine()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            string[] PointSettings = GetPointSettings();
            // The settings array is read as layer, description, grade in and grade out at indices
            // 0 to 3; the grade strings are shown as prompt defaults and parsed only when used.
            string layerToUse = PointSettings[0];
            string desc = PointSettings[1];
            string gradein = PointSettings[2];
            string gradeout = PointSettings[3];

            int ptnum = GetNextPtnum();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // GetEntity accepts any entity, but the cast below throws InvalidCastException
                // unless the pick is a block reference.
                PromptEntityOptions pro = new PromptEntityOptions("\nSelect 1st point: ");
                PromptEntityResult firstobject = ed.GetEntity(pro);

                if (firstobject.Status == PromptStatus.OK)
                {
                    ObjectId ido = firstobject.ObjectId;
                    BlockReference blkref = (BlockReference)tr.GetObject(ido, OpenMode.ForRead);

                    // Only the plan X and Y are kept for the direction; the full Position is kept
                    // as the origin for laying out the result.
                    Point3d bpcoor = blkref.Position;
                    double ax = bpcoor.X;
                    double ay = bpcoor.Y;

                    // The first block's elevation is read from its ELEV attribute text and must
                    // parse as a number.
                    string strbelev1 = GetAttribute(tr, blkref, "ELEV");
                    // The first block is the profile origin: x = 0, y = its elevation.
                    double originalx1 = 0.00;
                    double originaly1 = System.Convert.ToDouble(strbelev1);

                    PromptEntityOptions opt = new PromptEntityOptions("\nSelect 2nd point: ");
                    PromptEntityResult secondobject = ed.GetEntity(opt);

                    if (secondobject.Status == PromptStatus.OK)
                    {
                        ObjectId ido2 = secondobject.ObjectId;
                        BlockReference blkref2 = (BlockReference)tr.GetObject(ido2, OpenMode.ForRead);

                        // Same handling as the first pick; the second block must also be a block
                        // reference carrying an ELEV attribute.
                        Point3d bpcoor2 = blkref2.Position;
                        double gx = bpcoor2.X;
                        double gy = bpcoor2.Y;

                        string strbelev2 = (GetAttribute(tr, blkref2, "ELEV"));


                        // The plan distance between insertion points becomes the profile x of the
                        // second block.
                        double distbp = new Point2d(ax, ay).GetDistanceTo(new Point2d(gx, gy));
                        double desiredy = System.Convert.ToDouble(strbelev2);

                        //Find the angle between startpoint and end point
                        Point2d start = new Point2d(ax, ay);
                        // Vector2d.Angle is the counter-clockwise angle in radians from the +X
                        // axis, so the result is laid out in plan along the line from the first
                        // block toward the second.
                        Vector2d vecAB = start.GetVectorTo(new Point2d(gx, gy));
                        double angleAB = vecAB.Angle;

                        // A very long run length so that the two finite segments passed to
                        // FindLineIntersection cover any practical meeting point. A grade in
                        // percent becomes a slope by dividing by 100, so 2% over this run adds
                        // 0.02 * 99999999 to the elevation.
                        double supposedEX = 99999999.0;

                        //Determine gradeIN and make it start at starting elevation
                        PromptStringOptions gradeinOption1 = new PromptStringOptions("\nGrade in<" + gradein + "%>:");
                        PromptResult gradeinResult1 = ed.GetString(gradeinOption1);

                        // If the grade-in prompt is cancelled, nothing is added and the command
                        // falls through to Commit with no change.
                        if (gradeinResult1.Status == PromptStatus.OK)
                        {
                            // A typed grade replaces the default and is parsed here; a non-numeric
                            // entry ends the command with a message.
                            if (gradeinResult1.StringResult != string.Empty)
                            {
                                gradein = gradeinResult1.StringResult;
                                double gradeinLine1;
                                if (!double.TryParse(gradein, out gradeinLine1))
                                {
                                    ed.WriteMessage("\nGrade in must be a number.");
                                    return;
                                }

                                PromptStringOptions gradeoutOption1 = new PromptStringOptions("\nGrade out<" + gradeout + "%>:");
                                PromptResult gradeoutResult1 = ed.GetString(gradeoutOption1);

                                if (gradeoutResult1.Status == PromptStatus.OK)
                                {
                                    if (gradeoutResult1.StringResult != string.Empty)
                                    {
                                        gradeout = gradeoutResult1.StringResult;
                                        // The grade-in segment starts at the first block and rises
                                        // toward the second. The grade-out segment starts at the
                                        // second block and rises back toward the first. The
                                        // returned value is used as the profile x of the meeting
                                        // point. Example: both elevations 100, distance 20, both
                                        // grades 2%; 100 + 0.02x = 100 + 0.02(20 - x) gives x =
                                        // 10.
                                        double gradeoutLine1;
                                        if (!double.TryParse(gradeout, out gradeoutLine1))
                                        {
                                            ed.WriteMessage("\nGrade out must be a number.");
                                            return;
                                        }

                                        //Find the intersection point using 2 line equation
                                        double intersect = FindLineIntersection(originalx1, originaly1, (originalx1 + supposedEX), (originaly1 + (supposedEX * (gradeinLine1 / 100))), distbp, desiredy, (distbp - supposedEX), (desiredy + (supposedEX * (gradeoutLine1 / 100))));

                                        // FindLineIntersection signals no meeting point, such as
                                        // parallel grades, with -1; any other value is taken as a
                                        // distance from the first block.
                                        if (intersect != -1)
                                        {
                                            // The elevation is read off the grade-in line at the
                                            // meeting distance and rounded to two decimals;
                                            // continuing the example, 100 + 0.02 * 10 = 100.2.
                                            double elev = originaly1 + (gradeinLine1 / 100) * intersect;
                                            double roudN = System.Math.Round(elev, 2);

                                            // PolarPoints is given the first block's position, the
                                            // plan angle toward the second block and the profile
                                            // distance, so the new point falls on the line between
                                            // the two blocks when 0 <= intersect <= distbp.
                                            Point3d pos1 = PolarPoints(bpcoor, angleAB, intersect);

                                            // The number is taken only after a meeting point is
                                            // found, so a failed intersection consumes no number.
                                            ptnum = ptnum + 1;

                                            PromptStringOptions descOption1 = new PromptStringOptions("\nDESC<" + desc + ">:");
                                            PromptResult descResult1 = ed.GetString(descOption1);
                                            // Empty input keeps the description from settings or
                                            // from earlier in this command; typed input replaces
                                            // it.
                                            if (descResult1.StringResult != string.Empty)
                                            {
                                                desc = descResult1.StringResult;
                                                AddBlock(layerToUse, pos1, ptnum, roudN, desc);
                                            }
                                            else if (descResult1.StringResult == string.Empty)
                                            {
                                                AddBlock(layerToUse, pos1, ptnum, roudN, desc);
                                            }
                                        }
                                        else if (intersect == -1)
                                        {
                                            ed.WriteMessage("No intersection found using these two points");
                                        }
                                    }
                                    else if (gradeoutResult1.StringResult == string.Empty)
                                    {
                                        // Enter at the grade-out prompt keeps the grade-out value
                                        // from settings; it is parsed here and must be numeric.
                                        double gradeoutLine1version2 = System.Convert.ToDouble(gradeout);

                                        //Find the intersection point using 2 line equation
                                        double intersect = FindLineIntersection(originalx1, originaly1, (originalx1 + supposedEX), (originaly1 + (supposedEX * (gradeinLine1 / 100))), distbp, desiredy, (distbp - supposedEX), (desiredy + (supposedEX * (gradeoutLine1version2 / 100))));

                                        if (intersect != -1)
                                        {
                                            double elev = originaly1 + (gradeinLine1 / 100) * intersect;
                                            double roudN = System.Math.Round(elev, 2);

                                            Point3d pos1 = PolarPoints(bpcoor, angleAB, intersect);

                                            ptnum = ptnum + 1;

                                            PromptStringOptions descOption1 = new PromptStringOptions("\nDESC<" + desc + ">:");
                                            PromptResult descResult1 = ed.GetString(descOption1);
                                            if (descResult1.StringResult != string.Empty)
                                            {
                                                desc = descResult1.StringResult;
                                                AddBlock(layerToUse, pos1, ptnum, roudN, desc);
                                            }
                                            else if (descResult1.StringResult == string.Empty)
                                            {
                                                AddBlock(layerToUse, pos1, ptnum, roudN, desc);
                                            }
                                        }
                                        else if (intersect == -1)
                                        {
                                            ed.WriteMessage("No intersection found using these two points");
                                        }
                                    }
                                }

                            }
                            else if (gradeinResult1.StringResult == string.Empty)
                            {
                                // Enter at the grade-in prompt keeps the grade-in value from
                                // settings, parsed here; the grade-out prompt that follows works
                                // exactly as in the branch above.
                                double gradeinLine1version2 = System.Convert.ToDouble(gradein);

                                PromptStringOptions gradeoutOption1 = new PromptStringOptions("\nGrade out<" + gradeout + "%>:");
                                PromptResult gradeoutResult1 = ed.GetString(gradeoutOption1);

                                if (gradeoutResult1.Status == PromptStatus.OK)
                                {
                                    if (gradeoutResult1.StringResult != string.Empty)
                                    {
                                        gradeout = gradeoutResult1.StringResult;
                                        double gradeoutLine1;
                                        if (!double.TryParse(gradeout, out gradeoutLine1))
                                        {
                                            ed.WriteMessage("\nGrade out must be a number.");
                                            return;
                                        }

                                        //Find the intersection point using 2 line equation
                                        double intersect = FindLineIntersection(originalx1, originaly1, (originalx1 + supposedEX), (originaly1 + (supposedEX * (gradeinLine1version2 / 100))), distbp, desiredy, (distbp - supposedEX), (desiredy + (supposedEX * (gradeoutLine1 / 100))));

                                        if (intersect != -1)
                                        {
                                            double elev = originaly1 + (gradeinLine1version2 / 100) * intersect;
                                            double roudN = System.Math.Round(elev, 2);

                                            Point3d pos1 = PolarPoints(bpcoor, angleAB, intersect);

                                            ptnum = ptnum + 1;

                                            PromptStringOptions descOption1 = new PromptStringOptions("\nDESC<" + desc + ">:");
                                            PromptResult descResult1 = ed.GetString(descOption1);
                                            if (descResult1.StringResult != string.Empty)
                                            {
                                                desc = descResult1.StringResult;
                                                AddBlock(layerToUse, pos1, ptnum, roudN, desc);
                                            }
                                            else if (descResult1.StringResult == string.Empty)
                                            {
                                                AddBlock(layerToUse, pos1, ptnum, roudN, desc);
                                            }
                                        }
                                        else if (intersect == -1)
                                        {
                                            ed.WriteMessage("No intersection found using these two points");
                                        }
                                    }
                                    else if (gradeoutResult1.StringResult == string.Empty)
                                    {
                                        double gradeoutLine1version2 = System.Convert.ToDouble(gradeout);

                                        //Find the intersection point using 2 line equation
                                        double intersect = FindLineIntersection(originalx1, originaly1, (originalx1 + supposedEX), (originaly1 + (supposedEX * (gradeinLine1version2 / 100))), distbp, desiredy, (distbp - supposedEX), (desiredy + (supposedEX * (gradeoutLine1version2 / 100))));

                                        if (intersect != -1)
                                        {
                                            double elev = originaly1 + (gradeinLine1version2 / 100) * intersect;
                                            double roudN = System.Math.Round(elev, 2);

                                            Point3d pos1 = PolarPoints(bpcoor, angleAB, intersect);

                                            ptnum = ptnum + 1;

                                            PromptStringOptions descOption1 = new PromptStringOptions("\nDESC<" + desc + ">:");
                                            PromptResult descResult1 = ed.GetString(descOption1);
                                            if (descResult1.StringResult != string.Empty)
                                            {
                                                desc = descResult1.StringResult;
                                                AddBlock(layerToUse, pos1, ptnum, roudN, desc);
                                            }
                                            else if (descResult1.StringResult == string.Empty)
                                            {
                                                AddBlock(layerToUse, pos1, ptnum, roudN, desc);
                                            }
                                        }
                                        else if (intersect == -1)
                                        {
                                            ed.WriteMessage("No intersection found using these two points");
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                // Commits in every path, including cancelled prompts and failed intersections, in
                // which case nothing was added.
                tr.Commit();
            }
        }

        /// <summary>
        /// Command that places a point where two grades meet along a polyline. Each picked block's
        /// station on the polyline becomes its profile distance, and the meeting distance is turned
        /// back into a plan point with GetPointAtDist. The settings, prompts and numbering follow
        /// AddPtHLLine.
        /// </summary>
        [CommandMethod("AddPtHLLinePoly")]
        public static void AddPtHLLinePoly()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;

            string[] PointSettings = GetPointSettings();
            string layerToUse = PointSettings[0];
            string desc = PointSettings[1];
            string gradein = PointSettings[2];
            string gradeout = PointSettings[3];

            int ptnum = GetNextPtnum();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions pro = new PromptEntityOptions("\nSelect polyline: ");
                PromptEntityResult objectPoly = ed.GetEntity(pro);

                if (objectPoly.Status == PromptStatus.OK)
                {
                    // The cast requires a lightweight Polyline; old-style 2D or 3D polylines are
                    // different classes and make it throw InvalidCastException.
                    Polyline polyGet = (Polyline)tr.GetObject(objectPoly.ObjectId, OpenMode.ForRead);

                    PromptEntityOptions firstPro = new PromptEntityOptions("\nSelect 1st point: ");
                    PromptEntityResult firstobject = ed.GetEntity(firstPro);

                    if (firstobject.Status == PromptStatus.OK)
                    {

                        ObjectId ido = firstobject.ObjectId;
                        BlockReference blkref = (BlockReference)tr.GetObject(ido, OpenMode.ForRead);

                        Point3d bpcoor = blkref.Position;
                        // GetDistAtPoint gives the station along the polyline, so the block's
                        // insertion point must lie on the polyline in plan for this call to succeed.
                        double ax = polyGet.GetDistAtPoint(new Point3d(bpcoor.X, bpcoor.Y, 0));

                        string strbelev1 = GetAttribute(tr, blkref, "ELEV");
                        // Here originalx1 holds the first block's elevation and originaly1 holds
                        // 0. Both are passed to FindLineIntersection in the order (originaly1,
                        // originalx1), so the profile matches the straight-line command: x = 0, y
                        // = elevation.
                        double originalx1 = System.Convert.ToDouble(strbelev1);
                        double originaly1 = 0.00;

                        PromptEntityOptions opt = new PromptEntityOptions("\nSelect 2nd point: ");
                        PromptEntityResult secondobject = ed.GetEntity(opt);

                        if (secondobject.Status == PromptStatus.OK)
                        {
                            ObjectId ido2 = secondobject.ObjectId;
                            BlockReference blkref2 = (BlockReference)tr.GetObject(ido2, OpenMode.ForRead);

                            Point3d bpcoor2 = blkref2.Position;
                            // The second block must also sit on the polyline; its station is taken
                            // the same way as the first.
                            double gx = polyGet.GetDistAtPoint(new Point3d(bpcoor2.X, bpcoor2.Y, 0));

                            string strbelev2 = (GetAttribute(tr, blkref2, "ELEV"));


                            // The profile distance is the difference in stations. It is negative
                            // when the second block lies before the first along the polyline's
                            // direction. For example, stations 35 and 55 give distbp = 20.
                            double distbp = gx - ax;
                            double desiredx = System.Convert.ToDouble(strbelev2);


                            // Same long run length as in AddPtHLLine, so the grade segments act as
                            // lines over any practical range.
                            double supposedEX = 99999999.0;

                            //Determine gradeIN and make it start at starting elevation
                            PromptStringOptions gradeinOption1 = new PromptStringOptions("\nGrade in<" + gradein + "%>:");
                            PromptResult gradeinResult1 = ed.GetString(gradeinOption1);

                            // Cancelling the grade-in prompt skips everything and falls through to
                            // Commit with no change.
                            if (gradeinResult1.Status == PromptStatus.OK)
                            {
                                if (gradeinResult1.StringResult != string.Empty)
                                {
                                    gradein = gradeinResult1.StringResult;
                                    double grade;
                                    if (!double.TryParse(gradein, out grade))
                                    {
                                        ed.WriteMessage("\nGrade in must be a number.");
                                        return;
                                    }

                                    PromptStringOptions gradeoutOption1 = new PromptStringOptions("\nGrade out<" + gradeout + "%>:");
                                    PromptResult gradeoutResult1 = ed.GetString(gradeoutOption1);

                                    if (gradeoutResult1.Status == PromptStatus.OK)
                                    {
                                        if (gradeoutResult1.StringResult != string.Empty)
                                        {
                                            gradeout = gradeoutResult1.StringResult;
                                            // The typed grade-out replaces the default and must be
                                            // numeric. The intersection that follows uses the same
                                            // profile construction as AddPtHLLine, with the first
                                            // block at x = 0 and the second at x = distbp.
                                            double gradeOUT;
                                            if (!double.TryParse(gradeout, out gradeOUT))
                                            {
                                                ed.WriteMessage("\nGrade out must be a number.");
                                                return;
                                            }

                                            //Find the intersection point using 2 line equation
                                            double interx = FindLineIntersection(originaly1, originalx1, (originaly1 + supposedEX), (originalx1 + (supposedEX * (grade/100))), distbp, desiredx, (distbp - supposedEX), (desiredx + (supposedEX * (gradeOUT/100))));
                                            // The raw distance, including -1 when there is no
                                            // meeting point, is written to the command line
                                            // without a newline before it is checked.
                                            ed.WriteMessage(interx.ToString());
                                            // On success, interx is added to the first block's
                                            // station for GetPointAtDist. A distance outside 0 to
                                            // the polyline's length is rejected by AutoCAD with an
                                            // exception.
                                            if (interx!= -1)
                                            {
                                                //Determine the position of intersection point along a polyline
                                                Point3d intersect = polyGet.GetPointAtDist(ax + interx);

                                                // The elevation comes from the grade-in line at the
                                                // meeting distance and is rounded to two decimals.
                                                // With both elevations 100, distbp 20 and 2% grades,
                                                // interx = 10 and elev = 100.2.
                                                double elev = originalx1 + (grade / 100) * interx;
                                                double roudN = System.Math.Round(elev, 2);

                                                // A number is consumed only after a meeting point is
                                                // found.
                                                ptnum = ptnum + 1;

                                                PromptStringOptions descOption1 = new PromptStringOptions("\nDESC<" + desc + ">:");
                                                PromptResult descResult1 = ed.GetString(descOption1);
                                                // Empty input keeps the current description; typed
                                                // input replaces it for the block added here.
                                                if (descResult1.StringResult != string.Empty)
                                                {
                                                    desc = descResult1.StringResult;
                                                    AddBlock(layerToUse, intersect, ptnum, roudN, desc);
                                                }
                                                else if (descResult1.StringResult == string.Empty)
                                                {
                                                    AddBlock(layerToUse, intersect, ptnum, roudN, desc);
                                                }
                                            }
                                            else if (interx == -1)
                                            {
                                                ed.WriteMessage("No intersection using these two points");
                                            }
                                        }
                                        else if (gradeoutResult1.StringResult == string.Empty)
                                        {
                                            // Enter at grade-out keeps the setting's grade-out
                                            // string, parsed here, while the grade-in value typed
                                            // above is still used.
                                            double gradeOUTversion2 = System.Convert.ToDouble(gradeout);

                                            //Find the intersection point using 2 line equation
                                            double interx = FindLineIntersection(originaly1, originalx1, (originaly1 + supposedEX), (originalx1 + (supposedEX * (grade / 100))), distbp, desiredx, (distbp - supposedEX), (desiredx + (supposedEX * (gradeOUTversion2 / 100))));
                                            ed.WriteMessage(interx.ToString());

                                            if (interx != -1)
                                            {
                                                //Determine the position of intersection point along a polyline
                                                Point3d intersect = polyGet.GetPointAtDist(ax + interx);

                                                double elev = originalx1 + (grade / 100) * interx;
                                                double roudN = System.Math.Round(elev, 2);

                                                ptnum = ptnum + 1;

                                                PromptStringOptions descOption1 = new PromptStringOptions("\nDESC<" + desc + ">:");
                                                PromptResult descResult1 = ed.GetString(descOption1);
                                                if (descResult1.StringResult != string.Empty)
                                                {
                                                    desc = descResult1.StringResult;
                                                    AddBlock(layerToUse, intersect, ptnum, roudN, desc);
                                                }
                                                else if (descResult1.StringResult == string.Empty)
                                                {
                                                    AddBlock(layerToUse, intersect, ptnum, roudN, desc);
                                                }
                                            }
                                            else if (interx == -1)
                                            {
                                                ed.WriteMessage("No intersection using these two points");
                                            }

                                        }
                                    }

                                }
                                else if (gradeinResult1.StringResult == string.Empty)
                                {
                                    // Enter at grade-in keeps the setting's grade-in string,
                                    // parsed once here and used by both grade-out branches below.
                                    double gradeINversion2 = System.Convert.ToDouble(gradein);

                                    PromptStringOptions gradeoutOption1 = new PromptStringOptions("\nGrade out<" + gradeout + "%>:");
                                    PromptResult gradeoutResult1 = ed.GetString(gradeoutOption1);

                                    if (gradeoutResult1.Status == PromptStatus.OK)
                                    {
                                        if (gradeoutResult1.StringResult != string.Empty)
                                        {
                                            gradeout = gradeoutResult1.StringResult;
                                            double gradeOUT;
                                            if (!double.TryParse(gradeout, out gradeOUT))
                                            {
                                                ed.WriteMessage("\nGrade out must be a number.");
                                                return;
                                            }

                                            //Find the intersection point using 2 line equation
                                            double interx = FindLineIntersection(originaly1, originalx1, (originaly1 + supposedEX), (originalx1 + (supposedEX * (gradeINversion2 / 100))), distbp, desiredx, (distbp - supposedEX), (desiredx + (supposedEX * (gradeOUT / 100))));
                                            ed.WriteMessage(interx.ToString());
                                            if (interx != -1)
                                            {
                                                //Determine the position of intersection point along a polyline
                                                Point3d intersect = polyGet.GetPointAtDist(ax + interx);

                                                double elev = originalx1 + (gradeINversion2 / 100) * interx;
                                                double roudN = System.Math.Round(elev, 2);

                                                ptnum = ptnum + 1;

                                                PromptStringOptions descOption1 = new PromptStringOptions("\nDESC<" + desc + ">:");
                                                PromptResult descResult1 = ed.GetString(descOption1);
                                                if (descResult1.StringResult != string.Empty)
                                                {
                                                    desc = descResult1.StringResult;
                                                    AddBlock(layerToUse, intersect, ptnum, roudN, desc);
                                                }
                                                else if (descResult1.StringResult == string.Empty)
                                                {
                                                    AddBlock(layerToUse, intersect, ptnum, roudN, desc);
                                                }
                                            }
                                            else if (interx == -1)
                                            {
                                                ed.WriteMessage("No intersection using these two points");
                                            }
                                        }
                                        else if (gradeoutResult1.StringResult == string.Empty)
                                        {
                                            // Both grades come from the settings in this path, so
                                            // an Enter at both prompts reproduces the stored
                                            // default grades.
                                            double gradeOUTversion2 = System.Convert.ToDouble(gradeout);

                                            //Find the intersection point using 2 line equation
                                            double interx = FindLineIntersection(originaly1, originalx1, (originaly1 + supposedEX), (originalx1 + (supposedEX * (gradeINversion2 / 100))), distbp, desiredx, (distbp - supposedEX), (desiredx + (supposedEX * (gradeOUTversion2 / 100))));
                                            ed.WriteMessage(interx.ToString());
                                            if (interx != -1)
                                            {
                                                //Determine the position of intersection point along a polyline
                                                Point3d intersect = polyGet.GetPointAtDist(ax + interx);

                                                double elev = originalx1 + (gradeINversion2 / 100) * interx;
                                                double roudN = System.Math.Round(elev, 2);

                                                ptnum = ptnum + 1;

                                                PromptStringOptions descOption1 = new PromptStringOptions("\nDESC<" + desc + ">:");
                                                PromptResult descResult1 = ed.GetString(descOption1);
                                                if (descResult1.StringResult != string.Empty)
                                                {
                                                    desc = descResult1.StringResult;
                                                    AddBlock(layerToUse, intersect, ptnum, roudN, desc);
                                                }
                                                else if (descResult1.StringResult == string.Empty)
                                                {
                                                    AddBlock(layerToUse, intersect, ptnum, roudN, desc);
                                                }
                                            }
                                            else if (interx == -1)
                                            {
                                                ed.WriteMessage("No intersection using these two points");
                                            }
                                        }
                                    }

                                }

                            }

                        }
                    }
                }
                // Commits in every path; in paths where a prompt was cancelled or no meeting point
                // was found, nothing was added.
                tr.Commit();
            }
        }

        /// <summary>
        /// Command that attaches link xdata under the application name "LPPointLink" to one picked
        /// entity. The data records the entity's handle as text.
        /// </summary>
        [CommandMethod("SXD")]
        public static void SetXData()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;

            PromptEntityOptions entOptions = new PromptEntityOptions("\nSelect entity: ");
            PromptEntityResult entResult = ed.GetEntity(entOptions);

            if (entResult.Status == PromptStatus.OK)
            {
                // The transaction is started only after a successful pick, so a cancelled pick
                // does nothing.
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    // Open an entity for write
                    DBObject obj = tr.GetObject(entResult.ObjectId, OpenMode.ForWrite);
                    // The ObjRef comes from the remoting support of the managed wrapper object and
                    // is used here only for its ToString text in the xdata.
                    System.Type type = typeof(DBObject);
                    ObjRef myRef = RemotingServices.Marshal(obj, null, type);

                    // The application name must be registered in the drawing before xdata that
                    // names it can be assigned to an object.
                    AddRegAppTableRecord("LPPointLink");

                    // The xdata holds the registered application name followed by three strings:
                    // the word "Object", "Handle:" with the hexadecimal handle, and "ObjRef"
                    // directly followed by the ObjRef's text with no separator.
                    ResultBuffer rb = new ResultBuffer(
                                        new TypedValue((int)DxfCode.ExtendedDataRegAppName, "LPPointLink"),
                                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Object"),
                                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, "Handle:"+obj.Handle.ToString()),
                                        new TypedValue((int)DxfCode.ExtendedDataAsciiString, "ObjRef" + myRef.ToString())
                                        );

                    // Add an Xdata 
                    obj.XData = rb;
                    rb.Dispose();

                    // Committing writes the new xdata to the entity; an exception before this
                    // point leaves the entity unchanged.
                    tr.Commit();
                }
            }
        }
    }
}
