using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System.Windows.Forms;
using System.Linq;
using Common;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace VELNODEX.MySoftware.Command_Line_Methods
{
    /// <summary>
    /// Command that builds an alignment whose entities follow the segments of a picked feature
    /// line, one fixed line or fixed curve per pair of consecutive points.
    /// </summary>
    public class CreateAlignProfUsingFline
    {
        /// <summary>
        /// These statics are refreshed at the start of each run, so they follow the document
        /// that is active at that moment.
        /// </summary>
        static Document doc = Application.DocumentManager.MdiActiveDocument;
        static Database db = doc.Database;
        static Editor editor = doc.Editor;
        static CivilDocument cDoc = CivilApplication.ActiveDocument;

        public static void Create()
        {
            doc = Application.DocumentManager.MdiActiveDocument;
            db = doc.Database;
            editor = doc.Editor;
            cDoc = CivilApplication.ActiveDocument;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions options = new PromptEntityOptions("\nSelect a feature line");
                options.SetRejectMessage("\nInvalid selection. Please select a feature line.");
                options.AddAllowedClass(typeof(FeatureLine), true);

                PromptEntityResult result = editor.GetEntity(options);
                if (result.Status != PromptStatus.OK)
                    return;

                if (result.Status == PromptStatus.OK)
                {
                    FeatureLine fline = tr.GetObject(result.ObjectId, OpenMode.ForRead) as FeatureLine;
                    if (fline != null)
                    {
                        // Takes the first alignment style and first label set style returned;
                        // First throws if either list is empty.
                        string astyle = Functions.GetAlignStyles().Select(a => a.Name).First();
                        string aLSetStyle = Functions.GetAlignLabelSetStyles().Select(a => a.Name).First();
                        // The feature line's handle is used as the alignment name, so each feature
                        // line gives a distinct name.
                        ObjectId ObjID = Alignment.Create(cDoc, fline.Handle.ToString(), "", fline.Layer,
                            astyle, aLSetStyle);
                        Alignment alignment = tr.GetObject(ObjID, OpenMode.ForWrite) as Alignment;
                        Point3dCollection Pts = fline.GetPoints(FeatureLinePointType.AllPoints);


                        // Stops one short of the end because each pass joins point i to point i +
                        // 1; five points give four segments.
                        for (int i = 0; i < Pts.Count - 1; i++)
                        {
                            Point3d PrePt = Pts[i];
                            Point3d NextPt = Pts[i + 1];
                            // A radius of zero marks a straight segment; any other value makes the
                            // segment an arc of that radius.
                            double rad = fline.GetCurveRadius(i);

                            if (rad == 0)
                            {
                                alignment.Entities.AddFixedLine(PrePt, Pts[i + 1]);
                            }
                            else
                            {
                                // The arc direction is set from the chord alone: left to right and
                                // not descending gives clockwise, anything else counterclockwise.
                                bool clock = PrePt.X < NextPt.X ? true : false;
                                if (PrePt.X < NextPt.X && PrePt.Y > NextPt.Y)
                                    clock = false;
                                alignment.Entities.AddFixedCurve(PrePt, Pts[i+1], rad, clock);
                            }
                        }

                        editor.WriteMessage("\nFeature line converted to alignment.");
                    }
                }
                // Commits once the pick succeeds, and the success box then shows; a cancelled
                // pick returns before this point.
                tr.Commit();
            }
            MessageBox.Show("Success");
        }
    }
}
