/*
 * Exports selected survey point blocks to a CSV file. The pick-first set is only counted and
 * reported, then cleared, and the user makes a fresh selection. Once a save path is chosen,
 * addRecord writes the header and then one row per block. Each row holds the block's X and Y
 * position and its PTNUM, ELEV and DESC attributes, read through GetAttribute. Any exception is
 * written to the command line.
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

		[CommandMethod("ExportSurveyPoints")]
		public static void ExportSurveyPoints()
		{

			Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
			Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.
				DocumentManager.MdiActiveDocument.Database;


			try
			{
				// The transaction is used only to open objects. It is never committed, so
				// disposing it rolls back.
				using (Transaction Tx = db.TransactionManager.StartTransaction())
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
					ed.SetImpliedSelection(idarrayEmpty);

					// Request for objects to be selected in the drawing area
					result = ed.GetSelection(new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "INSERT") }));

					// If the prompt status is OK, objects were selected
					if (result.Status == PromptStatus.OK)
					{
						sset = result.Value;
						Application.ShowAlertDialog("Number of objects selected: " + sset.Count.ToString());
						SaveFileDialog saveFileDialog1 = new SaveFileDialog();
						saveFileDialog1.Filter = "*.csv Files|*.csv";
						if (saveFileDialog1.ShowDialog() == DialogResult.OK)
						{
							string HeW = "PTNUM,X,Y,ELEV,DESC";
							string path = saveFileDialog1.FileName;
							//CSV: PTNUM, X, Y, ELEV, DESC
							// The save dialog has confirmed replacing the file; addRecord appends.
							System.IO.File.Delete(path);
							addRecord(HeW, path);
							// Step through the objects
							foreach (ObjectId oId in sset.GetObjectIds())
							{
								// The selection filter admits only block references, so the
								// cast holds for every selected object.
								BlockReference ent = (BlockReference)Tx.GetObject(oId, OpenMode.ForWrite);
								var X = ent.Position.X;
								var Y = (ent.Position.Y);
								var elev = GetAttribute(Tx, ent, "ELEV");
								// The ELEV attribute must hold a number. An empty or non-numeric
								// value throws here.
								var elevDouble = Convert.ToDouble(elev);
								string ptNum = GetAttribute(Tx, ent, "PTNUM");
								string DESC = GetAttribute(Tx, ent, "DESC");

								//CSV: PTNUM, X, Y, ELEV, DESC
								addRecord(ptNum, X, Y, elevDouble, DESC, path);
							}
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
