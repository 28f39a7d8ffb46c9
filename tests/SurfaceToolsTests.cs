/*
 * Drives the GrDrawTest command and the colour banding dialog with scripted answers, then checks
 * what they leave in the drawing and the workbook. The constructor loads the command assembly into
 * Host and moves any existing banding workbook aside, so each test starts without one; Dispose
 * puts the saved bytes back. Banding writes a one-surface drawing, queues the script and shows the
 * form modally. Host.Reset separates two dialog runs inside one test.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Civil.DatabaseServices;
using OfficeOpenXml;
using Autodesk.AutoCAD.Geometry;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using StandIn;
using Xunit;

namespace Tests
{
    /// <summary>NorriLix surface tools: GrDrawTest and ElevationBands.</summary>
    public class SurfaceToolsTests : Drawing, IDisposable
    {
        private static readonly string Standards = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Quaviren", "DirtDemon", "ElevationBanding.xlsx");
        /// <summary>
        /// Holds the user's workbook bytes for Dispose to restore, or null when there was no
        /// workbook.
        /// </summary>
        private readonly byte[] savedStandards;

        public SurfaceToolsTests()
        {
            Host.Load(typeof(Q_AutoCADEditor2013.qacGrDraw).Assembly);
            savedStandards = File.Exists(Standards) ? File.ReadAllBytes(Standards) : null;
            // With the workbook gone the dialog starts from the default standard, and the first
            // banding test checks the file exists again afterwards.
            File.Delete(Standards);
        }

        /// <summary>
        /// The class lists IDisposable again, so an IDisposable.Dispose call maps to this method
        /// rather than the base one, and it must call base.Dispose itself.
        /// </summary>
        public new void Dispose()
        {
            File.Delete(Standards);
            if (savedStandards != null) File.WriteAllBytes(Standards, savedStandards);
            base.Dispose();
        }

        /// <summary>Opens a drawing with one TIN surface (handle 5A, elevations 100 to 130) and shows the banding form.</summary>
        private string Banding(params string[] lines)
        {
            var file = InFolder("surface.json");
            // The four corner points give elevations from 100 to 130, which the band assertions
            // depend on; handle 5A is what the scripts type at the surface prompt.
            File.WriteAllText(file, "{ \"objects\": [ { \"type\": \"BlockTable\", \"children\": [ { \"type\": \"BlockTableRecord\", \"Name\": \"*Model_Space\", \"children\": [ " +
                "{ \"type\": \"TinSurface\", \"handle\": \"5A\", \"Name\": \"EG\", \"points\": [[0,0,100],[10,0,110],[0,10,120],[10,10,130]] } ] } ] } ] }");
            Db = Host.Open(file).Database;
            // Answers are queued before the modal dialog opens, since the form reads them while it
            // is shown.
            Host.Feed(lines);
            Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(new QuaviRen.frmColourBanding());
            return Host.Output;
        }

        [Fact]
        public void GrDrawTestDragsTheOppositeSideOfTheRectangle()
        {
            var ed = CoreApp.DocumentManager.MdiActiveDocument.Editor;
            // The segments are compared as a set: Distinct drops duplicates, OrderBy removes
            // order, and only colour 7 vectors count.
            var expected = new[] { "10,10>110,10", "10,60>10,10", "110,10>110,60", "110,60>10,60", "60,60>10,60", "10,60>60,60" }.OrderBy(s => s);
            Run("GrDrawTest", "10,10", "110,10", "60,60", "Space");
            Assert.Equal(expected, ed.Vectors.Where(v => v.Color == 7).Select(v => $"{v.From.X},{v.From.Y}>{v.To.X},{v.To.Y}").Distinct().OrderBy(s => s));
            // The same rectangle with the UCS moved 100 along X, its side picked in UCS coordinates.
            ed.Regen();
            // Moving the UCS 100 along X makes the picks -90,10 and 10,10 land on world 10,10 and
            // 110,10, so the world-coordinate vectors must equal the first run's.
            ed.CurrentUserCoordinateSystem = Matrix3d.Displacement(new Vector3d(100, 0, 0));
            Run("GrDrawTest", "-90,10", "10,10", "60,60", "Space");
            Assert.Equal(expected, ed.Vectors.Where(v => v.Color == 7).Select(v => $"{v.From.X},{v.From.Y}>{v.To.X},{v.To.Y}").Distinct().OrderBy(s => s));
        }

        [Fact]
        public void GrDrawTestCancelledAtTheSecondPointDrawsNothing()
        {
            Run("GrDrawTest", "10,10", "*Cancel*");
            Assert.Empty(CoreApp.DocumentManager.MdiActiveDocument.Editor.Vectors);
        }

        [Fact]
        public void ElevationBandsAppliesTheDefaultStandardToThePickedSurface()
        {
            Banding("click btnApplyBanding", "5A", "close");
            Assert.True(File.Exists(Standards));
            var surface = (TinSurface)ModelSpace().Single();
            var bands = surface.Analysis.GetElevationData();
            // The default standard splits 100 to 130 into five equal bands, (130 − 100) / 5 = 6
            // wide, giving minimums 100, 106, 112, 118 and 124; rounding to 9 places absorbs
            // floating error.
            Assert.Equal(new[] { 100.0, 106, 112, 118, 124 }, bands.Select(b => Math.Round(b.MinimumElevation, 9)));
            Assert.Equal(130, bands[4].MaximumElevation, 9);
            Assert.Equal(new[] { System.Drawing.Color.Blue, System.Drawing.Color.Cyan, System.Drawing.Color.Lime, System.Drawing.Color.Yellow, System.Drawing.Color.Red }.Select(c => c.ToArgb()),
                bands.Select(b => b.Scheme.ColorValue.ToArgb()));
            // A standard of three 1-unit intervals, its middle row without a colour: the other two
            // stay on their rows' ranges about the middle elevation 115.
            using (var pck = new ExcelPackage(new FileInfo(Standards)))
            {
                var ws = pck.Workbook.Worksheets.Add("Gap");
                // Row 1 is the header, and each later row holds an offset range and an ARGB colour
                // as text, with the middle row's colour left empty.
                ws.Cells["A1:C4"].LoadFromArrays(new[] { new object[] { "Index", "Colour", "visColour" }, new object[] { "-1.5 -> -0.5", System.Drawing.Color.Blue.ToArgb().ToString() },
                    new object[] { "-0.5 -> 0.5", "" }, new object[] { "0.5 -> 1.5", System.Drawing.Color.Red.ToArgb().ToString() } });
                pck.Save();
            }
            Host.Reset();
            Banding("cmbBandStand=Gap", "click btnApplyBanding", "5A", "close");
            bands = ((TinSurface)ModelSpace().Single()).Analysis.GetElevationData();
            // Blue's −1.5 to −0.5 about 115 becomes 113.5 to 114.5 and red's 0.5 to 1.5 becomes
            // 115.5 to 116.5; the colourless row adds no band, so only four values come back.
            Assert.Equal(new[] { 113.5, 114.5, 115.5, 116.5 }, bands.SelectMany(b => new[] { b.MinimumElevation, b.MaximumElevation }).Select(v => Math.Round(v, 9)));
        }

        [Fact]
        public void ElevationBandsSavesANewStandardToTheWorkbook()
        {
            var output = Banding("click btnCreateNew", "txtName=Mine", "click btnOK", "cmbBandStand=Mine", "click btnSave", "close");
            Assert.Contains("Band collection is empty.", output);
            Assert.Contains("Banding standard successfully saved", output);
            using (var pck = new ExcelPackage(new FileInfo(Standards)))
            {
                var ws = pck.Workbook.Worksheets["Mine"];
                // Column A holds the header and one row per band, so the new standard was saved
                // with two bands, and the default sheet is the only other one.
                Assert.Equal(new[] { "Index", "1", "2" }, Enumerable.Range(1, 3).Select(r => ws.Cells[r, 1].Text));
                Assert.Equal(2, pck.Workbook.Worksheets.Count);
            }
            // Saved under a name asked for, no standard being chosen, the table keeps its last band.
            Host.Reset();
            Banding("click btnCreateNew", "txtName=Other", "click btnOK", "click btnSave", "txtName=Asked", "click btnOK", "close");
            using (var pck = new ExcelPackage(new FileInfo(Standards)))
            {
                var ws = pck.Workbook.Worksheets["Asked"];
                // Five band rows under the header match the five bands of the default standard
                // still in the table.
                Assert.Equal(new[] { "Index", "1", "2", "3", "4", "5" }, Enumerable.Range(1, 6).Select(r => ws.Cells[r, 1].Text));
            }
        }

        [Fact]
        public void ElevationBandsKeepsTheLastStandardAndIgnoresAWrongPick()
        {
            // Deleting the only standard is refused, ZZ names no object in the drawing, and Esc
            // ends the pick with the surface unbanded.
            var output = Banding("click btnDelete", "Yes", "click btnApplyBanding", "ZZ", "*Cancel*", "close");
            Assert.Contains("Cannot have fewer than one standard", output);
            Assert.Empty(((TinSurface)ModelSpace().Single()).Analysis.GetElevationData());
        }
    }
}
