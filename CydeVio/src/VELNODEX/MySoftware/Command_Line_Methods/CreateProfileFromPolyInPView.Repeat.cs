/*
 * Turns a 2D polyline drawn in a Civil 3D profile view into a layout profile on that view's
 * alignment. The user picks the view, then a lightweight polyline, then a name suffix. The view
 * converts each polyline vertex into a station and elevation, which is added to the new profile as
 * a PVI. A vertex whose station is lower than the previous one ends the command. When adding a PVI
 * fails, the new profile is erased; otherwise the source polyline is erased, and either way the
 * transaction then commits.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using System.Windows.Forms;
using Common;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace VELNODEX.MySoftware.Command_Line_Methods
{
    public class CreateProfileFromPolyInPView
    {
        static Document doc = Application.DocumentManager.MdiActiveDocument;
        static Database db = doc.Database;
        static Editor editor = doc.Editor;
        static CivilDocument cDoc = CivilApplication.ActiveDocument;
        public static void CreateProfFromPoly()
        {
            // Static initializers run only once, so the fields are refreshed here to use the
            // document that is active now.
            doc = Application.DocumentManager.MdiActiveDocument;
            db = doc.Database;
            editor = doc.Editor;
            cDoc = CivilApplication.ActiveDocument;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                              
                SelectionSet ss = null;
                
                PromptSelectionOptions pOpt = new PromptSelectionOptions
                {
                    MessageForAdding = "Select Profile View",
                    SingleOnly = true
                };
                // SingleOnly limits the pick to one object; a cancelled or empty pick leaves ss
                // null and ends the command.
                PromptSelectionResult pSelecRes = editor.GetSelection(pOpt);
                if (pSelecRes.Status == PromptStatus.OK)
                    ss = pSelecRes.Value;
                if (ss == null)
                {
                    MessageBox.Show("Invalid Profile View Selection");
                    return;
                }

                ProfileView pView = null;
              foreach (SelectedObject selObj in ss)
                {
                  try
                  {
                    // The cast throws when the picked object is not a profile view, and the catch
                    // reports this and stops the command.
                    pView = (ProfileView)selObj.ObjectId.GetObject(OpenMode.ForRead);
                  }
                  catch
                  {
                    MessageBox.Show("No Profile View Selected");
                    return;
                  }                            
                }

                ss = null;
                pOpt = new PromptSelectionOptions()
                {
                    MessageForAdding = "Select a Polyline",
                    SingleOnly = true
                };
                // The DXF start filter lets only lightweight polylines be picked, which is what
                // the Polyline cast below relies on.
                SelectionFilter filter = new SelectionFilter(new[]{
                    new TypedValue((int)DxfCode.Start, "LWPolyline") });
                pSelecRes = editor.GetSelection(pOpt, filter);
                if (pSelecRes.Status == PromptStatus.OK)
                    ss = pSelecRes.Value;
                if (ss == null)
                {
                    MessageBox.Show("Invalid Polyline Selection");
                    return;
                }
                Polyline polyline = null;
                foreach (SelectedObject selObj in ss)
                {
                    polyline = (Polyline)selObj.ObjectId.GetObject(OpenMode.ForRead);
                }

                PromptStringOptions pOptions = new PromptStringOptions("\nEnter a suffix for the profile's name");
                pOptions.AllowSpaces = false;
                // The suffix is placed in the profile name after a dash; a cancelled prompt ends
                // the command with nothing created.
                PromptResult suffixRes = editor.GetString(pOptions);
                if (suffixRes.Status != PromptStatus.OK)
                    return;
                string counter = suffixRes.StringResult;              

                Alignment align = (Alignment)pView.AlignmentId.GetObject(OpenMode.ForRead);

                // The profile uses the drawing's first profile style and is named from the
                // alignment and the suffix; for example, alignment "A1" with suffix "02" gives
                // "A1-02".
                ProfileStyle profileStyle = (ProfileStyle)cDoc.Styles.ProfileStyles[0].GetObject(OpenMode.ForRead);
                ObjectId ObjID = Autodesk.Civil.DatabaseServices.Profile.CreateByLayout(align.Name + "-" + counter, cDoc,
                    align.Name, align.Layer, profileStyle.Name, "_No Labels");
                Autodesk.Civil.DatabaseServices.Profile profile = (Autodesk.Civil.DatabaseServices.Profile)ObjID.GetObject(OpenMode.ForWrite);

                double xAsStation = 0, yAsElevation = 0;
                // The low starting value lets the first vertex pass the order check unless its
                // station is below -100000.
                double sStation = -100000;
                bool abortOperation = false;

                for (int i = 0; i < polyline.NumberOfVertices; i++)
                {
                    Point2d pt = polyline.GetPoint2dAt(i);
                    pView.FindStationAndElevationAtXY(pt.X, pt.Y, ref xAsStation, ref yAsElevation);
                    // Example: vertex stations 0, 50 and 30 stop the command at the third vertex.
                    // Equal stations pass this check and are left to AddPVI.
                    if (sStation > xAsStation)
                    {
                        MessageBox.Show("Reverse the polyline to ensure alignment stationing is increasing", "Aborting", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    try
                    {
                        profile.PVIs.AddPVI(xAsStation, yAsElevation);
                    }
                    catch (Exception exc)
                    {
                        // A PVI that cannot be added shows its error, stops the loop and marks the
                        // new profile for removal.
                        abortOperation = true;
                        MessageBox.Show(exc.Message);
                        break;
                    }
                    sStation = xAsStation;
                }

                // The polyline was opened for read, so it is upgraded to write before being
                // erased.
                if (abortOperation)
                {
                    profile.Erase();
                    tr.Commit();
                }
                else
                {
                    polyline.UpgradeOpen();
                    polyline.Erase();
                    tr.Commit();
                }
            }
        }
    }
}
