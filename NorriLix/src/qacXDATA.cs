/*
 * Reads and writes extended data on database objects in the active document. SetXData takes the
 * application name from the buffer's first value and registers it with AddRegAppTableRecord before
 * assigning the data, because extended data needs a registered application name. The read methods
 * open the object for read under a document lock and return its buffer without committing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

    /// XDATA Manager
    public static class qacXData
    {
        public static void AddRegAppTableRecord(string regAppName)
        {
            Document acDoc = AcadApp.DocumentManager.MdiActiveDocument;
            Editor acEd = acDoc.Editor;
            Database acCurDb = acDoc.Database;


            using (Transaction trans = acDoc.TransactionManager.StartTransaction())
            {
                RegAppTable acRegAppTbl;
                // The table is opened for read and upgraded only when a record must be added.
                acRegAppTbl = (RegAppTable)trans.GetObject(acCurDb.RegAppTableId, OpenMode.ForRead, false);

                // An existing name adds nothing, so calling this repeatedly is harmless.
                if (acRegAppTbl.Has(regAppName) == false)
                {
                    acRegAppTbl.UpgradeOpen();
                    RegAppTableRecord acRegAppTblRec = new RegAppTableRecord();
                    acRegAppTblRec.Name = regAppName;
                    acRegAppTbl.Add(acRegAppTblRec);
                    // Registering the new record with the transaction lets the commit add it to
                    // the database.
                    trans.AddNewlyCreatedDBObject(acRegAppTblRec, true);
                }
                trans.Commit();
            }
        }
        public static void SetXData(ObjectId objId, ref ResultBuffer rb, bool q_Dispose)
        {
            Document acDoc = AcadApp.DocumentManager.MdiActiveDocument;

            using (acDoc.LockDocument())
            {
                using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                {
                    var acEnt = acTrans.GetObject(objId, OpenMode.ForWrite);
                    // The buffer's first value must be the application name; an empty buffer makes
                    // the index throw. The registration runs in its own transaction, nested inside
                    // this one.
                    AddRegAppTableRecord(rb.AsArray()[0].Value.ToString());
                    acEnt.XData = rb;
                    // When q_Dispose is true, the caller must not use rb afterwards.
                    if (q_Dispose)
                        rb.Dispose();
                    acTrans.Commit();
                }
            }
        }
        public static ResultBuffer GetXData(ObjectId objId)
        {
            // This empty buffer is replaced by the object's data, which is null when the object
            // has none.
            ResultBuffer xdb = new ResultBuffer();
            Document acDoc = AcadApp.DocumentManager.MdiActiveDocument;

            using (acDoc.LockDocument())
            {
                using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                {
                    DBObject ent = acTrans.GetObject(objId, OpenMode.ForRead);
                    xdb = ent.XData;
                }
            }
            return xdb;
        }
        public static ResultBuffer GetXDataByAppName(ObjectId objId, string AppName)
        {
            ResultBuffer xdb = new ResultBuffer();
            Document acDoc = AcadApp.DocumentManager.MdiActiveDocument;

            using (acDoc.LockDocument())
            {
                using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                {
                    DBObject ent = acTrans.GetObject(objId, OpenMode.ForRead);
                    // The result is null when the object carries no data for AppName.
                    xdb = ent.GetXDataForApplication(AppName);
                }
            }
            return xdb;
        }
    }
