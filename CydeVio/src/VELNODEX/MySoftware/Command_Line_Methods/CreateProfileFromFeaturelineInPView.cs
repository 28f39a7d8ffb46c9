using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using System.Windows.Forms;
using Common;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using DBObject = Autodesk.AutoCAD.DatabaseServices.DBObject;

namespace VELNODEX.MySoftware.Command_Line_Methods
{
    /// <summary>
    /// Command that converts a feature line drawn in a profile view into a layout profile on that
    /// view's alignment.
    /// </summary>
    public class CreateProfileFromFeaturelineInPView
    {
        static Document doc = Application.DocumentManager.MdiActiveDocument;
        static Database db = doc.Database;
        static Editor editor = doc.Editor;
        static CivilDocument cDoc = CivilApplication.ActiveDocument;

        public static void CreateProfFromFeatureLine()
        {
            doc = Application.DocumentManager.MdiActiveDocument;
            db = doc.Database;
            editor = doc.Editor;
            cDoc = CivilApplication.ActiveDocument;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ProfileView pView = (ProfileView)Functions.GetDBObject("Select Profile View", typeof(ProfileView));
                if (pView == null)
                    return;

                Alignment alignment = (Alignment)pView.AlignmentId.GetObject(OpenMode.ForRead);

                // Both picks come before anything is created, so cancelling either leaves the
                // drawing unchanged.
                DBObject entity = Functions.GetDBObject("Select Feature Line", typeof(FeatureLine));
                if (entity == null)
                    return;
                ObjectId fLineId = entity.ObjectId;
                FeatureLine fLine = (FeatureLine)fLineId.GetObject(OpenMode.ForWrite);

                // The first profile style in the document is used; the new profile is named after
                // the alignment with the suffix -FLINE.
                ProfileStyle profileStyle = (ProfileStyle)cDoc.Styles.ProfileStyles[0].GetObject(OpenMode.ForRead);
                ObjectId ObjID = Autodesk.Civil.DatabaseServices.Profile.CreateByLayout(alignment.Name + "-FLINE", cDoc,
                    alignment.Name, alignment.Layer, profileStyle.Name, "_No Labels");
                Autodesk.Civil.DatabaseServices.Profile profile = (Autodesk.Civil.DatabaseServices.Profile)ObjID.GetObject(OpenMode.ForWrite);


                Point3dCollection Pts = fLine.GetPoints(FeatureLinePointType.AllPoints);

                // Vertical alignment
                double xAsStation = 0, yAsElevation = 0;
                // Start value below any real station, so the first point always passes the order
                // check.
                double sStation = -100000;

                foreach (Point3d pt in Pts)
                {
                    pView.FindStationAndElevationAtXY(pt.X, pt.Y, ref xAsStation, ref yAsElevation);
                    // Stations must not decrease along the line; on a reversal the method returns
                    // without commit, so disposing the transaction discards the new profile.
                    if (sStation > xAsStation)
                    {
                        MessageBox.Show("Reverse the featureline to ensure alignment stationing is increasing", "Aborting", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    profile.PVIs.AddPVI(xAsStation, yAsElevation);
                    sStation = xAsStation;
                }

                // The source feature line is erased only after every PVI has been added.
                fLine.Erase();
                tr.Commit();
            }
        }
    }
}
