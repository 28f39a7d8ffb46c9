/*
 * Converts a picked feature line into a fixed-geometry alignment on the same layer, with one
 * alignment entity for each segment between consecutive feature line points. Everything runs in
 * one transaction; a cancelled selection ends the command. The first alignment style and the first
 * label set style are always used.
 */
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;

using Autodesk.Civil.DatabaseServices.Styles;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;

namespace VELNODEX.MySoftware.Command_Line_Methods
{
    public class CreateAlignProfUsingFline
    {
        /// <summary>
        /// These fields are set again at the start of each run, so they follow the document that is
        /// active then.
        /// </summary>
        private static Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        private static Database db = doc.Database;
        private static Editor editor = doc.Editor;
        private static CivilDocument cDoc = CivilApplication.ActiveDocument;

        public static void Create()
        {
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            db = doc.Database;
            editor = doc.Editor;
            cDoc = CivilApplication.ActiveDocument;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                PromptEntityOptions peo = new PromptEntityOptions("\nSelect a feature line");
                peo.SetRejectMessage("\nInvalid selection. Please select a feature line.");
                peo.AddAllowedClass(typeof(FeatureLine), true);
                var per = editor.GetEntity(peo);
                if (per.Status != PromptStatus.OK)
                    return;
                if (per.Status == PromptStatus.OK)
                {
                    var fl = trans.GetObject(per.ObjectId, OpenMode.ForRead) as FeatureLine;
                    if (fl != null)
                    {
                        var alignmentStyle = Common.Functions.GetAlignStyles().Select(a => a.Name).First();
                        var alignmentLabelSetStyle = Common.Functions.GetAlignLabelSetStyles().Select(a => a.Name).First();
                        // The alignment is named after the feature line's handle string and has an
                        // empty description.
                        var alignmentId = Alignment.Create(cDoc, fl.Handle.ToString(), "", fl.Layer,
                            alignmentStyle, alignmentLabelSetStyle);
                        var alignment = trans.GetObject(alignmentId, OpenMode.ForWrite) as Alignment;
                        var points = fl.GetPoints(FeatureLinePointType.AllPoints);
                        // Segment i runs from point i to point i+1. A radius of 0 from
                        // GetCurveRadius(i) gives a straight line, and any other radius gives an
                        // arc through both points.
                        for (int i = 0; i < points.Count - 1; i++)
                        {
                            var P1 = points[i];
                            var P2 = points[i + 1];
                            double radius = fl.GetCurveRadius(i);
                            if (radius == 0)
                                alignment.Entities.AddFixedLine(P1, points[i + 1]);
                            else
                            {
                                // The direction comes only from the endpoints. For P1 (0,10) and
                                // P2 (5,0), X rises but Y falls, so clockWise ends false; for P1
                                // (0,0) and P2 (5,5) it is true; whenever X does not rise, it is
                                // false.
                                var clockWise = P1.X < P2.X;
                                if (P1.X < P2.X && P1.Y > P2.Y) clockWise = false;

                                alignment.Entities.AddFixedCurve(P1, points[i + 1], radius, clockWise);
                            }

                        }
                        editor.WriteMessage("\nFeature line converted to alignment.");
                    }
                }
                trans.Commit();
            }
            MessageBox.Show("Success");
        }
    }
}
