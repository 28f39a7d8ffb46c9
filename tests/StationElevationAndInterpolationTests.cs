/*
 * Tests for the commands that turn points, polylines and CSV rows into POINT blocks carrying
 * PTNUM, ELEV and DESC attributes. Each test builds its drawing through small helpers: Pline draws
 * a lightweight polyline, Points runs AddPt, and Blocks and Attr read back the placed blocks in
 * model-space order. The expected values are worked from plain geometry, either straight-line
 * distance or distance along a polyline, so each assertion can be checked by hand. xUnit builds a
 * fresh instance per test, so the settings written in the constructor apply to every test.
 */
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace Tests
{
    /// <summary>Station/elevation and interpolation commands (AutoCADPoints.StationElevation.cs and .VertexAndInterpolate.cs).</summary>
    public class StationElevationAndInterpolationTests : Drawing
    {
        public StationElevationAndInterpolationTests() => WriteSettings("PNTS,TOP,2");

        private string Pline(double elevation, params double[] xy)
        {
            var pl = new Polyline { Elevation = elevation };
            // Reads xy as x,y pairs and adds each vertex with zero bulge and width, so an odd
            // trailing value is ignored; every vertex shares the one Elevation.
            for (int i = 0; i < xy.Length / 2; i++) pl.AddVertexAt(i, new Point2d(xy[2 * i], xy[2 * i + 1]), 0, 0, 0);
            return Add(pl);
        }

        /// <summary>Places POINT blocks with AddPt ("x,y", elev) and returns their handles.</summary>
        private string[] Points(params string[] xyElev)
        {
            var lines = new System.Collections.Generic.List<string> { "AddPt" };
            // Each point answers the location and elevation prompts, then takes the defaults at
            // the next two prompts; the final *Cancel* ends AddPt.
            for (int i = 0; i < xyElev.Length; i += 2) lines.AddRange(new[] { xyElev[i], xyElev[i + 1], "", "" });
            lines.Add("*Cancel*");
            Run(lines.ToArray());
            // Returns the handle of every block reference in model space, not just the new ones,
            // so callers use it before placing other blocks.
            return Blocks().Select(b => b.Handle.ToString()).ToArray();
        }

        private BlockReference[] Blocks() => ModelSpace().OfType<BlockReference>().ToArray();
        private string[] Attr(string tag) => Blocks().Select(b => Attribute(b, tag)).ToArray();

        [Fact]
        public void ImportStaElevCSVPlacesRowsAtXYWithStationFileElev()
        {
            // Row 11 has station 25 and offset 3 but X 10, Y 20; the assertions show the block
            // goes to X,Y at Z = ELEV, and station and offset are not used.
            File.WriteAllLines(InFolder("sta.csv"), new[] { "PTNUM,STATION,ELEV,OFFSET,X,Y", "11,25,101.5,3,10,20", "12,50,102,0,30,40" });
            Run("ImportStaElevCSV", InFolder("sta.csv"), "", "EP", "4", "MH");
            Assert.Equal(new[] { "11", "12" }, Attr("PTNUM"));
            Assert.Equal(new[] { "101.5", "102" }, Attr("ELEV"));
            Assert.Equal(new[] { "EP", "MH" }, Attr("DESC"));
            Assert.Equal(new Point3d(10, 20, 101.5), Blocks()[0].Position);
            // A description of several words is kept whole.
            Run("ImportStaElevCSV", InFolder("sta.csv"), "", "EDGE OF PAVEMENT", "", "MH");
            Assert.Equal(new[] { "EDGE OF PAVEMENT", "MH" }, Attr("DESC").Skip(2));
        }

        [Fact]
        public void ExportStaElevCSVWritesStationOffsetAndSortedCopy()
        {
            // The polyline runs along y = 0, so each station equals x and each offset equals y:
            // the block at (25,3) gives station 25 and offset 3.
            var pts = Points("25,3", "101.5", "5,0", "100");
            var pl = Pline(0, 0, 0, 50, 0);
            Run("ExportStaElevCSV", string.Join(" ", pts), pl, InFolder("out.csv"));
            Assert.Equal(new[] { "PTNUM,STATION,ELEV,OFFSET,X,Y", "1,25,101.5,3,25,3", "2,5,100,0,5,0" }, File.ReadAllLines(InFolder("out.csv")));
            // The sorted copy orders rows by station, so 5 comes before 25, and it writes a space
            // after the first comma.
            Assert.Equal(new[] { "PTNUM,STATION,ELEV,OFFSET,X,Y", "2, 5,100,0,5,0", "1, 25,101.5,3,25,3" }, File.ReadAllLines(InFolder("out-Sorted.csv")));
            // Exporting again to the same file replaces it and its sorted copy.
            Run("ExportStaElevCSV", pts[1], pl, InFolder("out.csv"));
            Assert.Equal(new[] { "PTNUM,STATION,ELEV,OFFSET,X,Y", "2,5,100,0,5,0" }, File.ReadAllLines(InFolder("out.csv")));
            Assert.Equal(new[] { "PTNUM,STATION,ELEV,OFFSET,X,Y", "2, 5,100,0,5,0" }, File.ReadAllLines(InFolder("out-Sorted.csv")));
            // A block beyond the end is measured to that end.
            Run("ExportStaElevCSV", string.Join(" ", pts), Pline(0, 0, 0, 21, 0), InFolder("end.csv"));
            // On a polyline that ends at (21,0), the block at (25,3) gets station 21 and offset 5,
            // its distance from that end point (a 4 by 3 triangle).
            Assert.Equal(new[] { "PTNUM,STATION,ELEV,OFFSET,X,Y", "1,21,101.5,5,25,3", "2,5,100,0,5,0" }, File.ReadAllLines(InFolder("end.csv")));
            // Blocks at Z = ELEV on the polyline in plan have offset 0.
            var raised = RaisedPair();
            Run("ExportStaElevCSV", string.Join(" ", raised), Pline(0, 0, 50, 30, 90), InFolder("raised-out.csv"));
            // The polyline from (0,50) to (30,90) is 50 long; the expected rows put 21 at its
            // start with ELEV 50 and 22 at its end with ELEV 55.
            Assert.Equal(new[] { "PTNUM,STATION,ELEV,OFFSET,X,Y", "21,0,50,0,0,50", "22,50,55,0,30,90" }, File.ReadAllLines(InFolder("raised-out.csv")));
        }

        [Fact]
        public void InterpElevPtPlacesTypedElevationOnTheChord()
        {
            var pts = Points("0,0", "100", "30,40", "110");
            // The chord runs from (0,0) at 100 to (30,40) at 110 and is 50 long; 104 lies 40% of
            // the way up, at (12,16). The next answer, 120, is outside 100..110 and only prints a
            // message.
            var output = Run("InterpElevPt", pts[0], pts[1], "104", "", "", "120", "*Cancel*");
            var b = Blocks()[2];
            Assert.Equal(new[] { "3", "104", "TOP" }, new[] { "PTNUM", "ELEV", "DESC" }.Select(t => Attribute(b, t)));
            Assert.Equal(12, b.Position.X, 9);
            Assert.Equal(16, b.Position.Y, 9);
            Assert.Contains("Elevation was not between points.", output);
            var raised = RaisedPair();
            Run("InterpElevPt", raised[0], raised[1], "52.5", "", "", "*Cancel*");
            // 52.5 is halfway between 50 and 55, so the block lands at the midpoint, (15,70).
            Assert.Equal(15, Blocks().Last().Position.X, 9);
            Assert.Equal(70, Blocks().Last().Position.Y, 9);
        }

        [Fact]
        public void InterpElevPolyPtFollowsThePolyline()
        {
            // The path along the polyline from (0,0) to (20,10) is 20 + 10 = 30 long; 104 lies 40%
            // of the way from 100 to 110, which is 12 along the first leg.
            var pl = Pline(0, 0, 0, 20, 0, 20, 30);
            var pts = Points("20,10", "110", "0,0", "100");
            Run("InterpElevPolyPt", pts[0], pts[1], pl, "104", "CL", "", "*Cancel*");
            var b = Blocks()[2];
            Assert.Equal(new[] { "3", "104", "CL" }, new[] { "PTNUM", "ELEV", "DESC" }.Select(t => Attribute(b, t)));
            Assert.Equal(new Point3d(12, 0, 0), b.Position);
            var raised = RaisedPair();
            Run("InterpElevPolyPt", raised[0], raised[1], Pline(0, 0, 50, 30, 90), "52.5", "", "", "*Cancel*");
            Assert.Equal(new Point3d(15, 70, 0), Blocks().Last().Position);
        }

        [Fact]
        public void AddStatPtsPlacesAPointEveryIncrementAndNoneForAZeroOne()
        {
            var pts = Points("0,0", "100", "30,40", "110");
            // The first run leaves the increment empty and places nothing. The second uses 20 on
            // the 50-long chord, which puts points at 20 and 40 with ELEV 104 and 108; the one at
            // 40 lands at (24,32).
            Run("AddStatPts", pts[0], pts[1], "", "AddStatPts", pts[0], pts[1], "20", "A", "", "B", "");
            Assert.Equal(new[] { "1", "2", "3", "4" }, Attr("PTNUM"));
            Assert.Equal(new[] { "100", "110", "104", "108" }, Attr("ELEV"));
            Assert.Equal(new[] { "A", "B" }, Attr("DESC").Skip(2));
            Assert.Equal(new Point3d(24, 32, 0), Blocks()[3].Position);
            var raised = RaisedPair();
            Run("AddStatPts", raised[0], raised[1], "10", "C", "", "", "", "", "", "", "", "", "");
            // Skip(6) passes over the four earlier blocks and the raised pair. An increment of 10
            // on the 50-long raised chord gives five new points, ELEV 51 through 55.
            Assert.Equal(new[] { "51", "52", "53", "54", "55" }, Attr("ELEV").Skip(6));
        }

        [Fact]
        public void AddPtAtVertex2DPolylineUsesThePolylineElevation()
        {
            var pl = Pline(12.5, 0, 0, 10, 0, 10, 5);
            // The assertions show that an empty DESC answer repeats the previous description: TOP
            // for the first vertex, then EP typed once and reused.
            Run("AddPtAtVertex2DPolyline", pl, "", "", "EP", "", "", "");
            Assert.Equal(new[] { "1", "2", "3" }, Attr("PTNUM"));
            Assert.Equal(new[] { "12.5", "12.5", "12.5" }, Attr("ELEV"));
            Assert.Equal(new[] { "TOP", "EP", "EP" }, Attr("DESC"));
            Assert.Equal(new Point3d(10, 5, 12.5), Blocks()[2].Position);
            // Esc at a DESC prompt ends the command.
            Run("AddPtAtVertex2DPolyline", pl, "", "", "*Cancel*", "", "");
            // Esc comes at the second vertex's DESC prompt, so only the first vertex adds a block:
            // 3 + 1 = 4.
            Assert.Equal(4, Blocks().Length);
        }

        [Fact]
        public void AddPtAtVertex3DPolylineUsesEachVertexZ()
        {
            var pl = Add(new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection { new Point3d(0, 0, 1), new Point3d(5, 0, 2), new Point3d(5, 5, 3.25) }, false));
            Run("AddPtAtVertex3DPolyline", pl, "", "", "", "", "MH", "");
            Assert.Equal(new[] { "1", "2", "3" }, Attr("PTNUM"));
            Assert.Equal(new[] { "1", "2", "3.25" }, Attr("ELEV"));
            Assert.Equal(new[] { "TOP", "TOP", "MH" }, Attr("DESC"));
            // Esc at a DESC prompt ends the command.
            Run("AddPtAtVertex3DPolyline", pl, "", "", "*Cancel*", "", "");
            Assert.Equal(4, Blocks().Length);
        }

        [Fact]
        public void AddPtAtVertexIgnoresAPickThatIsNoPolyline()
        {
            var pts = Points("0,0", "100");
            // The first pick is a POINT block, not a polyline, so the command places nothing; the
            // second command is then cancelled.
            Run("AddPtAtVertex2DPolyline", pts[0], "AddPtAtVertex3DPolyline", "*Cancel*");
            Assert.Single(Blocks());
        }

        [Fact]
        public void InterpolatePtBetween2PtsUsesStraightDistance()
        {
            var pts = Points("0,0", "100", "30,40", "110");
            // (6,8) is 10 from (0,0) along the 50-long chord, which gives 100 + 0.2 × 10 = 102.
            Run("InterpolatePtBetween2Pts", pts[0], pts[1], "6,8", "", "", "*Cancel*");
            var b = Blocks()[2];
            Assert.Equal(new[] { "3", "102", "TOP" }, new[] { "PTNUM", "ELEV", "DESC" }.Select(t => Attribute(b, t)));
            Assert.Equal(new Point3d(6, 8, 0), b.Position);
            var raised = RaisedPair();
            Run("InterpolatePtBetween2Pts", raised[0], raised[1], "15,70", "", "", "*Cancel*");
            Assert.Equal("52.5", Attribute(Blocks().Last(), "ELEV"));
        }

        [Fact]
        public void InterpolatePtBetween2PtsPolyUsesDistanceAlongThePolyline()
        {
            var pl = Pline(0, 0, 0, 20, 0, 20, 30);
            var pts = Points("20,10", "103", "0,0", "100");
            // Measured along the polyline, (0,0) is at 0, (20,10) at 30 and (20,20) at 40. The
            // slope of 3 per 30 is carried past the second point: 100 + 40 × 0.1 = 104.
            Run("InterpolatePtBetween2PtsPoly", pl, pts[0], pts[1], "20,20", "END", "", "*Cancel*");
            var b = Blocks()[2];
            Assert.Equal(new[] { "3", "104", "END" }, new[] { "PTNUM", "ELEV", "DESC" }.Select(t => Attribute(b, t)));
            // The same on a polyline drawn at an elevation.
            Run("InterpolatePtBetween2PtsPoly", Pline(5, 0, 0, 20, 0, 20, 30), pts[0], pts[1], "20,20", "", "", "*Cancel*");
            Assert.Equal("104", Attribute(Blocks().Last(), "ELEV"));
            Assert.Equal(4, Blocks().Length);
        }
    }
}
