using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using StandIn;
using VELNODEX.MySoftware.Forms;
using Xunit;

namespace Tests
{
    /// <summary>The other road forms: flags, intersection markers, captured profile points, lot grading, stage storage; forms driven directly.</summary>
    public class RoadFlagsAndGradingTests : Drawing
    {
        // CL (A0) along y = 0 crossed by X (A1) at x = 40; CL's FG profile (B1) rises 100 -> 104 at 50 then falls to 102;
        // its view (B2) at (0,-200), elevations 95..110 at x10; a COGO point (C1), a feature line (B3) and a TIN pond (B6);
        // X's FG profile (B4) rises 100 -> 103 at 30 and falls back to 100, with a vertical curve 20 long there.
        private const string Road = @"{ ""objects"": [ { ""type"": ""BlockTable"", ""children"": [ { ""type"": ""BlockTableRecord"", ""Name"": ""*Model_Space"", ""children"": [
  { ""type"": ""Alignment"", ""handle"": ""A0"", ""Name"": ""CL"", ""vertices"": [[0, 0], [100, 0]] },
  { ""type"": ""Alignment"", ""handle"": ""A1"", ""Name"": ""X"", ""vertices"": [[40, -30], [40, 30]] },
  { ""type"": ""Profile"", ""handle"": ""B1"", ""Name"": ""FG"", ""AlignmentId"": ""A0"", ""ProfileType"": ""FG"", ""pvis"": [[0, 100], [50, 104], [100, 102]] },
  { ""type"": ""Profile"", ""handle"": ""B4"", ""Name"": ""FG"", ""AlignmentId"": ""A1"", ""ProfileType"": ""FG"", ""pvis"": [[0, 100], [30, 103, 20], [60, 100]] },
  { ""type"": ""ProfileView"", ""handle"": ""B2"", ""Name"": ""CL PV"", ""AlignmentId"": ""A0"", ""Location"": [0, -200, 0], ""StationEnd"": 100, ""ElevationMin"": 95, ""ElevationMax"": 110 },
  { ""type"": ""CogoPoint"", ""handle"": ""C1"", ""PointNumber"": 1, ""RawDescription"": ""LOT"", ""Easting"": 10, ""Northing"": 20, ""Elevation"": 101 },
  { ""type"": ""FeatureLine"", ""handle"": ""B3"", ""Name"": ""FL1"", ""points"": [[0, 10, 100], [40, 10, 101]] },
  { ""type"": ""TinSurface"", ""handle"": ""B6"", ""Name"": ""POND"", ""points"": [[0, 0, 12], [10, 0, 12], [10, 10, 12], [0, 10, 12], [5, 5, 10]] } ] } ] } ] }";

        public RoadFlagsAndGradingTests()
        {
            var file = InFolder("road2.json");
            File.WriteAllText(file, Road);
            Db = Host.Open(file).Database;
        }

        private T[] All<T>() => ModelSpace().OfType<T>().ToArray();
        private string Show(System.Windows.Forms.Form form, params string[] lines) { Host.Feed(lines); Host.ShowDialog(form); return Host.Output; }
        private static string[] Xdata(DBObject o) => o.XData.AsArray().Select(v => v.Value.ToString()).ToArray();
        private string Blocks(string name) => string.Join(" ", All<BlockReference>().Where(b => b.Name == name)
            .Select(b => $"{b.Position.X:0.##},{b.Position.Y:0.##}@{b.Rotation * 180 / Math.PI:0}x{b.ScaleFactors.X:0.##}"));

        [Fact]
        public void IntersectionMarkersInPlanAndProfileFlagsInTheView()
        {
            Show(new DrawIntersectionMarkers(), "AlignmentCheckBox=CL", "AddPlanViewFlagBool=True", "PlanViewScale=2", "ProfileViewFlagBool=False", "click ProcessBtn", "OK");
            // the block comes in as MultiFlag (the name AddDWGBlock gets) from Support\INTFLAG.DWG
            Assert.Equal("40,0@45x2", Blocks("MultiFlag"));
            Assert.Equal(new[] { "MULTIFLAG", "CL", "INTFLAGPLAN" }, Xdata(All<BlockReference>().Single()));
            // lp-DrawProfileFlags opens the same form; a rerun replaces the plan marker, and the view gets a flag 3 above its top
            Show(new DrawProfileFlag(), "AlignmentCheckBox=CL", "AddPlanViewFlagBool=True", "PlanViewScale=2", "ProfileViewFlagBool=True", "PViewFlagScaleTB=1", "OffsetTextBox=3", "click ProcessBtn", "OK");
            Assert.Equal("40,0@45x2 40,-47@90x1", Blocks("MultiFlag"));
            var text = All<MText>().Single();
            Assert.Equal(("C/L OF X", 40.0, -47.0, "C-PROF-TEXT"), (text.Contents, text.Location.X, text.Location.Y, text.Layer));
        }

        [Fact]
        public void CapturedProfilePointsBecomeCogoPointsInPlan()
        {
            var output = Show(new CaptureProfilePoints(), "OffsetTB=-2", "click PickBtn", "B2", "25,-180", "150,-180", "75,-170", "", "OK", "click QuitBtn");
            var pts = All<CogoPoint>().Where(p => p.RawDescription == "PROF").Select(p => (p.Easting, p.Northing, p.Elevation, p.Layer)).ToArray();
            Assert.Equal(new[] { (25.0, 2.0, 97.0, "C-TOPO-PNTS"), (75.0, 2.0, 98.0, "C-TOPO-PNTS") }, pts);
            Assert.Contains("Point is outside the profile view.", output);
            Assert.Contains("2 points captured.", output);
        }

        [Fact]
        public void SetAppPathKeepsAnExistingFolderOnly()
        {
            var old = Common.GlobalVariables.FennetiaQuavirenDirectory;
            try
            {
                var output = Show(new SetAppPath(), "PathTB=" + InFolder("none"), "click OKBtn", "OK", "PathTB=" + Folder, "click OKBtn");
                Assert.Contains("Folder not found: " + InFolder("none"), output);
                Assert.Equal(Folder, Common.GlobalVariables.FennetiaQuavirenDirectory);
            }
            finally { Common.GlobalVariables.FennetiaQuavirenDirectory = old; }
        }

        [Fact]
        public void LotGraderTagsPointsAndFeatureLines()
        {
            var output = Run("lp-LotGrader3DPoints", "SlopeTB=steep", "click SelectPointsBtn", "OK",
                "TypeCB=Avg PR Slope Behavior", "LevelTB=2", "DirectionTB=N", "SlopeTB=2.5", "click SelectPointsBtn", "ALL", "OK", "click QuitBtn");
            Assert.Contains("Enter a whole level and a numeric slope.", output);
            Assert.Equal(new[] { "LotGrader3D", "1", "2", "N", "2.5" }, Xdata(All<CogoPoint>().Single()));
            Run("lp-LotGrader3DFeatureLines", "DirectionTB=S", "SlopeTB=1.5", "InfoTB=rear", "click SelectFeaturelinesBtn", "ALL", "OK", "click QuitBtn");
            Assert.Equal(new[] { "FLGraderLine", "0", "S", "1.5", "rear" }, Xdata(All<FeatureLine>().Single()));
        }

        [Fact]
        public void RoadPVIsPlacesPointsGradeTextAndFlags()
        {
            Show(new RoadPVIs(), "SingleAlignBool=True", "click PickAlignBtn", "A0", "AddLabelsBool=True", "AddPVIBool=True", "TextHeightTB=2", "click ProcessBtn", "OK");
            var pts = All<CogoPoint>().Where(p => p.Layer == "C-NODE-RDCL").Select(p => $"{p.RawDescription}@{p.Easting:0.##},{p.Elevation:0.##}");
            // the PVI at the profile end keeps its points (look-ahead clamped to the alignment end, as for the flags); PVIs without a vertical curve get no curve points
            Assert.Equal("PVI@0,100 PVI@50,104 PVI@100,102", string.Join(" ", pts));
            Assert.Equal(new[] { "50.00m @ 8.00%@25", "50.00m @ 4.00%@75" }, All<MText>().Select(t => $"{t.Contents}@{t.Location.X:0.##}"));
            // up from the start, the high point at 50, and down into the end (the grade falls from 104 to 102)
            Assert.Equal(("0,0@0x2", "50,0@0x2", "100,0@0x2"), (Blocks("FLAGUP"), Blocks("FLAGHP"), Blocks("FLAGDN")));
            // a station label every 5 (the default increment) on the alignment's label layer
            Assert.Equal(Enumerable.Range(0, 21).Select(i => $"{i * 5}@C-ROAD-LABL-CL"), All<StationOffsetLabel>().Select(l => $"{l.Location.X:0.##}@{l.Layer}"));
            // batch mode with the increment box empty: X's curve gets BC and EC at its ends and HP at its middle (y = station - 30)
            Show(new RoadPVIs(), "BatchProcessBool=True", "AlignmentListBox=X", "IncrementTB=", "AddPVIBool=True", "click ProcessBtn", "OK");
            Assert.Equal("BC@-10,102 EC@10,102 HP@0,102.5", string.Join(" ", All<CogoPoint>().Where(p => p.Layer == "C-NODE-RDCL" && Xdata(p)[2] == "CURVE").Select(p => $"{p.RawDescription}@{p.Northing:0.##},{p.Elevation:0.##}")));
        }

        [Fact]
        public void StageStorageTabulatesPondVolumesAndDrawsTheTable()
        {
            // the pond is an inverted pyramid 10 x 10, 2 deep: 25 d^3 / 3 of water at depth d
            // with a comma as the decimal mark: the boxes still read with a period, as they are shown
            var form = new StageStorage();
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            string output;
            try { output = Show(form, "SurfaceCB=POND", "IncrementTB=0.5", "click CalculateVolumesBtn", "click CreateAutoCADTableBtn", "*Cancel*", "OK", "click CreateAutoCADTableBtn", "20,0", "click SaveToASCIIBtn", InFolder("pond.asc")); }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
            var grid = (System.Windows.Forms.DataGridView)form.Controls.Find("ResultsGrid", true).Single();
            var rows = grid.Rows.Cast<System.Windows.Forms.DataGridViewRow>().Select(r => string.Join(" ", r.Cells.Cast<System.Windows.Forms.DataGridViewCell>().Select(c => c.Value)));
            Assert.Equal("10.000 10.500 1.04 1.04|10.500 11.000 7.29 8.33|11.000 11.500 19.79 28.13|11.500 12.000 38.54 66.67", string.Join("|", rows));
            // a click on the third row's volume takes its From elevation as the split elevation
            typeof(System.Windows.Forms.DataGridView).GetMethod("OnCellContentClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(grid, new object[] { new System.Windows.Forms.DataGridViewCellEventArgs(2, 2) });
            Assert.Equal("11.000", form.Controls.Find("SplitElevTB", true).Single().Text);
            Assert.Contains("No Selected Point", output);
            Assert.Equal(new[] { "From\tTo\tVolume\tAcc. Volume\t", "10.000\t10.500\t1.04\t1.04\t" }, File.ReadAllLines(InFolder("pond.asc")).Take(2));
            var table = All<Table>().Single();
            Assert.Equal((new Point3d(20, 0, 0), "C-AREA-TABL", "Stage Storage Pond Volumes Table", "11.500", "66.67"),
                (table.Position, table.Layer, table.Cells[0, 0].TextString.Split('\n')[0], table.Cells[4, 0].TextString, table.Cells[4, 3].TextString));
            Assert.Single(All<Autodesk.Civil.DatabaseServices.Surface>());
            // a volume surface is no TIN: the calculation stops at a message
            TinVolumeSurface.Create("VOL", All<TinSurface>().Single().ObjectId, All<TinSurface>().Single().ObjectId);
            Assert.Contains("No valid surface selected", Show(new StageStorage(), "SurfaceCB=VOL", "click CalculateVolumesBtn", "OK"));
        }
    }
}
