/*
 * Places POINT blocks from texts, nodes and grade meeting points, and writes and reads link xdata,
 * all through commands run with scripted answers. The settings written in the constructor supply
 * the layer, DESC and grade out that the grade commands use when a prompt is answered with an
 * empty line. Points places blocks with AddPt and returns the handles the grade commands are then
 * given, while Blocks and Attr read the results back. Expected positions and elevations come from
 * solving where the grade in from one point meets the grade out from the other.
 */
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using StandIn;
using Xunit;

namespace Tests
{
    /// <summary>Points from texts and nodes, grade meeting points, link xdata (AutoCADPoints.TextNodeAndHLLine.cs; GXD of .COGOPoints.cs).</summary>
    public class TextNodeAndGradeMeetingTests : Drawing
    {
        // The grade commands read the grade out as a fourth field.
        public TextNodeAndGradeMeetingTests() => WriteSettings("PNTS,TOP,2,3");

        /// <summary>
        /// Only block references count, so texts, nodes and polylines in the drawing are left out.
        /// </summary>
        private BlockReference[] Blocks() => ModelSpace().OfType<BlockReference>().ToArray();
        private string[] Attr(string tag) => Blocks().Select(b => Attribute(b, tag)).ToArray();

        /// <summary>Places POINT blocks with AddPt ("x,y", elev) and returns their handles.</summary>
        private string[] Points(params string[] xyElev)
        {
            var lines = new System.Collections.Generic.List<string> { "AddPt" };
            // Each point takes x,y and the elevation, then two empty lines that accept the
            // defaults of the following prompts.
            for (int i = 0; i < xyElev.Length; i += 2) lines.AddRange(new[] { xyElev[i], xyElev[i + 1], "", "" });
            // Esc ends AddPt's repeated prompts.
            lines.Add("*Cancel*");
            Run(lines.ToArray());
            // Returns the handles of every block in model space, including any placed earlier.
            return Blocks().Select(b => b.Handle.ToString()).ToArray();
        }

        [Fact]
        public void Text2PointTurnsElevationTextsIntoBlocks()
        {
            var texts = "[" + string.Join(",", new[] { ("101.5", "1, 2", "3, 2"), ("EL", "9, 9", "0, 0"), ("99.25", "5, 6", "0, 0"), ("98", "7, 8", "0, 0") }.Select(t =>
                $"{{ \"type\": \"DBText\", \"Layer\": \"SPOT\", \"TextString\": \"{t.Item1}\", \"Position\": [{t.Item2}, 0], \"AlignmentPoint\": [{t.Item3}, 0] }}")) + "]";
            // The texts are spliced in as model-space children of the base points.json drawing.
            var json = File.ReadAllText(InFolder("points.json")).Replace("\"*Model_Space\"", "\"*Model_Space\", \"children\": " + texts);
            File.WriteAllText(InFolder("texts.json"), json);
            Db = Host.Open(InFolder("texts.json")).Database;
            // Alignment point with a new DESC, text that is not a number skipped, insertion point keeping it, then an unknown option.
            var output = Run("Text2Point", "ALL", "a", "EP", "", "I", "", "", "X");
            Assert.Contains("[Alert] Number of objects selected: 4", output);
            Assert.Contains("Text is not a number: EL", output);
            Assert.Contains("Invalid option", output);
            // Only the two numeric texts become blocks: the first is placed at its alignment point
            // 3,2 and the second at its insertion point 5,6, while 98 gets no block.
            Assert.Equal(new[] { "101.5", "99.25" }, Attr("ELEV"));
            Assert.Equal(new[] { "1", "2" }, Attr("PTNUM"));
            Assert.Equal(new[] { "EP", "EP" }, Attr("DESC"));
            Assert.Equal(new[] { new Point3d(3, 2, 0), new Point3d(5, 6, 0) }, Blocks().Select(b => b.Position));
            // The block layer is the text's layer with -Block appended.
            Assert.All(Blocks(), b => Assert.Equal("SPOT-Block", b.Layer));
        }

        [Fact]
        public void Node2PointTakesElevationFromTheNodes()
        {
            var output = Run("Node2Point", "ALL");
            // With no nodes in the drawing the selection counts zero.
            Assert.Contains("Number of objects slected: 0", output);
            Run("AddPickPointByUserPick", "1,2,95.4", "3,4,96", "*Cancel*");
            Run("Node2Point", "ALL", "MH", "", "", "");
            Assert.Equal(new[] { "95.4", "96" }, Attr("ELEV"));
            Assert.Equal(new[] { "1", "2" }, Attr("PTNUM"));
            Assert.Equal(new[] { "MH", "MH" }, Attr("DESC"));
            // Each block sits at its node, Z included, and the elevation text is the node's Z.
            Assert.Equal(new[] { new Point3d(1, 2, 95.4), new Point3d(3, 4, 96) }, Blocks().Select(b => b.Position));
            Assert.All(Blocks(), b => Assert.Equal("0-Block", b.Layer));
        }

        [Fact]
        public void AddPtHLLinePlacesTheGradeMeetingPoint()
        {
            var pts = Points("0,0", "100", "30,40", "100.5");
            // 100 + 2% x = 100.5 + 3% (50 - x) gives x = 40; parallel grades meet nowhere.
            var output = Run("AddPtHLLine", pts[0], pts[1], "2", "", "", "", "AddPtHLLine", pts[0], pts[1], "2", "-2");
            var b = Blocks()[2];
            // With x = 40 the elevation is 100 + 0.02 × 40 = 100.8, and 40 of the 50 plan units
            // from 0,0 toward 30,40 is 0.8 × (30,40) = (24,32); PTNUM continues after the two
            // points.
            Assert.Equal(new[] { "3", "100.8", "TOP" }, new[] { "PTNUM", "ELEV", "DESC" }.Select(t => Attribute(b, t)));
            Assert.Equal(24, b.Position.X, 9);
            Assert.Equal(32, b.Position.Y, 9);
            Assert.Equal("PNTS", b.Layer);
            Assert.Contains("No intersection found using these two points", output);
            // The failed second run added no block.
            Assert.Equal(3, Blocks().Length);
            Assert.Contains("Grade in must be a number.", Run("AddPtHLLine", pts[0], pts[1], "x"));
            // 50 + 12% x = 55 + 2% (50 - x) gives x = 42.857 along the plan line.
            var raised = RaisedPair();
            Run("AddPtHLLine", raised[0], raised[1], "12", "2", "", "");
            // 50 + 0.12 × 42.857 = 55.143, shown to two places.
            Assert.Equal("55.14", Attribute(Blocks().Last(), "ELEV"));
            Assert.Equal(25.7143, Blocks().Last().Position.X, 4);
            Assert.Equal(84.2857, Blocks().Last().Position.Y, 4);
        }

        [Fact]
        public void AddPtHLLinePolyMeasuresFromTheFirstBlockStation()
        {
            var pts = Points("10,0", "100", "20,30", "100.5");
            var pl = new Polyline();
            pl.AddVertexAt(0, new Point2d(0, 0), 0, 0, 0);
            pl.AddVertexAt(1, new Point2d(20, 0), 0, 0, 0);
            pl.AddVertexAt(2, new Point2d(20, 40), 0, 0, 0);
            Add(pl);
            // Stations 10 and 50: 100 + 2% x = 100.5 + 3% (40 - x) gives x = 34, station 44.
            Run("AddPtHLLinePoly", pl.Handle.ToString(), pts[0], pts[1], "2", "", "", "");
            var b = Blocks()[2];
            // The elevation is 100 + 0.02 × 34 = 100.68, and station 44 lies 24 up the second
            // segment from 20,0, giving 20,24.
            Assert.Equal(new[] { "3", "100.68", "TOP" }, new[] { "PTNUM", "ELEV", "DESC" }.Select(t => Attribute(b, t)));
            Assert.Equal(20, b.Position.X, 9);
            Assert.Equal(24, b.Position.Y, 9);
            var raised = RaisedPair();
            Run("AddPolyLine", "0,50", "30,90", "60,90", "");
            // The meeting point falls on this polyline's first segment, so the block matches the
            // straight AddPtHLLine result above.
            Run("AddPtHLLinePoly", ModelSpace().OfType<Polyline>().Last().Handle.ToString(), raised[0], raised[1], "12", "2", "", "");
            Assert.Equal("55.14", Attribute(Blocks().Last(), "ELEV"));
            Assert.Equal(25.7143, Blocks().Last().Position.X, 4);
            Assert.Equal(84.2857, Blocks().Last().Position.Y, 4);
        }

        [Fact]
        public void SXDWritesLinkXDataThatGXDPrints()
        {
            var pt = Points("1,2", "100")[0];
            var before = Run("GXD", pt);
            Assert.Contains("Entity does not have XData attached.", before);
            var output = Run("SXD", pt, "GXD", pt);
            var br = Blocks()[0];
            var xdata = br.XData.AsArray();
            // Type 1001 names the registered application and 1000 values are strings: the object
            // kind, then the point's own handle.
            Assert.Equal(new object[] { "LPPointLink", "Object", "Handle:" + pt }, xdata.Take(3).Select(v => v.Value));
            Assert.StartsWith("ObjRef", (string)xdata[3].Value);
            // Writing xdata under the name also registers it in the RegAppTable.
            Assert.True(((RegAppTable)Db.RegAppTableId.GetObject(OpenMode.ForRead)).Has("LPPointLink"));
            Assert.Contains("TypedValue 0 - type: 1001, value: LPPointLink", output);
            // GXD prints each value with its index, its DXF type code and the value itself.
            Assert.Contains("TypedValue 2 - type: 1000, value: Handle:" + pt, output);
        }
    }
}
