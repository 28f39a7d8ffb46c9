/*
 * Lets the user choose pipes in three ways and then shifts the Z of each chosen pipe's ends by a
 * typed amount. Checking networks fills the pipe list. Checking saved groups checks the pipes
 * those groups hold. Picking on screen checks or adds the picked pipes and ticks their networks.
 * Pipes from these sources are matched by Name, not by object reference. Process moves every
 * checked pipe in one transaction, collects the structures at both ends, passes them to
 * Common.Functions.ResizeAllStr and closes the form. The `networks` list backs NetworkCB and is
 * indexed by check-event index, while `groupModelList` backs PipeGroupCB and is rebuilt whenever
 * the network checks change.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Common;
using CydeVio.Model;
using CydeVio.PipeDataManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace CydeVio.Forms
{
    public partial class GlobalInvertEdit : Form
    {
        /// <summary>
        /// Captured once when the form is constructed, so every transaction, lock and selection
        /// prompt below uses this document even if another drawing becomes active while the form is
        /// open.
        /// </summary>
        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        /// <summary>
        /// Bound as NetworkCB's DataSource, so its order matches the list's item order;
        /// NetworkBoxChanged relies on this when it indexes it with e.Index.
        /// </summary>
        private List<Network> networks = new List<Network>();
        /// <summary>
        /// Rebuilt in place by UpdateGroupNames and rebound to PipeGroupCB, one entry per network
        /// and group-name pair.
        /// </summary>
        private List<NetworkGroupModel> groupModelList = new List<NetworkGroupModel>();
        public GlobalInvertEdit()
        {
            InitializeComponent();

            // dispable Min, Max window button.
            this.MinimizeBox = false;
            this.MaximizeBox = false;
        }

        /// <summary>
        /// Clears the pipe list, binds the drawing's networks and wires the check, key and text
        /// handlers, which the designer does not wire.
        /// </summary>
        private void GlobalInvertEdit_Load(object sender, EventArgs e)
        {
            for (int i = 0; i < PipeListCB.Items.Count; i++)
            {
                PipeListCB.SetItemChecked(i, false);
            }

            PipeListCB.Items.Clear();

            networks = Common.Functions.GetNetworkList();

            // With no networks the list stays unbound and empty, so the user can still fill the
            // pipe list only by picking on screen.
            if (networks.Count != 0)
            {
                this.NetworkCB.DataSource = networks;
                this.NetworkCB.DisplayMember = "Name";
            }

            // Set before any DataSource exists, so group entries show their groupName once
            // UpdateGroupNames binds the list.
            this.PipeGroupCB.DisplayMember = "groupName";

            PipeGroupCB.ItemCheck += PipeGroupTB_ItemCheck;
            NetworkCB.ItemCheck += NetworkBoxChanged;
            // Initialize the TextBox with zero value
            InvertAdjTB.Text = "0";
            InvertAdjTB.KeyPress += AdjustTB_KeyPress;
            InvertAdjTB.TextChanged += AdjustTB_TextChanged;

            SelectAllCB.CheckedChanged += AllPipesCB_CheckedChanged;
        }

        /// <summary>
        /// Applies the box's state to the items present right now; items added later by a rebuild
        /// or a pick are not affected.
        /// </summary>
        private void AllPipesCB_CheckedChanged(object sender, EventArgs e)
        {
            bool isChecked = SelectAllCB.Checked;

            for (int i = 0; i < PipeListCB.Items.Count; i++)
            {
                PipeListCB.SetItemChecked(i, isChecked);
            }
        }

        //  Method to restrict the adjustment input to numeric characters.
        private void AdjustTB_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Allow control characters like Backspace
            if (char.IsControl(e.KeyChar))
            {
                return;
            }

            // Allow digits, one '.' decimal point, and '-' symbol
            if (char.IsDigit(e.KeyChar) || e.KeyChar == '.' || e.KeyChar == '-')
            {
                // If the key is a decimal point and there is already one in the text, ignore the key
                if (e.KeyChar == '.' && InvertAdjTB.Text.Contains("."))
                {
                    e.Handled = true;
                }
                // If the key is a minus sign and it is not at the start of the text, ignore the key
                if (e.KeyChar == '-' && InvertAdjTB.SelectionStart != 0)
                {
                    e.Handled = true;
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Text that does not parse, such as a lone "-" or ".", or empty text, is left as typed
        /// with only the caret moved to the end. AdjustingPipeList later reads such text as 0.
        /// </summary>
        private void AdjustTB_TextChanged(object sender, EventArgs e)
        {
            double result;
            if (!double.TryParse(InvertAdjTB.Text, out result))
            {
                InvertAdjTB.SelectionStart = InvertAdjTB.Text.Length;
            }
        }

        
        // What to do when the checkbox is clicked-----------------

        //  Method to automatically add and remove Pipes in the selection list.
        private void PipeGroupTB_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before the item's state changes, so the work is deferred until the
            // event finishes and CheckedItems already includes the new state.
            BeginInvoke(new Action(() =>
            {
                var checkedListBox = sender as CheckedListBox;

                if (checkedListBox == null)
                {
                    return;
                }

                // Names of pipes in every checked group, without repeats. Matching by Name lets
                // objects read by GetGroupObjects match list items that are different instances.
                List<string> estPipes = new List<string>();

                foreach (NetworkGroupModel groupName in PipeGroupCB.CheckedItems)
                {
                    if (groupName != null)
                    {
                        DBObjectCollection objs = GetGroupObjects(groupName.network, groupName.groupName);
                        foreach (DBObject obj in objs)
                        {
                            Pipe pipe = obj as Pipe;
                            if (pipe != null)
                            {
                                if (!estPipes.Contains(pipe.Name))
                                {
                                    estPipes.Add(pipe.Name);
                                }
                            }
                        }

                    }
                }

                #region adding pipe lists
                // The clicked group's pipes are added or removed again according to its new state.
                // On a check they are already in the union, so the add changes nothing.
                var selectedItem = (NetworkGroupModel)PipeGroupCB.Items[e.Index];
                DBObjectCollection newObjs = GetGroupObjects(selectedItem.network, selectedItem.groupName);
                if (e.NewValue == CheckState.Checked)
                {
                    foreach (DBObject obj in newObjs)
                    {
                        Pipe pipe = obj as Pipe;
                        if (pipe != null)
                        {
                            if (!estPipes.Contains(pipe.Name))
                            {
                                estPipes.Add(pipe.Name);
                            }
                        }
                    }
                }
                else
                {
                    foreach (DBObject obj in newObjs)
                    {
                        Pipe pipe = obj as Pipe;
                        if (pipe != null)
                        {
                            // The union holds only checked groups, so a name is dropped only while
                            // the clicked group is still counted in it; shared pipes stay.
                            if (estPipes.Contains(pipe.Name) && PipeGroupCB.CheckedItems.Contains(selectedItem))
                            {
                                estPipes.Remove(pipe.Name);
                            }
                        }
                    }
                }
                #endregion

                // All checks are cleared first, so afterwards the checked pipes equal the group
                // result exactly, and checks made by hand or by picking are dropped.
                for (int i = 0; i < PipeListCB.Items.Count; i++)
                {
                    PipeListCB.SetItemChecked(i, false);
                }

                for (int i = 0; i < PipeListCB.Items.Count; i++)
                {
                    // The cast assumes every item is a Pipe, which holds for items added by
                    // UpdatePipeCheckList and by picking.
                    var item = (Pipe)PipeListCB.Items[i];

                    if (estPipes.Contains(item.Name))
                    {
                        PipeListCB.SetItemChecked(i, true);
                    }
                }

            }));
        }


        /// <summary>
        /// Deferred like the group handler. It rebuilds the pipe list from the checked networks,
        /// restores earlier checks by pipe name and rebuilds the group list for the same networks.
        /// </summary>
        private void NetworkBoxChanged(object sender, ItemCheckEventArgs e)
        {
            BeginInvoke((Action)(() =>
           {

               List<Network> checkedNetworks = NetworkCB.CheckedItems.Cast<Network>().ToList();

               if (e.NewValue == CheckState.Checked)
               {
                   // The index is valid only because `networks` is the list's DataSource;
                   // CheckedItems already reflects the change when this runs, so this add or
                   // remove normally finds nothing to do.
                   Network netName = networks[e.Index];
                   if (!checkedNetworks.Contains(netName))
                   {
                       checkedNetworks.Add(netName);
                   }
               }

               else if (e.NewValue == CheckState.Unchecked)
               {
                   Network netName = networks[e.Index];
                   if (checkedNetworks.Contains(netName))
                   {
                       checkedNetworks.Remove(netName);
                   }
               }

               // Checked names are saved before the rebuild. Pipes of networks that stay checked
               // keep their check, while pipes of an unchecked network disappear with the rebuild.
               HashSet<string> currentPipesSelection = new HashSet<string>();
               for (int i = 0; i < PipeListCB.Items.Count; i++)
               {
                   if (PipeListCB.GetItemChecked(i))
                   {
                       currentPipesSelection.Add(((Pipe)PipeListCB.Items[i]).Name);
                   }
               }

               UpdatePipeCheckList(checkedNetworks);

               for (int i = 0; i < PipeListCB.Items.Count; i++)
               {
                   var item = PipeListCB.Items[i] as Pipe;
                   if (item != null && currentPipesSelection.Contains(item.Name))
                   {
                       PipeListCB.SetItemChecked(i, true);
                   }
               }

               UpdateGroupNames(checkedNetworks);
           }));
        }


        /// <summary>
        /// Replaces the whole pipe list with the pipes of the given networks, all unchecked. The
        /// HashSet drops repeats by the Pipe object's own equality.
        /// </summary>
        private void UpdatePipeCheckList(List<Network> checkedNetworks)
        {
            var uniquePipes = new HashSet<Pipe>();

            foreach (Network network in checkedNetworks)
            {
                var pipeList = Common.Functions.GetPipeList(network);
                foreach (Pipe pipe in pipeList)
                {
                    if (!uniquePipes.Contains(pipe))
                    {
                        uniquePipes.Add(pipe);
                    }
                }
            }

            PipeListCB.Items.Clear();
            foreach (Pipe pipe in uniquePipes)
            {
                PipeListCB.Items.Add(pipe, false);
            }
            PipeListCB.DisplayMember = "Name";
        }


        /// <summary>
        /// Group names are read per network, so two networks with the same group name give two
        /// entries, each carrying its own network for GetGroupObjects.
        /// </summary>
        private void UpdateGroupNames(List<Network> checkedNetworks)
        {
            groupModelList.Clear();

            if (checkedNetworks.Count != 0)
            {
                foreach (Network network in checkedNetworks)
                {
                    List<string> groupNames = Common.Functions.GetPipeGroupNames(network);
                    foreach (string groupName in groupNames)
                    {
                        groupModelList.Add(new NetworkGroupModel(network, groupName));
                    }
                }
            }

            // Setting null first makes the list re-read `groupModelList`, which is the same
            // instance each time and was changed in place.
            PipeGroupCB.DataSource = null;
            PipeGroupCB.DataSource = groupModelList;
            PipeGroupCB.DisplayMember = "groupName";
        }

        /// <summary>
        /// Reads a saved group as an Xrecord named groupName in the "GROUPS" subdictionary of the
        /// network's extension dictionary. Each handle entry is turned into an ObjectId and opened
        /// for read. It returns an empty collection when the extension dictionary, the
        /// subdictionary or the named record is absent.
        /// </summary>
        public DBObjectCollection GetGroupObjects(Network network, string groupName)
        {
            var dBObjectCollection = new DBObjectCollection();
            using (var lockDoc = doc.LockDocument())
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                // Reopens the network inside this transaction, so its extension dictionary is read
                // from the database rather than from the caller's object.
                network = transaction.GetObject(network.ObjectId, OpenMode.ForRead) as Network;
                ObjectId extensionDictionary = network.ExtensionDictionary;
                if (extensionDictionary != ObjectId.Null)
                {
                    DBDictionary extDict = transaction.GetObject(extensionDictionary, OpenMode.ForRead) as DBDictionary;
                    if (extDict.Contains("GROUPS"))
                    {
                        ObjectId groupSubdictionary = extDict.GetAt("GROUPS");
                        DBDictionary groupSubdict = transaction.GetObject(groupSubdictionary, OpenMode.ForRead) as DBDictionary;
                        if (groupSubdict.Contains(groupName))
                        {
                            ObjectId xRecordId = groupSubdict.GetAt(groupName);
                            Xrecord xRecord = transaction.GetObject(xRecordId, OpenMode.ForRead) as Xrecord;
                            if (xRecord.Data != null)
                            {
                                var enumerator = xRecord.Data.GetEnumerator();
                                while (enumerator.MoveNext())
                                {
                                    var typedValue = enumerator.Current;
                                    // Only entries with the extended-data handle code are treated
                                    // as members; any other typed values in the record are
                                    // skipped.
                                    if (typedValue.TypeCode != (int)DxfCode.ExtendedDataHandle)
                                        continue;
                                    var handle = MiscUtil.ConvertStringToHandle(typedValue.Value as string);
                                    // A member deleted from the drawing is skipped: its handle is
                                    // unknown or its id erased.
                                    ObjectId objId;
                                    if (!db.TryGetObjectId(handle, out objId) || objId.IsErased)
                                        continue;
                                    var obj = transaction.GetObject(objId, OpenMode.ForRead);
                                    dBObjectCollection.Add(obj);
                                }
                            }
                        }
                    }
                }
                // Nothing is modified, so committing only ends the read transaction before the
                // collected objects are returned.
                transaction.Commit();
            }
            return dBObjectCollection;
        }

                
        /// <summary>
        /// Pipes are moved and their transaction committed before the structures are resized. The
        /// order matters because ResizeAllStr gets structures whose pipes already sit at the new
        /// elevations.
        /// </summary>
        private void ProcessBtn_Click(object sender, EventArgs e)
        {
            // What to do when the process button is clicked-----------------
            List<Pipe> pipePicked = PipeListCB.CheckedItems.Cast<Pipe>().ToList();
            List<Structure> structureList = AdjustingPipeList(pipePicked);

            Common.Functions.ResizeAllStr(structureList);
            
            MessageBox.Show("Process is completed.");
            this.Close();
        }

        // Main Method To shift Pipe inverts and collect the connected Structures
        private List<Structure> AdjustingPipeList(List<Pipe> pipeList)
        {
            double adjustValue;
            // Text that fails to parse, such as "-" or ".", gives 0, so the pipes are opened but
            // not moved.
            adjustValue = double.TryParse(InvertAdjTB.Text, out double a) ? a : 0;

            List<Structure> strList = new List<Structure>();

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                try
                {
                    foreach (Pipe pipe in pipeList)
                    {
                        Pipe modifiablePipe = transaction.GetObject(pipe.ObjectId, OpenMode.ForWrite) as Pipe;
                        if (modifiablePipe != null)
                        {
                            // Each pipe adds its start and end structures, skipping ones already
                            // listed, so the list holds every structure touched by the selection.
                            var strA = modifiablePipe.StartStructureId.IsNull ? null : transaction.GetObject(modifiablePipe.StartStructureId, OpenMode.ForRead) as Structure;
                            var strB = modifiablePipe.EndStructureId.IsNull ? null : transaction.GetObject(modifiablePipe.EndStructureId, OpenMode.ForRead) as Structure;
                            if (strA != null && !strList.Contains(strA))
                            {
                                strList.Add(strA);
                            }
                            if (strB != null && !strList.Contains(strB))
                            {
                                strList.Add(strB);
                            }

                            // Both ends move by the same amount, so slope and plan position are
                            // kept. For example, Z of 100.00 and 98.00 with an adjustment of -0.25
                            // becomes 99.75 and 97.75.
                            double originalElevationStart = modifiablePipe.StartPoint.Z;
                            double originalElevationEnd = modifiablePipe.EndPoint.Z;
                            double newElevationStr = originalElevationStart + adjustValue;
                            double newElevationEnd = originalElevationEnd + adjustValue;
                            modifiablePipe.StartPoint = new Point3d(
                                    modifiablePipe.StartPoint.X,
                                    modifiablePipe.StartPoint.Y,
                                    newElevationStr);
                            modifiablePipe.EndPoint = new Point3d(
                                   modifiablePipe.EndPoint.X,
                                   modifiablePipe.EndPoint.Y,
                                   newElevationEnd);
                        }
                        else
                        {
                            MessageBox.Show("Pipe could not be found or opened for write.");
                        }
                    }

                    // All pipes are committed together. An AutoCAD exception aborts every change,
                    // yet the structures gathered so far are still returned, and Process still
                    // resizes them and reports completion.
                    transaction.Commit();
                }
                catch (Autodesk.AutoCAD.Runtime.Exception err)
                {
                    MessageBox.Show("\nError: " + err.Message);
                    transaction.Abort();
                }
            }
            return strList;
        }



        // What to do when the pick screen button is clicked-----------------
        private void PickOnScreenBtn_Click(object sender, EventArgs e)
        {
            // The form is hidden so the user can select in the drawing, and it is shown again at
            // the end on every path.
            Editor ed = doc.Editor;
            this.Hide();
            PromptSelectionOptions selectionOptions = new PromptSelectionOptions();
            selectionOptions.MessageForAdding = "\nSelect multiple pipes: ";

            // Limits the selection to entities whose DXF start name is AECC_PIPE, so only pipe
            // objects can be picked.
            TypedValue[] filterList = new TypedValue[]
            {
            new TypedValue((int)DxfCode.Start, "AECC_PIPE")
            };
            SelectionFilter filter = new SelectionFilter(filterList);
            PromptSelectionResult selectionResult = ed.GetSelection(selectionOptions, filter);

            if (selectionResult.Status == PromptStatus.OK)
            {
                using (Transaction transaction = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // List to hold selected pipes
                        List<Pipe> selectedPipes = new List<Pipe>();
                        // Distinct network names of the picked pipes, used afterwards to tick
                        // their networks.
                        List<string> networkNames = new List<string>();

                        // Iterate through selected entities and process them if they are pipes
                        foreach (SelectedObject telObject in selectionResult.Value)
                        {
                            if (telObject != null)
                            {
                                Pipe pipe = transaction.GetObject(telObject.ObjectId, OpenMode.ForRead) as Pipe;
                                if (pipe != null)
                                {
                                    selectedPipes.Add(pipe);
                                    
                                    if (!networkNames.Contains(pipe.NetworkName))
                                    {
                                        networkNames.Add(pipe.NetworkName);
                                    }
                                }
                            }
                        }

                        // Picked pipes are matched to list items by Name and checked. A pipe not
                        // yet listed is appended already checked, so picking works even when no
                        // network is checked.
                        foreach (Pipe singlePipe in selectedPipes)
                        {
                            bool found = false;
                            for (int i = 0; i < PipeListCB.Items.Count; i++)
                            {
                                var itemPipe = PipeListCB.Items[i] as Pipe;
                                if (itemPipe.Name == singlePipe.Name)
                                {
                                    found = true;
                                    PipeListCB.SetItemChecked(i, true);
                                    break;
                                }
                            }

                            if (!found)
                            {
                                PipeListCB.Items.Add(singlePipe, true);
                            }
                        }


                        // Ticking a network that was unchecked raises NetworkBoxChanged. Its
                        // deferred rebuild runs after this handler, captures the picked pipes'
                        // checks by name and restores them after the list is refilled from the
                        // networks.
                        foreach (string netName in networkNames)
                        {
                            for (int i = 0; i < NetworkCB.Items.Count; i++)
                            {
                                // Networks are matched by Name; a name with no matching item is
                                // skipped.
                                var netItem = NetworkCB.Items[i] as Network;
                                if (netItem.Name == netName)
                                {
                                    NetworkCB.SetItemChecked(i, true);
                                    break;
                                }
                            }
                        }
                        transaction.Commit();
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        MessageBox.Show("\nError: " + ex.Message);
                        transaction.Abort();
                    }
                }
            }
            else { MessageBox.Show("No valid pipes selected."); }
            // Shown again whether the selection succeeded, was cancelled or failed, so the dialog
            // is never left hidden.
            this.Show();
        }

    }
}
