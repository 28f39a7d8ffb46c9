/*
 * Runs the DesignConnect parcel tag, link, update and elevation band commands through Host.Run,
 * and drives the Model directly for field mapping, network rows, the Excel round trip and the
 * drawing update. The constructor runs after the base constructor has opened points.json. It loads
 * the command assembly and resets the host, then opens a patched copy of pipes.json that holds the
 * extra parcels. Each test shares the Db field and Host.Output with the base class. Its scripted
 * input lines answer the prompts in the order the commands ask them.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using NorriLix.DesignConnect;
using Newtonsoft.Json.Linq;
using OfficeOpenXml;
using StandIn;
using Xunit;

namespace Tests
{
    /// <summary>
    /// NorriLix DesignConnect: the parcel tag commands and ElevationBands through the dispatcher,
    /// and the MainView's Model (the window can't be shown under Mono), on example/pipes.json plus
    /// a closed parcel 300 (100 x 50 m, 0.50 ha) and an open polyline 301.
    /// </summary>
    public class DesignConnectTests : Drawing
    {
        public DesignConnectTests()
        {
            // Loads the assembly that holds Model so that its commands can be run by name.
            Host.Load(typeof(NorriLix.DesignConnect.Model).Assembly);
            // Closes the points.json drawing that the base constructor opened before the patched
            // drawing is opened.
            Host.Reset();
            var json = JObject.Parse(File.ReadAllText(ExampleFile("pipes.json")));
            // Takes the children of the block table's first record, which is model space in these
            // JSON drawings, so that entities appended here land in model space.
            var modelSpace = (JArray)json["objects"].First(o => (string)o["type"] == "BlockTable")["children"][0]["children"];
            // A closed 100 x 50 rectangle from y 10 to y 60 gives 5000 m², which is reported as
            // 0.50 ha.
            modelSpace.Add(JObject.Parse(@"{ ""type"": ""Polyline"", ""handle"": ""300"", ""Closed"": true, ""vertices"": [[0, 10], [100, 10], [100, 60], [0, 60]] }"));
            // This polyline is left open so that the first parcel pick in InsertTag is refused.
            modelSpace.Add(JObject.Parse(@"{ ""type"": ""Polyline"", ""handle"": ""301"", ""vertices"": [[0, 70], [100, 70], [100, 90]] }"));
            // Writes the patched JSON into the test folder so the repository's example stays
            // unchanged.
            File.WriteAllText(InFolder("pipes.json"), json.ToString());
            Db = Host.Open(InFolder("pipes.json")).Database;
        }

        /// <summary>
        /// Single throws unless model space holds exactly one block reference, so this only serves
        /// while the inserted tag is the only block.
        /// </summary>
        private BlockReference Tag() => ModelSpace().OfType<BlockReference>().Single();

        /// <summary>Tags parcel 300 (after a pick of the open polyline) with P1 at 10,60.</summary>
        private string InsertTag() => Run("InsertParcelTag", "Set", "Storm", "Default", "211", "301", "300", "10,60", "*Cancel*");

        [Fact]
        public void ParcelTagsAreInsertedUpdatedAndLinked()
        {
            // After the pick of 301 is refused the command prompts again, and 300 is then
            // accepted.
            var output = InsertTag();
            Assert.Contains("polyline parcel is not closed! Select again.", output);
            var tag = Tag();
            // The AREA value comes from 5000 m² / 10000 = 0.50 ha.
            Assert.Equal(("STMTAG", "C-STRM-AREA-DATA", "0.50", "0.50"), (tag.Name, tag.Layer, Attribute(tag, "AREA"), Attribute(tag, "COEFF")));
            // Index 1 is read because the first xdata entry is the registered application name;
            // the second holds the handle of the linked parcel.
            Assert.Equal("300", tag.GetXDataForApplication("PIPEAREATAG").AsArray()[1].Value.ToString());
            var parcel = ModelSpace().OfType<Polyline>().Single(p => p.Handle.ToString() == "300");
            // The parcel gets the value 211 that was typed at the prompt as its own PIPEAREA
            // xdata, so the tag and the parcel point at each other.
            Assert.Equal("211", parcel.GetXDataForApplication("PIPEAREA").AsArray()[1].Value.ToString());

            // The parcel grows to 100 x 100 m: 1.00 ha.
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                // The vertex edits must be committed before UpdateParcelTags runs, or the command
                // would still measure 5000 m².
                var p = (Polyline)tr.GetObject(parcel.ObjectId, OpenMode.ForWrite);
                p.SetPointAt(2, new Point2d(100, 110)); p.SetPointAt(3, new Point2d(0, 110));
                tr.Commit();
            }
            // The new area, 100 x 100 = 10000 m², is written back into the tag as 1.00.
            Run("UpdateParcelTags");
            Assert.Equal("1.00", Attribute(Tag(), "AREA"));

            // Link: tag, the parcel's first vertex, the point of P1 nearest the tag (in 3D: the tag
            // is at Z 0, P1 at about 98); on the parcel's layer + "-LINK" (here 0-LINK).
            Run("ToggleLinksDisplay", "Shown");
            // The link is found by its layer suffix because its layer is derived from the parcel's
            // layer.
            var link = ModelSpace().OfType<Polyline>().Single(p => p.Layer.EndsWith("-LINK"));
            Assert.Equal("0-LINK", link.Layer);
            // Only X is rounded, to 2 places, since the nearest point on P1 is found in 3D; the Y
            // values compare exactly.
            Assert.Equal(new[] { (10.0, 60.0), (0.0, 10.0), (10.98, 0.0) }, Enumerable.Range(0, 3).Select(i => (Math.Round(link.GetPoint2dAt(i).X, 2), link.GetPoint2dAt(i).Y)));

            // A tag block inserted without link data (no PIPEAREATAG xdata) is passed over.
            Add(new BlockReference(new Point3d(50, 80, 0), Tag().BlockTableRecord) { Layer = "C-STRM-AREA-DATA" });
            // A missing "; error" in the output shows the command ran past the block without
            // xdata.
            Assert.DoesNotContain("; error", Run("ToggleLinksDisplay", "Shown"));
        }

        [Fact]
        public void LinksAreHiddenAnErasedParcelIsSkippedAndATagWithoutAreaIsRefused()
        {
            // Moving the parcel to C-STRM-AREA makes its link layer C-STRM-AREA-LINK, so the
            // assertions below can count only this link.
            InsertTag();
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                ((Polyline)tr.GetObject(ModelSpace().OfType<Polyline>().Single(p => p.Handle.ToString() == "300").ObjectId, OpenMode.ForWrite)).Layer = "C-STRM-AREA";
                tr.Commit();
            }
            Run("ToggleLinksDisplay", "Shown");
            // Shown creates exactly one link for the one tag.
            Assert.Single(ModelSpace().OfType<Polyline>().Where(p => p.Layer == "C-STRM-AREA-LINK"));
            // Hidden removes the link polyline again rather than leaving it in model space.
            Run("ToggleLinksDisplay", "Hidden");
            Assert.Empty(ModelSpace().OfType<Polyline>().Where(p => p.Layer == "C-STRM-AREA-LINK"));

            // The parcel is changed, then erased: the tag keeps its area.
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                // Both the edit and the erase happen in one committed transaction, so
                // UpdateParcelTags only meets an erased parcel.
                var parcel = (Polyline)tr.GetObject(ModelSpace().OfType<Polyline>().Single(p => p.Handle.ToString() == "300").ObjectId, OpenMode.ForWrite);
                parcel.SetPointAt(2, new Point2d(100, 110)); parcel.SetPointAt(3, new Point2d(0, 110));
                parcel.Erase();
                tr.Commit();
            }
            Run("UpdateParcelTags");
            // The tag keeps its old 0.50 instead of taking the 1.00 of the enlarged outline.
            Assert.Equal("0.50", Attribute(Tag(), "AREA"));

            // The custom tag drawing defines only a POP attribute and no AREA.
            var custom = InFolder("MYTAG.dwg");
            File.WriteAllText(custom, @"{ ""objects"": [ { ""type"": ""BlockTable"", ""children"": [ { ""type"": ""BlockTableRecord"", ""Name"": ""*Model_Space"", ""children"": [
                { ""type"": ""AttributeDefinition"", ""Tag"": ""POP"", ""Position"": [0, 0, 0], ""Height"": 0.5 } ] } ] } ] }");
            // Custom is followed by the path of the tag drawing instead of a parcel pick.
            var output = Run("InsertParcelTag", "Set", "Sanitary", "Custom", custom);
            Assert.Contains("Tag must have AREA attribute!", output);
            // No second block reference is added after the refusal.
            Assert.Single(ModelSpace().OfType<BlockReference>());
        }

        [Fact]
        public void ElevationBandsAppliesTheDefaultStandard()
        {
            // The surface spans elevations 100 to 130 over four points.
            var file = InFolder("surface.json");
            File.WriteAllText(file, "{ \"objects\": [ { \"type\": \"BlockTable\", \"children\": [ { \"type\": \"BlockTableRecord\", \"Name\": \"*Model_Space\", \"children\": [ " +
                "{ \"type\": \"TinSurface\", \"handle\": \"5A\", \"Name\": \"EG\", \"points\": [[0,0,100],[10,0,110],[0,10,120],[10,10,130]] } ] } ] } ] }");
            // Closes the pipes drawing from the constructor so that only the surface drawing is
            // open.
            Host.Reset();
            Db = Host.Open(file).Database;
            // The steps click the apply button, pick the surface by its handle 5A and close the
            // window.
            Run("ElevationBands", "click btnApplyBanding", "5A", "close");
            var bands = ((TinSurface)ModelSpace().Single()).Analysis.GetElevationData();
            // Five bands of 6 m cover the 30 m range: 100, 106, 112, 118, 124. Rounding to 9
            // places absorbs floating error.
            Assert.Equal(new[] { 100.0, 106, 112, 118, 124 }, bands.Select(b => Math.Round(b.MinimumElevation, 9)));
        }

        [Fact]
        public void ModelMapsFieldsShowsTheNetworkAndUpdatesTheDrawingFromASheet()
        {
            InsertTag();
            var map = InFolder("fields.map");
            // The mapping file lists one field name per line, in column order after the start and
            // end structures.
            File.WriteAllText(map, "Start RIM\nSlope\nEnd Invert\nSize\nArea\nRunOff CoEff\n");
            var model = new Model(null);
            model.LoadMappingFromFile(map);
            model.SaveMappingToFile(InFolder("saved.map"));
            // Saving the loaded mapping reproduces the file byte for byte.
            Assert.Equal(File.ReadAllText(map), File.ReadAllText(InFolder("saved.map")));

            model.networkName = "Storm Network";
            var rows = model.GenerateNetworkData("Storm Network");
            // Slopes as the host gives them, without sign: both pipes fall 1 %.
            Assert.Equal(new[] { "MH1 MH2 100.00 1.00 97.500 300 0.50 0.50", "MH2 MH3 99.50 1.00 97.000 450 - -" }, rows.Select(r => string.Join(" ", r.data)));

            // Exported as the export's worker writes it (the export's dialogs are WPF), then a
            // sheet edit: P1's start rim, end invert, size and runoff coefficient; MH9 is no structure.
            var sheet = InFolder("design.xlsx");
            var excel = new Microsoft.Office.Interop.Excel.Application();
            var book = excel.Workbooks.Add();
            model.CreateSheetHeaders(book.Sheets[1]);
            model.CopyDataToSheet(book.Sheets[1], rows);
            book.SaveAs(sheet);
            excel.Quit();
            using (var pck = new ExcelPackage(new FileInfo(sheet)))
            {
                var ws = pck.Workbook.Worksheets["Sheet1"];
                // B2 holds text format "@", so structure names are not read as numbers, and E2
                // keeps three decimals.
                Assert.Equal(("Start MH", "MH2", "@", "97.500"), (ws.Cells["A1"].Text, ws.Cells["B2"].Text, ws.Cells["B2"].Style.Numberformat.Format, ws.Cells["E2"].Text));
                // C2 is the start rim of P1's row.
                ws.Cells["C2"].Value = 100.25;
                ws.Cells["E2:F2"].LoadFromArrays(new[] { new object[] { 97.4, 450 } });
                ws.Cells["H2"].Value = "0.65";
                // Row 4 adds MH9 as a start structure that does not exist in the network.
                ws.Cells["A4:H4"].LoadFromArrays(new[] { new object[] { "MH9", "MH2", 101, "-", 97.4, 300, "-", "-" } });
                pck.Save();
            }
            book = excel.Workbooks.Open(sheet);
            model.ReadSheet(excel, book, book.Sheets["Sheet1"]);
            // Exists is False for the MH9 row, and its slope shows "-".
            Assert.Equal(new[] { "True MH1 MH2 100.25 1.00 97.400 450 0.50 0.65", "True MH2 MH3 99.50 1.00 97.000 450 - -", "False MH9 MH2 101.00 - 97.400 300 - -" },
                model.rows.Select(r => r.Exists + " " + string.Join(" ", r.data)));
            model.UpdateDrawing();
            // The 4 fields are start rim, end invert, size and runoff coefficient, all on P1.
            Assert.Contains("Operation complete. 4 fields updated on 1 pipes.", Host.Output);
            var p1 = ModelSpace().OfType<Pipe>().Single(p => p.Name == "P1");
            var mh1 = ModelSpace().OfType<Structure>().Single(s => s.Name == "MH1");
            // The size of 450 in the sheet becomes an inner diameter of 0.45.
            Assert.Equal((100.25, 97.55, 0.45), (mh1.RimElevation, Math.Round(p1.EndPoint.Z, 9), p1.InnerDiameterOrWidth));
            // The coefficient is written back into the parcel tag's COEFF attribute.
            Assert.Equal("0.65", Attribute(Tag(), "COEFF"));

            // A mapping with an unknown field is refused and the fields stay.
            File.WriteAllText(map, "Start RIM\nColour\n");
            model.LoadMappingFromFile(map);
            Assert.Contains("Mapping file contains incorrect field name", Host.Output);
            // The 8 names are the two structures plus the six fields mapped earlier; the refused
            // mapping replaced none of them.
            Assert.Equal(8, model.GetFieldNames().Length);
        }
    }
}
