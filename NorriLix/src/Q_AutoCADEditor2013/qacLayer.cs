/*
 * Layer helpers for the active drawing: they list locked layer names, collect the layers used by
 * given objects, and get a layer's id, creating the layer if needed. Each helper opens its own
 * transaction on the active document's database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

using WelveTra;
using static WelveTra.qNGeom;

namespace Q_AutoCADEditor2013
{
    public static class qacLayer
    {
        /// <summary>
        /// Returns the names of all locked layers, sorted with the default string comparer. The
        /// transaction is never committed, which is enough because nothing is modified.
        /// </summary>
        public static List<string> GetListOfLockedLayers()
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = acDoc.Database;
            List<string> layersList = new List<string>();

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                LayerTable lt = trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                foreach (ObjectId id in lt)
                {
                    LayerTableRecord ltr = trans.GetObject(id, OpenMode.ForRead) as LayerTableRecord;
                    if (ltr.IsLocked)
                    {
                        layersList.Add(ltr.Name);
                    }
                }
                if (layersList.Count > 0)
                    layersList.Sort();
                return layersList;
            }
        }
        /// <summary>
        /// Returns each distinct layer name in the order it is first met. Every id must open as an
        /// Entity, or the cast throws.
        /// </summary>
        public static List<string> GetListOfLayersFromObjIdColl(ObjectIdCollection objIdColl)
        {
            List<string> layerList = new List<string>();
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = acDoc.Database;
            Editor ed = acDoc.Editor;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId objId in objIdColl)
                {
                    Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForRead);
                    if (!layerList.Contains(ent.Layer))
                        layerList.Add(ent.Layer);
                }
            }
            return layerList;
        }
        /// <summary>
        /// Returns the layer's id, creating the layer if it is absent. In both cases the layer is
        /// left on, thawed and not hidden. The document lock allows writing when the call comes
        /// from outside a command context.
        /// </summary>
        public static ObjectId CheckLayer(string layerName)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = acDoc.Database;

            ObjectId lyrId = new ObjectId(); 

            using (DocumentLock acLckDoc = acDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    LayerTable lt = trans.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                    if (!lt.Has(layerName))
                    {
                        LayerTableRecord ltr = new LayerTableRecord();
                        ltr.Name = layerName;
                        ltr.IsOff = false;
                        ltr.IsFrozen = false;
                        ltr.IsHidden = false;
                        // The layer table is opened for write only when a record is added to it.
                        lt.UpgradeOpen();
                        lyrId = lt.Add(ltr);
                        // The new record has to be registered with the transaction before commit
                        // so that the transaction manages it.
                        trans.AddNewlyCreatedDBObject(ltr, true);
                        trans.Commit();
                    }
                    else
                    {
                        lyrId = lt[layerName];
                        LayerTableRecord ltr = (LayerTableRecord)trans.GetObject(lyrId, OpenMode.ForWrite);
                        ltr.IsOff = false;
                        ltr.IsFrozen = false;
                        ltr.IsHidden = false;
                        trans.Commit();
                    }

                }
            }
            return lyrId;
        }
    }
}
