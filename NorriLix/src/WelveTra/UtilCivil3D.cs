/*
 * Builds AutoCAD entities from qContour point lists and processes selected lightweight polylines.
 * In the main path, a selected polyline is split into per-segment records by
 * qF_GetLWPlineDataForSegmentatization. qNGeom turns those records into a point contour, the
 * contour is offset in XY, and the result is written as a closed 3D polyline at the source
 * polyline's elevation. Other helpers set polyline elevations, add points, convert contours to
 * Point3dCollection, and reconcile a DataGridView of subsite names and handles against drawing
 * objects tagged with XData. Methods that open their own transaction lock the active document
 * first; the overload that takes a Transaction leaves locking and committing to its caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;


using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;

using static WelveTra.qNGeom;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace WelveTra
{
    public class UtilCivil3D
    {
        /// <summary>
        /// Static initializer, so the settings value is read once when the class is first used;
        /// qF_OffsetLWPlineTo3DPline passes five times this value into the segmentation call.
        /// </summary>
        public static double qGL_3DPlineOffset = QuaviRen.Properties.Settings.Default.qOffsetSegment;

        /// <summary>
        /// Works inside the caller's transaction and never commits, so the caller must hold the
        /// document lock and commit afterwards. Every vertex takes elev as Z, and the contour
        /// points' own z values are ignored. Returns true whenever it completes without an
        /// exception.
        /// </summary>
        public static bool qF_Create3DPolyXYwithelevation(Transaction acTrans, Database acCurDb, qContour q_Contour2, string q_layer, Color q_color, double elev)
        {
            bool Cont = false;

            BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

            // Open the Block table record Model space for write
            BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

            // Create a 3D polyline
            Polyline3d acPoly3d = new Polyline3d();
            acPoly3d.SetDatabaseDefaults();

            // Add the new object to the block table record and the transaction
            acBlkTblRec.AppendEntity(acPoly3d);
            // The polyline is appended to model space and registered with the transaction before
            // any vertex is added, so each vertex can then be appended to a database-resident
            // polyline and registered with the same transaction.
            acTrans.AddNewlyCreatedDBObject(acPoly3d, true);

            // Vertices are appended in contour order, so the polyline follows the contour's point
            // sequence.
            foreach (qPoint pp in q_Contour2.Contour)
            {
                // Create 3D polyline vertex and add to 3D polyline

                PolylineVertex3d vertex3d = new PolylineVertex3d(new Point3d(pp.x, pp.y, elev));

                acPoly3d.AppendVertex(vertex3d);
                acTrans.AddNewlyCreatedDBObject(vertex3d, true);
            }

            // Color and layer are set after the vertices are added but before the caller commits,
            // so they are stored with the entity.
            acPoly3d.Color = q_color;
            acPoly3d.Layer = q_layer;

            // close the polyline
            acPoly3d.Closed = true;

            if (acPoly3d != null) Cont = true;

            return Cont;
        }

        /// <summary>
        /// Standalone variant of the overload above: it locks the active document, opens and
        /// commits its own transaction, and adds a closed 3D polyline at elevation elev to model
        /// space. Exceptions are written to the debug output and the command line. The method
        /// returns false only if the exception is thrown before the polyline is finished.
        /// </summary>
        public static bool qF_Create3DPolyXYwithelevation(qContour q_Contour2, string q_layer, Color q_color, double elev)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            bool Cont = false;
            try
            {
                // Get the current document and database

                Document acDoc = Application.DocumentManager.MdiActiveDocument;
                Database acCurDb = acDoc.Database;


                // Locking lets the method modify the database when it is called from outside a
                // command, for example from a WinForms dialog like the DataGridView handlers
                // below.
                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    // Start a transaction
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        // Open the Block table for read
                        BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

                        // Open the Block table record Model space for write
                        BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        // Create a 3D polyline
                        Polyline3d acPoly3d = new Polyline3d();
                        acPoly3d.SetDatabaseDefaults();

                        // Add the new object to the block table record and the transaction
                        acBlkTblRec.AppendEntity(acPoly3d);
                        acTrans.AddNewlyCreatedDBObject(acPoly3d, true);

                        foreach (qPoint pp in q_Contour2.Contour)
                        {
                            // Create 3D polyline vertex and add to 3D polyline

                            PolylineVertex3d vertex3d = new PolylineVertex3d(new Point3d(pp.x, pp.y, elev));

                            acPoly3d.AppendVertex(vertex3d);
                            acTrans.AddNewlyCreatedDBObject(vertex3d, true);
                        }

                        acPoly3d.Color = q_color;
                        acPoly3d.Layer = q_layer;

                        // close the polyline
                        acPoly3d.Closed = true;

                        if (acPoly3d != null) Cont = true;

                        // Nothing reaches the drawing unless Commit runs; if an exception skips
                        // it, disposing the transaction discards the polyline.
                        acTrans.Commit();
                    }
                }
            }
            catch (System.Exception autoCADException)
            {
                Debug.WriteLine(autoCADException.ToString());
                ed.WriteMessage(autoCADException.ToString());
            }
            return Cont;
        }

        /// <summary>
        /// Adds one DBPoint to model space at q_pt's full x, y, z, inside its own lock and
        /// transaction. Errors go to the debug output and the command line.
        /// </summary>
        public static bool qF_CreatePoint(qPoint q_pt)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            bool Cont = false;

            try
            {
                // Get the current document and database

                Document acDoc = Application.DocumentManager.MdiActiveDocument;
                Database acCurDb = acDoc.Database;


                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    // Start a transaction
                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        // Open the Block table for read
                        BlockTable acBlkTbl = acTrans.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

                        // Open the Block table record Model space for write
                        BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                        // Create a point
                        DBPoint acPoint = new DBPoint(new Point3d(q_pt.x, q_pt.y, q_pt.z));
                        acPoint.SetDatabaseDefaults();

                        // Add the new object to the block table record and the transaction
                        acBlkTblRec.AppendEntity(acPoint);
                        acTrans.AddNewlyCreatedDBObject(acPoint, true);
                        acTrans.Commit();
                    }
                }
            }
            catch (System.Exception autoCADException)
            {
                Debug.WriteLine(autoCADException.ToString());
                ed.WriteMessage(autoCADException.ToString());
            }

            return Cont;
        }



        /// <summary>
        /// Produces one ArrayList per polyline segment. A straight segment gives [bulge, start,
        /// end]. An arc gives [bulge, start, end, center, startAngle, endAngle, radius,
        /// counterclockwise flag]. All points are flattened to z = 0.
        /// qNGeom.qF_PolygonalSegmentalizationMeasureRules consumes these lists, so the element
        /// order is a contract between the two methods. The ref parameter is only read, never
        /// reassigned.
        /// </summary>
        public static List<ArrayList> qF_GetLWPlineDataForSegmentatization(ref Polyline q_pline, double q_presDouble)
        {
            List<ArrayList> qoBul = new List<ArrayList>();

            // An open polyline has one segment fewer than its vertex count. Four vertices open
            // give segments 0 to 2; closed, they give segments 0 to 3, the last running from
            // vertex 3 back to vertex 0.
            int index = q_pline.Closed ? 0 : 1; //if Pline closed then index set to 0 else set to 1

            for (int c = 0; c < q_pline.NumberOfVertices - index; c++)
            {
                double q_bul = q_pline.GetBulgeAt(c);

                // A bulge that qNMath.IsSameNumbers reports equal to 0.0 at precision q_presDouble
                // is treated as a straight line; any other bulge is read as an arc segment.
                if (qNMath.IsSameNumbers(q_bul, 0.0, q_presDouble))
                {
                    qoBul.Add(new ArrayList() { q_bul, new qPoint(q_pline.GetLineSegmentAt(c).StartPoint.X, q_pline.GetLineSegmentAt(c).StartPoint.Y, 0.0), new qPoint(q_pline.GetLineSegmentAt(c).EndPoint.X, q_pline.GetLineSegmentAt(c).EndPoint.Y, 0.0) });
                }
                else
                {
                    // The last element is the negation of IsClockWise, so it is true for a
                    // counterclockwise arc.
                    qoBul.Add(new ArrayList() { q_bul, new qPoint(q_pline.GetArcSegment2dAt(c).StartPoint.X, q_pline.GetArcSegment2dAt(c).StartPoint.Y, 0.0), new qPoint(q_pline.GetArcSegment2dAt(c).EndPoint.X, q_pline.GetArcSegment2dAt(c).EndPoint.Y, 0.0), new qPoint(q_pline.GetArcSegment2dAt(c).Center.X, q_pline.GetArcSegment2dAt(c).Center.Y, 0.0), q_pline.GetArcSegment2dAt(c).StartAngle, q_pline.GetArcSegment2dAt(c).EndAngle, q_pline.GetArcSegment2dAt(c).Radius, !q_pline.GetArcSegment2dAt(c).IsClockWise });
                }
            }

            return qoBul;
        }


        /// <summary>
        /// Processes every selected object in a single transaction. Each polyline is split into
        /// segment records, turned into a point contour using the linear step q_step and angular
        /// step q_stepAng, offset in XY, and written as a new closed 3D polyline. The source
        /// polyline's layer, color and elevation are copied to it. Every selected object is
        /// expected to be a lightweight polyline. Any other entity leaves q_pline null, which sends
        /// control to the catch before Commit, so nothing from this call is kept.
        /// </summary>
        public static void qF_OffsetLWPlineTo3DPline(SelectionSet acSSet, double q_step, double q_stepAng, double q_presDouble)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                qContour q_Cont = new qContour();
                qContour q_Cont2 = new qContour();

                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                // Start a transaction
                {
                    Document acDoc = Application.DocumentManager.MdiActiveDocument;
                    Database acCurDb = acDoc.Database;

                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        foreach (SelectedObject acSSObj in acSSet)
                        {
                            if (acSSObj != null)
                            {
                                Entity ent = acTrans.GetObject(acSSObj.ObjectId, OpenMode.ForWrite) as Entity; //get Entity type even it is SDCVL3D_site

                                if (ent != null)
                                {
                                    Polyline q_pline = ent as Polyline; //get only lwpolyline: Polyline type object


                                    List<ArrayList> q_bulProcessed = new List<ArrayList>(UtilCivil3D.qF_GetLWPlineDataForSegmentatization(ref q_pline, q_presDouble));

                                    // The contour is built from the segment records and the
                                    // polyline's Closed flag. The last argument is five times the
                                    // offset distance taken from settings.
                                    q_Cont = new qContour(qNGeom.qF_PolygonalSegmentalizationMeasureRules(q_bulProcessed, q_pline.Closed, q_step, q_stepAng, q_presDouble, qGL_3DPlineOffset*5));
                                    // The offset distance is read directly from settings here, not
                                    // from the static field.
                                    q_Cont2 = new qContour(q_Cont.OffsetXY(QuaviRen.Properties.Settings.Default.qOffsetSegment, false, true, q_presDouble));

                                    // The shared transaction is passed in, so every 3D polyline
                                    // from this selection is committed together at the end.
                                    bool pbl = UtilCivil3D.qF_Create3DPolyXYwithelevation(acTrans, acCurDb, q_Cont2, q_pline.Layer, q_pline.Color, q_pline.Elevation);
                                }
                            }
                        }

                        acTrans.Commit();
                    }

                }
            }
            catch (System.Exception autoCADException)
            {
                Debug.WriteLine(autoCADException.ToString());
                ed.WriteMessage(autoCADException.ToString());
            }
        }

        /// <summary>
        /// Opens each selected object for write in one transaction and sets its Elevation to elev.
        /// As above, every selected object is expected to be a lightweight polyline. Otherwise the
        /// null cast throws, the catch runs, and no elevation change is committed.
        /// </summary>
        public static void qF_SetElevToLwPlineSSet(SelectionSet acSSet, double elev)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                // Start a transaction
                {
                    Document acDoc = Application.DocumentManager.MdiActiveDocument;
                    Database acCurDb = acDoc.Database;

                    using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                    {
                        foreach (SelectedObject acSSObj in acSSet)
                        {
                            if (acSSObj != null)
                            {
                                Entity ent = acTrans.GetObject(acSSObj.ObjectId, OpenMode.ForWrite) as Entity; //get Entity type even it is SDCVL3D_site

                                if (ent != null)
                                {
                                    Polyline q_pline = ent as Polyline; //get only lwpolyline: Polyline type object

                                    q_pline.Elevation = elev;
                                }
                            }
                        }

                        acTrans.Commit();
                    }

                }
            }
            catch (System.Exception autoCADException)
            {
                Debug.WriteLine(autoCADException.ToString());
                ed.WriteMessage(autoCADException.ToString());
            }
        }


        /// <summary>
        /// Paints a grid row Peru when its "handle" cell resolves to no object, to an erased
        /// object, or to an object that is not an LWPOLYLINE. Rows that pass the check are not
        /// recolored, so a colour set earlier on them stays.
        /// </summary>
        public static void HighLightMissingPlinesInDg(ref DataGridView dg)
        {

            foreach (DataGridViewRow dgr in dg.Rows)
            {
                ObjectId qObjId = qacMisc.GetObjectIdByHandle(dgr.Cells["handle"].Value.ToString());

                // The null check comes first, so the short-circuit stops the erased and class
                // checks for a handle that did not resolve.
                if (qObjId == ObjectId.Null || qObjId.IsErased == true || qObjId.ObjectClass.DxfName != "LWPOLYLINE")
                {
                    dgr.DefaultCellStyle.BackColor = System.Drawing.Color.Peru;
                }
            }
        }

        /// <summary>
        /// Repairs broken "handle" cells in the grid by matching the row's "name" against subsite
        /// names stored in the XData of drawing objects. Returns the old handles of broken rows
        /// that cannot be repaired because their name is duplicated.
        /// </summary>
        public static List<string> CorrectionOfHandlesOnLoad(ref DataGridView dg)
        {
            ObjectIdCollection qObjIdCol = qacSSet.SelectByXData("SDCVL3D_SubSiteManager", true);
            Dictionary<string, string> q_AscPline = new Dictionary<string, string>();
            List<string> q_AscPline_PoolRemove = new List<string>();
            foreach (ObjectId qIds in qObjIdCol)
            {
                // Index 0 of an XData buffer holds the application name, so index 2 is the second
                // stored value, used here as the subsite name. An object whose buffer is too
                // short, or null, is skipped through the catch.
                ResultBuffer acResbuf = qacXData.GetXData(qIds);
                string qSBnm = "";
                try
                {

                    qSBnm = acResbuf.AsArray()[2].Value.ToString();
                }
                catch { continue; }
                // Keeps in the dictionary only the names that occur once in the drawing. When a
                // name appears a second time it is moved to the removal pool, and any later
                // occurrences are ignored. For names A, B, A, A the dictionary holds only B, and
                // the pool holds A.
                if (!q_AscPline_PoolRemove.Contains(qSBnm))
                {
                    if (q_AscPline.ContainsKey(qSBnm))
                    {
                        q_AscPline_PoolRemove.Add(qSBnm);
                        q_AscPline.Remove(qSBnm);
                    }
                    else q_AscPline.Add(qSBnm, qIds.Handle.ToString());
                }
            }


            List<string> Q_cellNms = new List<string>();
            /*retrieve subsite names from dg*/
            foreach (DataGridViewRow dgr in dg.Rows)
            {
                Q_cellNms.Add(dgr.Cells["name"].Value.ToString());
            }
            /*find out if some subside name are same in datagridview*/
            var dupes = Q_cellNms.GroupBy(x => x)
                    .Where(grouped => grouped.Count() > 1)
                    .Select(grouped => grouped.Key);

            /*find out if subsite names between ASC and drawings are same*/
            List<string> q_SD3DMasDups = q_AscPline_PoolRemove.Intersect(Q_cellNms).ToList();


            /*find out if subsite names between ASC and datagridview are same*/
            List<string> dupesList = dupes.ToList();

            List<string> q_SD3DMasDups2_Pline = new List<string>();
            List<string> q_SD3DMasDups2_Pline2 = new List<string>();
            List<string> q_PlineCellIds = new List<string>();

            /*compare hanlde from grid and hanle from drawing one by one*/
            foreach (DataGridViewRow dgr in dg.Rows)
            {
                ObjectId handleFromGrid = qacMisc.GetObjectIdByHandle(dgr.Cells["handle"].Value.ToString());

                // Only rows whose handle no longer resolves to a live LWPOLYLINE are examined;
                // rows with valid handles are left as they are.
                if (handleFromGrid == ObjectId.Null || handleFromGrid.IsErased == true || handleFromGrid.ObjectClass.DxfName != "LWPOLYLINE")
                {
                    string qCellName = dgr.Cells["name"].Value.ToString();

                    /*if cell name (from dg) is not exist in both of Arry, 
                     then it could be a mis-matching*/
                    if ((q_SD3DMasDups.Contains(qCellName) == false) && (dupesList.Contains(qCellName) == false) && q_AscPline.ContainsKey(qCellName))
                    {
                        dgr.Cells["handle"].Value = q_AscPline[qCellName];
                    }
                    /*if cell name (from dg) is only exist in drawing then warning*/
                    else if (q_SD3DMasDups.Contains(qCellName) == true)
                    {
                        q_SD3DMasDups2_Pline.Add(qCellName);//will warn duplcated Pline 
                        q_PlineCellIds.Add(dgr.Cells["handle"].Value.ToString()); //for upgrading process
                    }
                    else if (dupesList.Contains(qCellName) == true)
                    {
                        q_SD3DMasDups2_Pline2.Add(qCellName); //will warn missing Pline 
                        q_PlineCellIds.Add(dgr.Cells["handle"].Value.ToString());  //for upgrading process
                    }
                }
                else
                {
                    //do nothing 
                }
            }


            string qstrWarning = "";

            if (q_SD3DMasDups.Count > 1) qstrWarning = "Polylines from ASC file do not exist, but drawing has polylines with same names: " + qLsFunc.qF_AggrStrLs(q_SD3DMasDups, ",");
            else if (q_SD3DMasDups.Count == 1) qstrWarning = "Polyline from ASC file does not exist, but drawing has polylines with same names: " + q_SD3DMasDups[0];

            if (qstrWarning != "") qstrWarning += "\n\n";

            if (q_SD3DMasDups2_Pline2.Count > 1) qstrWarning = "Polylines from ASC file do not exist, but drawing has polylines with same names: " + qLsFunc.qF_AggrStrLs(q_SD3DMasDups2_Pline2, ",");
            else if (q_SD3DMasDups2_Pline2.Count == 1) qstrWarning = "Polyline from ASC file does not exist, but drawing has polylines with same names: " + q_SD3DMasDups2_Pline2[0];

            // Repaired rows are not included in the result; it holds only the old handles of rows
            // left unrepaired because of duplicate names.
            return q_PlineCellIds;
        }


        /// <summary>
        /// Copies the contour's points in order into a new Point3dCollection, keeping each point's
        /// own z.
        /// </summary>
        public static Point3dCollection Cont2Coll(qContour qCon)
        {
            Point3dCollection c4ForB = new Point3dCollection();
            foreach (qPoint p in qCon.Contour)
            {
                c4ForB.Add(new Point3d(p.x, p.y, p.z));
            }
            return c4ForB;
        }

        /// <summary>
        /// Same copy as the overload above, but every point gets the given z, which flattens the
        /// contour to one elevation.
        /// </summary>
        public static Point3dCollection Cont2Coll(qContour qCon, double z)
        {
            Point3dCollection c4ForB = new Point3dCollection();
            foreach (qPoint p in qCon.Contour)
            {
                c4ForB.Add(new Point3d(p.x, p.y, z));
            }
            return c4ForB;
        }



    }
}
