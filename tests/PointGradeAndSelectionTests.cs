/*
 * Exercises the point tools that work from plain entities: placing points by grade along 2D and 3D
 * polylines or straight from a base, reporting distance and grade between points, exporting
 * selections and windows to CSV, and importing CSV rows as points and circles. Every test starts
 * with settings PNTS,TOP,2, so new blocks get description TOP, and wherever a grade prompt is left
 * empty the results match 2 %. Points are placed through AddPt and passed to later commands as
 * handles in the scripted replies. Grades apply to plan distance, while the reported distance
 * between raised blocks is measured in 3D.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace Tests
{
    /// <summary>Point tools on plain entities: grades along polylines, reports, selections, CSV imports.</summary>
    public class PointGradeAndSelectionTests : Drawing
    {
        public PointGradeAndSelectionTests() => WriteSettings("PNTS,TOP,2");

        // (0,0) → (30,0) → (30,40): 70 long.
        private static readonly Point3d[] Path = { new Point3d(0, 0, 0), new Point3d(30, 0, 0), new Point3d(30, 40, 0) };
        /// <summary>
        /// Builds a flat lightweight polyline along Path, zero width and no bulges, and returns its
        /// handle.
        /// </summary>
        private string Polyline2d()
        {
            var pl = new Polyline();
            for (int i = 0; i < Path.Length; i++) pl.AddVertexAt(i, new Point2d(Path[i].X, Path[i].Y), 0, 0, 0);
            return Add(pl);
        }

        /// <summary>Places a POINT block with AddPt and returns its handle.</summary>
        private string Point(string at, string elev, string desc = "")
        {
            // Replies are point, elevation, description and an empty rotation; *Cancel* then ends
            // AddPt at its next point prompt.
            Run("AddPt", at, elev, desc, "", "*Cancel*");
            // Relies on model space listing the new block last.
            return Blocks().Last().Handle.ToString();
        }

        private BlockReference[] Blocks() => ModelSpace().OfType<BlockReference>().ToArray();
        private static string[] Attrs(BlockReference b) => new[] { "PTNUM", "ELEV", "DESC" }.Select(t => Attribute(b, t)).ToArray();

        [Fact]
        public void AddPtDistGradePoly3DGradesAlongThePolylineEitherWay()
        {
            // The 3D polyline follows the same 70-long path with every Z at 0.
            var pl = Add(new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(Path), false));
            var bas = Point("10,0", "100");
            // Base (10,0) at 100. Picking (30,20) is 20 to the corner plus 20 up, 40 along the
            // path, and with the grade left empty 40 × 2 % = 0.8 gives 100.8. Picking (0,0) with
            // grade 1 goes 10 back toward the start: 100 − 0.1 = 99.9.
            Run("AddPtDistGradePoly3D", pl, bas, "30,20", "", "", "", "0,0", "1", "BOT", "", "*Cancel*");
            var b = Blocks();
            Assert.Equal(new[] { "2", "100.8", "TOP" }, Attrs(b[1]));
            // The block sits at the pick itself, Z 0, not at its elevation.
            Assert.Equal(new Point3d(30, 20, 0), b[1].Position);
            Assert.Equal(new[] { "3", "99.9", "BOT" }, Attrs(b[2]));
            // Enter at the pick asks for a distance; Esc there places nothing.
            var output = Run("AddPtDistGradePoly3D", pl, bas, "", "*Cancel*");
            // An empty pick switches to a distance prompt, and its Esc shows in the echoed output.
            Assert.Contains("Distance from basepoint: *Cancel*", output);
            Assert.Equal(3, Blocks().Length);
        }

        [Fact]
        public void AddPtDistGradePoly2DPlacesAPointAtATypedDistance()
        {
            var pl = Polyline2d();
            var bas = Point("5,0", "50");
            // From the base at (5,0), 30 along runs 25 to the corner and 5 up to (30,5); 30 × 2 %
            // = 0.6 gives 50.6.
            Run("AddPtDistGradePoly2D", pl, bas, "", "30", "", "EP", "");
            var b = Blocks().Last();
            Assert.Equal(new Point3d(30, 5, 0), b.Position);
            Assert.Equal(new[] { "2", "50.6", "EP" }, Attrs(b));
            // Esc at the distance places nothing.
            Run("AddPtDistGradePoly2D", pl, bas, "", "*Cancel*");
            Assert.Equal(2, Blocks().Length);
        }

        [Fact]
        public void InfoBetween2PtsReportsStraightAndAlongAPolyline()
        {
            var a = Point("0,0", "100");
            var b = Point("30,40", "101.5");
            var output = Run("InfoBetween2Pts", a, b, "OK");
            // 3-4-5 gives 50 in plan, and the 1.5 rise over 50 is 3 %.
            Assert.Contains("distance = 50\n grade = 3", output);
            output = Run("InfoBetween2PtsPoly", a, b, Polyline2d(), "OK");
            // Along the polyline the distance is 70, so 1.5 / 70 = 2.1428… shown as 2.143.
            Assert.Contains("distance between points on polyline = 70\n grade = 2.143", output);
            // Blocks at Z = ELEV: the grade is the rise over the plan distance.
            var raised = RaisedPair();
            output = Run("InfoBetween2Pts", raised[0], raised[1], "OK");
            // (0,50,50) to (30,90,55): 50 in plan and 5 up, so √(2500 + 25) ≈ 50.249, and 5 / 50 =
            // 10 %.
            Assert.Contains("distance = 50.249\n grade = 10", output);
        }

        [Fact]
        public void PointSelectionExportsInsertionPoints()
        {
            var a = Point("1.5,2,3", "9");
            var b = Point("4,5", "9");
            // Puts block a in the pickfirst set before the command runs, which it reports as a
            // count of 1.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.SetImpliedSelection(new[] { Blocks()[0].ObjectId });
            var output = Run("PointSelection", a, InFolder("pts.csv"));
            Assert.Contains("Pickfirst selection: 1", output);
            // ELEV here is the insertion Z from the pick 1.5,2,3, not the attribute 9.
            Assert.Equal(new[] { "X,Y,ELEV", "1.5,2,3" }, File.ReadAllLines(InFolder("pts.csv")));
            // Saving to the same file replaces it.
            Run("PointSelection", b, InFolder("pts.csv"));
            // b was picked at 4,5, so its Z is 0.
            Assert.Equal(new[] { "X,Y,ELEV", "4,5,0" }, File.ReadAllLines(InFolder("pts.csv")));
            // An entity that is no block is left out.
            var line = Add(new Line(new Point3d(0, 0, 0), new Point3d(1, 1, 0)));
            Run("PointSelection", line + " " + a, InFolder("pts.csv"));
            // Only a is written.
            Assert.Equal(new[] { "X,Y,ELEV", "1.5,2,3" }, File.ReadAllLines(InFolder("pts.csv")));
        }

        [Fact]
        public void SelectObjectsByWindowExportsThePointsInside()
        {
            // A line inside the window is left out.
            Add(new Line(new Point3d(0.5, 0.5, 0), new Point3d(1.5, 1.5, 0)));
            Point("1,1", "10", "A");
            Point("50,50", "11", "B");
            Point("8,9", "12", "C");
            // The window (0,0)–(10,10) holds A at (1,1) and C at (8,9); B at (50,50) is outside,
            // and C has PTNUM 3 because B took 2.
            Run("SelectObjectsByWindow", "0,0", "10,10", InFolder("w.csv"));
            Assert.Equal(new[] { "PTNUM,X,Y,ELEV,DESC", "1,1,1,10,A", "3,8,9,12,C" }, File.ReadAllLines(InFolder("w.csv")));
            Run("SelectObjectsByWindow", "0,0", "2,2", InFolder("w.csv"));
            // A smaller window rewrites the file with A alone.
            Assert.Equal(new[] { "PTNUM,X,Y,ELEV,DESC", "1,1,1,10,A" }, File.ReadAllLines(InFolder("w.csv")));
        }

        [Fact]
        public void GetDistanceCommandsMeasureAndLabel()
        {
            var output = Run("GetDistanceBetweenPickPoints", "0,0", "3,4");
            // Picks (0,0) and (3,4), a 3-4-5 distance, and the command draws a line between them.
            Assert.Contains("Distance = 5 ", output);
            var line = ModelSpace().OfType<Line>().Single();
            Assert.Equal(new Point3d(3, 4, 0), line.EndPoint);
            var a = Point("0,0", "100");
            var b = Point("30,40", "101");
            Run("GetDistanceBetweenPts", a, b);
            var m = ModelSpace().OfType<MText>().Single();
            // 50 in plan with a rise of 1 gives 2 %; the label sits at the midpoint (15,20).
            Assert.Equal("50m @ 2%", m.Contents);
            Assert.Equal(new Point3d(15, 20, 0), m.Location);
            // Blocks at Z = ELEV: the grade is the rise over the plan distance.
            var raised = RaisedPair();
            Run("GetDistanceBetweenPts", raised[0], raised[1]);
            // The 50.249 3D distance is labelled to two places as 50.25.
            Assert.Equal("50.25m @ 10%", ModelSpace().OfType<MText>().Last().Contents);
        }

        [Fact]
        public void AddPtDistGradeRaisesByGradeOverPlanDistance()
        {
            var bas = Point("0,0", "100");
            // From the base at 100: grade left empty, (3,4) lies 5 away and 5 × 2 % = 0.1 gives
            // 100.1; the base is asked again, and grade −10 with (6,8) 10 away gives 100 − 1 = 99.
            // The second run is cancelled at the pick and adds nothing.
            Run("AddPtDistGrade", bas, "", "3,4", "", "", bas, "-10", "6,8", "LOW", "", "*Cancel*",
                "AddPtDistGrade", bas, "", "*Cancel*");
            var b = Blocks();
            Assert.Equal(3, b.Length);
            Assert.Equal(new[] { "2", "100.1", "TOP" }, Attrs(b[1]));
            Assert.Equal(new[] { "3", "99", "LOW" }, Attrs(b[2]));
        }

        [Fact]
        public void CsvImportsPlacePointsAndCircles()
        {
            // The # line is skipped and the quoted description keeps its comma; the second
            // ImportCSVCircle gets an empty file reply and adds nothing.
            File.WriteAllLines(InFolder("p.csv"), new[] { "P,E,N,Z,D", "1,10,20,5,EP", "# note", "2,11.5,21,6,\"MH, top\"" });
            Run("ImportPickPointsCSV", InFolder("p.csv"), "ImportCSVCircle", InFolder("p.csv"), "ImportCSVCircle", "");
            Assert.Equal(new[] { new Point3d(10, 20, 5), new Point3d(11.5, 21, 6) }, ModelSpace().OfType<DBPoint>().Select(p => p.Position));
            Assert.Equal(new[] { new Point3d(10, 20, 5), new Point3d(11.5, 21, 6) }, ModelSpace().OfType<Circle>().Select(c => c.Center));
            // Circles have radius 2, and the point style is left at 34 with size 1.
            Assert.Equal(2.0, ModelSpace().OfType<Circle>().First().Radius);
            Assert.Equal(34, Db.Pdmode);
            Assert.Equal(1.0, Db.Pdsize);
            // A row without DESC, read on a machine with a decimal comma.
            File.WriteAllLines(InFolder("q.csv"), new[] { "P,E,N,Z", "3,1.5,2,3" });
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE the decimal separator is a comma, so 1.5 still reading as 1.5 shows the
            // parse ignores the thread culture; finally restores the culture for later tests. The
            // row also has no DESC column.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try { Run("ImportPickPointsCSV", InFolder("q.csv"), "ImportCSVCircle", InFolder("q.csv")); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
            Assert.Equal(new Point3d(1.5, 2, 3), ModelSpace().OfType<DBPoint>().Last().Position);
            Assert.Equal(new Point3d(1.5, 2, 3), ModelSpace().OfType<Circle>().Last().Center);
        }

        [Fact]
        public void AddPickPointByUserPickPlacesAPointPerPick()
        {
            Run("AddPickPointByUserPick", "1,2", "3,4,5", "*Cancel*");
            // A 2D pick gets Z 0; a 3D pick keeps its Z.
            Assert.Equal(new[] { new Point3d(1, 2, 0), new Point3d(3, 4, 5) }, ModelSpace().OfType<DBPoint>().Select(p => p.Position));
        }
    }
}
