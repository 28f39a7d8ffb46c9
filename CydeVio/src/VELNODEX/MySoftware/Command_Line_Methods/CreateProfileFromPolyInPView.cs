/*
 * Builds a layout profile on a profile view's alignment from a lightweight polyline drawn in that
 * view. The user picks the view, then the polyline, then a suffix for the profile name. The view
 * converts each polyline vertex into a station and elevation, which is added as a PVI. If any PVI
 * is rejected, the new profile is erased and the polyline kept; otherwise the polyline is erased.
 * The profile uses the first profile style and the "_No Labels" label set.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using System.Windows.Forms;

using Document = Autodesk.AutoCAD.ApplicationServices.Document;

namespace VELNODEX.MySoftware.Command_Line_Methods
{
    public class CreateProfileFromPolyInPView
    {
        private static Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        private static Database db = doc.Database;
        private static Editor editor = doc.Editor;
        private static CivilDocument cDoc = CivilApplication.ActiveDocument;
        public static void CreateProfFromPoly()
        {
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            db = doc.Database;
            editor = doc.Editor;
            cDoc = CivilApplication.ActiveDocument;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //Step 1: Get the PView
                SelectionSet ss = null;

                PromptSelectionOptions pso = new PromptSelectionOptions()
                {
                    MessageForAdding = "Select Profile View",
                    SingleOnly = true
                };

                // SingleOnly ends the prompt after a single selection.
                PromptSelectionResult psr = editor.GetSelection(pso);

                //Check for error response from the selection
                if (psr.Status == PromptStatus.OK)
                    ss = psr.Value;

                if (ss == null)
                {
                    MessageBox.Show("Invalid Profile View Selection");
                    return;
                }

                ProfileView pView = null;
                // The cast throws for any object that is not a profile view, which ends the
                // command before anything is created. If several objects come back, the last one
                // is used.
                foreach (SelectedObject sObj in ss)
                {
                    try
                    {
                        pView = (ProfileView)sObj.ObjectId.GetObject(OpenMode.ForRead);
                    }
                    catch
                    {
                        MessageBox.Show("No Profile View Selected");
                        return;
                    }
                }

                //Step 2: Get the polyline
                ss = null;

                pso = new PromptSelectionOptions()
                {
                    MessageForAdding = "Select a Polyline",
                    SingleOnly = true
                };

                // The DXF start-type filter lets only LWPolyline entities into the selection, so
                // the cast below receives a Polyline.
                var filter = new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, "LWPolyline") });
                psr = editor.GetSelection(pso, filter);

                //Check for error response from the selection
                if (psr.Status == PromptStatus.OK)
                    ss = psr.Value;

                if (ss == null)
                {
                    MessageBox.Show("Invalid Polyline Selection");
                    return;
                }

                Polyline polyline = null;
                foreach (SelectedObject sObj in ss)
                {
                    polyline = (Polyline)sObj.ObjectId.GetObject(OpenMode.ForRead);
                }

                // Step 3: Get the profile name
                PromptStringOptions pStrOpt = new PromptStringOptions("\nEnter a suffix for the profile's name");
                pStrOpt.AllowSpaces = false;
                // The suffix is joined to the alignment name with a hyphen to name the new
                // profile, and the prompt refuses spaces.
                PromptResult pStrRes = editor.GetString(pStrOpt);
                if (pStrRes.Status != PromptStatus.OK)
                    return;
                string profileSuffix = pStrRes.StringResult;


                //Step 3: Get the alignment and its style
                Alignment align = (Alignment)pView.AlignmentId.GetObject(OpenMode.ForRead);
                var styles = cDoc.Styles.ProfileStyles;
                var profileStyle = (ProfileStyle)styles[0].GetObject(OpenMode.ForRead);

                //Step 4: create a new profile with at the same layer of alignment
                ObjectId layOutProfId = Profile.CreateByLayout(align.Name + "-" + profileSuffix, cDoc, align.Name, align.Layer, profileStyle.Name, "_No Labels");
                var tempProf = (Profile)layOutProfId.GetObject(OpenMode.ForWrite);

                //Step 5: add pvi based on the polyline
                double gradeStation = 0;
                double gradeElevation = 0;
                // A start value of -100000 lets the first vertex pass the ordering check unless
                // its station is lower still.
                double prevGradeStation = -100000;
                bool failed = false;
                for (int i = 0; i < polyline.NumberOfVertices; i++)
                {
                    // Only vertex positions are read, so each vertex becomes one PVI and any bulge
                    // between vertices does not shape the profile.
                    var pt = polyline.GetPoint2dAt(i);
                    pView.FindStationAndElevationAtXY(pt.X, pt.Y, ref gradeStation, ref gradeElevation);
                    // A decreasing station returns without Commit, so the uncommitted transaction
                    // discards the new profile and the polyline is left as it was.
                    if (prevGradeStation > gradeStation)
                    {
                        MessageBox.Show("Reverse the polyline to ensure alignment stationing is increasing",
                            "Aborting",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return;
                    }

                    try
                    {
                        tempProf.PVIs.AddPVI(gradeStation, gradeElevation);
                    }
                    catch (Exception e)
                    {
                        // A rejected PVI stops the loop at once, leaving the earlier PVIs in a
                        // profile that is removed below.
                        failed = true;
                        MessageBox.Show(e.Message);
                        break;
                    }

                    prevGradeStation = gradeStation;
                }

                if (failed)
                {
                    // Erasing and then committing removes the partly built profile while keeping
                    // the polyline.
                    tempProf.Erase();
                    trans.Commit();
                }
                else
                {
                    // The polyline was opened for read, so it is upgraded to write before it can
                    // be erased.
                    polyline.UpgradeOpen();
                    polyline.Erase();

                    trans.Commit();
                }
            }
        }
    }
}
