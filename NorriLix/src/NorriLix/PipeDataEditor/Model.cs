/*
 * Loads the pipe networks of the active Civil 3D drawing and acts as the data layer behind a pipe
 * data editor. It reads and writes part properties, lists surface, alignment and style names, and
 * keeps named groups of parts. Each network stores its groups in its extension dictionary under a
 * "GROUPS" sub-dictionary, with one Xrecord per group holding member handles, and the five group
 * methods share that layout. Most methods lock the captured document and start their own
 * transaction, and UpdateProperties calls SetSurface, SetAlignment, SetStyle and OpenObject, which
 * each start a nested transaction inside its outer one. SelectObjects builds an ordered run of
 * pipes and structures interactively, using the terminating-pipe and terminating-structure helpers
 * to decide where each picked pipe attaches.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.Civil.DatabaseServices;
using CydeVio.PipeDataManager;
using AlignmentId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using AutoCadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Civil = Autodesk.Civil.ApplicationServices.CivilApplication;
using DBObject = Autodesk.AutoCAD.DatabaseServices.DBObject;
using NetworkId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using PipeId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using PipeStyleId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using SampleLineGroupId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using StructureId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using StructureStyleId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
using Surface = Autodesk.Civil.DatabaseServices.Surface;
using SurfaceId = Autodesk.AutoCAD.DatabaseServices.ObjectId;
namespace NorriLix.PipeDataEditor
{
    /// <summary>
    /// Keeps the document, Civil document, database and editor that were active at construction, so
    /// every method works on that drawing even if another drawing becomes active later.
    /// </summary>
    public class Model : INotifyPropertyChanged, IModel
    {
        private Document acadDoc;
        private CivilDocument civilDoc;
        private Database db;
        private Editor ed;

        /// <summary>
        /// Only the constructor fills this collection, so networks added to or erased from the
        /// drawing later are not reflected here.
        /// </summary>
        public ObservableCollection<Network> Networks { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reads every pipe network once, inside a single transaction that is committed before the
        /// constructor returns. Later methods reopen a network by its Id in their own transaction
        /// instead of using these objects directly.
        /// </summary>
        public Model()
        {
            civilDoc = Civil.ActiveDocument;
            acadDoc = AutoCadApp.DocumentManager.MdiActiveDocument;
            db = AutoCadApp.DocumentManager.MdiActiveDocument.Database;
            ed = AutoCadApp.DocumentManager.MdiActiveDocument.Editor;
            Networks = new ObservableCollection<Network>();
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                foreach (NetworkId netId in civilDoc.GetPipeNetworkIds())
                {
                    Network network = trans.GetObject(netId, OpenMode.ForRead) as Network;
                    Networks.Add(network);
                }
                trans.Commit();
            }
            // Subscribes OnDocumentClosing to the close of the captured document, not to whichever
            // document is active at the time.
            acadDoc.BeginDocumentClose += OnDocumentClosing;
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when the argument is
        /// omitted, so a property setter can call this with no arguments.
        /// </summary>
        public void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void OnDocumentClosing(object sender, DocumentBeginCloseEventArgs e)
        {
        }

        /// <summary>
        /// Adds an empty group with a unique name to the network and returns that name. For
        /// example, if "New Group" and "New Group - (1)" already exist, the loop tries "(1)" and
        /// then "(2)", and the method returns "New Group - (2)".
        /// </summary>
        public string CreateNewGroup(Network network)
        {
            string result = "";
            // The document lock lets this method write to the database when it is called from
            // outside a command, such as from an editor window.
            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // The network is reopened for write because creating an extension dictionary
                    // needs a write-enabled owner.
                    network = trans.GetObject(network.Id, OpenMode.ForWrite) as Network;
                    ObjectId extDictId = network.ExtensionDictionary;
                    if (extDictId == ObjectId.Null)
                    {
                        network.CreateExtensionDictionary();
                        extDictId = network.ExtensionDictionary;
                    }
                    DBDictionary extDict = trans.GetObject(extDictId, OpenMode.ForWrite) as DBDictionary;
                    // The GROUPS sub-dictionary is created on first use. AddNewlyCreatedDBObject
                    // registers the new dictionary with the transaction so that it is committed or
                    // rolled back along with everything else.
                    if (!extDict.Contains("GROUPS"))
                    {
                        DBDictionary groupsDict = new DBDictionary();
                        extDict.SetAt("GROUPS", groupsDict);
                        trans.AddNewlyCreatedDBObject(groupsDict, true);
                    }
                    DBDictionary groups = trans.GetObject(extDict.GetAt("GROUPS"), OpenMode.ForWrite) as DBDictionary;

                    result = "New Group";
                    int i = 1;
                    while (groups.Contains(result))
                    {
                        result = "New Group - (" + i + ")";
                        i++;
                    }
                    Xrecord xrec = new Xrecord();
                    // An empty ResultBuffer gives the group no members. GetGroupObjects returns an
                    // empty collection for it.
                    xrec.Data = new ResultBuffer();
                    groups.SetAt(result, xrec);
                    trans.AddNewlyCreatedDBObject(xrec, true);
                    trans.Commit();
                }
            }
            return result;
        }

        /// <summary>
        /// Rewrites a group in one call. The entry named lastGroupName is removed, then a fresh
        /// Xrecord of member handles is stored under newGroupName, so the same call handles both a
        /// rename and a change of members.
        /// </summary>
        public void SaveGroup(Network network, string lastGroupName, string newGroupName, DBObjectCollection objs)
        {
            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    network = trans.GetObject(network.Id, OpenMode.ForWrite) as Network;
                    ObjectId extDictId = network.ExtensionDictionary;
                    if (extDictId == ObjectId.Null)
                    {
                        network.CreateExtensionDictionary();
                        extDictId = network.ExtensionDictionary;
                    }
                    DBDictionary extDict = trans.GetObject(extDictId, OpenMode.ForWrite) as DBDictionary;
                    // The extension dictionary and GROUPS sub-dictionary are created here just as
                    // in CreateNewGroup, so saving works even for a network that has never had a
                    // group.
                    if (!extDict.Contains("GROUPS"))
                    {
                        DBDictionary groupsDict = new DBDictionary();
                        extDict.SetAt("GROUPS", groupsDict);
                        trans.AddNewlyCreatedDBObject(groupsDict, true);
                    }
                    DBDictionary groups = trans.GetObject(extDict.GetAt("GROUPS"), OpenMode.ForWrite) as DBDictionary;

                    // A missing lastGroupName is not an error; the new group is simply added.
                    if (groups.Contains(lastGroupName))
                        groups.Remove(lastGroupName);
                    Xrecord xrec = new Xrecord();
                    ResultBuffer buff = new ResultBuffer();
                    // A null collection saves the group with no members.
                    if (objs != null)
                    {
                        foreach (DBObject dbObj in objs)
                        {
                            // Only objects with a valid database id are stored, so objects that
                            // were never added to the drawing are left out of the group.
                            if (dbObj.ObjectId.IsValid)
                            {
                                // Members are stored as DXF 1005 handles rather than ObjectIds,
                                // because handles persist when the drawing is saved and reopened,
                                // while ObjectIds are assigned anew each session.
                                buff.Add(new TypedValue((int)DxfCode.ExtendedDataHandle, dbObj.Handle));
                            }
                        }
                    }
                    xrec.Data = buff;
                    // If newGroupName names a different existing group, SetAt replaces that entry
                    // with this Xrecord.
                    groups.SetAt(newGroupName, xrec);
                    trans.AddNewlyCreatedDBObject(xrec, true);
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Removes one group entry. If the network has no extension dictionary, no GROUPS entry, or
        /// no group of that name, the method commits without making any change.
        /// </summary>
        public void RemoveGroup(Network network, string groupName)
        {
            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    network = trans.GetObject(network.Id, OpenMode.ForRead) as Network;
                    ObjectId extDictId = network.ExtensionDictionary;
                    if (extDictId != ObjectId.Null)
                    {
                        DBDictionary extDict = trans.GetObject(extDictId, OpenMode.ForRead) as DBDictionary;
                        if (extDict.Contains("GROUPS"))
                        {
                            // Only the GROUPS dictionary needs write access, because removing an
                            // entry changes only that dictionary.
                            DBDictionary groups = trans.GetObject(extDict.GetAt("GROUPS"), OpenMode.ForWrite) as DBDictionary;
                            if (groups.Contains(groupName))
                                groups.Remove(groupName);
                        }
                    }
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Returns group names in the dictionary's enumeration order, or an empty array when the
        /// network has no groups. It only reads, so it takes no document lock.
        /// </summary>
        public string[] GetGroupNames(Network network)
        {
            List<string> groupNames = new List<string>();
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                network = trans.GetObject(network.Id, OpenMode.ForRead) as Network;
                ObjectId extDictId = network.ExtensionDictionary;
                if (extDictId != ObjectId.Null)
                {
                    DBDictionary extDict = trans.GetObject(extDictId, OpenMode.ForRead) as DBDictionary;
                    if (extDict.Contains("GROUPS"))
                    {
                        ObjectId groupsId = extDict.GetAt("GROUPS");
                        DBDictionary groups = trans.GetObject(groupsId, OpenMode.ForRead) as DBDictionary;
                        foreach (DBDictionaryEntry entry in groups)
                        {
                            groupNames.Add(entry.Key);
                        }
                    }
                }
                trans.Commit();
            }
            return groupNames.ToArray();
        }

        /// <summary>
        /// Resolves the stored handles of a group back to database objects. It returns an empty
        /// collection when the group, the GROUPS dictionary or the extension dictionary is missing,
        /// or when the group's data is null.
        /// </summary>
        public DBObjectCollection GetGroupObjects(Network network, string groupName)
        {
            DBObjectCollection result = new DBObjectCollection();

            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // ObjectId and Id return the same id here; the network is reopened so that its
                    // extension dictionary is read within this transaction.
                    network = trans.GetObject(network.ObjectId, OpenMode.ForRead) as Network;
                    ObjectId extDictId = network.ExtensionDictionary;
                    if (extDictId != ObjectId.Null)
                    {
                        DBDictionary extDict = trans.GetObject(extDictId, OpenMode.ForRead) as DBDictionary;
                        if (extDict.Contains("GROUPS"))
                        {
                            ObjectId groupsId = extDict.GetAt("GROUPS");
                            DBDictionary groups = trans.GetObject(groupsId, OpenMode.ForRead) as DBDictionary;
                            if (groups.Contains(groupName))
                            {
                                ObjectId groupId = groups.GetAt(groupName);
                                Xrecord xrecord = trans.GetObject(groupId, OpenMode.ForRead) as Xrecord;
                                if (xrecord.Data != null)
                                {
                                    ResultBufferEnumerator enumerator = xrecord.Data.GetEnumerator();
                                    while (enumerator.MoveNext())
                                    {
                                        TypedValue value = enumerator.Current;
                                        // Values other than handles are skipped, so the group data
                                        // may contain other typed values without breaking this
                                        // loop.
                                        if (value.TypeCode != (int)DxfCode.ExtendedDataHandle)
                                            continue;
                                        // The handle arrives as its string form, which MiscUtil
                                        // converts back to a Handle.
                                        Handle handle = MiscUtil.ConvertStringToHandle(value.Value as string);
                                        // A member deleted from the drawing is skipped: its Id
                                        // is erased, or its handle unknown once the drawing was
                                        // saved.
                                        ObjectId objId;
                                        if (!db.TryGetObjectId(handle, out objId) || objId.IsErased)
                                            continue;
                                        DBObject obj = trans.GetObject(objId, OpenMode.ForRead);
                                        result.Add(obj);
                                    }
                                }
                            }
                        }
                    }
                    trans.Commit();
                }
            }

            return result;
        }

        /// <summary>
        /// Applies a batch of property edits in one transaction, so they are all committed
        /// together. An exception partway through disposes the transaction uncommitted, which
        /// undoes every earlier edit in the batch.
        /// </summary>
        public void UpdateProperties(PropertyUpdateRequestInfo[] requests)
        {
            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    ProgressMeter progress = new ProgressMeter();
                    progress.Start("Updating...");
                    // The limit counts every request, but the meter advances only for requests
                    // that reach the end of the loop. For example, with 10 requests of which 2
                    // have a null Part, the meter stops at 8 of 10.
                    progress.SetLimit(requests.Length);
                    foreach (PropertyUpdateRequestInfo request in requests)
                    {
                        if (request.Part == null)
                            continue;

                        // Requests are resolved by Id in this transaction, because the caller's
                        // Part object may be read-only or come from a closed transaction.
                        Part mutablePart = trans.GetObject(request.Part.Id, OpenMode.ForWrite) as Part;
                        if (mutablePart == null)
                            continue;

                        // The first switch handles properties shared by pipes and structures. A
                        // value of the wrong type is skipped without an error, and the part keeps
                        // its old value.
                        switch (request.Property)
                        {
                            case PartProperty.Name:
                                if (request.Value is string)
                                    mutablePart.Name = (string)request.Value;
                                break;
                            case PartProperty.Description:
                                if (request.Value is string)
                                    mutablePart.Description = (string)request.Value;
                                break;
                            case PartProperty.Surface:
                                // SetSurface, SetAlignment and SetStyle each start a nested
                                // transaction. The part is already write-enabled here, so
                                // SetSurface and SetAlignment do not reopen it.
                                if (request.Value is string)
                                    SetSurface(mutablePart, (string)request.Value);
                                break;
                            case PartProperty.Alignment:
                                if (request.Value is string)
                                    SetAlignment(mutablePart, (string)request.Value);
                                break;
                            case PartProperty.Style:
                                if (request.Value is string)
                                    SetStyle(mutablePart, (string)request.Value);
                                break;
                        }

                        // The second switch handles type-specific properties. It tests the
                        // caller's object for its type, then opens the part again in this
                        // transaction, which returns the same write-enabled part.
                        if (request.Part is Pipe)
                        {
                            Pipe pipe = trans.GetObject(request.Part.Id, OpenMode.ForWrite) as Pipe;
                            switch (request.Property)
                            {
                                case PartProperty.StartPoint:
                                    if (request.Value is Point3d)
                                        pipe.StartPoint = (Point3d)request.Value;
                                    break;
                                case PartProperty.EndPoint:
                                    if (request.Value is Point3d)
                                        pipe.EndPoint = (Point3d)request.Value;
                                    break;
                                case PartProperty.StartMh:
                                    // StartMh and EndMh rename the structure connected at that end
                                    // of the pipe, not the pipe itself. A pipe with no structure
                                    // at that end is left unchanged.
                                    if (request.Value is string && pipe.StartStructureId != ObjectId.Null)
                                        (OpenObject(pipe.StartStructureId, OpenMode.ForWrite) as Structure).Name = request.Value as string;
                                    break;
                                case PartProperty.EndMh:
                                    if (request.Value is string && pipe.EndStructureId != ObjectId.Null)
                                        (OpenObject(pipe.EndStructureId, OpenMode.ForWrite) as Structure).Name = request.Value as string;
                                    break;
                                case PartProperty.Size:
                                    // The size must arrive as a boxed double and is rounded to an
                                    // int by Convert.ToInt32 before PipeTools is called. For
                                    // example, 3.7 becomes 4, and 2.5 rounds to even, giving 2.
                                    if (request.Value is double)
                                        PipeTools.SwapPipeSize(db, pipe, Convert.ToInt32(request.Value), false);
                                    break;
                            }
                        }
                        else if (request.Part is Structure)
                        {
                            Structure struc = trans.GetObject(request.Part.Id, OpenMode.ForWrite) as Structure;
                            switch (request.Property)
                            {
                                case PartProperty.Rim:
                                    if (request.Value is double)
                                        struc.RimElevation = (double)request.Value;
                                    break;
                                case PartProperty.SumpDepth:
                                    if (request.Value is double)
                                        struc.SumpDepth = (double)request.Value;
                                    break;
                                // Depth is written to RimToSumpHeight, the distance from rim to
                                // sump.
                                case PartProperty.Depth:
                                    if (request.Value is double)
                                        struc.RimToSumpHeight = (double)request.Value;
                                    break;
                            }
                        }
                        progress.MeterProgress();
                    }
                    progress.Stop();
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Points the part at the first alignment whose name matches exactly, with case counted. If
        /// no name matches, RefAlignmentId is left unchanged.
        /// </summary>
        public void SetAlignment(Part part, string alignmentName)
        {
            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // A part that is already write-enabled, as when UpdateProperties calls this
                    // method, is used as it is; otherwise it is reopened for write in this
                    // transaction.
                    if (!part.IsWriteEnabled)
                        part = trans.GetObject(part.Id, OpenMode.ForWrite) as Part;
                    foreach (AlignmentId alId in civilDoc.GetAlignmentIds())
                    {
                        Alignment al = trans.GetObject(alId, OpenMode.ForRead) as Alignment;
                        if (al.Name.Equals(alignmentName))
                        {
                            part.RefAlignmentId = al.Id;
                            break;
                        }
                    }
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Works like SetAlignment but over the drawing's surfaces. The first exact, case-sensitive
        /// name match sets RefSurfaceId, and no match leaves it unchanged.
        /// </summary>
        public void SetSurface(Part part, string surfaceName)
        {
            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    if (!part.IsWriteEnabled)
                        part = trans.GetObject(part.Id, OpenMode.ForWrite) as Part;
                    foreach (SurfaceId surfId in civilDoc.GetSurfaceIds())
                    {
                        Surface surf = trans.GetObject(surfId, OpenMode.ForRead) as Surface;
                        if (surf.Name.Equals(surfaceName))
                        {
                            part.RefSurfaceId = surf.Id;
                            break;
                        }
                    }
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Looks up the style by exact name in the pipe or structure style collection, depending on
        /// the part's type. Any other part type commits and returns with nothing changed, as does a
        /// name that matches no style.
        /// </summary>
        public void SetStyle(Part part, string styleName)
        {
            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    part = trans.GetObject(part.Id, OpenMode.ForWrite) as Part;
                    StyleCollectionBase styles;
                    if (part is Pipe)
                        styles = civilDoc.Styles.PipeStyles;
                    else if (part is Structure)
                        styles = civilDoc.Styles.StructureStyles;
                    else
                    {
                        trans.Commit();
                        return;
                    }

                    StyleBase style = null;
                    foreach (ObjectId id in styles)
                    {
                        style = trans.GetObject(id, OpenMode.ForWrite) as StyleBase;
                        // Entries that do not open as a StyleBase are skipped instead of stopping
                        // the search.
                        if (style != null && style.Name.Equals(styleName))
                        {
                            part.StyleId = style.Id;
                            break;
                        }
                    }
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Prompts for a profile view and adds each Part in the collection to it. If the prompt
        /// ends in any status other than OK, nothing is changed.
        /// </summary>
        public void DrawPartsOnProfileView(DBObjectCollection objs)
        {
            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    PromptEntityResult res = MiscUtil.SelectProfileView(ed, "\nSelect profile view");
                    if (res.Status == PromptStatus.OK)
                    {
                        foreach (DBObject dbObj in objs)
                        {
                            // Objects that are not Parts are skipped, so a mixed collection such
                            // as a run from SelectObjects can be passed directly.
                            if (!(dbObj is Part))
                                continue;
                            Part part = trans.GetObject(dbObj.Id, OpenMode.ForWrite) as Part;
                            // Checking the views that already display the part keeps it from being
                            // added twice to the same profile view.
                            if (!part.GetProfileViewsDisplayingMe().Contains(res.ObjectId))
                                part.AddToProfileView(res.ObjectId);
                        }
                    }
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Reports whether any pipe or structure in the network already has this exact,
        /// case-sensitive name. Any other partType throws. The loop scans every part even after a
        /// match, but the result does not change.
        /// </summary>
        public bool NameExists(string name, Type partType, Network network)
        {
            bool bExists = false;
            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    network = trans.GetObject(network.Id, OpenMode.ForRead) as Network;
                    ObjectIdCollection ids = null;
                    if (partType == typeof(Pipe))
                        ids = network.GetPipeIds();
                    else if (partType == typeof(Structure))
                        ids = network.GetStructureIds();
                    else
                        throw new SystemException("Part is not pipe or structure");
                    foreach (ObjectId id in ids)
                    {
                        Part part = trans.GetObject(id, OpenMode.ForRead) as Part;
                        if (name.Equals(part.Name))
                            bExists = true;
                    }
                    trans.Commit();
                }
            }
            return bExists;
        }

        /// <summary>
        /// Lets the user pick pipes one at a time to build an ordered run of pipes and their
        /// structures, continuing until a prompt returns a status other than OK. A non-null
        /// existingObjs is extended in place and returned as the same instance.
        /// </summary>
        public DBObjectCollection SelectObjects(Network network, DBObjectCollection existingObjs)
        {
            DBObjectCollection result;
            if (existingObjs != null)
                result = existingObjs;
            else
                result = new DBObjectCollection();

            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // Each branch that rejects a pick shows a message and prompts again before
                    // continue, because the loop condition tests the status of the latest prompt.
                    PromptEntityResult per = MiscUtil.SelectPipe(ed, "\nSelect pipe");
                    while (per.Status == PromptStatus.OK)
                    {
                        Pipe pipe = trans.GetObject(per.ObjectId, OpenMode.ForRead) as Pipe;
                        // Network membership is checked by comparing names, not ids.
                        if (pipe.NetworkName == network.Name)
                        {
                            bool bInsert = true;
                            // While the run has no pipe, the first pick is accepted without any
                            // connection or flow check and appended.
                            if (result.Count != 0 && GetTerminatingPipes(result)[0] != null)
                            {
                                if (result.Contains(pipe))
                                {
                                    ed.WriteMessage("\nPipe is already in this run!");
                                    per = MiscUtil.SelectPipe(ed, "\nSelect pipe");
                                    continue;
                                }
                                Pipe[] pipes = GetTerminatingPipes(result);
                                Structure[] strucs = GetTerminatingStructures(result);
                                // The run is extended only at an end that resolves to a pipe and a
                                // structure; the end structures are the structures at the free
                                // ends of the first and last pipes in the collection.
                                if (pipes.Length != 2 || strucs.Length != 2)
                                    continue;

                                // The checks run in a fixed order. A pipe touching the front end
                                // structure (index 0) is prepended, by setting bInsert to false,
                                // and one touching the back end (index 1) is appended; the pipe's
                                // end structure is tested before its start structure.
                                bool ok;
                                if (strucs[0] != null && pipe.EndStructureId == strucs[0].Id)
                                {
                                    // The flow check compares the picked pipe with the run's
                                    // terminating pipe at the same structure, so the new pipe must
                                    // continue the flow through that structure rather than oppose
                                    // it.
                                    ok = IsPipeFlowSame(pipe, pipes[0], strucs[0]);
                                    bInsert = false;
                                }
                                else if (strucs[1] != null && pipe.EndStructureId == strucs[1].Id)
                                {
                                    ok = IsPipeFlowSame(pipe, pipes[1], strucs[1]);
                                }
                                else if (strucs[0] != null && pipe.StartStructureId == strucs[0].Id)
                                {
                                    ok = IsPipeFlowSame(pipe, pipes[0], strucs[0]);
                                    bInsert = false;
                                }
                                else if (strucs[1] != null && pipe.StartStructureId == strucs[1].Id)
                                {
                                    ok = IsPipeFlowSame(pipe, pipes[1], strucs[1]);
                                }
                                else
                                {
                                    ed.WriteMessage("\nPipe is not connected to current run!");
                                    per = MiscUtil.SelectPipe(ed, "\nSelect pipe");
                                    continue;
                                }
                                if (!ok)
                                {
                                    ed.WriteMessage("\nPipe goes against the flow of this run!");
                                    per = MiscUtil.SelectPipe(ed, "\nSelect pipe");
                                    continue;
                                }
                            }
                            // Both structures of the picked pipe are opened when they exist, so
                            // the run also gains any structure it does not yet hold.
                            Structure struc1 = null;
                            Structure struc2 = null;
                            if (pipe.StartStructureId != ObjectId.Null)
                            {
                                struc1 = trans.GetObject(pipe.StartStructureId, OpenMode.ForRead) as Structure;
                            }
                            if (pipe.EndStructureId != ObjectId.Null)
                            {
                                struc2 = trans.GetObject(pipe.EndStructureId, OpenMode.ForRead) as Structure;
                            }
                            if (bInsert)
                            {
                                result.Add(pipe);
                                // Structures are placed upstream first: for StartToEnd the start
                                // structure comes before the end structure, and for any other flow
                                // direction the order is reversed. A structure already in the run
                                // is not added again.
                                if (pipe.FlowDirection == FlowDirectionType.StartToEnd)
                                {
                                    if (struc1 != null && !result.Contains(struc1))
                                        result.Add(struc1);
                                    if (struc2 != null && !result.Contains(struc2))
                                        result.Add(struc2);
                                }
                                else
                                {
                                    if (struc2 != null && !result.Contains(struc2))
                                        result.Add(struc2);
                                    if (struc1 != null && !result.Contains(struc1))
                                        result.Add(struc1);
                                }
                            }
                            else
                            {
                                // A prepended pipe goes to index 0 and its new structures to
                                // indexes 1 and 2. For example, run [P1, S1, S2] plus P0 flowing
                                // S0 to S1 becomes [P0, P1, S1, S2], then [P0, S0, P1, S1, S2],
                                // while S1 is not added again.
                                result.Insert(0, pipe);
                                if (pipe.FlowDirection == FlowDirectionType.StartToEnd)
                                {
                                    if (struc1 != null && !result.Contains(struc1))
                                        result.Insert(1, struc1);
                                    if (struc2 != null && !result.Contains(struc2))
                                        result.Insert(2, struc2);
                                }
                                else
                                {
                                    if (struc2 != null && !result.Contains(struc2))
                                        result.Insert(1, struc2);
                                    if (struc1 != null && !result.Contains(struc1))
                                        result.Insert(2, struc1);
                                }
                            }
                        }
                        else
                            ed.WriteMessage("\nPart is not in same network!");
                        per = MiscUtil.SelectPipe(ed, "\nSelect pipe");
                    }
                    trans.Commit();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first and last pipe in the collection, which are the same pipe when there is
        /// only one. Either entry is null if the collection holds no pipe, and the method returns
        /// null for a null or empty collection.
        /// </summary>
        private Pipe[] GetTerminatingPipes(DBObjectCollection objs)
        {
            if (objs != null && objs.Count > 0)
            {
                Pipe[] arrayPipes = new Pipe[2] { null, null };
                for (int i = 0; i < objs.Count; i++)
                {
                    if (objs[i] is Pipe)
                    {
                        arrayPipes[0] = (Pipe)objs[i];
                        break;
                    }
                }
                for (int i2 = objs.Count - 1; i2 >= 0; i2--)
                {
                    if (objs[i2] is Pipe)
                    {
                        arrayPipes[1] = objs[i2] as Pipe;
                        break;
                    }
                }
                return arrayPipes;
            }
            return null;
        }

        /// <summary>
        /// Finds the structures at the two free ends of the run. With one pipe, they are its start
        /// and end structures in flow order. Otherwise the structure of an end pipe that it does
        /// not share with its neighbouring pipe is the free end.
        /// </summary>
        private Structure[] GetTerminatingStructures(DBObjectCollection objs)
        {
            if (objs != null && objs.Count > 0)
            {
                Structure[] arrayStruc = new Structure[2] { null, null };
                // This transaction only reads and takes no document lock. The returned structures
                // are used for Id comparisons and connection queries.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    Pipe pipeWithOneStr = null;
                    Pipe pipeWithTwoStr = null;
                    for (int i = 0; i < objs.Count; i++)
                    {
                        if (objs[i] is Pipe)
                        {
                            if (pipeWithOneStr == null)
                                pipeWithOneStr = objs[i] as Pipe;
                            else
                            {
                                pipeWithTwoStr = objs[i] as Pipe;
                                break;
                            }
                        }
                    }
                    // With a single pipe, index 0 holds the upstream structure and index 1 the
                    // downstream one, following the same flow rule SelectObjects uses when it adds
                    // structures.
                    if (pipeWithTwoStr == null)
                    {
                        if (pipeWithOneStr.FlowDirection == FlowDirectionType.StartToEnd)
                        {
                            arrayStruc[0] = pipeWithOneStr.StartStructureId.IsNull ? null : trans.GetObject(pipeWithOneStr.StartStructureId, OpenMode.ForRead) as Structure;
                            arrayStruc[1] = pipeWithOneStr.EndStructureId.IsNull ? null : trans.GetObject(pipeWithOneStr.EndStructureId, OpenMode.ForRead) as Structure;
                        }
                        else
                        {
                            arrayStruc[0] = pipeWithOneStr.EndStructureId.IsNull ? null : trans.GetObject(pipeWithOneStr.EndStructureId, OpenMode.ForRead) as Structure;
                            arrayStruc[1] = pipeWithOneStr.StartStructureId.IsNull ? null : trans.GetObject(pipeWithOneStr.StartStructureId, OpenMode.ForRead) as Structure;
                        }
                        trans.Commit();
                        return arrayStruc;
                    }
                    // Example: run P1 (S1 to S2), P2 (S2 to S3). P1's start S1 matches neither of
                    // P2's structures, but P1's end S2 is P2's start, so index 0 becomes P1's
                    // start, S1. If the two pipes share no structure, index 0 stays null.
                    if (pipeWithOneStr.StartStructureId == pipeWithTwoStr.StartStructureId || pipeWithOneStr.StartStructureId == pipeWithTwoStr.EndStructureId)
                        arrayStruc[0] = pipeWithOneStr.EndStructureId.IsNull ? null : trans.GetObject(pipeWithOneStr.EndStructureId, OpenMode.ForRead) as Structure;
                    else if (pipeWithOneStr.EndStructureId == pipeWithTwoStr.StartStructureId || pipeWithOneStr.EndStructureId == pipeWithTwoStr.EndStructureId)
                        arrayStruc[0] = pipeWithOneStr.StartStructureId.IsNull ? null : trans.GetObject(pipeWithOneStr.StartStructureId, OpenMode.ForRead) as Structure;

                    Pipe pipeOneStr2 = null;
                    Pipe pipeTwoStr2 = null;
                    // The same test runs from the back of the collection. In the example, P2's
                    // start S2 is P1's end, so index 1 becomes P2's end, S3.
                    for (int i2 = objs.Count - 1; i2 >= 0; i2--)
                    {
                        if (objs[i2] is Pipe)
                        {
                            if (pipeOneStr2 == null)
                                pipeOneStr2 = objs[i2] as Pipe;
                            else
                            {
                                pipeTwoStr2 = objs[i2] as Pipe;
                                break;
                            }
                        }
                    }
                    if (pipeOneStr2.StartStructureId == pipeTwoStr2.StartStructureId || pipeOneStr2.StartStructureId == pipeTwoStr2.EndStructureId)
                        arrayStruc[1] = pipeOneStr2.EndStructureId.IsNull ? null : trans.GetObject(pipeOneStr2.EndStructureId, OpenMode.ForRead) as Structure;
                    else if (pipeOneStr2.EndStructureId == pipeTwoStr2.StartStructureId || pipeOneStr2.EndStructureId == pipeTwoStr2.EndStructureId)
                        arrayStruc[1] = pipeOneStr2.StartStructureId.IsNull ? null : trans.GetObject(pipeOneStr2.StartStructureId, OpenMode.ForRead) as Structure;

                    trans.Commit();
                }
                return arrayStruc;
            }
            return null;
        }

        /// <summary>
        /// Finds each pipe's position by name among the structure's connected pipes, and uses that
        /// position as the index for the in/out flow queries. It returns true only when one pipe
        /// flows into the structure and the other flows out, and false when either pipe is not
        /// connected to it.
        /// </summary>
        private bool IsPipeFlowSame(Pipe pipe1, Pipe pipe2, Structure structure)
        {
            int index1 = Array.IndexOf(structure.GetConnectedPipeNames(), pipe1.Name);
            int index2 = Array.IndexOf(structure.GetConnectedPipeNames(), pipe2.Name);
            if (index1 == -1 || index2 == -1)
                return false;
            if (structure.IsConnectedPipeFlowingIn(index1) && structure.IsConnectedPipeFlowingOut(index2) ||
                structure.IsConnectedPipeFlowingIn(index2) && structure.IsConnectedPipeFlowingOut(index1))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the names of all surfaces in the drawing in the order the Civil document lists
        /// them.
        /// </summary>
        public string[] GetSurfaceNames()
        {
            List<string> listNames = new List<string>();
            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    // AlignmentId is only an alias of ObjectId, so here it holds surface ids.
                    foreach (AlignmentId alId in civilDoc.GetSurfaceIds())
                    {
                        Surface surf = trans.GetObject(alId, OpenMode.ForRead) as Surface;
                        listNames.Add(surf.Name);
                    }
                    trans.Commit();
                }
            }
            return listNames.ToArray();
        }

        /// <summary>
        /// Returns the names of all alignments in the drawing in the order the Civil document lists
        /// them.
        /// </summary>
        public string[] GetAlignmentNames()
        {
            List<string> listNames = new List<string>();
            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (AlignmentId alId in civilDoc.GetAlignmentIds())
                    {
                        Alignment al = trans.GetObject(alId, OpenMode.ForRead) as Alignment;
                        listNames.Add(al.Name);
                    }
                    trans.Commit();
                }
            }
            return listNames.ToArray();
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
        /// Lists the style names for pipes or structures. Entries that do not open as a StyleBase
        /// are skipped, and any other component type throws.
        /// </summary>
        public string[] GetStyleNames(ComponentType type)
        {
            List<string> listNames = new List<string>();

            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    StyleCollectionBase styles = null;
                    if (type == ComponentType.Pipe)
                        styles = civilDoc.Styles.PipeStyles;
                    else if (type == ComponentType.Structure)
                        styles = civilDoc.Styles.StructureStyles;
                    else
                        throw new SystemException("Component type not pipe or structure");

                    foreach (ObjectId id in styles)
                    {
                        StyleBase style = trans.GetObject(id, OpenMode.ForRead) as StyleBase;
                        if (style != null)
                            listNames.Add(style.Name);
                    }
                    trans.Commit();
                }
            }

            return listNames.ToArray();
        }

        /// <summary>
        /// Opens one object in its own transaction, which is committed before the object is
        /// returned. A null id returns null without opening anything. UpdateProperties uses it to
        /// rename a pipe's end structures.
        /// </summary>
        public DBObject OpenObject(ObjectId id, OpenMode mode)
        {
            DBObject obj = null;
            using (acadDoc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    if (!id.IsNull)
                        obj = trans.GetObject(id, mode);
                    trans.Commit();
                }
            }
            return obj;
        }
    }
}
