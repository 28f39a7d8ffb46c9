using System.Linq;
using Autodesk.AutoCAD.Geometry;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using StandIn;
using Xunit;

namespace Tests
{
    /// <summary>NorriLix surface tools: GrDrawTest and ElevationBands.</summary>
    public class SurfaceToolsTests : Drawing
    {
        public SurfaceToolsTests() { Host.Load(typeof(Q_AutoCADEditor2013.qacGrDraw).Assembly); }

        private static string[] Vectors(int color) =>
            CoreApp.DocumentManager.MdiActiveDocument.Editor.Vectors.Where(v => v.Color == color)
                .Select(v => $"{v.From.X},{v.From.Y}>{v.To.X},{v.To.Y}").Distinct().OrderBy(s => s).ToArray();

        [Fact]
        public void GrDrawTestDragsTheOppositeSideOfTheRectangle()
        {
            Run("GrDrawTest", "10,10", "110,10", "60,60", "Space");
            Assert.Equal(new[] { "10,10>110,10", "10,60>10,10", "110,10>110,60", "110,60>10,60", "60,60>10,60", "10,60>60,60" }.OrderBy(s => s),
                Vectors(7));
        }

        [Fact]
        public void GrDrawTestCancelledAtTheSecondPointDrawsNothing()
        {
            Run("GrDrawTest", "10,10", "*Cancel*");
            Assert.Empty(CoreApp.DocumentManager.MdiActiveDocument.Editor.Vectors);
        }
    }
}
