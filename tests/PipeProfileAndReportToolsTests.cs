/*
 * Runs the remaining pipe-network tools straight on a copy of the pipes example, extended with two
 * alignments and FG profiles, a profile view of P1, MH1 and MH2, and a flat EG surface at 101.
 * Sump fill draws structure sumps into the profile view. The depth report writes an Excel
 * workbook. The swap, feature-line and flag tools change the drawing. Each form is driven through
 * Host.Feed answers and Host.ShowDialog, and the tests then inspect the drawing or the file.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using CydeVio.Forms;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using StandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rest of the pipe-network tools, each driven directly on example/pipes.json plus an
    /// alignment along P1 (with an FG profile), a profile view showing P1, MH1 and MH2, and a flat
    /// ground surface at 101.
    /// </summary>
    public class PipeProfileAndReportToolsTests : Drawing
    {
        /// <summary>
        /// CL runs east along P1, and CL2 runs north at x 200. Both FG profiles have PVIs 0/100,
        /// 50/104 and 100/102. The profile view PV covers stations 0 to 50 and elevations 95 to
        /// 101, and has its base at 0,200. The view parts link P1 (211), MH1 (201) and MH2 (202) to
        /// it.
        /// </summary>
        private const string Extra = @"[
  { ""type"": ""Alignment"", ""handle"": ""A0"", ""Name"": ""CL"", ""StartingStation"": 0, ""vertices"": [[0, 0], [100, 0]] },
  { ""type"": ""Profile"", ""handle"": ""A1"", ""Name"": ""FG"", ""AlignmentId"": ""A0"", ""ProfileType"": ""FG"", ""pvis"": [[0, 100], [50, 104], [100, 102]] },
  { ""type"": ""Alignment"", ""handle"": ""A2"", ""Name"": ""CL2"", ""StartingStation"": 0, ""vertices"": [[200, 0], [200, 100]] },
  { ""type"": ""Profile"", ""handle"": ""A3"", ""Name"": ""FG"", ""AlignmentId"": ""A2"", ""ProfileType"": ""FG"", ""pvis"": [[0, 100], [50, 104], [100, 102]] },
  { ""type"": ""ProfileView"", ""handle"": ""300"", ""Name"": ""PV"", ""AlignmentId"": ""A0"", ""Location"": [0, 200, 0], ""StationEnd"": 50, ""ElevationMin"": 95, ""ElevationMax"": 101 },
  { ""type"": ""ProfileViewPart"", ""handle"": ""301"", ""Name"": ""P1"", ""ModelPartId"": ""211"", ""ProfileViewId"": ""300"" },
  { ""type"": ""ProfileViewPart"", ""handle"": ""302"", ""Name"": ""MH1"", ""ModelPartId"": ""201"", ""ProfileViewId"": ""300"" },
  { ""type"": ""ProfileViewPart"", ""handle"": ""303"", ""Name"": ""MH2"", ""ModelPartId"": ""202"", ""ProfileViewId"": ""300"" },
  { ""type"": ""TinSurface"", ""handle"": ""400"", ""Name"": ""EG"", ""points"": [[-10, -10, 101], [110, -10, 101], [110, 50, 101], [-10, 50, 101]] }
]";

        public PipeProfileAndReportToolsTests()
        {
            // Reset comes before the edited copy is opened.
            Host.Reset();
            var json = JObject.Parse(File.ReadAllText(ExampleFile("pipes.json")));
            var modelSpace = (JArray)json["objects"].First(o => (string)o["type"] == "BlockTable")["children"][0]["children"];
            // The extra objects are appended to model space's children.
            foreach (var o in JArray.Parse(Extra)) modelSpace.Add(o);
            // The drawing's units are set to meters.
            json["header"]["Insunits"] = "Meters";
            var file = InFolder("pipes.json");
            File.WriteAllText(file, json.ToString());
            Db = Host.Open(file).Database;
        }

        /// <summary>
        /// Finds a part by name and throws unless exactly one part of that type has it.
        /// </summary>
        private T Part<T>(string name) where T : Part => ModelSpace().OfType<T>().Single(p => p.Name == name);

        [Fact]
        public void SumpFill_OutlinesAndHatchesEachShownStructureBelowItsPipe()
        {
            // Selects the profile view PV by its handle.
            Host.Feed("300");
            new CydeVio.Services.SumpFillManager().GetProfileViewParts();
            var outlines = ModelSpace().OfType<Polyline>().ToList();
            var hatches = ModelSpace().OfType<Hatch>().ToList();
            // One outline is drawn for MH1 and one for MH2.
            Assert.Equal(2, outlines.Count);
            Assert.All(hatches, h => Assert.Equal(("Solid", 2), (h.PatternName, h.ColorIndex)));
            // MH1: 1.05 wide, from P1's invert 98.0 down to the floor 97.55, ten times exaggerated
            // (the view's bottom 95 lies at y 200); MH2: from P1's invert 97.5 down to 96.95.
            var mh1 = outlines.Single(p => p.GeometricExtents.MinPoint.X < 1);
            // 1.05 wide gives x ±0.525 around station 0. The floor at 97.55 maps to 200 + (97.55 -
            // 95) × 10 = 225.5, and the invert at 98.0 maps to 230.
            Assert.Equal((-0.525, 225.5, 0.525, 230.0), (Math.Round(mh1.GeometricExtents.MinPoint.X, 6), Math.Round(mh1.GeometricExtents.MinPoint.Y, 6),
                Math.Round(mh1.GeometricExtents.MaxPoint.X, 6), Math.Round(mh1.GeometricExtents.MaxPoint.Y, 6)));
            // The hatch areas are 1.05 × 4.5 = 4.725 for MH1 and 1.05 × 5.5 = 5.775 for MH2.
            Assert.Equal(new[] { 4.725, 5.775 }, hatches.Select(h => Math.Round(h.Area, 6)).OrderBy(a => a));

            // A view ending at station 40 leaves P1's end at MH2 outside it: MH1 is outlined again.
            ModelSpace().OfType<ProfileView>().Single().StationEnd = 40;
            Host.Feed("300");
            new CydeVio.Services.SumpFillManager().GetProfileViewParts();
            // The earlier MH1 outline and the new one give two outlines near station 0.
            Assert.Equal(2, ModelSpace().OfType<Polyline>().Count(p => p.GeometricExtents.MinPoint.X < 1));
        }

        [Fact]
        public void SumpFillScreen_TakesOnlyAProfileViewAndFillsItsSumps()
        {
            // The first pick, P1, is refused. The second pick is the profile view. The cancel ends
            // the second round.
            Host.Feed("click ProcessBtn", "211", "300", "click ProcessBtn", "*Cancel*");
            Host.ShowDialog(new CydeVio.Forms.SumpFill());
            var output = Host.Output;
            Assert.Contains("Only Profile Views are allowed.", output);
            // The accepted pick is echoed with its handle.
            Assert.Contains("Select a ProfileView: 300", output);
            // The same two sumps as lp-SumpFill's; the cancelled second pick adds nothing.
            Assert.Equal(2, ModelSpace().OfType<Polyline>().Count());
            Assert.Equal(new[] { 4.725, 5.775 }, ModelSpace().OfType<Hatch>().Select(h => Math.Round(h.Area, 6)).OrderBy(a => a));
        }

        [Fact]
        public void PipeDepthReport_WritesTheFourSheets()
        {
            // Reports every pipe of Storm Network in 1 m depth bands, sampling every 5. The
            // workbook is depth.xlsx in the test folder. OK and done close the messages.
            Host.Feed("NetworkCL=Storm Network", "AllPipesCB=true", "DepthTB=1", "SampleTB=5", "ExcelPathTB=" + Folder, "ExcelNameTB=depth", "click button1", "OK", "done");
            Host.ShowDialog(new PipeDepthReport());
            using (var xlsx = new ExcelPackage(new FileInfo(InFolder("depth.xlsx"))))
            {
                var sheets = xlsx.Workbook.Worksheets;
                // The workbook has these four sheets, in this order.
                Assert.Equal(new[] { "Pipe Depth", "Pipe Depth By Size Material", "Structure Depth", "Structure Depth By Count" }, sheets.Select(s => s.Name));
                var pipeSheet = sheets["Pipe Depth"];
                // Each sheet row is joined into one string with |, so a row can be matched whole.
                var cells = Enumerable.Range(1, pipeSheet.Dimension.End.Row).Select(r => string.Join("|", Enumerable.Range(1, pipeSheet.Dimension.End.Column).Select(c => pipeSheet.Cells[r, c].Text))).ToList();
                // Flat ground at 101: P2's invert runs from 97.4 to 97.0, so all of it lies 3-4 deep.
                Assert.Contains("Storm Network|P2|Trunk|MH2|MH3|450|450|Reinforced Concrete|40|1|0.0|0.0|0.0|40.00|0.0", cells);
                // P1 runs from 3.0 deep (on the band edge) to 3.5 deep: its 50 m all lie 3-4 deep.
                Assert.Contains("Storm Network|P1|Trunk|MH1|MH2|300|300|Reinforced Concrete|50|1|0.0|0.0|0.0|50.00|0.0", cells);
            }
        }

        [Fact]
        public void PipeDepthReport_RejectsADepthIncrementOfZero()
        {
            // The depth increment is zero.
            Host.Feed("NetworkCL=Storm Network", "AllPipesCB=true", "DepthTB=0", "ExcelPathTB=" + Folder, "ExcelNameTB=depth", "click button1", "OK", "done");
            Host.ShowDialog(new PipeDepthReport());
            Assert.Contains("Invalid report number.", Host.Output);
            // The refused input writes no workbook.
            Assert.False(File.Exists(InFolder("depth.xlsx")));
        }

        [Fact]
        public void SwapPipeParts_SwapsTheMatchingPipesThroughItsCommand()
        {
            // Only parts matching the find family and size are swapped.
            Run("lp-SwapPipeParts", "FindFamilyCB=Concrete Pipe", "FindPartCB=450 mm Concrete Pipe", "ReplaceFamilyCB=PVC Pipe", "ReplacePartCB=300 mm PVC Pipe", "click ProcessBtn", "done");
            var p2 = Part<Pipe>("P2");
            // The swap also changes the family, material and inner diameter.
            Assert.Equal(("PVC Pipe", "300 mm PVC Pipe", "PVC", 0.3), (p2.PartFamilyName, p2.PartSizeName, p2.Material, p2.InnerDiameterOrWidth));
            // P1 is 300 mm, does not match the find size, and keeps its family.
            Assert.Equal("Concrete Pipe", Part<Pipe>("P1").PartFamilyName);
        }

        [Fact]
        public void PipeGroupFeatureLine_RunsThroughTheGroupsInvertsRaisedByTheOffset()
        {
            // Builds a feature line along Trunk's inverts, raised by 0.1.
            Host.Feed("NetworkCB=Storm Network", "GroupCB=Trunk", "OffsetTB=0.1", "click CreateBtn", "OK");
            Host.ShowDialog(new PIpeGroupFeatureLine());
            var line = ModelSpace().OfType<FeatureLine>().Single();
            // The line is named after the network and the group.
            Assert.Equal("Storm Network Trunk", line.Name);
            var points = line.GetPoints(Autodesk.Civil.FeatureLinePointType.AllPoints).Cast<Autodesk.AutoCAD.Geometry.Point3d>()
                .Select(p => (Math.Round(p.X, 3), Math.Round(p.Y, 3), Math.Round(p.Z, 3)));
            // P1 from MH1 to MH2's face and centre, P2 from MH2's face to MH3's face and centre (MH 1.05 wide).
            Assert.Equal(new[] { (0.0, 0.0, 98.1), (49.475, 0.0, 97.605), (50.0, 0.0, 97.6), (50.0, 0.525, 97.495), (50.0, 39.475, 97.105), (50.0, 40.0, 97.1) }, points);
            // No 3D polyline is left in the drawing after the feature line is made.
            Assert.Empty(ModelSpace().OfType<Polyline3d>());

            // With no structure at P1's start the line still begins there.
            Part<Pipe>("P1").StartStructureId = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;
            Host.Feed("NetworkCB=Storm Network", "GroupCB=Trunk", "OffsetTB=0.1", "click CreateBtn", "OK", "done");
            Host.ShowDialog(new PIpeGroupFeatureLine());
            // The second run adds a second feature line and leaves the first.
            Assert.Equal(2, ModelSpace().OfType<FeatureLine>().Count());
            var first = ModelSpace().OfType<FeatureLine>().Last().GetPoints(Autodesk.Civil.FeatureLinePointType.AllPoints).Cast<Autodesk.AutoCAD.Geometry.Point3d>().First();
            // The new line still starts at 0,0, at P1's invert plus 0.1.
            Assert.Equal((0.0, 0.0, 98.1), (Math.Round(first.X, 3), Math.Round(first.Y, 3), Math.Round(first.Z, 3)));
        }

        [Fact]
        public void ImportProfFlagsPoints_FlagsThePVIsAndLabelsTheGrades()
        {
            // The form keeps a row per alignment in PlanFlags.ini (in Settings, which it creates):
            // both are put back as they were.
            var settings = Path.Combine(Common.GlobalVariables.FennetiaQuavirenDirectory, "Settings");
            // Lists the folders that don't exist yet, innermost first, so the cleanup can delete
            // them in that order.
            var made = new[] { Common.GlobalVariables.FennetiaQuavirenDirectory, settings }.Where(d => !Directory.Exists(d)).Reverse().ToList();
            var ini = Path.Combine(settings, "PlanFlags.ini");
            // A null value means there was no ini file before the test.
            var savedIni = File.Exists(ini) ? File.ReadAllText(ini) : null;
            try
            {
                // Picks both alignments and puts the flags on layer FLAGS.
                Host.Feed("AlignmentLB=CL|CL2", "LayerCB=FLAGS", "click ImportBtn", "OK", "done");
                Host.ShowDialog(new ImportProfFlagsPoints());
            }
            finally
            {
                // Restores the earlier ini file, or deletes the one the form created.
                if (savedIni != null) File.WriteAllText(ini, savedIni); else File.Delete(ini);
                // Only folders the test created, and only while empty, are removed.
                foreach (var d in made) if (!Directory.EnumerateFileSystemEntries(d).Any()) Directory.Delete(d);
            }
            // Blocks and texts with x below 150 belong to CL, since CL2 lies at x 200.
            var blocks = ModelSpace().OfType<BlockReference>().Where(b => b.Position.X < 150).Select(b => (b.Name, b.Position.X, b.Position.Y)).ToList();
            var texts = ModelSpace().OfType<MText>().Where(t => t.Location.X < 150).Select(t => t.Contents).ToList();
            // CL2 runs north: its PVI flags before the end turn a quarter turn anticlockwise.
            Assert.Equal(new[] { 90.0, 90.0 }, ModelSpace().OfType<BlockReference>().Where(b => b.Position.X > 150 && b.Position.Y < 99).Select(b => Math.Round(b.Rotation * 180 / Math.PI, 6)));
            // PVIs 0/100, 50/104, 100/102: up at the start, a high point, down at the end.
            Assert.Equal(new[] { ("FLAGUP", 0.001), ("FLAGHP", 50.0), ("FLAGDN", 99.999) }, blocks.Select(b => (b.Name, Math.Round(b.X, 6))));
            // (104 - 100) / 50 gives 8% up, and (102 - 104) / 50 gives 4% down, shown without a
            // sign.
            Assert.Equal(new[] { "50.00m @ 8.00%", "50.00m @ 4.00%" }, texts);
        }
    }
}
