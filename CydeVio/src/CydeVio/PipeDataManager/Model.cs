/*
 * Models the active drawing's pipe networks and stores named runs of pipes and structures as
 * Xrecords of handles inside a GROUPS dictionary in each network's extension dictionary. The
 * document, database and editor are captured once in the constructor. Most methods lock the
 * document and open their own transaction, so a call made inside another method's transaction
 * nests and persists only when the outer one commits. SelectObjects builds a run in flow order,
 * SaveGroup writes its handles, and GetGroupObjects reads them back, prunes dead handles and
 * rebuilds the connected path between the run's end structures. UpdateProperties applies batched
 * part edits.
 */
#pragma warning disable CS8602 // Dereference of a possibly null reference.

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using DBObject = Autodesk.AutoCAD.DatabaseServices.DBObject;
using Surface = Autodesk.Civil.DatabaseServices.Surface;

namespace CydeVio.PipeDataManager
{
    /// <summary>
    /// Exposes the network list for binding and raises PropertyChanged through
    /// NotifyPropertyChanged. Database access goes through the document captured at construction,
    /// except in a few methods that look up the document active at call time.
    /// </summary>
    public class Model : INotifyPropertyChanged, IModel
    {
        /// <summary>
        /// Filled once by the constructor with every pipe network in the drawing; nothing in this
        /// class adds or removes entries afterwards.
        /// </summary>
        public ObservableCollection<Network> Networks { get; set; }

        /// <summary>
        /// Captured from the active document when the model is built, so methods using these fields
        /// keep working on that drawing. GetGroupObjects, UpdateGroupWithValidHandles and
        /// GetPipesBetweenStructures instead look up the active document again at each call.
        /// </summary>
        private Autodesk.AutoCAD.ApplicationServices.Document acadDoc;
        private Autodesk.Civil.ApplicationServices.CivilDocument civilDoc;
        private Autodesk.AutoCAD.DatabaseServices.Database db;
        private Autodesk.AutoCAD.EditorInput.Editor ed;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name, so a property setter
        /// can call this with no argument.
        /// </summary>
        public void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] String propertyName = "")
        {
            // Copying the delegate to a local first means a subscriber removed on another thread
            // between the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Requires an active Civil document and keeps an opened Network object for every pipe
        /// network id the Civil document reports.
        /// </summary>
        public Model() 
        {
            // Both documents are read at the same moment, so they refer to the same drawing, the
            // one active when the model is built.
            civilDoc = CivilApplication.ActiveDocument;
            acadDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
            ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            Networks = new ObservableCollection<Network>();

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId netId in civilDoc.GetPipeNetworkIds())
                {
                    // Networks are opened read-only here and kept after this transaction ends; the
                    // other methods reopen a kept network by its Id inside their own transaction
                    // before touching its dictionaries.
                    Network net = (tr.GetObject(netId, OpenMode.ForRead) as Network);
                    Networks.Add(net);
                }

                tr.Commit();
            }

            acadDoc.BeginDocumentClose += new DocumentBeginCloseEventHandler(OnDocumentClosing);
        }

        public void OnDocumentClosing(object sender, DocumentBeginCloseEventArgs e)
        {
            
        }
        
        /// <summary>
        /// Adds an empty run to the network and returns its generated name. The name starts as "New
        /// Group" and gets a counter suffix until it is unused. Example: with "New Group" and "New
        /// Group - (1)" present, the loop tries "New Group - (1)", then "New Group - (2)", and
        /// returns that.
        /// </summary>
        public string CreateNewGroup(Network network)
        {
            string groupName = "";
            // Writing to the drawing outside a command's own context needs the document lock; the
            // lock is released when the using block ends.
            using(acadDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The passed network may come from a transaction that has already ended, so it
                    // is reopened here, for write because CreateExtensionDictionary may modify it.
                    network = (tr.GetObject(network.Id, OpenMode.ForWrite) as Network);

                    ObjectId extDicId = network.ExtensionDictionary;

                    // A network that has never stored runs has no extension dictionary; it is
                    // created on first use and its id is read again.
                    if (extDicId == ObjectId.Null)
                    {
                        network.CreateExtensionDictionary();
                        extDicId = network.ExtensionDictionary;
                    }

                    DBDictionary extDic = (tr.GetObject(extDicId, OpenMode.ForWrite) as DBDictionary);

                    // Ensure GROUPS is created
                    if (!extDic.Contains("GROUPS"))
                    {
                        // The new dictionary is added to the transaction right after SetAt so it
                        // becomes part of the drawing on commit; GetAt below then returns its id.
                        DBDictionary groups = new DBDictionary();
                        extDic.SetAt("GROUPS", groups);
                        tr.AddNewlyCreatedDBObject(groups, true);
                    }

                    // Now get a handle to GROUPS dictionary inside Extension Dictionary
                    DBDictionary groupsDic = (tr.GetObject(extDic.GetAt("GROUPS"), OpenMode.ForWrite) as DBDictionary);

                    groupName = "New Group";
                    int num = 1;

                    while (groupsDic.Contains(groupName))
                    {
                        groupName = "New Group - (" + num.ToString() + ")";
                        num++;
                    }

                    // The Xrecord starts with an empty buffer; SaveGroup later replaces the whole
                    // entry with the run's handles.
                    Xrecord rec = new Xrecord();
                    rec.Data = new ResultBuffer();

                    groupsDic.SetAt(groupName, rec);
                    tr.AddNewlyCreatedDBObject(rec, true);

                    tr.Commit();
                }
            }

            return groupName;
        }

        /// <summary>
        /// Writes a run under newGroupName after removing the entry named lastGroupName, so one
        /// call saves an unchanged run, renames it, or stores a new one when lastGroupName is
        /// absent. Handles are written in the collection's order. GetGroupObjects later takes the
        /// first and last structure in that order as the run's ends, so the order SelectObjects
        /// builds matters. An existing entry already under newGroupName is replaced by SetAt.
        /// </summary>
        public void SaveGroup(Network network, string lastGroupName, string newGroupName, DBObjectCollection objs)
        {
            using (acadDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    network = (tr.GetObject(network.Id, OpenMode.ForWrite) as Network);

                    ObjectId extDicId = network.ExtensionDictionary;

                    if (extDicId == ObjectId.Null)
                    {
                        network.CreateExtensionDictionary();
                        extDicId = network.ExtensionDictionary;
                    }

                    DBDictionary extDic = (tr.GetObject(extDicId, OpenMode.ForWrite) as DBDictionary);

                    // Ensure GROUPS is created
                    if (!extDic.Contains("GROUPS"))
                    {
                        DBDictionary groups = new DBDictionary();
                        extDic.SetAt("GROUPS", groups);
                        tr.AddNewlyCreatedDBObject(groups, true);
                    }

                    // Now get a handle to GROUPS dictionary inside Extension Dictionary
                    DBDictionary groupsDic = (tr.GetObject(extDic.GetAt("GROUPS"), OpenMode.ForWrite) as DBDictionary);

                    // Check if the group already exists
                    if (groupsDic.Contains(lastGroupName))
                    {
                        // Group exists, but we need to erase it to overwrite it
                        groupsDic.Remove(lastGroupName);
                    }

                    Xrecord rec = new Xrecord();
                    ResultBuffer buffer = new ResultBuffer();

                    // A null collection stores a run with no handles instead of failing.
                    if (objs != null)
                    {
                        foreach (DBObject obj in objs)
                        {
                            // Objects without a valid id, for example ones never added to the
                            // drawing, are skipped.
                            if (obj.ObjectId.IsValid)
                            {
                                // Entries use code 1005, the code GetGroupObjects and
                                // RemoveRestFromGroup filter on; both read each value back through
                                // its string form.
                                buffer.Add(new TypedValue((int)DxfCode.ExtendedDataHandle, obj.Handle));
                            }
                        }
                    }

                    rec.Data = buffer;

                    // The Xrecord is attached under the new name and then registered with the
                    // transaction, the same order used for the GROUPS dictionary.
                    groupsDic.SetAt(newGroupName, rec);
                    tr.AddNewlyCreatedDBObject(rec, true);

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Deletes a run by name. A missing extension dictionary, a missing GROUPS dictionary or an
        /// unknown name all leave the drawing unchanged. GetGroupObjects and
        /// GetPipesBetweenStructures call this while their own transaction is open, so in those
        /// cases the removal is nested and persists only when the outer transaction commits.
        /// </summary>
        public void RemoveGroup(Network network, string groupName)
        {
            using (acadDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // Only the GROUPS dictionary is modified, so the network and its extension
                    // dictionary are opened read-only.
                    network = (tr.GetObject(network.Id, OpenMode.ForRead) as Network);

                    ObjectId extDicId = network.ExtensionDictionary;

                    if (extDicId != ObjectId.Null)
                    {
                        DBDictionary extDic = (tr.GetObject(extDicId, OpenMode.ForRead) as DBDictionary);

                        if (extDic.Contains("GROUPS"))
                        {
                            DBDictionary groupsDic = (tr.GetObject(extDic.GetAt("GROUPS"), OpenMode.ForWrite) as DBDictionary);

                            // this method does not throw any exceptions, we'll be safe and check for containment anyway
                            if (groupsDic.Contains(groupName))
                                groupsDic.Remove(groupName);
                        }
                    }

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Returns run names in the dictionary's enumeration order, or an empty array when the
        /// network has never stored a run. It only reads, so it takes no document lock.
        /// </summary>
        public string[] GetGroupNames(Network network)
        {
            List<string> names = new List<string>();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                network = (tr.GetObject(network.Id, OpenMode.ForRead) as Network);

                ObjectId extDicId = network.ExtensionDictionary;

                if (extDicId != ObjectId.Null)
                {
                    DBDictionary extDic = (tr.GetObject(extDicId, OpenMode.ForRead) as DBDictionary);

                    if (extDic.Contains("GROUPS"))
                    {
                        ObjectId groupsId = extDic.GetAt("GROUPS");

                        DBDictionary groupsDic = (tr.GetObject(groupsId, OpenMode.ForRead) as DBDictionary);

                        foreach (var group in groupsDic)
                        {
                            names.Add(group.Key);
                        }                        
                    }
                }

                tr.Commit();
            }

            return names.ToArray();
        }

        public void RetrievePipeByHandle(Autodesk.AutoCAD.DatabaseServices.Handle handle)
        {
            Autodesk.AutoCAD.ApplicationServices.Document activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database activeDb = activeDoc.Database;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = activeDb.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = (Autodesk.AutoCAD.DatabaseServices.BlockTable)tr.GetObject(activeDb.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId btrId in bt)
                {
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord btr = (Autodesk.AutoCAD.DatabaseServices.BlockTableRecord)tr.GetObject(btrId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                    foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId objId in btr)
                    {
                        Autodesk.AutoCAD.DatabaseServices.DBObject obj = tr.GetObject(objId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                        if (obj.Handle == handle)
                        {
                            Autodesk.Civil.DatabaseServices.Pipe existingObject = obj as Autodesk.Civil.DatabaseServices.Pipe;
                            if (existingObject != null)
                            {
                            }
                            else
                            {
                            }
                            break;
                        }
                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Resolves a run's stored handles to open objects, drops handles that no longer resolve,
        /// and deletes the run when nothing resolves. PipeConnections then replaces the collection
        /// with the connected path. The returned objects were opened in a transaction that is
        /// committed before the method returns.
        /// </summary>
        public DBObjectCollection GetGroupObjects(Network network, string groupName)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // This local database shadows the field and belongs to the document active at call
            // time.
            Database db = doc.Database;
            DBObjectCollection objsFound = new DBObjectCollection();

            // Becomes true once any handle resolves to a live object; it decides whether the run
            // is deleted after the scan.
            bool found = false;
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    network = (tr.GetObject(network.ObjectId, OpenMode.ForRead) as Network);

                    ObjectId extDicId = network.ExtensionDictionary;

                    if (extDicId != ObjectId.Null)
                    {
                        DBDictionary extDic = (tr.GetObject(extDicId, OpenMode.ForRead) as DBDictionary);

                        if (extDic.Contains("GROUPS"))
                        {
                            ObjectId groupsId = extDic.GetAt("GROUPS");

                            DBDictionary groupsDic = (tr.GetObject(groupsId, OpenMode.ForRead) as DBDictionary);

                            if (groupsDic.Contains(groupName))
                            {
                                ObjectId recordObjId = groupsDic.GetAt(groupName);

                                // Open the record for reading
                                Xrecord record = tr.GetObject(recordObjId, OpenMode.ForRead) as Xrecord;

                                // A record with no data is treated as a broken run and deleted.
                                if (record.Data != null)
                                {
                                    // Collects the handles that resolved to live objects, in
                                    // stored order; they become the record's new contents.
                                    List<Handle> validHandles = new List<Handle>();
                                    // Iterate over the ResultBuffer's values
                                    foreach (TypedValue value in record.Data)
                                    {
                                        // we received a handle
                                        if (value.TypeCode == 1005)
                                        {
                                            Handle handle = MiscUtil.ConvertStringToHandle(value.Value as string);
                                            ObjectId retrievedId = ObjectId.Null;

                                            try
                                            {
                                                // GetObjectId throws for a handle unknown to the
                                                // drawing. retrievedId then stays Null, which routes
                                                // this handle to the truncating branch below.
                                                retrievedId = db.GetObjectId(false, handle, 0);
                                            }
                                            catch(Autodesk.AutoCAD.Runtime.Exception ex)
                                            {
                                                // Unknown handle, attempt to find it as a radial pipe
                                                System.Console.WriteLine($"Unknown handle: {handle}. Attempting to find radial pipe.");

                                                RetrievePipeByHandle(handle);
                                            }

                                            // validate that the id exists and the object has not been deleted
                                            if (retrievedId != ObjectId.Null && !retrievedId.IsErased)
                                            {
                                                // An object that throws while opening is reported
                                                // and skipped without ending the scan, so its handle
                                                // also drops out of validHandles.
                                                try
                                                {
                                                    DBObject obj = tr.GetObject(retrievedId, OpenMode.ForRead);

                                                    if (obj != null && !obj.IsErased)
                                                    {
                                                        objsFound.Add(obj);
                                                        validHandles.Add(handle);
                                                        found = true;
                                                    }
                                                }
                                                catch (Autodesk.AutoCAD.Runtime.Exception e)
                                                {
                                                    System.Console.WriteLine("Error retrieving object: " + e.Message);
                                                }
                                            }
                                            else
                                            {
                                                // do not want to have dead handles
                                                System.Console.WriteLine("An object was deleted, removing the rest.");      
                                                // Writes every handle stored before this one back
                                                // into the record, through a transaction nested in
                                                // this one on the same record.
                                                RemoveRestFromGroup(record.Data, handle, recordObjId);
                                                break;
                                            }
                                        }
                                    }

                                    // now update the group with the valid handles only
                                    UpdateGroupWithValidHandles(validHandles, recordObjId);

                                    // no valid objects were found in the group
                                    if (!found)
                                    {
                                        // A run with no live objects is deleted. objsFound stays
                                        // empty, so PipeConnections below leaves it unchanged.
                                        System.Console.WriteLine("Deleting empty group.");
                                        RemoveGroup(network, groupName);
                                    }

                                }
                                else
                                {
                                    // Lets delete this invalid group then.
                                    RemoveGroup(network, groupName);
                                }
                            }
                            else
                            {
                                System.Console.WriteLine($"Group '{groupName}' does not exist in the database.");
                            }
                        }
                    }

                    // Replaces objsFound with the path between the first and last structures when
                    // the run holds at least two structures; otherwise the collection is returned
                    // as read.
                    PipeConnections(objsFound, groupName, network);
                    tr.Commit();
                }
            }

            return objsFound;
        }

        // Helper method to remove invalid handle and all sequential handles after it
        private void RemoveRestFromGroup(ResultBuffer data, Handle currentHandle, ObjectId groupRecId)
        {
            // Copies handles in stored order up to the first one equal to currentHandle, without
            // checking whether they still resolve. Example: A, B, C, D with currentHandle C writes
            // A and B; if C never appears, every handle is written back.
            List<Handle> validHandles = new List<Handle>();
            // Iterate over the ResultBuffer's values
            foreach (TypedValue value in data)
            {
                // we received a handle
                if (value.TypeCode == 1005)
                {
                    Handle handle = MiscUtil.ConvertStringToHandle(value.Value as string);

                    if (handle == currentHandle)
                    {
                        break;
                    }

                    validHandles.Add(handle);
                }
            }
            
            // now update the group with the valid handles
            UpdateGroupWithValidHandles(validHandles, groupRecId);
        }

        // helper method to save a list of valid handles to the ResultBuffer
        // Save current state of a group to a Xrecord.
        private void UpdateGroupWithValidHandles(List<Handle> validHandles, ObjectId groupRecId)
        {
            // Uses the document active at call time. When called from GetGroupObjects, this
            // transaction nests inside that method's open transaction.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (doc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // Open the record for writing
                    Xrecord record = tr.GetObject(groupRecId, OpenMode.ForWrite) as Xrecord;

                    // The commit happens only when the id opens as an Xrecord. Otherwise the
                    // transaction is disposed uncommitted, which aborts it and leaves the record
                    // untouched.
                    if (record != null)
                    {
                        // Create a new ResultBuffer and add the valid handles
                        ResultBuffer newResultBuffer = new ResultBuffer();
                        // The whole buffer is rebuilt from the list, so an empty list leaves the
                        // record holding no handles.
                        foreach (Handle handle in validHandles)
                        {
                            // Store handles as strings
                            newResultBuffer.Add(new TypedValue((int)DxfCode.ExtendedDataHandle, handle.ToString()));
                        }

                        // Update the record with the new ResultBuffer
                        record.Data = newResultBuffer;

                        tr.Commit();
                    }
                }
            }
        }


        /// <summary>
        /// Picks the structures out of the run in collection order; the first and last become the
        /// search's start and end. Example: P1, S1, S2, P2, S3 gives start S1 and end S3. With
        /// fewer than two structures the collection is left unchanged.
        /// </summary>
        public void PipeConnections(DBObjectCollection objs, string groupName, Network network)
        {
            List<Autodesk.Civil.DatabaseServices.Structure> strList = new List<Autodesk.Civil.DatabaseServices.Structure>();
            foreach (DBObject obj in objs)
            {
                Autodesk.Civil.DatabaseServices.Structure str = obj as Autodesk.Civil.DatabaseServices.Structure;

                if (str != null)
                {
                    strList.Add(str);
                }
            }

            if (strList.Count < 2)
                return;

            // Returns the structure list, possibly trimmed or emptied, and the pipes along the
            // found path in start-to-end order.
            var (structuresInBetween, pipesInBetween) = GetPipesBetweenStructures(strList, groupName, network);
            
            // Rewrites objs in place, so the caller's collection ends up holding the path's pipes
            // followed by the listed structures.
            CheckPipeConnection(objs, pipesInBetween, structuresInBetween);

        }

        /// <summary>
        /// Empties objs and refills it with each pipe, then each structure, reopened in this
        /// transaction. Only structures from the original list are added, not intermediate ones the
        /// search opened. Empty lists leave objs empty, which is how a run the user chose to delete
        /// comes back with nothing.
        /// </summary>
        public void CheckPipeConnection(DBObjectCollection objs, List<Autodesk.Civil.DatabaseServices.Pipe> pipeConnectionList, List<Autodesk.Civil.DatabaseServices.Structure> strList)
        {
            // late transaction
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Clearing first drops the stored run's pipes that lie off the path. The
                // transaction is never committed; disposing it aborts it, and because it only
                // reads, no change is lost.
                objs.Clear();

                foreach (Pipe pipe in pipeConnectionList)
                {
                    DBObject obj = tr.GetObject(pipe.ObjectId, OpenMode.ForRead);
                    objs.Add(obj);
                }

                foreach (Autodesk.Civil.DatabaseServices.Structure str in strList)
                {
                    DBObject obj = tr.GetObject(str.ObjectId, OpenMode.ForRead);
                    objs.Add(obj);
                }
            }
        }

        // Function to get the pipes between the starting and ending structures in the network
        public (List<Structure>, List<Pipe>) GetPipesBetweenStructures(List<Structure> strList, string groupName, Network network)
        {
            // At least two structures are needed. The first and last entries are the path's ends,
            // so the run's stored order decides what is searched.
            if (strList == null || strList.Count < 2)
                return (new List<Structure>(), new List<Pipe>());

            ObjectId startStrId = strList[0].ObjectId;
            ObjectId endStrId = strList[strList.Count - 1].ObjectId;

            List<Autodesk.Civil.DatabaseServices.Pipe> pipeConnectionList = new List<Pipe>();
            // These sets are shared across the whole recursion: each structure is expanded at most
            // once and each pipe followed at most once, even across branches that fail.
            HashSet<ObjectId> visitedStructures = new HashSet<ObjectId>();
            HashSet<ObjectId> visitedPipes = new HashSet<ObjectId>();

            // A copy of the input that GetOtherEndStructure extends with every structure it opens.
            // strList itself is what gets returned, so structures found only by the search are not
            // returned.
            List<Autodesk.Civil.DatabaseServices.Structure> structures = new List<Structure>(strList);

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                Autodesk.Civil.DatabaseServices.Structure startStr = tr.GetObject(startStrId, OpenMode.ForRead) as Structure;
                Autodesk.Civil.DatabaseServices.Structure endStr = tr.GetObject(endStrId, OpenMode.ForRead) as Structure;

                // If either end does not open as a Structure, both the first and last entries are
                // removed and the search restarts with the shorter list. Example: S1, S2, S3 with
                // S3 failing leaves S2 alone, which returns two empty lists.
                if (startStr == null || endStr == null)
                {
                    // Remove invalid structures and rebuild
                    strList.RemoveAll(str => str.ObjectId == startStrId || str.ObjectId == endStrId);
                    // This early return disposes the transaction without committing; the recursive
                    // call opens its own transaction nested in this one.
                    return GetPipesBetweenStructures(strList, groupName, network);
                }

                // Depth-first search to find connected pipes
                try
                {
                    // Depth starts at 0 with a limit of 100. Any branch that reaches depth 101
                    // throws, and the catch below turns that into empty lists even if another
                    // branch could have reached the end. A false result means every branch from
                    // the start was exhausted without reaching the end structure.
                    bool result = FindConnectedPipes(tr, startStr, endStr, pipeConnectionList, visitedStructures, visitedPipes, structures, 0, 100);
                    if (!result)
                    {
                        // there is probably a segmentation
                        DialogResult groupResult = MessageBox.Show(
                        "\nError: Maximum recursion depth reached. There might be a loop in the pipe network for group " + groupName + ". Do you want to delete the group?",
                        "Error",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Exclamation);

                        // Answering Yes deletes the run and empties both lists, so the caller's
                        // collection is cleared. Answering No returns the structures with an empty
                        // pipe list, because pipes are recorded only along a successful path.
                        if (groupResult == DialogResult.Yes)
                        {
                            RemoveGroup(network, groupName);
                            strList = new List<Structure>();
                            pipeConnectionList = new List<Pipe>();
                        }
                        /* else (do nothing and continue with current lists) */
                    }
                }
                catch (InvalidOperationException ex)
                {
                    // The message goes to the command line and both lists come back empty, so the
                    // caller's collection is cleared.
                    doc.Editor.WriteMessage("\nError: " + ex.Message);
                    return (new List<Structure>(), new List<Pipe>());
                }

                tr.Commit();
            }

            return (strList, pipeConnectionList);
        }

        // Recursive function to find connected pipes between structures
        private bool FindConnectedPipes(Transaction tr, Structure currentStructure, Structure endStructure, List<Pipe> connectedPipes, HashSet<ObjectId> visitedStructures, HashSet<ObjectId> visitedPipes, List<Structure> structures, int depth, int maxDepth)
        {
            // depth counts hops from the start structure: the start is at 0 and each pipe crossed
            // adds one.
            if (depth > maxDepth)
            {
                throw new InvalidOperationException("Maximum recursion depth reached. There might be a loop in the pipe network.");
            }

            // If we have already visited this structure, return false to avoid infinite loop
            if (visitedStructures.Contains(currentStructure.ObjectId))
            {
                // A structure reached a second time ends that branch, which breaks cycles in the
                // network.
                return false;
            }

            visitedStructures.Add(currentStructure.ObjectId);

            // Get all pipes connected to the current structure using the provided method
            string[] connectedPipeNames = currentStructure.GetConnectedPipeNames();

            // Pipe names come from the structure and are resolved to pipes by name; names that
            // resolve to null are skipped.
            foreach (string pipeName in connectedPipeNames)
            {
                // Find the pipe entity by its name
                Pipe currentPipe = Common.Functions.GetPipeByName(pipeName);

                // The visited-pipe check also stops the search from walking back along the pipe it
                // arrived through.
                if (currentPipe != null && !visitedPipes.Contains(currentPipe.ObjectId))
                {
                    visitedPipes.Add(currentPipe.ObjectId);

                    // Find the other end structure of the pipe (since a pipe connects two structures)
                    Structure nextStructure = GetOtherEndStructure(tr, currentPipe, currentStructure, structures);

                    // Null means the pipe offers no other structure to move to, so this branch
                    // ends here.
                    if (nextStructure != null)
                    {
                        // Check if this pipe connects to the endStructure
                        if (nextStructure.ObjectId == endStructure.ObjectId)
                        {
                            // Reaching the end structure appends the last pipe and returns true up
                            // the call chain.
                            connectedPipes.Add(currentPipe);
                            return true;
                        }

                        // Recursively search for the next structure
                        if (FindConnectedPipes(tr, nextStructure, endStructure, connectedPipes, visitedStructures, visitedPipes, structures, depth + 1, maxDepth))
                        {
                            // The path is built while unwinding: each caller inserts its own pipe
                            // at the front. Example: for S1-P1-S2-P2-S3, the call at S2 appends
                            // P2, then the call at S1 inserts P1 before it, giving P1, P2.
                            connectedPipes.Insert(0, currentPipe);
                            return true;
                        }
                    }
                }
            }

            // No connection to endStructure found in this path
            return false;
        }

        // Recursive function to find connected pipes between structures
        private bool FindConnectedPipes(Transaction tr, Structure currentStructure, Structure endStructure, List<Pipe> connectedPipes, HashSet<ObjectId> visitedStructures, List<Structure> structures)
        {
            // If we have already visited this structure, return false to avoid infinite loop
            if (visitedStructures.Contains(currentStructure.ObjectId))
            {
                return false;
            }

            visitedStructures.Add(currentStructure.ObjectId);

            // Get all pipes connected to the current structure using the provided method
            string[] connectedPipeNames = currentStructure.GetConnectedPipeNames();

            foreach (string pipeName in connectedPipeNames)
            {
                // Find the pipe entity by its name
                Pipe currentPipe = Common.Functions.GetPipeByName(pipeName);

                if (currentPipe != null)
                {
                    // Find the other end structure of the pipe (since a pipe connects two structures)
                    Structure nextStructure = GetOtherEndStructure(tr, currentPipe, currentStructure, structures);

                    if (nextStructure != null)
                    {
                        // Check if this pipe connects to the endStructure
                        if (nextStructure.ObjectId == endStructure.ObjectId)
                        {
                            connectedPipes.Add(currentPipe);
                            return true;
                        }

                        // Recursively search for the next structure
                        if (FindConnectedPipes(tr, nextStructure, endStructure, connectedPipes, visitedStructures, structures))
                        {
                            connectedPipes.Insert(0, currentPipe);
                            return true;
                        }
                    }
                }
            }

            // No connection to endStructure found in this path
            return false;
        }

        // Helper function to get the other end structure of a pipe
        private Structure GetOtherEndStructure(Transaction tr, Pipe pipe, Structure currentStructure, List<Structure> structures)
        {
            // Returns whichever end differs from currentStructure, checking the start end first.
            // Structures already in the list are reused; others are opened in the caller's
            // transaction and appended. A pipe whose ends both equal currentStructure returns
            // null. Any exception while opening is swallowed and also yields null.
            ObjectId startStructureId = pipe.StartStructureId;
            ObjectId endStructureId = pipe.EndStructureId;

            try
            {
                // Return the other end structure based on the current structure
                if (startStructureId != currentStructure.ObjectId)
                {
                    var startStructure = structures.Find(s => s.ObjectId == startStructureId);

                    if (startStructure == null)
                    {
                        startStructure = tr.GetObject(startStructureId, OpenMode.ForRead) as Structure;
                        structures.Add(startStructure);
                    }

                    return startStructure;
                }
                else if (endStructureId != currentStructure.ObjectId)
                {
                    var endStructure = structures.Find(s => s.ObjectId == endStructureId);

                    if (endStructure == null)
                    {
                        endStructure = tr.GetObject(endStructureId, OpenMode.ForRead) as Structure;
                        structures.Add(endStructure);
                    }

                    return endStructure;
                }
            }
            catch
            {

            }

            // no other end structure found or an exception occurred
            return null;
        }

        /// <summary>
        /// Applies a batch of edits in one transaction under one lock, with a progress meter sized
        /// to the request count. Each request names one part, one property and one value; a value
        /// of the wrong type is ignored without error. The surface, alignment and style helpers
        /// start their own transactions, which nest inside this one, so no change persists until
        /// the final commit.
        /// </summary>
        public void UpdateProperties(PropertyUpdateRequestInfo[] requests)
        {
            using(acadDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ProgressMeter progress = new ProgressMeter();
                    progress.Start("Updating...");
                    progress.SetLimit(requests.Length);

                    foreach (PropertyUpdateRequestInfo request in requests)
                    {
                        // Null parts are skipped before the meter advances, so the meter stops one
                        // step short of its limit for each part skipped.
                        if (request.Part == null)
                            continue;

                        // Opening for write here means SetSurface and SetAlignment find the part
                        // already write-enabled and use it as is.
                        Autodesk.Civil.DatabaseServices.Part part = (tr.GetObject(request.Part.Id, OpenMode.ForWrite) as Part);

                        if (part == null)
                            continue;

                        // Properties shared by pipes and structures are handled first. The
                        // type-specific switches below handle only their own cases, so a structure
                        // property sent for a pipe, or the reverse, is ignored.
                        switch (request.Property)
                        {
                            case PartProperty.Name:
                                if (request.Value is string)
                                    part.Name = (string)request.Value;
                                break;
                            case PartProperty.Description:
                                if (request.Value is string)
                                    part.Description = (string)request.Value;
                                break;
                            case PartProperty.Surface:
                                if (request.Value is string)
                                    SetSurface(part, (string)request.Value);
                                break;
                            case PartProperty.Alignment:
                                if (request.Value is string)
                                    SetAlignment(part, (string)request.Value);
                                break;
                            case PartProperty.Style:
                                if (request.Value is string)
                                    SetStyle(part, (string)request.Value);
                                break;
                        }

                        // The type test uses the caller's object; the part is then reopened as a
                        // Pipe in this transaction for the pipe-only properties.
                        if (request.Part is Pipe)
                        {
                            Pipe pipe = (tr.GetObject(request.Part.Id, OpenMode.ForWrite) as Pipe);
                            switch (request.Property)
                            {
                                case PartProperty.StartPoint:
                                    if (request.Value is Autodesk.AutoCAD.Geometry.Point3d)
                                        pipe.StartPoint = (Autodesk.AutoCAD.Geometry.Point3d)request.Value;
                                    break;

                                case PartProperty.EndPoint:
                                    if (request.Value is Autodesk.AutoCAD.Geometry.Point3d)
                                        pipe.EndPoint = (Autodesk.AutoCAD.Geometry.Point3d)request.Value;
                                    break;
                                case PartProperty.StartMh:
                                    if (request.Value is string && pipe.StartStructureId != ObjectId.Null)
                                        (OpenObject(pipe.StartStructureId, OpenMode.ForWrite) as Structure).Name = request.Value as string;
                                    break;
                                case PartProperty.EndMh:
                                    if (request.Value is string && pipe.EndStructureId != ObjectId.Null)
                                        (OpenObject(pipe.EndStructureId, OpenMode.ForWrite) as Structure).Name = request.Value as string;
                                    break;
                                case PartProperty.Size:
                                    // Size and Dia values must be boxed doubles. Convert.ToInt32
                                    // rounds them, with halves going to the even integer: 2.5
                                    // becomes 2 and 3.5 becomes 4. The last argument is the only
                                    // difference between the two cases.
                                    if (request.Value is double)
                                        CydeVio.PipeDataManager.PipeTools.SwapPipeSize(db, pipe, Convert.ToInt32(request.Value), false);
                                    break;
                                case PartProperty.Dia:
                                    if (request.Value is double)
                                        CydeVio.PipeDataManager.PipeTools.SwapPipeSize(db, pipe, Convert.ToInt32(request.Value), true);
                                    break;
                            }

                        }
                        else if (request.Part is Structure)
                        {
                            Structure str = (tr.GetObject(request.Part.Id, OpenMode.ForWrite) as Structure);

                            switch (request.Property)
                            {
                                // Structure values are assigned as given, with no range check
                                // here.
                                case PartProperty.Rim:
                                    if (request.Value is double)
                                        str.RimElevation = (double)request.Value;
                                    break;
                                case PartProperty.SumpDepth:
                                    if (request.Value is double)
                                        str.SumpDepth = (double)request.Value;
                                    break;
                                case PartProperty.Depth:
                                    if (request.Value is double)
                                        str.RimToSumpHeight = (double)request.Value;
                                    break;
                            }
                        }

                        progress.MeterProgress();
                    }
                    progress.Stop();

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Points the part at the first alignment whose name equals alignmentName exactly, case
        /// included; with no match the part is left unchanged. When called from UpdateProperties,
        /// the part is already write-enabled and this transaction nests in that method's.
        /// </summary>
        public void SetAlignment(Part part, string alignmentName)
        {
            using (acadDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    if (!part.IsWriteEnabled)
                        part = (tr.GetObject(part.Id, OpenMode.ForWrite) as Part);

                    // Alignments are searched in the order the Civil document returns their ids,
                    // so a duplicated name resolves to the first one.
                    foreach (ObjectId alignmentId in civilDoc.GetAlignmentIds())
                    {
                        Alignment alignment = (tr.GetObject(alignmentId, OpenMode.ForRead) as Alignment);

                        if (alignment.Name.Equals(alignmentName))
                        {
                            part.RefAlignmentId = alignment.Id;
                            break;
                        }
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Uses the same search as SetAlignment, over the drawing's surfaces: the first exact,
        /// case-sensitive name match wins, and an unknown name changes nothing.
        /// </summary>
        public void SetSurface(Part part, string surfaceName)
        {
            using (acadDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    if (!part.IsWriteEnabled)
                        part = (tr.GetObject(part.Id, OpenMode.ForWrite) as Part);

                    foreach (ObjectId surfaceId in civilDoc.GetSurfaceIds())
                    {
                        Surface surface = (tr.GetObject(surfaceId, OpenMode.ForRead) as Surface);

                        if (surface.Name.Equals(surfaceName))
                        {
                            part.RefSurfaceId = surface.Id;
                            break;
                        }
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Picks the style collection that fits the part's kind and assigns the first style whose
        /// name matches exactly. Parts that are neither pipes nor structures, and unknown names,
        /// leave the style unchanged.
        /// </summary>
        public void SetStyle(Part part, string styleName)
        {
            using (acadDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // Unlike the surface and alignment setters, this always reopens the part for
                    // write in its own transaction.
                    part = (tr.GetObject(part.Id, OpenMode.ForWrite) as Part);

                    StyleCollectionBase styles;

                    if (part is Pipe)
                        styles = civilDoc.Styles.PipeStyles;
                    else if (part is Structure)
                        styles = civilDoc.Styles.StructureStyles;
                    else
                    {
                        tr.Commit();
                        return;
                    }

                    StyleBase style = null;
                    foreach (ObjectId id in styles)
                    {
                        style = (tr.GetObject(id, OpenMode.ForWrite) as StyleBase);

                        if (style != null && style.Name.Equals(styleName))
                        {
                            part.StyleId = style.Id;
                            break;
                        }
                    }
                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Asks the user for one profile view, then adds every Part in objs to it unless the view
        /// already displays that part. Non-part entries are skipped. A cancelled prompt changes
        /// nothing, but the transaction still commits.
        /// </summary>
        public void DrawPartsOnProfileView(DBObjectCollection objs)
        {
            using(acadDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The prompt runs while the document is locked and the transaction is open, so
                    // the user picks inside this call.
                    PromptEntityResult entResult = MiscUtil.SelectProfileView(ed, "\nSelect profile view");
                    if (entResult.Status == PromptStatus.OK)
                    {
                        foreach (DBObject obj in objs)
                        {
                            if (!(obj is Part))
                                continue;

                            Part part = (tr.GetObject(obj.Id, OpenMode.ForWrite) as Part);

                            // Checking which views already display the part keeps it from being
                            // added twice to the same view.
                            if (!part.GetProfileViewsDisplayingMe().Contains(entResult.ObjectId))
                                part.AddToProfileView(entResult.ObjectId);
                        }
                    }

                    tr.Commit();
                }
            }
        }

        /// <summary>
        /// Reports whether any pipe or structure of the network already uses the name, compared
        /// exactly and case-sensitively. partType must be exactly the Pipe or Structure type; any
        /// other type throws SystemException.
        /// </summary>
        public bool NameExists(string name, Type partType, Network network)
        {
            bool ret = false;
            using (acadDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    network = (tr.GetObject(network.Id, OpenMode.ForRead) as Network);
                    ObjectIdCollection cols = null;

                    if (partType == typeof(Autodesk.Civil.DatabaseServices.Pipe))
                        cols = network.GetPipeIds();
                    else if (partType == typeof(Autodesk.Civil.DatabaseServices.Structure))
                        cols = network.GetStructureIds();
                    else
                        throw new SystemException("Part is not pipe or structure");

                    // The scan continues after a match, and the result only records whether one
                    // was seen. A null name throws on the first comparison when the collection is
                    // not empty.
                    foreach (ObjectId id in cols)
                    {
                        Autodesk.Civil.DatabaseServices.Part part = (tr.GetObject(id, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Part);

                        if (name.Equals(part.Name))
                            ret = true;
                    }
                    tr.Commit();
                }
            }
            return ret;
        }

        /// <summary>
        /// Lets the user pick pipes one at a time, growing a run in flow order until the prompt
        /// ends with anything other than OK. existingObjs is extended in place and returned, so the
        /// caller's collection is modified. A pipe is accepted only when it belongs to this
        /// network, is in no stored run, is not already in this run, touches one of the run's end
        /// structures, and carries flow consistently with the run's end pipe at that structure.
        /// </summary>
        public DBObjectCollection SelectObjects(Network network, DBObjectCollection existingObjs)
        {
            DBObjectCollection ret;

            if (existingObjs != null)
                ret = existingObjs;
            else
                ret = new DBObjectCollection();

            using (acadDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // Every rejected pick prompts again before continue, because the loop
                    // condition tests the latest prompt result.
                    PromptEntityResult entResult = MiscUtil.SelectPipe(ed, "\nSelect pipe");
                    while(entResult.Status == PromptStatus.OK)
                    {
                        Autodesk.Civil.DatabaseServices.Pipe pipe = (tr.GetObject(entResult.ObjectId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Pipe);

                        // Membership is judged by comparing network names; the pipe's own network
                        // is then reopened for the group lookup.
                        if (pipe.NetworkName == network.Name)
                        {
                            Network pipeParentNetwork = (tr.GetObject(pipe.NetworkId, OpenMode.ForRead) as Network);
                            string groupName = CydeVio.Common.Functions.GetGroupNameOfPipe(pipeParentNetwork, pipe);


                            // An empty result from the lookup is treated as the pipe belonging to
                            // no stored run.
                            if (String.IsNullOrEmpty(groupName))
                            {
                                bool add = true;
                                if (ret.Count != 0 && GetTerminatingPipes(ret)[0] != null)
                                {
                                    if (ret.Contains(pipe))
                                    {
                                        ed.WriteMessage("\nPipe is already in this run!");
                                        entResult = MiscUtil.SelectPipe(ed, "\nSelect pipe");                  
                                        continue;
                                    }

                                    // pipes holds the run's first and last pipe in collection
                                    // order. strs holds its upstream and downstream end
                                    // structures, which GetTerminatingStructures finds from how
                                    // the end pipes connect.
                                    Autodesk.Civil.DatabaseServices.Pipe[] pipes = GetTerminatingPipes(ret);
                                    Autodesk.Civil.DatabaseServices.Structure[] strs = GetTerminatingStructures(ret);

                                    // technically we should never get here in this case
                                    if (pipes.Length != 2 || strs.Length != 2)
                                    {
                                        continue;
                                    }

                                    bool flowWithGroup;

                                    // Matches on the pipe's end structure are tested before
                                    // matches on its start structure. Touching strs[0], the run's
                                    // upstream end, clears add so the pipe is prepended; touching
                                    // strs[1] appends it. Example: for a run with P1 from S1 to S2
                                    // and a new pipe P0 ending at S1, P0 is compared with P1 at S1
                                    // and goes to the front.
                                    if (pipe.EndStructureId == strs[0].Id)
                                    {
                                        flowWithGroup = IsPipeFlowSame(pipe, pipes[0], strs[0]);
                                        add = false;
                                    }
                                    else if (pipe.EndStructureId == strs[1].Id)
                                    {
                                        flowWithGroup = IsPipeFlowSame(pipe, pipes[1], strs[1]);
                                    }
                                    else if (pipe.StartStructureId == strs[0].Id)
                                    {
                                        flowWithGroup = IsPipeFlowSame(pipe, pipes[0], strs[0]);
                                        add = false;
                                    }
                                    else if (pipe.StartStructureId == strs[1].Id)
                                    {
                                        flowWithGroup = IsPipeFlowSame(pipe, pipes[1], strs[1]);
                                    }
                                    else
                                    {
                                        ed.WriteMessage("\nPipe is not connected to current group!");                                        
                                        entResult = MiscUtil.SelectPipe(ed, "\nSelect pipe");
                                        continue;
                                    }

                                    // IsPipeFlowSame requires one of the two pipes to flow into
                                    // the shared structure and the other to flow out of it.
                                    if (!flowWithGroup)
                                    {
                                        ed.WriteMessage("\nPipe goes against the flow of this run!");                                        
                                        entResult = MiscUtil.SelectPipe(ed, "\nSelect pipe");
                                        continue;
                                    }
                                }

                                // A pipe end not attached to a structure has a null id and leaves
                                // that structure null, so nothing is added for it.
                                Autodesk.Civil.DatabaseServices.Structure startStr = null, endStr = null;
                                if (pipe.StartStructureId != ObjectId.Null)
                                {
                                    startStr = (tr.GetObject(pipe.StartStructureId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Structure);
                                }

                                if (pipe.EndStructureId != ObjectId.Null)
                                {
                                    endStr = (tr.GetObject(pipe.EndStructureId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Structure);
                                }

                                if (add)
                                {
                                    // Appending adds the pipe, then its structures upstream first
                                    // according to FlowDirection, skipping any already present.
                                    // Example: run P1, S1, S2 plus P2 flowing from S2 to S3 gives
                                    // P1, S1, S2, P2, S3.
                                    ret.Add(pipe);

                                    if (pipe.FlowDirection == FlowDirectionType.StartToEnd)
                                    {
                                        if (startStr != null && !ret.Contains(startStr))
                                            ret.Add(startStr);

                                        if (endStr != null && !ret.Contains(endStr))
                                            ret.Add(endStr);
                                    }
                                    else
                                    {
                                        if (endStr != null && !ret.Contains(endStr))
                                            ret.Add(endStr);

                                        if (startStr != null && !ret.Contains(startStr))
                                            ret.Add(startStr);
                                    }
                                }
                                else
                                {
                                    // Prepending puts the pipe at index 0 and its missing
                                    // structures at 1 and 2. Example: run P1, S1, S2 plus P0
                                    // flowing from S0 to S1 gives P0, S0, P1, S1, S2, so S0
                                    // becomes the first structure in the collection.
                                    ret.Insert(0, pipe);

                                    if (pipe.FlowDirection == FlowDirectionType.StartToEnd)
                                    {
                                        if (startStr != null && !ret.Contains(startStr))
                                            ret.Insert(1, startStr);

                                        if (endStr != null && !ret.Contains(endStr))
                                            ret.Insert(2, endStr);
                                    }
                                    else
                                    {
                                        if (endStr != null && !ret.Contains(endStr))
                                            ret.Insert(1, endStr);

                                        if (startStr != null && !ret.Contains(startStr))
                                            ret.Insert(2, startStr);
                                    }
                                }

                            }
                            else
                            {
                                // A pipe already stored in another run is reported in a message
                                // window rather than on the command line, and the user is prompted
                                // again.
                                System.Windows.Forms.MessageBox.Show("\nThis part is already in another group!");
                                entResult = MiscUtil.SelectPipe(ed, "\nSelect pipe");
                                continue;
                            }

                        }
                        else
                            ed.WriteMessage("\nPart is not in same network!");

                        // Reached after an accepted pipe or a network mismatch; both lead to a new
                        // prompt.
                        entResult = MiscUtil.SelectPipe(ed, "\nSelect pipe");
                    }
                    tr.Commit();
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns the first and last Pipe in collection order. A one-pipe run gives the same pipe
        /// twice, and a collection with no pipe leaves both slots null. A null or empty collection
        /// returns null.
        /// </summary>
        private Autodesk.Civil.DatabaseServices.Pipe[] GetTerminatingPipes(DBObjectCollection objs)
        {
            if (objs != null && objs.Count > 0)
            {
                Autodesk.Civil.DatabaseServices.Pipe[] pipes = new Autodesk.Civil.DatabaseServices.Pipe[2];

                for (int i = 0; i < objs.Count; i++)
                {
                    // first pipe
                    if (objs[i] is Autodesk.Civil.DatabaseServices.Pipe)
                    {
                        pipes[0] = (Autodesk.Civil.DatabaseServices.Pipe)objs[i];
                        break;
                    }
                }

                for (int i = objs.Count - 1; i >= 0; i--)
                {
                    // last pipe
                    if (objs[i] is Autodesk.Civil.DatabaseServices.Pipe)
                    {
                        pipes[1] = objs[i] as Autodesk.Civil.DatabaseServices.Pipe;
                        break;
                    }
                }

                return pipes;
            }

            return null;
        }

        /// <summary>
        /// Finds the run's upstream and downstream end structures from how its end pipes connect,
        /// not from where structures sit in the collection.
        /// </summary>
        private Autodesk.Civil.DatabaseServices.Structure[] GetTerminatingStructures(DBObjectCollection objs)
        {
            if (objs != null && objs.Count > 0)
            {
                Autodesk.Civil.DatabaseServices.Structure[] ends = new Autodesk.Civil.DatabaseServices.Structure[2];

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // Only the first two pipes in collection order are needed to tell which end of
                    // the first pipe faces out of the run.
                    Autodesk.Civil.DatabaseServices.Pipe firstPipe = null;
                    Autodesk.Civil.DatabaseServices.Pipe secondPipe = null;

                    for (int i = 0; i < objs.Count; i++)
                    {
                        if (objs[i] is Autodesk.Civil.DatabaseServices.Pipe)
                        {
                            // first pipe
                            if (firstPipe == null)
                                firstPipe = (objs[i] as Autodesk.Civil.DatabaseServices.Pipe);
                            else // second pipe
                            {
                                secondPipe = (objs[i] as Autodesk.Civil.DatabaseServices.Pipe);
                                break;
                            }
                        }
                    }

                    // With a single pipe the ends follow its flow: StartToEnd gives the start
                    // structure then the end structure, and any other direction gives the reverse.
                    if (secondPipe == null)
                    {
                        if (firstPipe.FlowDirection == FlowDirectionType.StartToEnd)
                        {
                            ends[0] = tr.GetObject(firstPipe.StartStructureId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Structure;
                            ends[1] = tr.GetObject(firstPipe.EndStructureId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Structure;
                        }
                        else
                        {
                            ends[0] = tr.GetObject(firstPipe.EndStructureId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Structure;
                            ends[1] = tr.GetObject(firstPipe.StartStructureId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Structure;
                        }

                        tr.Commit();
                        return ends;
                    }

                    // The first pipe's end shared with the second pipe lies inside the run, so its
                    // other end is the run's start. Example: P1 from S1 to S2 and P2 from S2 to S3
                    // share S2 through P1's end, so ends[0] is S1.
                    if (firstPipe.StartStructureId == secondPipe.StartStructureId || firstPipe.StartStructureId == secondPipe.EndStructureId)
                        // beginning structure
                        ends[0] = tr.GetObject(firstPipe.EndStructureId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Structure;
                    else if (firstPipe.EndStructureId == secondPipe.StartStructureId || firstPipe.EndStructureId == secondPipe.EndStructureId)
                        // beginning structure
                        ends[0] = tr.GetObject(firstPipe.StartStructureId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Structure;

                    // last two pipes
                    Autodesk.Civil.DatabaseServices.Pipe lastPipe = null;
                    Autodesk.Civil.DatabaseServices.Pipe secondLastPipe = null;

                    for (int i = objs.Count - 1; i >= 0; i--)
                    {
                        if (objs[i] is Autodesk.Civil.DatabaseServices.Pipe)
                        {
                            // last pipe
                            if (lastPipe == null)
                                lastPipe = (objs[i] as Autodesk.Civil.DatabaseServices.Pipe);
                            else // second to last pipe
                            {
                                secondLastPipe = (objs[i] as Autodesk.Civil.DatabaseServices.Pipe);
                                break;
                            }
                        }
                    }

                    // The same test on the last two pipes, scanned from the back, gives the
                    // downstream end: P2 shares S2 with P1 through its start, so ends[1] is S3. If
                    // the two pipes share no structure, the slot stays null.
                    if (lastPipe.StartStructureId == secondLastPipe.StartStructureId || lastPipe.StartStructureId == secondLastPipe.EndStructureId)
                        // ending structure
                        ends[1] = tr.GetObject(lastPipe.EndStructureId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Structure;
                    else if (lastPipe.EndStructureId == secondLastPipe.StartStructureId || lastPipe.EndStructureId == secondLastPipe.EndStructureId)
                        // ending structure
                        ends[1] = tr.GetObject(lastPipe.StartStructureId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Structure;

                    tr.Commit();
                }

                return ends;
            }

            return null;
        }

        /// <summary>
        /// Returns true when the two pipes pass flow through the given structure, one flowing in
        /// and the other flowing out, in either order. Both flowing in, both flowing out, or a pipe
        /// not connected to the structure gives false.
        /// </summary>
        private bool IsPipeFlowSame(Autodesk.Civil.DatabaseServices.Pipe pipe1, Autodesk.Civil.DatabaseServices.Pipe pipe2, Autodesk.Civil.DatabaseServices.Structure structure)
        {
            // The indices are the positions of the pipe names in the structure's connected-pipe
            // names, which the flow queries below take.
            int p1Index = Array.IndexOf(structure.GetConnectedPipeNames(), pipe1.Name);
            int p2Index = Array.IndexOf(structure.GetConnectedPipeNames(), pipe2.Name);

            if (p1Index == -1 || p2Index == -1)
                return false;

            if ((structure.IsConnectedPipeFlowingIn(p1Index) && structure.IsConnectedPipeFlowingOut(p2Index))
                ||
                (structure.IsConnectedPipeFlowingIn(p2Index) && structure.IsConnectedPipeFlowingOut(p1Index)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lists surface names in the order the Civil document returns their ids, duplicates
        /// included.
        /// </summary>
        public string[] GetSurfaceNames()
        {
            List<string> surfaceNames = new List<string>();

            using(acadDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId surfaceId in civilDoc.GetSurfaceIds())
                    {
                        Surface surface = (tr.GetObject(surfaceId, OpenMode.ForRead) as Surface);
                        surfaceNames.Add(surface.Name);
                    }
                    tr.Commit();
                }
            }

            return surfaceNames.ToArray();
        }

        /// <summary>
        /// Lists alignment names the same way, in id order, duplicates included.
        /// </summary>
        public string[] GetAlignmentNames()
        {
            List<string> alignmentNames = new List<string>();

            using(acadDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId alignmentId in civilDoc.GetAlignmentIds())
                    {
                        Alignment alignment = (tr.GetObject(alignmentId, OpenMode.ForRead) as Alignment);
                        alignmentNames.Add(alignment.Name);
                    }
                    tr.Commit();
                }
            }

            return alignmentNames.ToArray();
        }

        public string[] GetPipeStyleNames()
        {
            return GetStyleNames(ComponentType.Pipe);
        }

        public string[] GetStructureStyleNames()
        {
            return GetStyleNames(ComponentType.Structure);
        }

        /// <summary>
        /// Reads the pipe or structure style collection and returns the names of entries that open
        /// as styles. Any other component type throws SystemException before anything is read.
        /// </summary>
        public string[] GetStyleNames(ComponentType type)
        {
            List<string> styleNames = new List<string>();

            using (acadDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    StyleCollectionBase baseStyles = null;

                    if (type == ComponentType.Pipe)
                        baseStyles = civilDoc.Styles.PipeStyles;
                    else if (type == ComponentType.Structure)
                        baseStyles = civilDoc.Styles.StructureStyles;
                    else
                        throw new SystemException("Component type not pipe or structure");

                    foreach (ObjectId styleId in baseStyles)
                    {
                        StyleBase baseStyle = (tr.GetObject(styleId, OpenMode.ForRead) as StyleBase);

                        if (baseStyle != null)
                            styleNames.Add(baseStyle.Name);
                    }
                    tr.Commit();
                }
            }

            return styleNames.ToArray();
        }

        /// <summary>
        /// Opens an object in a short transaction of its own and returns it; a null id returns null
        /// without opening anything. When another transaction is already open, as during
        /// UpdateProperties, this transaction nests inside it.
        /// </summary>
        public DBObject OpenObject(ObjectId id, OpenMode mode)
        {
            DBObject obj = null;
            using (acadDoc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    if (!id.IsNull)
                        obj = tr.GetObject(id, mode);

                    tr.Commit();
                }
            }

            return obj;
        }
    }
}
