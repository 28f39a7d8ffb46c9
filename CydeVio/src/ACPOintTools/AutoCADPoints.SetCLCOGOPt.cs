/*
 * Adds an interactive command that reads two existing COGO points and then keeps taking picked
 * locations, creating a pair of new points for each one. Each pick is projected onto the straight
 * 2D segment between the two selected points. The projected point gets an elevation interpolated
 * linearly from the two points' elevations, based on its horizontal distance from the first point.
 * A second point is then placed at the picked X and Y. Its elevation is the projected point's
 * elevation plus either a fixed Z delta or a grade times the plan distance between the two
 * locations. Style, descriptions, grade, delta and method are held in locals for the whole run, so
 * each prompt offers the last answer as its default and an empty entry reuses it, and all work
 * runs inside one transaction that is committed once the pick loop ends.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace ACPOintTools
{
    public partial class AutoCADPoints
	{
		/// <summary>
		/// The attribute registers the static method under the command name SetCLCOGOPt, so it runs
		/// without an instance of the class and with the document that is active at the time.
		/// </summary>
		[CommandMethod("SetCLCOGOPt")]
		public static void SetCLCOGOPt()
		{ 

			// All prompts and reads below work on the document that is active when the command
			// starts. The description prompts reach the editor again through
			// mdiActiveDocument.Editor, which is the same object held in editor.
			Document mdiActiveDocument = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			Database database = mdiActiveDocument.Database;
			Editor editor = mdiActiveDocument.Editor; 

            // pointSettings is read at indexes 0, 1 and 2 as style, description and grade, so it
            // must hold at least three entries. Otherwise an IndexOutOfRangeException is thrown
            // before the first prompt appears.
            string[] pointSettings = ACPOintTools.AutoCADPoints.GetPointSettings();
            string PointStyle = pointSettings[0];
            String PointDesc = pointSettings[1];
            // LastDesc starts equal to PointDesc, but the two drift apart. PointDesc is the
            // default for the point on the line and LastDesc the default for the raised point at
            // the pick, and each changes only when the user types a new value at its own prompt.
            String LastDesc = pointSettings[1];
            // With "d" as the starting method, pressing Enter at the first method prompt takes the
            // Z delta path.
            String LastCalcMethod = "d";
            String Grade = pointSettings[2];
            // Zdelta starts at "0.00". If the default is accepted on the delta path, the raised
            // point gets the same elevation as the point on the line.
            String Zdelta = "0.00";

            // These hold the X coordinates and elevations of the two selected points and the X and
            // Y of the latest pick. new double() starts each at zero, and every one is assigned
            // before it is read.
            var ACPOint1Dbl = new double();
            var ACPOint1Elev = new double();
            var ACPOint2Dbl = new double();
            var ACPOint2Elev = new double();
            var PickPointX = new double();
            var PickPointY = new double();

            // Start a transaction
            using (Transaction acTrans = database.TransactionManager.StartTransaction())
            {
                // Prompt for the COGO pt selection
                PromptEntityOptions ACPOint1EntOptions = new PromptEntityOptions("\nSelect a COGO point: ");
                ACPOint1EntOptions.SetRejectMessage("\nObject must be a COGO point.");
                ACPOint1EntOptions.AddAllowedClass(typeof(Autodesk.Civil.DatabaseServices.CogoPoint), true);
                // If the first selection does not return OK, for example after Escape, nothing
                // else inside the using block runs except Commit, which still executes with
                // nothing changed by the code shown here.
                PromptEntityResult ACPOint1EntResult = editor.GetEntity(ACPOint1EntOptions);
                if (ACPOint1EntResult.Status == PromptStatus.OK)
                {
                    // The prompt accepts only COGO points, so the direct cast always succeeds.
                    Autodesk.Civil.DatabaseServices.CogoPoint ACPOint1 = (Autodesk.Civil.DatabaseServices.CogoPoint)acTrans.GetObject(ACPOint1EntResult.ObjectId, OpenMode.ForRead);
                    // Only X, Y and Elevation are copied out. The point is opened for read and is
                    // not changed by this command.
                    ACPOint1Dbl = ACPOint1.Location.X;
                    var ACPOint1dblY = ACPOint1.Location.Y;
                    ACPOint1Elev = ACPOint1.Elevation;

                    // Prompt for the second COGO pt selection
                    PromptEntityOptions ACPOint2EntOptions = new PromptEntityOptions("\nSelect a COGO point: ");
                    ACPOint2EntOptions.SetRejectMessage("\nObject must be a COGO point.");
                    ACPOint2EntOptions.AddAllowedClass(typeof(Autodesk.Civil.DatabaseServices.CogoPoint), true);
                    // Nothing stops the same point from being picked twice. The zero distance that
                    // results is traced at the slope calculation below.
                    PromptEntityResult ACPOint2EntResult = editor.GetEntity(ACPOint2EntOptions);
                    if (ACPOint2EntResult.Status == PromptStatus.OK)
                    {
                        Autodesk.Civil.DatabaseServices.CogoPoint ACPOint2 = (Autodesk.Civil.DatabaseServices.CogoPoint)acTrans.GetObject(ACPOint2EntResult.ObjectId, OpenMode.ForRead);
                        ACPOint2Dbl = ACPOint2.Location.X;
                        var ACPOint2dblY = ACPOint2.Location.Y;
                        ACPOint2Elev = ACPOint2.Elevation;

                        // Calc the 1st and 2nd pts 2d dist apart
                        Autodesk.AutoCAD.Geometry.Point2d ACPOint1dbl2D = new Autodesk.AutoCAD.Geometry.Point2d(ACPOint1Dbl, ACPOint1dblY);
                        Autodesk.AutoCAD.Geometry.Point2d ACPOint2dbl2D = new Autodesk.AutoCAD.Geometry.Point2d(ACPOint2Dbl, ACPOint2dblY);
                        // calcDist is a horizontal distance that ignores both elevations. The
                        // interpolation below also measures horizontally from the first point, so
                        // the two distances are on the same basis.
                        var calcDist = ACPOint1dbl2D.GetDistanceTo(ACPOint2dbl2D);

                        // diffZ is signed. The slope is negative when the second point is lower
                        // than the first, and the interpolated elevations then fall away from the
                        // first point.
                        var diffZ = (ACPOint2Elev - ACPOint1Elev);

                        // calcSlope is the elevation change per unit of horizontal distance.
                        // Example: elevations 100.00 and 102.00 on points 40 apart give 2 / 40 =
                        // 0.05. If both points share X and Y, calcDist is zero and double division
                        // yields infinity or NaN instead of throwing. Multiplying that by the zero
                        // distance along makes every interpolated elevation NaN.
                        var calcSlope = diffZ / calcDist;

                        // Prompt for a 3rd pick point to place between the 2 selected COGO pts
                        Polyline line2d = new Polyline(2);
                        // The two-vertex polyline exists only in memory, as a helper for
                        // projecting picks onto the segment, and it is never added to the
                        // database, so it is disposed after the loop. The three trailing zeros
                        // are the bulge and the start and end widths, so the segment is straight.
                        line2d.AddVertexAt(0, new Autodesk.AutoCAD.Geometry.Point2d(ACPOint1Dbl, ACPOint1dblY), 0.0, 0.0, 0.0);
                        line2d.AddVertexAt(1, new Autodesk.AutoCAD.Geometry.Point2d(ACPOint2Dbl, ACPOint2dblY), 0.0, 0.0, 0.0);
                        // The result is declared outside the loop so the while condition at the
                        // bottom can read the status of the most recent pick.
                        PromptPointResult PickPointResult;                        
                        // A grade or Z delta that is not a number ends the loop here instead of
                        // leaving the using block, so the points already added are committed.
                        try
                        {
                        do 
                        {
                            PromptPointOptions PickPointOptions = new PromptPointOptions("\nPick an offset COGO point location: ");
                            // Each pass starts with a new pick. Any status other than OK skips the
                            // whole body and then fails the loop condition, so declining a pick, or
                            // Escape at any later prompt, is how the user leaves the command.
                            PickPointResult = editor.GetPoint(PickPointOptions);
                            if (PickPointResult.Status == PromptStatus.OK)
                            {
                                // Only the picked X and Y are kept for placing the raised point.
                                // The Z of the pick does not set that point's location.
                                PickPointX = PickPointResult.Value.X;
                                PickPointY = PickPointResult.Value.Y;

                                // Passing false keeps the result on the segment itself. A pick
                                // beyond either end projects onto that end point rather than onto
                                // the extended line, and the returned Point3d lies on the polyline
                                // at the polyline's own elevation.
                                var NewCOGOPt3d = line2d.GetClosestPointTo(PickPointResult.Value, false);
                                var newCOGOPt3dX = NewCOGOPt3d.X;
                                var newCOGOPt3dY = NewCOGOPt3d.Y;

                                // Rebuilding the projection as a Point2d drops its Z, so the next
                                // distance is purely horizontal, like calcDist.
                                Autodesk.AutoCAD.Geometry.Point2d NewCOGOPt3d2d = new Autodesk.AutoCAD.Geometry.Point2d(newCOGOPt3dX, newCOGOPt3dY);

                                // Because the projection is clamped to the segment, this distance
                                // runs from 0 to calcDist. The interpolated elevation therefore
                                // stays between the two selected elevations.
                                var NewCOGOPt3dAlongDbl = ACPOint1dbl2D.GetDistanceTo(NewCOGOPt3d2d);

                                // The elevation is interpolated linearly from the first point and
                                // rounded to two decimals using Math.Round's default
                                // round-half-to-even. Example: 100.00 + 10 * 0.05 = 100.50. This
                                // rounded value is also the base for the raised point in every
                                // branch below.
                                var NewCOGOPt3dElev = Math.Round(ACPOint1Elev + (NewCOGOPt3dAlongDbl * calcSlope), 2);
                                // The prompt shows the current PointDesc as its default.
                                // AllowSpaces lets a description contain spaces; otherwise a space
                                // would end the entry.
                                PromptStringOptions DescBoxOptions = new PromptStringOptions("\n Enter DESC<" + PointDesc + ">: ");
                                DescBoxOptions.AllowSpaces = true;
                                PromptResult UserDesc = mdiActiveDocument.Editor.GetString(DescBoxOptions);
                                if (UserDesc.Status != PromptStatus.OK)
                                    break;
                                // A typed description replaces PointDesc for this pick and for
                                // later ones, while pressing Enter gives an empty string and keeps
                                // the existing one; Escape here or at any later prompt ends the
                                // command. The two outer branches then follow the same
                                // method, grade and delta prompts.
                                if (UserDesc.StringResult != String.Empty)
                                {
                                    PointDesc = UserDesc.StringResult;
                                    // Create new COGO point                                         
                                    AddCOGOPt(NewCOGOPt3d, PointDesc, NewCOGOPt3dElev, PointStyle);                                 
                                    // Queuing a graphics flush lets the new point show on screen
                                    // while the command is still waiting at the next prompt.
                                    database.TransactionManager.QueueForGraphicsFlush();

                                    // Propt for the grade/delta method
                                    PromptStringOptions CalcGridDeltaOptions = new PromptStringOptions("\n Select d to calculate pick pt elev by delta or g to calculate by grade<" + LastCalcMethod + ">: ");
                                    // The prompt shows LastCalcMethod exactly as it was last
                                    // typed, so the default may appear in lower case.
                                    PromptResult UserGridDelta = editor.GetString(CalcGridDeltaOptions);
                                    if (UserGridDelta.Status != PromptStatus.OK)
                                        break;
                                    if (UserGridDelta.StringResult != String.Empty)
                                    {
                                        // The answer is stored as typed and compared upper-cased,
                                        // so g, G, d and D all work. Any other text is stored too.
                                        // Neither branch matches it, so no raised point is made
                                        // for this pick, and that text becomes the default that a
                                        // later Enter reuses.
                                        LastCalcMethod = UserGridDelta.StringResult;
                                        string gridORdelta = LastCalcMethod.ToUpper();

                                        // On the grade path, the raised point's elevation is the
                                        // line point's elevation plus the distance from the line
                                        // point to the pick, multiplied by the grade.
                                        if (gridORdelta == "G")
                                        {
                                            // Prompt for the Grade
                                            PromptStringOptions GridOptions = new PromptStringOptions("\nGrade to pickpoint<" + Grade + "%>: ");
                                            // A grade typed here replaces Grade for later picks
                                            // and for both the typed and Enter branches. The
                                            // locals live for one run only, so the next run starts
                                            // again from GetPointSettings.
                                            PromptResult UserGrid = editor.GetString(GridOptions);
                                            if (UserGrid.Status != PromptStatus.OK)
                                                break;
                                            if (UserGrid.StringResult != String.Empty)
                                            {
                                                Grade = UserGrid.StringResult;
                                                var convertGrade = Convert.ToDouble(Grade) * 0.01;
                                                // The plan distance, so the Z of the projected point
                                                // and of the raw pick play no part.
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                // The grade is entered in percent. Example: a base
                                                // of 100.50, a distance of 5 and an entry of 2 give
                                                // 100.50 + 0.10 = 100.60. The sum is rounded to
                                                // two decimals like the line point.
                                                var calcPickZ2 = Math.Round(NewCOGOPt3dElev + (dblPickPt * convertGrade), 2);

                                                // Prompt and input the pick pt description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                // This prompt defaults to LastDesc, not PointDesc,
                                                // so raised points keep a separate remembered
                                                // description from points on the line.
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    // The raised point is placed at the picked X and Y
                                                    // with the computed elevation as its Z, and the same
                                                    // elevation is also passed as its own argument.
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ2), LastDesc, calcPickZ2, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    // An empty entry leaves LastDesc unchanged. This
                                                    // call therefore uses the previous raised-point
                                                    // description, which is pointSettings[1] until one
                                                    // is typed.
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ2), LastDesc, calcPickZ2, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (UserGrid.StringResult == String.Empty)
                                            {
                                                // Pressing Enter at the grade prompt reuses the
                                                // stored Grade, which is pointSettings[2] until the
                                                // user types a value. That stored text must itself
                                                // parse as a number.
                                                var convertGrade = Convert.ToDouble(Grade) * 0.01;
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                var calcPickZ3 = Math.Round(NewCOGOPt3dElev + (dblPickPt * convertGrade), 2);

                                                // Prompt and input the point description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ3), LastDesc, calcPickZ3, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ3), LastDesc, calcPickZ3, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                        else if (gridORdelta == "D")
                                        {
                                            // Prompt for the Z delta value from the first COGO pt
                                            PromptStringOptions ZdeltaOptions = new PromptStringOptions("\nZ delta<" + Zdelta + ">: ");
                                            // On the delta path, the entered value is added to the
                                            // line point's elevation, and the distance from the
                                            // line to the pick plays no part in the result.
                                            PromptResult UserZdelta = editor.GetString(ZdeltaOptions);
                                            if (UserZdelta.Status != PromptStatus.OK)
                                                break;
                                            if (UserZdelta.StringResult != String.Empty)
                                            {
                                                Zdelta= UserZdelta.StringResult;
                                                // A negative delta puts the raised point below the
                                                // line point, and a delta of zero puts it level with
                                                // it.
                                                var convertZdelta = Convert.ToDouble(Zdelta);
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                // Unlike the grade path, this sum is not rounded.
                                                // Example: 100.50 + (-0.15) gives 100.35 only up to
                                                // double precision, so the value passed on can carry
                                                // a tiny binary fraction.
                                                var calcPickZ1 = (NewCOGOPt3dElev + convertZdelta);

                                                // Prompt and input the point description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ1), LastDesc, calcPickZ1, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ1), LastDesc, calcPickZ1, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (UserZdelta.StringResult == String.Empty)
                                            {
                                                // Pressing Enter reuses the stored Zdelta, which is
                                                // "0.00" until the user types a value.
                                                var convertZdelta = Convert.ToDouble(Zdelta);
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                var calcPickZ0 = (NewCOGOPt3dElev + convertZdelta);

                                                // Prompt and input the point description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ0), LastDesc, calcPickZ0, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ0), LastDesc, calcPickZ0, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                    }
                                    else if (UserGridDelta.StringResult == String.Empty)
                                    {
                                        // Pressing Enter at the method prompt leaves
                                        // LastCalcMethod unchanged. On the first pick of a run,
                                        // this therefore takes the delta branch from the "d"
                                        // default.
                                        string gridORdelta = LastCalcMethod.ToUpper();

                                        if (gridORdelta == "G")
                                        {
                                            // Prompt for the Grade
                                            PromptStringOptions GridOptions = new PromptStringOptions("\nGrade to pickpoint<" + Grade + "%>: ");
                                            PromptResult UserGrid = editor.GetString(GridOptions);
                                            if (UserGrid.Status != PromptStatus.OK)
                                                break;
                                            if (UserGrid.StringResult != String.Empty)
                                            {
                                                // Grade is shared by every branch. A value typed in
                                                // any of them becomes the default shown at the next
                                                // grade prompt, whichever path reaches it.
                                                Grade = UserGrid.StringResult;
                                                var convertGrade = Convert.ToDouble(Grade) * 0.01;
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                // Example: a base of 98.25, a distance of 12 and a
                                                // grade of 0.015 give 98.25 + 0.18 = 98.43 after
                                                // rounding.
                                                var calcPickZ2 = Math.Round(NewCOGOPt3dElev + (dblPickPt * convertGrade), 2);

                                                // Prompt and input the pick pt description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ2), LastDesc, calcPickZ2, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ2), LastDesc, calcPickZ2, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (UserGrid.StringResult == String.Empty)
                                            {
                                                var convertGrade = Convert.ToDouble(Grade) * 0.01;
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                // If Grade has not been typed since the command
                                                // started, this parses pointSettings[2] again on
                                                // every pick that reaches here.
                                                var calcPickZ3 = Math.Round(NewCOGOPt3dElev + (dblPickPt * convertGrade), 2);

                                                // Prompt and input the point description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ3), LastDesc, calcPickZ3, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ3), LastDesc, calcPickZ3, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                        else if (gridORdelta == "D")
                                        {
                                            // Prompt for the Z delta value from the first COGO pt
                                            PromptStringOptions ZdeltaOptions = new PromptStringOptions("\nZ delta<" + Zdelta + ">: ");
                                            PromptResult UserZdelta = editor.GetString(ZdeltaOptions);
                                            if (UserZdelta.Status != PromptStatus.OK)
                                                break;
                                            if (UserZdelta.StringResult != String.Empty)
                                            {
                                                // Zdelta is shared across all branches in the same
                                                // way as Grade, so one typed delta serves a run of
                                                // picks if the user presses Enter afterwards.
                                                Zdelta= UserZdelta.StringResult;
                                                var convertZdelta = Convert.ToDouble(Zdelta);
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                // Example: a base of 101.20 and a delta of 0.5 give
                                                // 101.70, however far the pick lies from the line.
                                                var calcPickZ1 = (NewCOGOPt3dElev + convertZdelta);

                                                // Prompt and input the point description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ1), LastDesc, calcPickZ1, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ1), LastDesc, calcPickZ1, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (UserZdelta.StringResult == String.Empty)
                                            {
                                                var convertZdelta = Convert.ToDouble(Zdelta);
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                // The delta used here is the value typed most
                                                // recently in any branch, or "0.00" if none has been
                                                // typed.
                                                var calcPickZ0 = (NewCOGOPt3dElev + convertZdelta);

                                                // Prompt and input the point description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ0), LastDesc, calcPickZ0, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ0), LastDesc, calcPickZ0, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (UserDesc.StringResult == String.Empty)
                                {                               
                                    // Create new COGO point                                        
                                    AddCOGOPt(NewCOGOPt3d, PointDesc, NewCOGOPt3dElev, PointStyle);                                    
                                    // This branch is reached when Enter was pressed at the line
                                    // point's description prompt. PointDesc is still either
                                    // pointSettings[1] or the description typed at an earlier
                                    // pick.
                                    database.TransactionManager.QueueForGraphicsFlush();

                                    // Propt for the grade/delta method
                                    PromptStringOptions CalcGridDeltaOptions = new PromptStringOptions("\n Select d to calculate pick pt elev by delta or g to calculate by grade<" + LastCalcMethod + ">: ");
                                    // The method choice is asked again on every pick, with the
                                    // last answer as the default, so the user can switch between
                                    // grade and delta from one pick to the next.
                                    PromptResult UserGridDelta = editor.GetString(CalcGridDeltaOptions);
                                    if (UserGridDelta.Status != PromptStatus.OK)
                                        break;
                                    if (UserGridDelta.StringResult != String.Empty)
                                    {
                                        LastCalcMethod = UserGridDelta.StringResult;
                                        string gridORdelta = LastCalcMethod.ToUpper();

                                        if (gridORdelta == "G")
                                        {
                                            // Prompt for the Grade
                                            PromptStringOptions GridOptions = new PromptStringOptions("\nGrade to pickpoint<" + Grade + "%>: ");
                                            PromptResult UserGrid = editor.GetString(GridOptions);
                                            if (UserGrid.Status != PromptStatus.OK)
                                                break;
                                            if (UserGrid.StringResult != String.Empty)
                                            {
                                                // A typed grade is kept only for this run. If it
                                                // fails to parse, the exception ends the command,
                                                // and the next run starts again from
                                                // pointSettings[2].
                                                Grade = UserGrid.StringResult;
                                                var convertGrade = Convert.ToDouble(Grade) * 0.01;
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                // Example: with a pick 3 units from its projection
                                                // and a grade of 0.04, 0.12 is added to the line
                                                // point's elevation before rounding.
                                                var calcPickZ = Math.Round(NewCOGOPt3dElev + (dblPickPt * convertGrade), 2);

                                                // Prompt and input the pick pt description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (UserGrid.StringResult == String.Empty)
                                            {
                                                var convertGrade = Convert.ToDouble(Grade) * 0.01;
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                // On this path no value has been typed at any prompt
                                                // for this pick, so the stored style, descriptions
                                                // and grade fully decide the result.
                                                var calcPickZ = Math.Round(NewCOGOPt3dElev + (dblPickPt * convertGrade), 2);

                                                // Prompt and input the point description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                        else if (gridORdelta == "D")
                                        {
                                            // Prompt for the Z delta value from the first COGO pt
                                            PromptStringOptions ZdeltaOptions = new PromptStringOptions("\nZ delta<" + Zdelta + ">: ");
                                            PromptResult UserZdelta = editor.GetString(ZdeltaOptions);
                                            if (UserZdelta.Status != PromptStatus.OK)
                                                break;
                                            if (UserZdelta.StringResult != String.Empty)
                                            {
                                                Zdelta= UserZdelta.StringResult;
                                                var convertZdelta = Convert.ToDouble(Zdelta);
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                // The delta is added to the rounded line elevation,
                                                // so any rounding of the interpolated point carries
                                                // through to the raised point unchanged.
                                                var calcPickZ = (NewCOGOPt3dElev + convertZdelta);

                                                // Prompt and input the point description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (UserZdelta.StringResult == String.Empty)
                                            {
                                                var convertZdelta = Convert.ToDouble(Zdelta);
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                var calcPickZ = (NewCOGOPt3dElev + convertZdelta);

                                                // Prompt and input the point description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                    }
                                    else if (UserGridDelta.StringResult == String.Empty)
                                    {
                                        // Here Enter was pressed at both the description and
                                        // method prompts. A user can repeat all the previous
                                        // settings by picking a location and pressing Enter at
                                        // every prompt.
                                        string gridORdelta = LastCalcMethod.ToUpper();

                                        if (gridORdelta == "G")
                                        {
                                            // Prompt for the Grade
                                            PromptStringOptions GridOptions = new PromptStringOptions("\nGrade to pickpoint<" + Grade + "%>: ");
                                            PromptResult UserGrid = editor.GetString(GridOptions);
                                            if (UserGrid.Status != PromptStatus.OK)
                                                break;
                                            if (UserGrid.StringResult != String.Empty)
                                            {
                                                Grade = UserGrid.StringResult;
                                                var convertGrade = Convert.ToDouble(Grade) * 0.01;
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                // The projected point and the pick both come from
                                                // this pass of the loop, so every raised point is
                                                // measured against its own line point and never
                                                // against an earlier one.
                                                var calcPickZ = Math.Round(NewCOGOPt3dElev + (dblPickPt * convertGrade), 2);

                                                // Prompt and input the pick pt description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (UserGrid.StringResult == String.Empty)
                                            {
                                                var convertGrade = Convert.ToDouble(Grade) * 0.01;
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                // With both prompts accepted, the stored Grade is
                                                // applied to this pick's own distance. Consecutive
                                                // picks at different offsets from the line therefore
                                                // get different raised elevations.
                                                var calcPickZ = Math.Round(NewCOGOPt3dElev + (dblPickPt * convertGrade), 2);

                                                // Prompt and input the point description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                        else if (gridORdelta == "D")
                                        {
                                            // Prompt for the Z delta value from the first COGO pt
                                            PromptStringOptions ZdeltaOptions = new PromptStringOptions("\nZ delta<" + Zdelta + ">: ");
                                            PromptResult UserZdelta = editor.GetString(ZdeltaOptions);
                                            if (UserZdelta.Status != PromptStatus.OK)
                                                break;
                                            if (UserZdelta.StringResult != String.Empty)
                                            {
                                                Zdelta= UserZdelta.StringResult;
                                                var convertZdelta = Convert.ToDouble(Zdelta);
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                // The raised point's X and Y come from the pick, but
                                                // its elevation comes only from the line point and
                                                // the delta. Two picks that project to the same line
                                                // point get the same raised elevation.
                                                var calcPickZ = (NewCOGOPt3dElev + convertZdelta);

                                                // Prompt and input the point description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                            else if (UserZdelta.StringResult == String.Empty)
                                            {
                                                var convertZdelta = Convert.ToDouble(Zdelta);
                                                var dblPickPt = Common.Functions.RtnDistance(NewCOGOPt3d, PickPointResult.Value);
                                                // The raised point sits exactly Zdelta above or
                                                // below the line point. For example, a base of
                                                // 100.30 and a Zdelta of -0.50 give 99.80.
                                                var calcPickZ = (NewCOGOPt3dElev + convertZdelta);

                                                // Prompt and input the point description
                                                PromptStringOptions PickDescBoxOptions = new PromptStringOptions("\n Enter DESC<" + LastDesc + ">: ");
                                                PickDescBoxOptions.AllowSpaces = true;
                                                PromptResult UserPickDesc = mdiActiveDocument.Editor.GetString(PickDescBoxOptions);
                                                if (UserPickDesc.Status != PromptStatus.OK)
                                                    break;
                                                if (UserPickDesc.StringResult != String.Empty)
                                                {
                                                    LastDesc = UserPickDesc.StringResult;

                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                                else if (UserPickDesc.StringResult == String.Empty)
                                                {
                                                    AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(PickPointX, PickPointY, calcPickZ), LastDesc, calcPickZ, PointStyle);
                                                    // After this last creation the pick status is still
                                                    // OK, so the loop condition sends control back to a
                                                    // fresh pick prompt.
                                                    database.TransactionManager.QueueForGraphicsFlush();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Prompt the user to add another offset pt or not while staying inside of the function
                        while (PickPointResult.Status == PromptStatus.OK);
                        }
                        catch (System.FormatException)
                        {
                            editor.WriteMessage("\nValue is not a number.");
                        }
                        line2d.Dispose();

                    }
                }                
                // Commit runs after the pick loop ends or after either point selection is
                // declined. Any other exception than a value that is not a number skips it, and
                // disposing the uncommitted transaction at the end of the using block aborts it.
                acTrans.Commit();
            }            
        }
    }
}
