/*
 * Builds a layout profile on a profile view's alignment from a feature line drawn inside that
 * view. The view converts each elevation point of the feature line to a station and elevation, and
 * each result is added as a PVI. The feature line is erased once every point has been added. The
 * profile uses the first profile style and the "_No Labels" label set, and is named after the
 * alignment with "-FLINE".
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Common;


using System.Windows.Forms;

namespace VELNODEX.MySoftware.Command_Line_Methods
{
    public class CreateProfileFromFeaturelineInPView
    {
        private static Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        private static Database db = doc.Database;
        private static Editor editor = doc.Editor;
        private static CivilDocument cDoc = CivilApplication.ActiveDocument;
        public static void CreateProfFromFeatureLine()
        {
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            db = doc.Database;
            editor = doc.Editor;
            cDoc = CivilApplication.ActiveDocument;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //Step 1: Get the profileview and its alignment		
                ProfileView pView = (ProfileView)Functions.GetDBObject("Select Profile View", typeof(ProfileView));
                if (pView is null) return;

                Alignment align = (Alignment)pView.AlignmentId.GetObject(OpenMode.ForRead);

                //Step 2: Get the featureline, vertices in profile view		
                var obj = Functions.GetDBObject("Select Feature Line", typeof(FeatureLine));

                if (obj is null) return;
                ObjectId tempFLineId = obj.ObjectId;
                // The feature line is opened for write here because it is erased at the end.
                FeatureLine featureLine = (FeatureLine)tempFLineId.GetObject(OpenMode.ForWrite);

                //Step 3: Get the profile style
                var styles = cDoc.Styles.ProfileStyles;
                var profileStyle = (ProfileStyle)styles[0].GetObject(OpenMode.ForRead);

                //Step 4: create a new profile with at the same layer of alignment
                ObjectId layOutProfId = Profile.CreateByLayout(align.Name + "-FLINE", cDoc, align.Name, align.Layer, profileStyle.Name, "_No Labels");
                var tempProf = (Profile)layOutProfId.GetObject(OpenMode.ForWrite);

                //Step 5: add pvi based on the featureline
                var validPnts = featureLine.GetPoints(FeatureLinePointType.ElevationPoint);
                double gradeStation = 0;
                double gradeElevation = 0;
                // A start value of -100000 lets the first point pass the ordering check unless its
                // station is lower still.
                double prevGradeStation = -100000;
                foreach (var point in validPnts)
                {
                    pView.FindStationAndElevationAtXY(point.X, point.Y, ref gradeStation, ref gradeElevation);
                    // Stations must not decrease from one point to the next. Returning here skips
                    // Commit, so disposing the transaction discards the new profile and the
                    // feature line stays.
                    if (prevGradeStation > gradeStation)
                    {
                        MessageBox.Show("Reverse the featureline to ensure alignment stationing is increasing",
                            "Aborting",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                        return;
                    }

                    tempProf.PVIs.AddPVI(gradeStation, gradeElevation);
                    prevGradeStation = gradeStation;
                }

                // This line is reached only when every point has become a PVI, so the feature line
                // is consumed by the command.
                featureLine.Erase();

                trans.Commit();
            }
        }
    }
}
