/*
 * Imports survey points from a comma-separated file the user picks into the active drawing.
 * TextFieldParser reads the file row by row. It skips the first line as column names and any line
 * starting with "#", and it allows quoted fields. The second to fourth fields of each row are
 * parsed as X, Y and Z and passed to AddPickPoint, one call per row, in file order.
 */
using System;

using System.Globalization;

using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.Runtime;


using System.Windows.Forms;

using Microsoft.VisualBasic.FileIO;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        [CommandMethod("ImportPickPointsCSV")]
        public static void ImportPickPointsCSV()
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var ofd = new Autodesk.AutoCAD.Windows.OpenFileDialog(
                "Select CSV file to link", null, "csv;",
                "CSVFileToLink", Autodesk.AutoCAD.Windows.OpenFileDialog.OpenFileDialogFlags.DoNotTransferRemoteFiles);
            DialogResult dr = ofd.ShowDialog();
            // Any result other than OK, such as closing the dialog, ends the command before the
            // file is opened.
            if (dr != System.Windows.Forms.DialogResult.OK) return; //user cancel
            ed.WriteMessage("\nFile selected was \"{0}\".", ofd.Filename);
            using (TextFieldParser tfp = new TextFieldParser(ofd.Filename))
            {
                tfp.CommentTokens = new string[] { "#" };
                tfp.SetDelimiters(new string[] { "," });
                tfp.HasFieldsEnclosedInQuotes = true;

                // Skip the row with the column names
                tfp.ReadLine();

                while (!tfp.EndOfData)
                {
                    // Read current line fields, pointer moves to the next line.
                    string[] fields = tfp.ReadFields();
                    // Every data row needs at least four fields. A shorter row throws an
                    // IndexOutOfRangeException that nothing here catches, so the import stops with
                    // the earlier rows already placed.
                    string id = fields[0];
                    string sX = fields[1];
                    string sY = fields[2];
                    string sZ = fields[3];
                    string sDESC = fields.Length > 4 ? fields[4] : string.Empty;


                    double X = Convert.ToDouble(sX, CultureInfo.InvariantCulture);
                    double Y = Convert.ToDouble(sY, CultureInfo.InvariantCulture);
                    double Z = Convert.ToDouble(sZ, CultureInfo.InvariantCulture);

                    Document doc =
                                Autodesk.AutoCAD.ApplicationServices.Core.
                                Application.DocumentManager.MdiActiveDocument;
                    Database db = doc.Database;



                    AddPickPoint(new Point3d(X, Y, Z));
                }
            }
        }


    }
}
