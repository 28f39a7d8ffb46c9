/*
 * Runs the line, circle and polyline commands through scripted picks on the base class's drawing
 * and checks what they add to model space. An empty line ends a point list, and "*Cancel*" stops a
 * command.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;

namespace Tests
{
    public class DrawCommandsTests : Drawing
    {
        [Fact]
        public void Add3DPolyLineKeepsEveryPickedVertex()
        {
            // The path goes 5 along the 3-4 leg and then 12 up, so its length is 17.
            Run("Add3DPolyLine", "0,0,0", "3,4,0", "3,4,12", "");
            var pl = ModelSpace().OfType<Polyline3d>().Single();
            Assert.Equal(17, pl.Length, 9);
            // All three picked vertices are kept, with none merged or dropped.
            Assert.Equal(3, pl.Cast<ObjectId>().Count());
        }

        [Fact]
        public void Add3DPolyLineNeedsTwoPoints()
        {
            // A single point followed by a cancel adds nothing.
            Run("Add3DPolyLine", "1,1,1", "*Cancel*");
            Assert.Empty(ModelSpace());
        }

        [Fact]
        public void AddPolyLineIsMadeOnlyWhenInputEndsWithEnter()
        {
            // The second run is cancelled, so only the first polyline exists; its length is 10 + 5
            // = 15.
            Run("AddPolyLine", "0,0", "10,0", "10,5", "", "AddPolyLine", "0,0", "1,1", "*Cancel*");
            var pl = ModelSpace().OfType<Polyline>().Single();
            Assert.Equal(3, pl.NumberOfVertices);
            Assert.Equal(15, pl.Length, 9);
        }

        [Fact]
        public void AddLineAndAddCircle()
        {
            // Esc at either pick, or at the radius, stops the command without adding anything.
            Run("AddLine", "0,0", "3,4", "1,1", "*Cancel*", "AddLine", "*Cancel*",
                "AddCircle", "2.5", "7,8", "15,5,1", "*Cancel*", "AddCircle", "*Cancel*");
            var line = ModelSpace().OfType<Line>().Single();
            // The line from 0,0 to 3,4 has length 5; the pick 1,1 starts a second line that the
            // cancel drops.
            Assert.Equal(5, line.Length, 9);
            var circles = ModelSpace().OfType<Circle>().ToArray();
            // AddCircle asks for the radius once and then places one circle per centre until it is
            // cancelled.
            Assert.Equal(new[] { 2.5, 2.5 }, circles.Select(c => c.Radius));
            Assert.Equal(new[] { new Point3d(7, 8, 0), new Point3d(15, 5, 1) }, circles.Select(c => c.Center));
        }
    }
}
