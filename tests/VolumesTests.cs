/*
 * Opens NorriLix forms directly and drives their event handlers with scripted answers: the
 * regional flood volume sampler and band table, the material list editor, and the polyline
 * elevation forms. Open rebuilds the drawing from JSON after resetting Host and reloading the form
 * assembly, so each call starts a fresh session. Handle queues the answers and invokes a handler
 * by reflection, and Ctl and Row read controls and grid rows back. The MatList helpers delete the
 * local material library before each editor run, then read it and delete it again afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using QuaviRen.forms;
using StandIn;
using Xunit;

namespace Tests
{
    /// <summary>The NorriLix screens that no command opens: regional flood volumes, the material list editor, polyline elevations.</summary>
    public class VolumesTests : Drawing
    {
        /// <summary>Opens a drawing whose model space holds the given objects (JSON), with the given layers.</summary>
        private void Open(string objects, params string[] layers)
        {
            // Open can be called more than once in a test, so the reset clears the earlier session
            // before the assembly is loaded again.
            Host.Reset();
            Host.Load(typeof(qacsSurfTools).Assembly);
            var file = InFolder("site.json");
            File.WriteAllText(file, "{ \"objects\": [ { \"type\": \"LayerTable\", \"children\": [ " + string.Join(",", layers.Select(l => "{ \"type\": \"LayerTableRecord\", \"Name\": \"" + l + "\" }")) + " ] }, " +
                "{ \"type\": \"BlockTable\", \"children\": [ { \"type\": \"BlockTableRecord\", \"Name\": \"*Model_Space\", \"children\": [ " + objects + " ] } ] } ] }");
            Db = Host.Open(file).Database;
        }

        /// <summary>A flat TIN surface over 0..10 × 0..10.</summary>
        private static string Flat(string name, double z) =>
            "{ \"type\": \"TinSurface\", \"Name\": \"" + name + "\", \"points\": [[0,0," + z + "],[10,0," + z + "],[0,10," + z + "],[10,10," + z + "]] }";

        /// <summary>Runs a form's event handler with the script lines as answers to its prompts and dialogs.</summary>
        private static void Handle(Form form, string handler, params string[] answers)
        {
            // Answers must be queued before the call because the handler reads them while it runs.
            Host.Feed(answers);
            // Non-public handlers are found too, and the form is passed as sender with empty event
            // args, as a click would pass them.
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
        }

        /// <summary>
        /// Searches child controls at every depth; Single throws unless exactly one control has the
        /// name.
        /// </summary>
        private static T Ctl<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>
        /// FormattedValue gives the text the grid displays, with its number format applied.
        /// </summary>
        private static string[] Row(DataGridView grid, int i) => grid.Rows[i].Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue.ToString()).ToArray();

        [Fact]
        public void RFVolumesBandsTheDepthsBelowFloodExportsThemAndBuildsTheDepthSurface()
        {
            Open(Flat("OG", 100.2) + "," + Flat("PG", 100.9) + "," + Flat("RF", 102));
            var form = new frmRFVolumes();
            form.Show();
            // Indexes 1 and 2 choose PG and RF, the surfaces after OG in the order the drawing
            // lists them.
            Ctl<ComboBox>(form, "cmbProposedGroundSurface").SelectedIndex = 1;
            Ctl<ComboBox>(form, "cmbRegionalFloodSurface").SelectedIndex = 2;
            Ctl<TextBox>(form, "txtOptionsSampleGridSize").Text = "5";
            Ctl<CheckBox>(form, "chkOptionsAddCFSurf").Checked = true;
            Ctl<TextBox>(form, "txtOptionsSurfaceName").Text = "DEPTH";
            // The Standard area from 0,0 to 10,10 with grid 5 samples 0, 5 and 10 on each axis, so
            // there are 3 × 3 = 9 rows.
            Handle(form, "tbSampleSurfaces_Click", "Standard", "0,0", "10,10");
            var samples = Ctl<DataGridView>(form, "dgSampleSurface");
            Assert.Equal(9, samples.Rows.Count);
            Assert.Equal("102.000", Ctl<TextBox>(form, "txtMaxRFelev").Text);
            var depth = (TinSurface)ModelSpace().OfType<TinSurface>().Single(s => s.Name == "DEPTH");
            // The depth surface is 100.9 − 100.2 = 0.7 at the centre, the proposed ground above
            // the original.
            Assert.Equal(0.7, depth.FindElevationAtXY(5, 5), 9);

            Ctl<TextBox>(form, "txtRFInc").Text = "";
            Handle(form, "tbAnalyzeData_Click");
            // An empty increment is refused with a message instead of being analysed.
            Assert.Contains("Increment needs to be more than 0!", Host.Output);
            Ctl<TextBox>(form, "txtRFInc").Text = "0.5";
            Handle(form, "tbAnalyzeData_Click");
            var bands = Ctl<DataGridView>(form, "dgVolumeAnalysis");
            // The volumes fit each of the 9 samples standing for 5 × 5 = 25 square units: the rise
            // from 100.2 to 100.5 gives 0.3 × 225 = 67.5, and from 100.5 to 100.9 gives 0.4 × 225
            // = 90.
            Assert.Equal(new[] { "100.0", "100.5", "0.0", "67.50", "67.50" }, Row(bands, 0));
            Assert.Equal(new[] { "100.5", "101.0", "0.0", "90.00", "90.00" }, Row(bands, 1));
            // The total row sums the bands: 67.5 + 90 = 157.5.
            Assert.Equal(new[] { "Total Volume = ", "", "0.0", "157.50", "157.50" }, Row(bands, 2));

            var xml = InFolder("site_RFV.xml");
            // The answers are the export path and the OK that closes the completion message.
            Handle(form, "tbVolumeAnalysisToExcel_Click", xml, "OK");
            // The file is spreadsheet XML, so the total appears as a typed Number cell.
            Assert.Contains("<Data ss:Type=\"Number\">157.5</Data>", File.ReadAllText(xml));
            Assert.Contains("Export Regional Flood Volume Table to Excel File is completed", Host.Output);

            // Esc at the first prompt, or at a corner, brings the form back; the samples stay.
            Handle(form, "tbInsertTable_Click", "*Cancel*");
            Assert.True(form.Visible);
            Handle(form, "tbSampleSurfaces_Click", "*Cancel*");
            Assert.True(form.Visible);
            Handle(form, "tbSampleSurfaces_Click", "Standard", "5,5", "*Cancel*");
            Assert.True(form.Visible);
            Assert.Equal(9, samples.Rows.Count);
            // The two picks set the insertion point and a width of 10 units, which the extents
            // check below confirms.
            Handle(form, "tbInsertTable_Click", "20,0", "30,0");
            var table = ModelSpace().OfType<Table>().Single();
            Assert.Equal("VOLUMES", table.Cells[0, 0].TextString);
            // Row 7 of the drawn table repeats the grid's total row.
            Assert.Equal(new[] { "Total Volume = ", "", "0.0", "157.50", "157.50" }, Enumerable.Range(0, 5).Select(c => table.Cells[7, c].TextString));
            Assert.Equal(10, table.GeometricExtents.MaxPoint.X - table.GeometricExtents.MinPoint.X, 9);

            var pnt = InFolder("samples.pnt");
            Handle(form, "tbSaveData_Click", pnt);
            // Clearing the grid and zeroing the max RF box makes the checks below depend only on
            // what the load restores.
            samples.Rows.Clear();
            Ctl<TextBox>(form, "txtMaxRFelev").Text = "0";
            Handle(form, "tbLoadData_Click", pnt);
            Assert.Equal(9, samples.Rows.Count);
            // Row 4 is the centre of the 3 × 3 grid, where the proposed ground is 100.9.
            Assert.Equal("100.900", samples.Rows[4].Cells["FGElev"].Value);
            // Loaded data sets the max RF box, so the bands come out as from sampling.
            Handle(form, "tbAnalyzeData_Click");
            Assert.Equal(new[] { "100.0", "100.5", "0.0", "67.50", "67.50" }, Row(bands, 0));

            // A tilted area whose first edge runs along X steps its rows along that edge.
            Handle(form, "tbSampleSurfaces_Click", "Tilted", "0,0", "10,0", "10,5");
            // Row 5 holds the corner 10,5 of the tilted area.
            Assert.Equal(new[] { "10.000", "5.000" }, Row(samples, 5).Take(2));
            form.Dispose();
        }

        [Fact]
        public void RFVolumesRefusesTheSameSurfaceTwice()
        {
            Open(Flat("OG", 100.2) + "," + Flat("PG", 100.9) + "," + Flat("RF", 102));
            var form = new frmRFVolumes();
            form.Show();
            // With no surface chosen in either box the check finds them the same, and the OK only
            // closes the message.
            Handle(form, "tbSampleSurfaces_Click", "OK");
            Assert.Contains("Selected surfaces should not be same", Host.Output);
            Assert.Equal(0, Ctl<DataGridView>(form, "dgSampleSurface").Rows.Count);
            form.Dispose();

            // With too few surfaces no style is listed: the style is asked for, with no crash.
            Open(Flat("OG", 100.2) + "," + Flat("PG", 100.9));
            form = new frmRFVolumes();
            form.Show();
            Handle(form, "tbSampleSurfaces_Click");
            // Two surfaces leave the style list empty, and the handler reports this instead of
            // failing.
            Assert.Contains("but style is not selected", Host.Output);
            form.Dispose();
        }

        /// <summary>
        /// Shows the material list editor on a fresh library (the default one is copied in) in a
        /// metric drawing: modally, or (with a handler no button runs) modeless to run that handler.
        /// </summary>
        private string MatList(string handler, params string[] lines) => MatList(form =>
        {
            // A null handler means the script drives the dialog's own buttons.
            if (handler == null)
            {
                Host.Feed(lines);
                Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(form);
            }
            else
            {
                // The form is shown modeless so the test can call the handler, and the lines then
                // answer its prompts and sub-dialogs.
                form.Show();
                Handle(form, handler, lines);
            }
        });

        /// <summary>The same, with the new editor handed to steps that drive it; returns the library it leaves, and deletes it.</summary>
        private string MatList(Action<frmMatListEditor> steps)
        {
            Open("");
            // MEASUREMENT 1 makes the drawing metric, which decides the units new layers get.
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("MEASUREMENT", 1);
            // Deleting the local library first makes the editor start from the default one.
            File.Delete(QuaviRen.qmsIO.GetFileNameLocalCFG("MATERIALLIST"));
            var form = new frmMatListEditor();
            steps(form);
            form.Dispose();
            var library = File.ReadAllText(QuaviRen.qmsIO.GetFileNameLocalCFG("MATERIALLIST"));
            // Deleted again so the next run starts fresh.
            File.Delete(QuaviRen.qmsIO.GetFileNameLocalCFG("MATERIALLIST"));
            return library;
        }

        [Fact]
        public void MatListEditorAddsAListWithALayerAndSavesTheLibrary()
        {
            var library = MatList(null, "click btnNew", "txtBoxInput=Gravel", "click btnOK", "click btnAddLayer", "click btnSave", "close");
            var rows = System.Xml.Linq.XDocument.Parse(library).Root.Elements().Select(e => string.Join("|", e.Elements().Select(v => v.Value))).ToArray();
            // The fields are index, list name, layer name, units and thickness; the new list's
            // blank row and the added layer both get the metric sq.m and thickness 0.
            Assert.Equal(new[] { "0|Default|Topsoil|cu.m|150", "1|Gravel||sq.m|0", "2|Gravel||sq.m|0" }, rows);

            // A layer moves past another list's rows to its visible neighbour; after a rename the
            // reloaded rows are renumbered, so Remove takes the shown layer.
            library = MatList(form =>
            {
                form.Show();
                var grid = Ctl<DataGridView>(form, "dgMatList");
                Handle(form, "btnNew_Click", "txtBoxInput=Gravel", "click btnOK");
                Ctl<ListBox>(form, "lstB_MLName").SelectedItem = "Default";
                Handle(form, "btnAddLayer_Click");
                // Column 2 is the layer name, and the current cell picks the layer that Move Up
                // acts on.
                grid.CurrentCell = grid.Rows[1].Cells[2];
                Handle(form, "btnMoveUp_Click");
                Assert.Equal(new[] { "", "Topsoil" }, new[] { 0, 1 }.Select(i => Row(grid, i)[2]));
                Handle(form, "btnSave_Click");
                Handle(form, "btnRename_Click", "txtBoxInput=Base", "click btnOK");
                grid.CurrentCell = grid.Rows[1].Cells[2];
                Handle(form, "btnRemoveLayer_Click");
                Handle(form, "btnSave_Click");
                // A second rename carries on the first one's record: original, previous and current name.
                Handle(form, "btnRename_Click", "txtBoxInput=Sub", "click btnOK");
                // The rename record is a single entry whose names run from the first name to the
                // latest.
                Assert.Equal(new[] { "Default|Base|Sub" }, form.matRename.Select(r => string.Join("|", r)));
            });
            rows = System.Xml.Linq.XDocument.Parse(library).Root.Elements().Select(e => string.Join("|", e.Elements().Skip(1).Take(2).Select(v => v.Value))).ToArray();
            // Skipping the index and keeping list and layer names shows Topsoil removed and
            // Default renamed to Sub.
            Assert.Equal(new[] { "Gravel|", "Sub|" }, rows);

            // Save As over a file that exists (the overwrite confirmed) replaces it and goes on there.
            var copy = InFolder("copy.xml");
            File.WriteAllText(copy, "old");
            // The copy's path and OK answer the file prompt and the overwrite question.
            library = MatList("btnSaveAs_Click", copy, "OK");
            // The stored qMaterialList setting is cleared and saved before the editor is opened
            // again.
            QuaviRen.Properties.Settings.Default.qMaterialList = "";
            QuaviRen.Properties.Settings.Default.Save();
            Assert.Contains("<Name>Topsoil</Name>", library);
            // The helper's final delete removed the copy, so the editor had gone on using it as
            // its library.
            Assert.False(File.Exists(copy));

            // In an imperial drawing a new layer takes an imperial unit.
            MatList(form =>
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("MEASUREMENT", 0);
                form.Show();
                Handle(form, "btnAddLayer_Click");
                // MEASUREMENT 0 is imperial, so the new layer's unit is sq.y.
                Assert.Equal("sq.y", Ctl<DataGridView>(form, "dgMatList").Rows[1].Cells[3].Value);
                // With every list deleted the grid is empty, and Add Layer adds nothing.
                Handle(form, "bthDelete_Click");
                Handle(form, "btnAddLayer_Click");
                Assert.Equal(0, Ctl<DataGridView>(form, "dgMatList").Rows.Count);
            });
        }

        [Fact]
        public void MatListEditorImportsListsRenamingTheOneItHasAlready()
        {
            var other = InFolder("other.xml");
            File.WriteAllText(other, "<NewDataSet><Table1><ind>0</ind><listName>Default</listName><Name>Sand</Name><Units>cu.m</Units><Thickness>200</Thickness></Table1>" +
                "<Table1><ind>1</ind><listName>Stone</listName><Name>Rock</Name><Units>cu.m</Units><Thickness>300</Thickness></Table1></NewDataSet>");
            // Both lists are picked and Default clashes, so Rename is chosen; an empty name and
            // then the padded Default are each refused with an OK, and Imported is accepted.
            var library = MatList("btnImport_Click", other, "listView1=Default|Stone", "click btnSS",
                "rdbRename=true", "click btnSelect", "OK", "txtBoxNewName= Default ", "click btnSelect", "OK", "txtBoxNewName=Imported", "click btnSelect");
            Assert.Contains("Please type new name", Host.Output);
            var rows = System.Xml.Linq.XDocument.Parse(library).Root.Elements().Select(e => string.Join("|", e.Elements().Skip(1).Select(v => v.Value))).ToArray();
            // Stone comes in unchanged, and the imported Default keeps its Sand layer under the
            // new name.
            Assert.Equal(new[] { "Default|Topsoil|cu.m|150", "Imported|Sand|cu.m|200", "Stone|Rock|cu.m|300" }, rows);
        }

        [Fact]
        public void MatListEditorRenameAndCopyMakeNothingWhenTheTakenNameIsCancelled()
        {
            foreach (var handler in new[] { "btnRename_Click", "btnCopy_Click" })
            {
                // DEFAULT differs from Default only in case yet counts as taken; OK closes the
                // message and Cancel ends without a new list.
                var library = MatList(handler, "txtBoxInput=DEFAULT", "click btnOK", "OK", "click btnCancel");
                Assert.Contains("This name material is already exist", Host.Output);
                Assert.Equal(new[] { "Default" }, System.Xml.Linq.XDocument.Parse(library).Root.Elements().Select(e => e.Element("listName").Value));
            }
        }

        /// <summary>Two open polylines (elevations 5 and 7, layers A and B) and a closed 10 × 10 square (elevation 3, layer A).</summary>
        private void OpenPolylines() => Open(
            "{ \"type\": \"Polyline\", \"handle\": \"E1\", \"Layer\": \"A\", \"Elevation\": 5, \"vertices\": [[0,0,0,0,0],[10,0,0,0,0]] }," +
            "{ \"type\": \"Polyline\", \"handle\": \"E2\", \"Layer\": \"B\", \"Elevation\": 7, \"vertices\": [[0,5,0,0,0],[10,5,0,0,0]] }," +
            "{ \"type\": \"Polyline\", \"handle\": \"E3\", \"Layer\": \"A\", \"Elevation\": 3, \"Closed\": true, \"vertices\": [[0,0,0,0,0],[10,0,0,0,0],[10,10,0,0,0],[0,10,0,0,0]] }", "A", "B");

        /// <summary>
        /// The handle text is read as hexadecimal, and the polyline is opened for reading only.
        /// </summary>
        private double Elevation(string handle) => ((Polyline)Db.GetObjectId(false, new Handle(Convert.ToInt64(handle, 16)), 0).GetObject(OpenMode.ForRead)).Elevation;

        [Fact]
        public void PlineCheckElevationShowsTheMixedElevationsAndSetsTheTypedOne()
        {
            OpenPolylines();
            var form = new frmPlineCheckElevation();
            // Queued before Show, because the form asks for the selection and shows its message
            // while it loads.
            Host.Feed("E1 E2", "OK");
            form.Show();
            // E1 and E2 have different elevations, 5 and 7, so both are listed.
            Assert.Contains("LWPlines have Multiple evelvation" + Environment.NewLine + "5 ; 7", Host.Output);
            Handle(form, "btnSelect_Click", "OK");
            // With the elevation box empty nothing changes.
            Assert.Contains("Elevation is empty", Host.Output);
            Assert.Equal(5, Elevation("E1"));
            form = new frmPlineCheckElevation();
            Host.Feed("E1 E2", "OK");
            form.Show();
            form.numericTextBox1.Text = "12.5";
            Handle(form, "btnSelect_Click");
            // Only the selected E1 and E2 take 12.5, and E3 keeps 3.
            Assert.Equal(new[] { 12.5, 12.5, 3 }, new[] { Elevation("E1"), Elevation("E2"), Elevation("E3") });
        }

        [Fact]
        public void PlineSelectionSetsTheElevationOfTheChosenLayerOnly()
        {
            OpenPolylines();
            var form = new frmPlineSelection("Elevation");
            form.Show();
            var layers = Ctl<ListView>(form, "lstViewLayerList");
            // Layer 0 comes first, then the two layers Open wrote.
            Assert.Equal(new[] { "0", "A", "B" }, layers.Items.Cast<ListViewItem>().Select(i => i.Text));
            layers.Items[1].Selected = true;
            Ctl<NumericUpDown>(form, "ntxtBoxElevation").Value = 9;
            Handle(form, "btnSelect_Click", "ALL");
            // ALL selects every polyline, but only E1 and E3 on layer A take 9, while E2 on B
            // keeps 7.
            Assert.Equal(new[] { 9.0, 7, 9 }, new[] { Elevation("E1"), Elevation("E2"), Elevation("E3") });
        }

        [Fact]
        public void PlineSelectionOffsetsTheOutlinesIntoClosed3DPolylines()
        {
            OpenPolylines();
            var form = new frmPlineSelection("Selection");
            form.Show();
            Handle(form, "btnSelect_Click", "E3");
            var outline = ModelSpace().OfType<Polyline3d>().Single();
            var extents = outline.GeometricExtents;
            Assert.True(outline.Closed);
            Assert.Equal("A", outline.Layer);
            // The 10 × 10 square is offset 0.2 outward on every side, giving −0.2 to 10.2, and the
            // 3D outline keeps the polyline's elevation 3 as its Z.
            Assert.Equal(new[] { -0.2, -0.2, 3, 10.2, 10.2, 3 }, new[] { extents.MinPoint.X, extents.MinPoint.Y, extents.MinPoint.Z, extents.MaxPoint.X, extents.MaxPoint.Y, extents.MaxPoint.Z }.Select(v => Math.Round(v, 9)));
        }

        [Fact]
        public void PlineSelectionCancelledPickChangesNothing()
        {
            OpenPolylines();
            var form = new frmPlineSelection("Elevation");
            form.Show();
            Ctl<NumericUpDown>(form, "ntxtBoxElevation").Value = 9;
            Handle(form, "btnSelect_Click", "*Cancel*");
            // Esc at the selection leaves all three elevations as they were.
            Assert.Equal(new[] { 5.0, 7, 3 }, new[] { Elevation("E1"), Elevation("E2"), Elevation("E3") });
        }
    }
}
