using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace Tests
{
    /// <summary>Stations and 3D polylines along a 2D polyline (0,0)-(10,0)-(20,0) between POINT blocks at its ends (ELEV 10 and 12).</summary>
    public class PolylineCommandsTests : Drawing
    {
        private readonly string a, b, pline;

        public PolylineCommandsTests()
        {
            WriteSettings("PNTS,TOP,2");
            Run("AddPolyLine", "0,0", "10,0", "20,0", "", "AddPt", "0,0", "10", "", "", "20,0", "12", "", "", "*Cancel*");
            var blocks = ModelSpace().OfType<BlockReference>().ToArray();
            a = blocks[0].Handle.ToString();
            b = blocks[1].Handle.ToString();
            pline = ModelSpace().OfType<Polyline>().Single().Handle.ToString();
        }

        private static Point3d[] Vertices(Polyline3d p) =>
            p.Cast<ObjectId>().Select(id => ((PolylineVertex3d)id.GetObject(OpenMode.ForRead)).Position).ToArray();

        [Fact]
        public void AddStatPtsPolyPlacesPointsAtEachIncrement()
        {
            Run("AddStatPtsPoly", pline, a, b, "8", "S1", "", "", "");
            var added = ModelSpace().OfType<BlockReference>().Skip(2).ToArray();
            Assert.Equal(new[] { 8.0, 16.0 }, added.Select(br => br.Position.X));
            Assert.Equal(new[] { "10.8", "11.6" }, added.Select(br => Attribute(br, "ELEV")));
            Assert.Equal(new[] { "3", "4" }, added.Select(br => Attribute(br, "PTNUM")));
            // Escape at DESC ends the command without a point.
            Run("AddStatPtsPoly", pline, a, b, "8", "*Cancel*", "");
            Assert.Equal(4, ModelSpace().OfType<BlockReference>().Count());
            var raised = RaisedPair();
            Run("AddPolyLine", "0,50", "30,90", "");
            Run("AddStatPtsPoly", ModelSpace().OfType<Polyline>().Last().Handle.ToString(), raised[0], raised[1], "25", "S2", "", "", "");
            added = ModelSpace().OfType<BlockReference>().Skip(6).ToArray();
            Assert.Equal(new[] { new Point3d(15, 70, 0), new Point3d(30, 90, 0) }, added.Select(br => br.Position));
            Assert.Equal(new[] { "52.5", "55" }, added.Select(br => Attribute(br, "ELEV")));
        }

        [Fact]
        public void AddStatPtsPolyPlacesNothingForTheDefaultZeroIncrement()
        {
            Run("AddStatPtsPoly", pline, a, b, "");
            Assert.Equal(2, ModelSpace().OfType<BlockReference>().Count());
        }

        [Fact]
        public void Create3DPolyFromCLAndFromCSVFollowTheCentreLineGrade()
        {
            // A zero increment is refused and asked again.
            Assert.Contains("Value must be nonzero.", Run("Create3DPolyFromCL", pline, a, b, "0", "5"));
            var made = ModelSpace().OfType<Polyline3d>().Single();
            var v = Vertices(made);
            Assert.Equal(new Point3d(0, 0, 10), v.First());
            Assert.Equal(new Point3d(20, 0, 12), v.Last());
            Assert.All(v, p => Assert.Equal(10 + p.X * 0.1, p.Z, 9));
            Assert.Contains(new Point3d(15, 0, 11.5), v);
            Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "TEMP-Sorted.csv")));

            Run("Create3DPolyFromCSV");
            Assert.Equal(v, Vertices(ModelSpace().OfType<Polyline3d>().Last()));
            // The end block may have the lower station.
            Run("Create3DPolyFromCL", pline, b, a, "5");
            Assert.Equal(v.Distinct(), Vertices(ModelSpace().OfType<Polyline3d>().Last()).Distinct());

            var raised = RaisedPair();
            Run("AddPolyLine", "0,50", "30,90", "");
            Run("Create3DPolyFromCL", ModelSpace().OfType<Polyline>().Last().Handle.ToString(), raised[0], raised[1], "25");
            v = Vertices(ModelSpace().OfType<Polyline3d>().Last());
            Assert.Equal(new Point3d(0, 50, 50), v.First());
            Assert.Equal(new Point3d(30, 90, 55), v.Last());
            Assert.Contains(new Point3d(15, 70, 52.5), v);
        }

        [Fact]
        public void Offset3DPolyShiftsEachVertexInPlanAndZ()
        {
            Run("Add3DPolyLine", "0,0,1", "10,0,2", "10,10,3", "");
            var source = ModelSpace().OfType<Polyline3d>().Single().Handle.ToString();
            Run("Offset3DPoly", source, "1", "0.5");
            var offset = Vertices(ModelSpace().OfType<Polyline3d>().Last());
            Assert.Equal(new[] { new Point3d(0, -1, 1.5), new Point3d(11, -1, 2.5), new Point3d(11, 10, 3.5) },
                offset.Select(p => new Point3d(System.Math.Round(p.X, 9), System.Math.Round(p.Y, 9), p.Z)));
        }
    }
}
