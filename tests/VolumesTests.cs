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
        /// <summary>Opens a drawing whose model space holds the given objects (JSON).</summary>
        private void Open(string objects)
        {
            Host.Reset();
            Host.Load(typeof(qacsSurfTools).Assembly);
            var file = InFolder("site.json");
            File.WriteAllText(file, "{ \"objects\": [ { \"type\": \"BlockTable\", \"children\": [ { \"type\": \"BlockTableRecord\", \"Name\": \"*Model_Space\", \"children\": [ " + objects + " ] } ] } ] }");
            Db = Host.Open(file).Database;
        }

        /// <summary>A flat TIN surface over 0..10 × 0..10.</summary>
        private static string Flat(string name, double z) =>
            "{ \"type\": \"TinSurface\", \"Name\": \"" + name + "\", \"points\": [[0,0," + z + "],[10,0," + z + "],[0,10," + z + "],[10,10," + z + "]] }";

        /// <summary>Runs a form's event handler with the script lines as answers to its prompts and dialogs.</summary>
        private static void Handle(Form form, string handler, params string[] answers)
        {
            Host.Feed(answers);
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
        }

        private static T Ctl<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        private static string[] Row(DataGridView grid, int i) => grid.Rows[i].Cells.Cast<DataGridViewCell>().Select(c => c.FormattedValue.ToString()).ToArray();

        [Fact]
        public void RFVolumesBandsTheDepthsBelowFloodExportsThemAndBuildsTheDepthSurface()
        {
            Open(Flat("OG", 100.2) + "," + Flat("PG", 100.9) + "," + Flat("RF", 102));
            var form = new frmRFVolumes();
            form.Show();
            Ctl<ComboBox>(form, "cmbProposedGroundSurface").SelectedIndex = 1;
            Ctl<ComboBox>(form, "cmbRegionalFloodSurface").SelectedIndex = 2;
            Ctl<TextBox>(form, "txtOptionsSampleGridSize").Text = "5";
            Ctl<CheckBox>(form, "chkOptionsAddCFSurf").Checked = true;
            Ctl<TextBox>(form, "txtOptionsSurfaceName").Text = "DEPTH";
            Handle(form, "tbSampleSurfaces_Click", "Standard", "0,0", "10,10");
            var samples = Ctl<DataGridView>(form, "dgSampleSurface");
            Assert.Equal(9, samples.Rows.Count);
            Assert.Equal("102.000", Ctl<TextBox>(form, "txtMaxRFelev").Text);
            var depth = (TinSurface)ModelSpace().OfType<TinSurface>().Single(s => s.Name == "DEPTH");
            Assert.Equal(0.7, depth.FindElevationAtXY(5, 5), 9);

            Ctl<TextBox>(form, "txtRFInc").Text = "0.5";
            Handle(form, "tbAnalyzeData_Click");
            var bands = Ctl<DataGridView>(form, "dgVolumeAnalysis");
            Assert.Equal(new[] { "100.0", "100.5", "0.0", "67.50", "67.50" }, Row(bands, 0));
            Assert.Equal(new[] { "100.5", "101.0", "0.0", "90.00", "90.00" }, Row(bands, 1));
            Assert.Equal(new[] { "Total Volume = ", "", "0.0", "157.50", "157.50" }, Row(bands, 2));

            var xml = InFolder("site_RFV.xml");
            Handle(form, "tbVolumeAnalysisToExcel_Click", xml, "OK");
            Assert.Contains("<Data ss:Type=\"Number\">157.5</Data>", File.ReadAllText(xml));
            Assert.Contains("Export Regional Flood Volume Table to Excel File is completed", Host.Output);

            Handle(form, "tbInsertTable_Click", "20,0", "30,0");
            var table = ModelSpace().OfType<Table>().Single();
            Assert.Equal("VOLUMES", table.Cells[0, 0].TextString);
            Assert.Equal(new[] { "Total Volume = ", "", "0.0", "157.50", "157.50" }, Enumerable.Range(0, 5).Select(c => table.Cells[7, c].TextString));
            Assert.Equal(10, table.GeometricExtents.MaxPoint.X - table.GeometricExtents.MinPoint.X, 9);

            var pnt = InFolder("samples.pnt");
            Handle(form, "tbSaveData_Click", pnt);
            samples.Rows.Clear();
            Handle(form, "tbLoadData_Click", pnt);
            Assert.Equal(9, samples.Rows.Count);
            Assert.Equal("100.900", samples.Rows[4].Cells["FGElev"].Value);
            form.Dispose();
        }

        [Fact]
        public void RFVolumesRefusesTheSameSurfaceTwice()
        {
            Open(Flat("OG", 100.2) + "," + Flat("PG", 100.9) + "," + Flat("RF", 102));
            var form = new frmRFVolumes();
            form.Show();
            Handle(form, "tbSampleSurfaces_Click", "OK");
            Assert.Contains("Selected surfaces should not be same", Host.Output);
            Assert.Equal(0, Ctl<DataGridView>(form, "dgSampleSurface").Rows.Count);
            form.Dispose();
        }
    }
}
