/*
 * Tests the commands that place a centre-line point and an offset point from two POINT blocks:
 * SetCLPt, SetCLPtPoly, SetOffsetPt and SetOffsetPtPoly. Each test replays prompt answers through
 * Run and reads back the blocks the command added. The constructor draws the reference polyline
 * and the two blocks, and keeps their handles as the first pick answers. NewPoints skips those two
 * blocks, so positions after the constructor's points stand only for blocks a command placed.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace Tests
{
    /// <summary>Centre-line and offset points between two POINT blocks (ELEV 10 at 0,0 and 11 at 10,0).</summary>
    public class OffsetCommandsTests : Drawing
    {
        /// <summary>
        /// Handles of the first block (ELEV 10 at 0,0), the second (ELEV 11 at 10,0) and the 0,0 to
        /// 20,0 polyline, given as pick answers.
        /// </summary>
        private readonly string a, b, pline;

        public OffsetCommandsTests()
        {
            // The settings are written before any command runs, so the AddPt calls below already
            // use them.
            WriteSettings("PNTS,TOP,2");
            // AddPt gets an elevation of 10 at 0,0 and 11 at 10,0. That gives a grade of 0.1 per
            // unit along x, which all the elevations checked below follow.
            Run("AddPolyLine", "0,0", "20,0", "", "AddPt", "0,0", "10", "", "", "10,0", "11", "", "", "*Cancel*");
            // blocks[0] and blocks[1] are taken in model-space order, so a is the 0,0 block and b
            // the 10,0 block.
            var blocks = ModelSpace().OfType<BlockReference>().ToArray();
            a = blocks[0].Handle.ToString();
            b = blocks[1].Handle.ToString();
            pline = ModelSpace().OfType<Polyline>().Single().Handle.ToString();
        }

        /// <summary>
        /// Returns number, plan position, ELEV and DESC for every block after the constructor's
        /// two, in model-space order. The tests index into this list by the order in which points
        /// were placed.
        /// </summary>
        private (string num, double x, double y, string elev, string desc)[] NewPoints() =>
            ModelSpace().OfType<BlockReference>().Skip(2)
                .Select(br => (Attribute(br, "PTNUM"), br.Position.X, br.Position.Y, Attribute(br, "ELEV"), Attribute(br, "DESC"))).ToArray();

        [Fact]
        public void SetCLPtPlacesTheOffsetPointByGradeAndItsCentreLinePoint()
        {
            // Picks a then b, offset point 5,3, grade option G at 2, and description EP. The empty
            // answers accept the defaults, and the centre-line point's description comes back as
            // CL.
            Run("SetCLPt", a, b, "5,3", "G", "2", "EP", "", "", "", "*Cancel*");
            // The centre-line point at x 5 lies halfway from 10 to 11, giving 10.5. The offset
            // point is 3 away at a 2% grade, so 10.5 + 3 × 0.02 = 10.56. The offset point is
            // placed first, numbered 3.
            Assert.Equal(new[] { ("3", 5.0, 3.0, "10.56", "EP"), ("4", 5.0, 0.0, "10.5", "CL") }, NewPoints());
            var raised = RaisedPair();
            Run("SetCLPt", raised[0], raised[1], "19,67", "G", "2", "EP", "", "", "", "*Cancel*");
            // From the centre-line point 15,70 to the pick 19,67 is a plan distance of 5 (4 by 3).
            // At 2% that adds 0.1, taking 52.5 to 52.6.
            Assert.Equal(new[] { (19.0, 67.0, "52.6"), (15.0, 70.0, "52.5") }, NewPoints().Skip(4).Select(p => (p.x, p.y, p.elev)));
            // An offset pick snapped at Z 4 is graded over its plan offset.
            Run("SetCLPt", a, b, "5,3,4", "G", "2", "EP", "", "", "", "*Cancel*");
            // Index 6 is the offset point from this third run, after two points from each earlier
            // run.
            Assert.Equal("10.56", NewPoints()[6].elev);
        }

        [Fact]
        public void SetCLPtPolyPlacesTheOffsetPointByDelta()
        {
            // Delta option D adds 0.25 to the centre-line elevation: 10 + 0.25 × 0.1 = 10.25 at x
            // 2.5, so the offset point gets 10.5.
            Run("SetCLPtPoly", pline, a, b, "2.5,-4", "D", "0.25", "BC", "", "MID", "", "*Cancel*");
            Assert.Equal(new[] { ("3", 2.5, -4.0, "10.5", "BC"), ("4", 2.5, 0.0, "10.25", "MID") }, NewPoints());
            // After the first point pair, the grade answer x at the second pick 8,3 ends the
            // command without placing that pair.
            Run("SetCLPtPoly", pline, a, b, "5,3", "", "", "", "", "", "", "8,3", "G", "x", "*Cancel*");
            // Only numbers 5 and 6 follow the earlier 3 and 4, which shows the 8,3 pick added
            // nothing.
            Assert.Equal(new[] { "5", "6" }, NewPoints().Skip(2).Select(p => p.num));
        }

        [Fact]
        public void SetCLPtStopsWhenTheSecondPickIsCancelled()
        {
            // Cancelling at the second block pick ends the command before any point is placed.
            Run("SetCLPt", a, "*Cancel*");
            Assert.Empty(NewPoints());
            // Cancelling at the grade value, after the offset pick, also places nothing.
            Run("SetCLPt", a, b, "5,3", "G", "*Cancel*");
            Assert.Empty(NewPoints());
        }

        [Fact]
        public void SetOffsetPtPlacesTheInterpolatedPointAndItsOffset()
        {
            // The pick 5,0 gets description EP. It is then offset by 2 with a z delta of 0.5 and
            // described TC.
            Run("SetOffsetPt", a, b, "5,0", "EP", "", "2", "0.5", "TC", "", "*Cancel*");
            // The interpolated point is 10.5 at x 5. Its offset lies 2 off the a–b line at 5,2,
            // with 10.5 + 0.5 = 11.
            Assert.Equal(new[] { ("3", 5.0, 0.0, "10.5", "EP"), ("4", 5.0, 2.0, "11", "TC") }, NewPoints());
            var raised = RaisedPair();
            Run("SetOffsetPt", raised[0], raised[1], "15,70", "EP", "", "4", "0.25", "TC", "", "*Cancel*");
            // The offset of 4 from 15,70 lands at 11.8,72.4, a move of (-3.2, 2.4) with length 4.
            // The elevation is 52.5 + 0.25. Coordinates are rounded to 6 places before comparing.
            Assert.Equal(new[] { (15.0, 70.0, "52.5"), (11.8, 72.4, "52.75") },
                NewPoints().Skip(4).Select(p => (System.Math.Round(p.x, 6), System.Math.Round(p.y, 6), p.elev)));
            // A pick behind the first block extends the grade backwards; an unparsable offset
            // ends the command and keeps the points already placed.
            Run("SetOffsetPt", a, b, "-5,0", "EP", "", "2", "0.5", "TC", "", "8,0", "EP", "", "x");
            // -5,0 lies 5 before a, so 10 - 0.5 = 9.5 and its offset gets 10. 8,0 gets 10 + 0.8 =
            // 10.8, and no offset point follows it.
            Assert.Equal(new[] { (-5.0, "9.5"), (-5.0, "10"), (8.0, "10.8") }, NewPoints().Skip(6).Select(p => (p.x, p.elev)));
        }

        [Fact]
        public void SetOffsetPtPolyRepeatsTheLastOffsetAndZDeltaOnEnter()
        {
            // At the second pick 8,0, the empty answers reuse EP, the offset 2, the z delta 0.5
            // and TC from the first pick.
            Run("SetOffsetPtPoly", pline, a, b, "5,0", "EP", "", "2", "0.5", "TC", "",
                "8,0", "", "", "", "", "", "", "*Cancel*");
            // 8,0 interpolates to 10.8, and the repeated 0.5 delta gives its offset 11.3 at 8,2.
            Assert.Equal(new[] { ("3", 5.0, 0.0, "10.5", "EP"), ("4", 5.0, 2.0, "11", "TC"), ("5", 8.0, 0.0, "10.8", "EP"), ("6", 8.0, 2.0, "11.3", "TC") },
                NewPoints().Select(p => (p.num, System.Math.Round(p.x, 6), System.Math.Round(p.y, 6), p.elev, p.desc)).ToArray());
            // A pick at the polyline's end still gets its offset point.
            Run("SetOffsetPtPoly", pline, a, b, "20,0", "EP", "", "2", "0.5", "TC", "", "*Cancel*");
            // 20,0 is past b: 10 + 20 × 0.1 = 12, and its offset gets 12.5.
            Assert.Equal(new[] { (20.0, 0.0, "12"), (20.0, 2.0, "12.5") },
                NewPoints().Skip(4).Select(p => (System.Math.Round(p.x, 6), System.Math.Round(p.y, 6), p.elev)));
        }
    }
}
