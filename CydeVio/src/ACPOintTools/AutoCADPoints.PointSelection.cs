/*
 * Exports selected block references as X, Y and ELEV rows to a CSV file. The selection flow
 * matches ExportSurveyPoints: the pick-first count is reported and the set is cleared, then a new
 * selection and a save path are requested. The header goes through addRecord, and writeCSV writes
 * each block's insertion point. The ELEV column here is the insertion point's Z, not an ELEV
 * attribute, so a block placed at zero elevation exports 0 whatever its attribute says.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.EditorInput;

using Autodesk.AutoCAD.Geometry;

using Autodesk.AutoCAD.Runtime;

using ACPOintTools;

using System.Windows.Forms;

using Autodesk.AutoCAD.ApplicationServices.Core;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        [CommandMethod("PointSelection")]
        public static void PointSelection()

        {

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction Tx = db.TransactionManager.StartTransaction())
            {
                // The try sits inside the using. An exception is reported on the command line and
                // the transaction is still disposed, without a commit.
                try
                {


                    PromptSelectionResult result = ed.SelectImplied();
                    SelectionSet sset;
                    if (result.Status == PromptStatus.OK)
                    {
                        sset = result.Value;
                        Application.ShowAlertDialog("Number of objects in Pickfirst selection: " + sset.Count.ToString());
                    }
                    else
                    {
                        Application.ShowAlertDialog("Number of objects in Pickfirst selection: 0");
                    }

                    //clear the PickFirst selection set
                    ObjectId[] idarrayEmpty = new ObjectId[0];
                    // Clearing the pick-first set means only objects chosen at the next prompt are
                    // exported.
                    ed.SetImpliedSelection(idarrayEmpty);

                    // Request for objects to be selected in the drawing area
                    result = ed.GetSelection();

                    // If the prompt status is OK, objects were selected
                    if (result.Status == PromptStatus.OK)
                    {
                        sset = result.Value;
                        Application.ShowAlertDialog("Number of objects selected: " + sset.Count.ToString());

                        SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                        saveFileDialog1.Filter = "*.csv Files|*.csv";
                        if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                        {
                            string HeW = "X,Y,ELEV"; //Header Name
                            string path = saveFileDialog1.FileName;
                            System.IO.File.Delete(path);
                            addRecord(HeW, path);

                            // Step through the objects
                            foreach (ObjectId oId in sset.GetObjectIds())
                            {
                                // A selected object that is not a block reference is skipped.
                                BlockReference ent = Tx.GetObject(oId, OpenMode.ForRead) as BlockReference;
                                if (ent == null) continue;
                                var X = ent.Position.X;
                                var Y = (ent.Position.Y);
                                var Z = ent.Position.Z;

                                // X, Y and Z are the coordinates of the block's insertion point,
                                // not its attribute values.
                                writeCSV(X, Y, Z, path);



                            }
                        }
                    }

                }
                catch (System.Exception e)
                {
                    ed.WriteMessage(e.ToString());
                }
            }
        }
    }
}
