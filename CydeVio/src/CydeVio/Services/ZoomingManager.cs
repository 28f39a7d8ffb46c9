/*
 * Zooms the current view to one entity and highlights it by making it the editor's implied
 * selection. ZoomAndHighlight checks the id, the entity type and the entity's extents, clears the
 * previous implied selection, enlarges the extents by a margin and passes them to ZoomWin, then
 * selects the entity and records its id.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Geometry;
using CydeVio.Services;
using Transaction = Autodesk.AutoCAD.DatabaseServices.Transaction;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;

namespace CydeVio.Services
{
    public class ZoomingManager
    {
        /// <summary>
        /// Holds at most one id, because every call that reaches the highlighting step clears the
        /// list first.
        /// </summary>
        private List<ObjectId> highlightedObjectIds = new List<ObjectId>();

        public void ZoomAndHighlight(ObjectId objId, Editor acEd)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    // An early return leaves the transaction uncommitted, so it is aborted when
                    // disposed; the method only reads, so no changes are discarded.
                    if (!objId.IsValid)
                    {
                        acEd.WriteMessage("\nInvalid ObjectId.");
                        return;
                    }

                    Entity entity = tr.GetObject(objId, OpenMode.ForRead) as Entity;

                    if (entity == null)
                    {
                        acEd.WriteMessage("\nObject is not an entity.");
                        return;
                    }
                    ClearPreviousHighlights(acEd);

                    Extents3d extents = entity.GeometricExtents;
                    if (!IsValidExtents(extents))
                    {
                        acEd.WriteMessage("\nInvalid extents.");
                        return;
                    }

                    Point3d min = extents.MinPoint;
                    Point3d max = extents.MaxPoint;

                    double marginFactor = 1.2; // 20% margin

                    // Structures get a far wider margin of 1.2 + 6.5 = 7.7 times their extents, so
                    // a structure 2 units across gets a 15.4-unit window.
                    if (entity is Structure)
                    {
                        marginFactor += 6.5;
                    }
                    ZoomWin(acEd, max, min, marginFactor);
                    HighlightEntity(objId, acEd);

                    tr.Commit();
                }
                catch (System.Exception ex)
                {
                    acEd.WriteMessage("\nException: " + ex.Message);
                }
            }
        }

        private void HighlightEntity(ObjectId objId, Editor acEd)
        {
            acEd.SetImpliedSelection(new ObjectId[] { objId });
            highlightedObjectIds.Add(objId);
        }

        private void ClearPreviousHighlights(Editor acEd)
        {
            // Unhighlight previously highlighted entities
            acEd.SetImpliedSelection(new ObjectId[0]);
            highlightedObjectIds.Clear();
        }

        /// <summary>
        /// Requires a positive span in X or Y and no negative span, while Z may be flat; a
        /// horizontal line from (0,0) to (10,0) passes although its Y span is zero.
        /// </summary>
        private bool IsValidExtents(Extents3d extents)
        {
            Point3d min = extents.MinPoint;
            Point3d max = extents.MaxPoint;

            return !min.IsEqualTo(max) && min.X <= max.X && min.Y <= max.Y && (min.X < max.X || min.Y < max.Y) && min.Z <= max.Z;
        }
        /// <summary>
        /// acPt2dMax is built from the min corner and acPt2dMin from the max corner. The window's
        /// centre is their midpoint and its size is the span times marginFactor. One side is then
        /// enlarged to match the current view's aspect ratio so the whole window fits: a 10 by 4
        /// extent with margin 1.2 becomes 12 by 4.8, a ratio of 2.5, and with a view ratio of 2 the
        /// height becomes 12 / 2 = 6.
        /// </summary>
        private static void ZoomWin(Editor ed, Point3d max, Point3d min, double marginFactor)
        {
            //Reference source at https://forums.autodesk.com/t5/net/zoom-window-and-zoom-extents-in-net/td-p/6396008
            Point2d acPt2dMax = new Point2d(min.X, min.Y);
            Point2d acPt2dMin = new Point2d(max.X, max.Y);

            ViewTableRecord view = new ViewTableRecord();
            view.CenterPoint = acPt2dMax + ((acPt2dMin - acPt2dMax) / 2.0);
            view.Height = (acPt2dMin.Y - acPt2dMax.Y) * marginFactor;
            view.Width = (acPt2dMin.X - acPt2dMax.X) * marginFactor;
            double viewRatio = ed.GetCurrentView().Width / ed.GetCurrentView().Height;
            double windowRatio = view.Width / view.Height;

            if (windowRatio > viewRatio)
            {
                view.Height = view.Width / viewRatio;
            }
            else
            {
                view.Width = view.Height * viewRatio;
            }
            ed.SetCurrentView(view);
        }
    }
}
