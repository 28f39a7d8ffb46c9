/*
 * Tests the pipe-crossing report without its WPF window. It adds two crossing pipes to the pipes
 * example, runs PipeCrossingReport.Analyze on selected pipes, then turns the resulting rows into a
 * drawing table and an Excel workbook. The rows collection is the state these steps share: Analyze
 * fills it, and InsertTable and SaveToExcel read it. Prompt answers are queued with Host.Feed
 * before each call.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using NorriLix.PipeCrossing;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using StandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PipeCrossing's work (the WPF window can't be shown under Mono), on example/pipes.json plus
    /// P3 across P1 at x 20 above it and P4 across P1 at x 30 partly through it.
    /// </summary>
    public class PipeCrossingTests : Drawing
    {
        /// <summary>
        /// Twelve column titles, handed to both InsertTable and SaveToExcel. The asserts compare
        /// them to the table's second row and to the sheet's first row.
        /// </summary>
        private static readonly string[] Headers = { "Index", "Pipe 1", "Pipe 1 Dia (mm)", "Pipe 1 Thk (mm)", "Pipe 1 Top", "Pipe 1 Bottom",
            "Pipe 2", "Pipe 2 Dia (mm)", "Pipe 2 Thk (mm)", "Pipe 2 Top", "Pipe 2 Bottom", "Gap Distance" };
        /// <summary>
        /// Filled by Analyze and read by both outputs, so the table and workbook show exactly the
        /// rows the analysis found.
        /// </summary>
        private readonly ObservableCollection<CrossingReportRowInfo> rows = new ObservableCollection<CrossingReportRowInfo>();

        public PipeCrossingTests()
        {
            // The host is reset before the edited copy is opened below.
            Host.Reset();
            var json = JObject.Parse(File.ReadAllText(ExampleFile("pipes.json")));
            // Model space is the first child of the BlockTable entry in the example JSON. The new
            // pipes are appended to its children.
            var modelSpace = (JArray)json["objects"].First(o => (string)o["type"] == "BlockTable")["children"][0]["children"];
            // P3 runs north-south at x 20 with its centre at 99. An inner diameter of 0.3 and a
            // wall of 0.01 give an outer radius of 0.16, so 98.84 to 99.16.
            modelSpace.Add(JObject.Parse(@"{ ""type"": ""Pipe"", ""handle"": ""213"", ""Name"": ""P3"", ""NetworkId"": ""200"", ""StartPoint"": [20, -10, 99], ""EndPoint"": [20, 10, 99],
                ""InnerDiameterOrWidth"": 0.3, ""InnerHeight"": 0.3, ""WallThickness"": 0.01 }"));
            // P4 sits at 97.8, so its outer surface spans 97.64 to 97.96. That overlaps P1's 97.65
            // to 98.05 at x 30.
            modelSpace.Add(JObject.Parse(@"{ ""type"": ""Pipe"", ""handle"": ""214"", ""Name"": ""P4"", ""NetworkId"": ""200"", ""StartPoint"": [30, -10, 97.8], ""EndPoint"": [30, 10, 97.8],
                ""InnerDiameterOrWidth"": 0.3, ""InnerHeight"": 0.3, ""WallThickness"": 0.01 }"));
            // The edited JSON is written to the test folder and opened from there, and the example
            // file is left unchanged.
            File.WriteAllText(InFolder("pipes.json"), json.ToString());
            Db = Host.Open(InFolder("pipes.json")).Database;
        }

        [Fact]
        public void CrossingsGiveRowsTagsATableAndAWorkbook()
        {
            // All four pipes are picked in one answer.
            Host.Feed("211 212 213 214");
            // With true, this run also places a tag per crossing, as checked below. The second
            // test's run with false adds a row but no tag.
            PipeCrossingReport.Analyze(rows, true);
            // P1-P2 meet at MH2 (skipped); P1 at x 20 is at 97.95 (outer 97.75 to 98.15) under P3
            // (98.84 to 99.16): gap 0.69; at x 30 P1 (97.65 to 98.05) overlaps P4 (97.64 to 97.96).
            Assert.Equal(new[] { "1 P1 P3 98.150 97.750 99.160 98.840 0.690", "2 P1 P4 98.050 97.650 97.960 97.640 0.000" },
                rows.Select(r => $"{r.Index} {r.Pipe1Name} {r.Pipe2Name} {r.Pipe1Top:F3} {r.Pipe1Bottom:F3} {r.Pipe2Top:F3} {r.Pipe2Bottom:F3} {r.GapDistance:F3}"));
            // One tag per row, in row order.
            var tags = ModelSpace().OfType<MLeader>().ToList();
            // Two tags, one per crossing row.
            Assert.Equal(2, tags.Count);
            // A gap crossing gets the measured gap in its tag text.
            Assert.EndsWith("Delta Gap between ComponentType: 0.690", tags[0].MText.Contents);
            // The overlapping pair gets the clash text instead of a gap.
            Assert.EndsWith("THERE IS A CLASH BETWEEN PIPES - PARTIAL", tags[1].MText.Contents);
            Assert.Equal(("C-PIPE-LABL", 40.0, 10.0), (tags[1].Layer, tags[1].MText.Location.X, tags[1].MText.Location.Y));

            // Insertion point for the table.
            Host.Feed("100,200");
            PipeCrossingReport.InsertTable(Headers, rows);
            var table = ModelSpace().OfType<Table>().Single();
            // Four rows: the title, the headers and the two crossings.
            Assert.Equal(("C-PIPE-TABL", 4, 12), (table.Layer, table.Rows.Count, table.Columns.Count));
            // The title cell names the current user and then a date line.
            Assert.StartsWith("Pipe Crossing Table\nCalculation by : " + System.Environment.UserName + "\nDated : ", table.Cells[0, 0].TextString);
            Assert.Equal(Headers, Enumerable.Range(0, 12).Select(c => table.Cells[1, c].TextString));
            // Sizes are converted to millimetres: P1's 0.3 bore and 0.05 wall become 300 and 50,
            // and P3's become 300 and 10.
            Assert.Equal(new[] { "1", "P1", "300", "50", "98.150", "97.750", "P3", "300", "10", "99.160", "98.840", "0.690" },
                Enumerable.Range(0, 12).Select(c => table.Cells[2, c].TextString));

            var file = InFolder("PipeCrossingData.xlsx");
            // The workbook is written to the given file and then read back with EPPlus.
            PipeCrossingReport.SaveToExcel(file, Headers, rows);
            using (var pck = new ExcelPackage(new FileInfo(file)))
            {
                var ws = pck.Workbook.Worksheets["Sheet1"];
                Assert.Equal(Headers, Enumerable.Range(1, 12).Select(c => ws.Cells[1, c].Text));
                // Row 3 holds the second crossing. Columns 1, 2, 5, 7, 10 and 12 are index, Pipe
                // 1, Pipe 1 Top, Pipe 2, Pipe 2 Top and gap. The index and gap are stored as
                // numbers, and the tops as formatted text.
                Assert.Equal(new object[] { 2.0, "P1", "98.050", "P4", "97.960", 0.0 },
                    new[] { 1, 2, 5, 7, 10, 12 }.Select(c => ws.Cells[3, c].Value is string s ? s : (object)System.Convert.ToDouble(ws.Cells[3, c].Value)));
            }
        }

        [Fact]
        public void CancelledPromptsAddNothing()
        {
            // Cancelling the pipe selection leaves rows empty.
            Host.Feed("*Cancel*");
            PipeCrossingReport.Analyze(rows, true);
            Assert.Empty(rows);
            // P1 and P3 give one row, then the cancel is taken at the table's insertion point.
            Host.Feed("211 213", "*Cancel*");
            PipeCrossingReport.Analyze(rows, false);
            PipeCrossingReport.InsertTable(Headers, rows);
            Assert.Single(rows);
            // Neither a table nor tags are added, because the point was cancelled and tagging was
            // off.
            Assert.Empty(ModelSpace().Where(e => e is Table || e is MLeader));
        }
    }
}
