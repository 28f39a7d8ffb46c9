using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace Tests
{
    public class PointCommandsTests : Drawing
    {
        [Fact]
        public void PointSetupWritesTheSettingsThatAddPtUses()
        {
            // The AddPt replies are point, elevation, then empty description and rotation; the
            // form's layer and description reach the block as SURVEY and EP.
            Run("PointSetup", "txtLayer=SURVEY", "txtDesc=EP", "txtGradeIn=1.5", "txtGradeOut=3", "click btnOK",
                "AddPt", "5,6", "12.25", "", "", "*Cancel*");
            // The settings line joins the four form fields with commas in form order.
            Assert.Equal("SURVEY,EP,1.5,3", File.ReadAllLines(Settings).Last());
            var br = ModelSpace().OfType<BlockReference>().Single();
            Assert.Equal("SURVEY", br.Layer);
            // PTNUM starts at 1 in a drawing without points.
            Assert.Equal(new[] { "1", "12.25", "EP" }, new[] { "PTNUM", "ELEV", "DESC" }.Select(t => Attribute(br, t)));
            Assert.Equal(5, br.Position.X);
        }

        [Fact]
        public void PointSetupRefusesANonNumericGrade()
        {
            // A grade of "steep" is refused, Cancel closes the form, and no settings file is left.
            var output = Run("PointSetup", "txtGradeIn=steep", "click btnOK", "click btnCancel");
            Assert.Contains("Enter a layer name and numeric grades.", output);
            Assert.False(File.Exists(Settings));
        }

        [Fact]
        public void AddPtNumbersPointsAndRotatesPerpendicular()
        {
            WriteSettings("PNTS,TOP,2");
            // Two points: the first keeps the empty elevation and description defaults, the second
            // gets 7.5 and BOT.
            Run("AddPt", "1,1", "", "", "3", "2,2", "7.5", "BOT", "", "*Cancel*");
            var blocks = ModelSpace().OfType<BlockReference>().ToArray();
            Assert.Equal(new[] { "1", "2" }, blocks.Select(b => Attribute(b, "PTNUM")));
            // An empty elevation is written as 0.00, while a typed one keeps its text 7.5.
            Assert.Equal(new[] { "0.00", "7.5" }, blocks.Select(b => Attribute(b, "ELEV")));
            Assert.Equal(new[] { "TOP", "BOT" }, blocks.Select(b => Attribute(b, "DESC")));
            // Rotation is in radians; π/2 is checked to nine places.
            Assert.Equal(System.Math.PI / 2, blocks[0].Rotation, 9);
            // A drawing without the POINT block takes it from Support\POINT.dwg beside CydeVio.dll;
            // references of another block don't count as points.
            OpenExample("alignment.json");
            // A TREE block reference is added so the numbering can show that only POINT blocks
            // count.
            var tree = new BlockTableRecord { Name = "TREE" };
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                ((BlockTable)tr.GetObject(Db.BlockTableId, OpenMode.ForWrite)).Add(tree);
                tr.Commit();
            }
            Add(new BlockReference(new Autodesk.AutoCAD.Geometry.Point3d(0, 0, 0), tree.ObjectId));
            Run("AddPt", "4,5", "9", "", "", "*Cancel*");
            var br = ModelSpace().OfType<BlockReference>().Last();
            // PTNUM restarts at 1 because the TREE reference is not counted; DESC falls back to
            // TOP from the settings.
            Assert.Equal(new[] { "1", "9", "TOP" }, new[] { "PTNUM", "ELEV", "DESC" }.Select(t => Attribute(br, t)));
            // Esc at the rotation prompt places no point.
            Run("AddPt", "6,6", "", "", "*Cancel*");
            // Still two blocks: the TREE reference and the one point.
            Assert.Equal(2, ModelSpace().OfType<BlockReference>().Count());
            // An empty layer name in the settings is refused, and the command goes on.
            WriteSettings(",TOP,2");
            // The first settings field is the layer name; with it empty the message appears, yet a
            // point is placed, bringing the count to three.
            Assert.Contains("Invalid layer name.", Run("AddPt", "6,6", "9", "", "", "*Cancel*"));
            Assert.Equal(3, ModelSpace().OfType<BlockReference>().Count());
        }

        [Fact]
        public void AddPtWithoutSettingsFailsAndPlacesNothing()
        {
            // The fixture deleted the settings file, so AddPt reports an error before placing
            // anything.
            var output = Run("AddPt", "1,1");
            Assert.Contains("error", output);
            Assert.Empty(ModelSpace());
        }

        [Fact]
        public void ImportThenExportSurveyPointsRoundTrips()
        {
            WriteSettings("PNTS,TOP,2");
            // Columns are read as number, easting, northing, elevation and description; the quoted
            // description keeps its comma.
            File.WriteAllLines(InFolder("in.csv"), new[] { "P,E,N,Z,D", "7,100.5,200.25,12.5,EP", "8,110,210,13,\"MH, top\"" });
            Run("ImportSurveyPoints", InFolder("in.csv"), "", "");
            var blocks = ModelSpace().OfType<BlockReference>().ToArray();
            // The elevation column becomes the block's Z.
            Assert.Equal(12.5, blocks[0].Position.Z);
            var handles = string.Join(" ", blocks.Select(b => b.Handle.ToString()));
            Run("ExportSurveyPoints", handles, InFolder("out.csv"));
            // Export writes the columns as PTNUM,X,Y,ELEV,DESC and MH, top without its quotes.
            Assert.Equal(new[] { "PTNUM,X,Y,ELEV,DESC", "7,100.5,200.25,12.5,EP", "8,110,210,13,MH, top" }, File.ReadAllLines(InFolder("out.csv")));
            // A line picked with the blocks is left out of the selection; every block is still written.
            var line = Add(new Line(new Autodesk.AutoCAD.Geometry.Point3d(0, 0, 0), new Autodesk.AutoCAD.Geometry.Point3d(1, 1, 0)));
            Run("ExportSurveyPoints", line + " " + handles, InFolder("out.csv"));
            Assert.Equal(new[] { "PTNUM,X,Y,ELEV,DESC", "7,100.5,200.25,12.5,EP", "8,110,210,13,MH, top" }, File.ReadAllLines(InFolder("out.csv")));
        }

        [Fact]
        public void ExportSurveyPointsWritesNothingWhenTheSaveIsCancelled()
        {
            WriteSettings("PNTS,TOP,2");
            // An empty answer to the file prompt cancels the save, so no CSV appears.
            Run("AddPt", "1,1", "", "", "", "*Cancel*", "ExportSurveyPoints", "ALL", "");
            Assert.Empty(Directory.GetFiles(Folder, "*.csv"));
        }
    }
}
