/*
 * Exports survey point blocks that lie inside a window the user drags. Two points are picked, the
 * second with a rubber-band rectangle from the first, and SelectWindow selects what lies inside.
 * The CSV output matches ExportSurveyPoints: a header, then PTNUM, X, Y, ELEV and DESC for each
 * block. Nothing here catches exceptions, so a non-block object or a non-numeric ELEV ends the
 * command with the error.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        [CommandMethod("SelectObjectsByWindow")]
        public static void SelectObjectsByWindow()
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
	 

            using (Transaction Tx = db.TransactionManager.StartTransaction())
            {
				PromptPointOptions pPtOpts = new PromptPointOptions("");
				// Prompt for the start point
				pPtOpts.Message = "\n Select Point: ";

				PromptPointResult pPtRes = ed.GetPoint(pPtOpts);
				if (pPtRes.Status != PromptStatus.OK) return;
				Point3d pPtCorner1;
				pPtCorner1 = new Point3d();
				pPtCorner1 = pPtRes.Value;

				PromptPointOptions pPtOpts2 = new PromptPointOptions("");


				// Prompt for the end point
				pPtOpts2.Message = "\n Select Point: ";
				// GetCorner shows a rectangle anchored at the first corner while the user moves
				// the cursor.
				PromptPointResult pPtRes2 = ed.GetCorner(pPtOpts2.Message, pPtCorner1);
				if (pPtRes2.Status != PromptStatus.OK) return;
				Point3d pPtCorner2;
				pPtCorner2 = new Point3d();
				pPtCorner2 = pPtRes2.Value;
				// SelectWindow takes only objects lying entirely inside the rectangle. Objects
				// crossing its edge are left out.
				PromptSelectionResult result = ed.SelectWindow(pPtCorner1, pPtCorner2);

				// If the prompt status is OK, objects were selected
                if (result.Status == PromptStatus.OK)
                {
                    SelectionSet sset = result.Value;
                    Application.ShowAlertDialog("Number of objects selected: " + sset.Count.ToString());
                    SaveFileDialog saveFileDialog1 = new SaveFileDialog();
                    saveFileDialog1.Filter = "*.csv Files|*.csv";
                    if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                    {
                        string HeW = "PTNUM,X,Y,ELEV,DESC";
                        string path = saveFileDialog1.FileName;
                        //CSV: PTNUM, X, Y, ELEV, DESC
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
                            var elev = GetAttribute(Tx, ent, "ELEV");
                            var elevDouble = Convert.ToDouble(elev);
                            string ptNum = GetAttribute(Tx, ent, "PTNUM");
                            string DESC = GetAttribute(Tx, ent, "DESC");

                            //CSV: PTNUM, X, Y, ELEV, DESC
                            addRecord(ptNum, X, Y, elevDouble, DESC, path);
                        }
                    }
                }
				else { 
					// Reached when the window holds nothing or the selection fails. No file is
					// written.
					Application.ShowAlertDialog("Number of objects selected: 0");
                }
            }
        }
    }
}
