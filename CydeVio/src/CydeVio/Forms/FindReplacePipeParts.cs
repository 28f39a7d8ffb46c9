/*
 * Runs a Windows Forms dialog that swaps the part family and size of pipes or structures in a
 * Civil 3D network. On load it fills the network and parts-list boxes. A chain of
 * SelectedIndexChanged handlers then keeps the lower boxes in step: a network change selects its
 * parts list, a parts-list or part-type change reloads both family boxes, and a family change
 * reloads its size box. The shared domainType field decides which families are loaded and which
 * branch processing takes. Picking a part hides the form and fills the find boxes from the
 * drawing, while processing swaps matching parts in one transaction and writes a grid row for
 * each.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace CydeVio.Forms
{
    public partial class FindReplacePipeParts : Form
    {
        /// <summary>
        /// Captured once when the form is built, so they refer to the document that was active
        /// then; ProcessBtn_Click starts its transaction on this db.
        /// </summary>
        private Document doc = Application.DocumentManager.MdiActiveDocument;
        private Database db = Application.DocumentManager.MdiActiveDocument.Database;
        private CivilDocument civilDoc = CivilApplication.ActiveDocument;


        /// <summary>
        /// Filled on load and searched by name in the change handlers, so a combo box's text is
        /// turned back into its Network object by matching Name.
        /// </summary>
        List<Network> networks = new List<Network>();
        List<PartsList> ptLists = new List<PartsList>();

        /// <summary>
        /// Family lists for the find and replace boxes are loaded separately from the same parts
        /// list and domain, so each box has its own binding source and selecting in one does not
        /// move the other.
        /// </summary>
        List<PartFamily> findPfList = new List<PartFamily>();
        List<PartFamily> replacePfList = new List<PartFamily>();

        /// <summary>
        /// Size lists are rebuilt whenever their family box changes and are bound as the size
        /// boxes' data sources.
        /// </summary>
        List<PartSize> findPSizeList = new List<PartSize>();
        List<PartSize> replacePSizeList = new List<PartSize>();

        /// <summary>
        /// Set to Pipe on load and changed by the part-type handlers; it chooses which families
        /// GetPartFamilies returns and which loop ProcessBtn_Click runs.
        /// </summary>
        DomainType domainType;

        public FindReplacePipeParts()
        {
            InitializeComponent();
            MinimizeBox = false;
            MaximizeBox = false;
            // Anchoring on all four sides makes the report grid stretch with the form when it is
            // resized.
            ReportGrid.Anchor = AnchorStyles.Right | AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom;

        }

        private void FindReplacePipeParts_Load(object sender, EventArgs e)
        {
            // With the designer's 520-pixel client width this gives (int)(520 * 0.92) = 478
            // pixels.
            ReportGrid.Width = (int)(ClientSize.Width * 0.92);
            
            // The handlers are attached before any list is bound, so binding data further down can
            // already run them and fill the dependent boxes.
            NetworkCB.SelectedIndexChanged             += NetworkBoxChanged;
            PartlistCB.SelectedIndexChanged            += PartBoxChanged;
            FindFamilyCB.SelectedIndexChanged          += FindFamilyBoxChanged;
            ReplaceFamilyCB.SelectedIndexChanged       += ReplaceFamilyBoxChanged;


            // Setting Checked here happens before the radio handlers are attached below, so it
            // does not trigger a second family reload.
            PipeRB.Checked = true;
            domainType = DomainType.Pipe;
            ptLists = Common.Functions.GetPartLists();
            networks = Common.Functions.GetNetworkList();
            // With no networks the boxes stay unbound and every later lookup has nothing to match.
            if (networks.Count != 0)
            {
                NetworkCB.DataSource    = networks;
                NetworkCB.DisplayMember = "Name";
                NetworkCB.SelectedText  = networks.FirstOrDefault().Name;
                NetworkCB.Text          = networks.FirstOrDefault().Name;

                PartlistCB.DataSource   = ptLists;
                PartlistCB.DisplayMember = "Name";
                foreach (var list in ptLists)
                {
                    // Selects the parts list whose name equals the first network's PartsListName,
                    // compared case-sensitively; if none matches, the family boxes stay unfilled.
                    if (list.Name == networks.FirstOrDefault().PartsListName)
                    {
                        PartlistCB.SelectedItem = list;
                        PartlistCB.Text         = list.Name;

                        findPfList              = Common.Functions.GetPartFamilies(list, domainType);
                        FindFamilyCB.DataSource = findPfList;
                        FindFamilyCB.DisplayMember = "Name";
                        FindFamilyCB.Text          = findPfList.FirstOrDefault().Name;

                        replacePfList           = Common.Functions.GetPartFamilies(list, domainType);
                        ReplaceFamilyCB.DataSource = replacePfList;
                        ReplaceFamilyCB.DisplayMember = "Name";
                        ReplaceFamilyCB.Text          = replacePfList.FirstOrDefault().Name;
                    }
                }
            }

            PipeRB.CheckedChanged += PipeButton_CheckedChanged;
            StrRB.CheckedChanged += StrButton_CheckedChanged;

        }

        /// <summary>
        /// Runs on any CheckedChanged of the pipe button, whether it became checked or unchecked,
        /// and reloads both family boxes with pipe families from the currently selected parts list.
        /// </summary>
        private void PipeButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            PartsList list = PartlistCB.SelectedItem as PartsList;

            findPfList = Common.Functions.GetPartFamilies(list, DomainType.Pipe);
            replacePfList = Common.Functions.GetPartFamilies(list, DomainType.Pipe);
            domainType = DomainType.Pipe;
            FindFamilyCB.DataSource = findPfList;
            FindFamilyCB.DisplayMember = "Name";
            FindFamilyCB.Text = findPfList.FirstOrDefault()?.Name;

            ReplaceFamilyCB.DataSource = replacePfList;
            ReplaceFamilyCB.DisplayMember = "Name";
            ReplaceFamilyCB.Text = replacePfList.FirstOrDefault()?.Name;
        }

        /// <summary>
        /// Same as the pipe handler but loads structure families and sets domainType to Structure.
        /// </summary>
        private void StrButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton rb = sender as RadioButton;
            PartsList list = PartlistCB.SelectedItem as PartsList;

            findPfList = Common.Functions.GetPartFamilies(list, DomainType.Structure);
            replacePfList = Common.Functions.GetPartFamilies(list, DomainType.Structure);
            domainType = DomainType.Structure;
            FindFamilyCB.DataSource = findPfList;
            FindFamilyCB.DisplayMember = "Name";
            FindFamilyCB.Text = findPfList.FirstOrDefault()?.Name;

            ReplaceFamilyCB.DataSource = replacePfList;
            ReplaceFamilyCB.DisplayMember = "Name";
            ReplaceFamilyCB.Text = replacePfList.FirstOrDefault()?.Name;
        }
        /// <summary>
        /// Finds the network by case-insensitive name match on the box text and loads its own parts
        /// list, so choosing a network also resets the parts list and both family boxes; if two
        /// networks share a name, the last match wins.
        /// </summary>
        private void NetworkBoxChanged(object sender, EventArgs e)
        {
            ComboBox box = sender as ComboBox;
            foreach (var net in networks)
            {
                if (net != null && net.Name.Equals(box.Text, StringComparison.OrdinalIgnoreCase))
                {
                    var list = Common.Functions.GetPartlist(net.PartsListId);
                    PartlistCB.SelectedItem = list;
                    PartlistCB.Text = list.Name;

                    findPfList = Common.Functions.GetPartFamilies(list, domainType);
                    FindFamilyCB.DataSource = findPfList;
                    FindFamilyCB.DisplayMember = "Name";
                    FindFamilyCB.Text = findPfList.FirstOrDefault().Name;

                    replacePfList = Common.Functions.GetPartFamilies(list, domainType);
                    ReplaceFamilyCB.DataSource = replacePfList;
                    ReplaceFamilyCB.DisplayMember = "Name";
                    ReplaceFamilyCB.Text = replacePfList.FirstOrDefault().Name;
                }
            }
        }

        /// <summary>
        /// Reloads both family boxes for the parts list whose name matches the box text, ignoring
        /// case, keeping the current part type.
        /// </summary>
        private void PartBoxChanged(object sender, EventArgs e)
        {
            var box = sender as ComboBox;
            foreach (var list in ptLists)
            {
                if (list != null && list.Name.Equals(box.Text, StringComparison.OrdinalIgnoreCase))
                {
                    findPfList = Common.Functions.GetPartFamilies(list, domainType);
                    FindFamilyCB.DataSource = findPfList;
                    FindFamilyCB.DisplayMember = "Name";
                    FindFamilyCB.Text = findPfList.FirstOrDefault().Name;

                    replacePfList = Common.Functions.GetPartFamilies(list, domainType);
                    ReplaceFamilyCB.DataSource = replacePfList;
                    ReplaceFamilyCB.DisplayMember = "Name";
                    ReplaceFamilyCB.Text = replacePfList.FirstOrDefault().Name;
                }
            }
        }
        /// <summary>
        /// Rebuilds the find size box from the family whose name matches; FindPartCB's selection is
        /// what ProcessBtn_Click compares sizes against.
        /// </summary>
        private void FindFamilyBoxChanged(object sender, EventArgs e)
        {
            var box = sender as ComboBox;
            foreach (var pf in findPfList)
            {
                if( pf != null && pf.Name.Equals(box.Text, StringComparison.OrdinalIgnoreCase))
                {
                    findPSizeList = Common.Functions.GetPartSizes(pf);
                    FindPartCB.DataSource = findPSizeList;
                    FindPartCB.DisplayMember = "Name";
                    FindPartCB.Text = findPSizeList.FirstOrDefault().Name;
                }
            }
        }
        /// <summary>
        /// Rebuilds the replace size box; ReplacePartCB's selected size supplies the ObjectId
        /// passed to SwapPartFamilyAndSize.
        /// </summary>
        private void ReplaceFamilyBoxChanged(object sender, EventArgs e)
        {
            var box = sender as ComboBox;
            foreach (var pf in replacePfList)
            {
                if (pf != null && pf.Name.Equals(box.Text, StringComparison.OrdinalIgnoreCase))
                {
                    replacePSizeList = Common.Functions.GetPartSizes(pf);
                    ReplacePartCB.DataSource = replacePSizeList;
                    ReplacePartCB.DisplayMember = "Name";
                    ReplacePartCB.Text = replacePSizeList.FirstOrDefault().Name;
                }
            }
        }

        private void ProcessBtn_Click(object sender, EventArgs e)
        {
            // Selections are read as objects, not text, so the family and size ObjectIds can be
            // passed to the swap.
            Network net         = NetworkCB.SelectedItem as Network;
            PartSize findPsize  = FindPartCB.SelectedItem as PartSize;
            PartSize replPsize  = ReplacePartCB.SelectedItem as PartSize;

            PartFamily replPf   = ReplaceFamilyCB.SelectedItem as PartFamily;
            PartFamily findPf   = FindFamilyCB.SelectedItem as PartFamily;

            // Clearing first means the grid only ever shows the results of the latest run.
            ReportGrid.Rows.Clear();

            // All swaps share this one transaction and are committed together after the loop; a
            // part that throws is only reported and does not stop the others.
            using (Transaction tx = db.TransactionManager.StartTransaction())
            {
                if( domainType == DomainType.Pipe)
                {
                    List<Pipe> pipeList = Common.Functions.GetPipeList(net);
                    foreach (var pipe in pipeList)
                    {
                        
                        try
                        {
                            if (pipe.PartFamilyName != null)
                            {
                                // Pipes match only when both the family name and the size name
                                // equal the find selections exactly, case-sensitively.
                                if ( pipe.PartFamilyName == findPf.Name && pipe.PartSizeName == findPsize.Name )
                                {
                                    Pipe pip = tx.GetObject(pipe.ObjectId, OpenMode.ForRead) as Pipe;
                                    pip.UpgradeOpen();
                                    pip.SwapPartFamilyAndSize(replPf.ObjectId, replPsize.ObjectId);

                                    // The row lists the find family and size as the old values and
                                    // reads the new columns from the listed pipe object.
                                    ReportGrid.Rows.Add("Done", pipe.Name, findPf.Name, findPsize.Name, pipe.PartFamilyName, pipe.PartSizeName);
                                }
                            }
                            else
                            {
                                // Parts without a family name are never swapped and are reported
                                // with their size only.
                                ReportGrid.Rows.Add("Not Completed", pipe.Name, "-", pipe.PartSizeName, "-", "-");
                            }
                            
                        }
                        catch
                        {
                            // The bare catch also covers a missing selection: if the find or
                            // replace box has nothing selected, reading its Name throws, and every
                            // part is reported Not Completed.
                            ReportGrid.Rows.Add("Not Completed", pipe.Name, "-", "-", "-", "-" );
                        }
                    }
                }
                else if( domainType == DomainType.Structure)
                {
                    List<Structure> strList = Common.Functions.GetStructureList(net);
                    foreach (var str in strList)
                    {
                        try
                        {
                            if (str.PartFamilyName != null)
                            {
                                // Structures match on family and size name, as pipes do.
                                if (str.PartFamilyName == findPf.Name && str.PartSizeName == findPsize.Name)
                                {
                                    Structure strc = tx.GetObject(str.ObjectId, OpenMode.ForRead) as Structure;
                                    strc.UpgradeOpen();
                                    strc.SwapPartFamilyAndSize(replPf.ObjectId, replPsize.ObjectId);

                                    ReportGrid.Rows.Add("Done", str.Name, findPf.Name, findPsize.Name, str.PartFamilyName, str.PartSizeName);
                                }
                            }
                            else
                            {
                                // A structure without a family name is reported with the text
                                // "null" in the old family column.
                                ReportGrid.Rows.Add("Not Completed", str.Name, "null", str.PartSizeName, "-", "-");
                            }
                        }
                        catch
                        {
                            ReportGrid.Rows.Add("Not Completed", str.Name, "-", "-", "-", "-");
                        }
                    }
                }
                // Commit runs even when every part failed, which saves only the swaps that
                // succeeded.
                tx.Commit();
            }
        }

        private void PipeRB_CheckedChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Hides the dialog so the user can select a part in the drawing, then fills the network,
        /// find family and find size boxes from the picked part.
        /// </summary>
        private void PickBTN_Click(object sender, EventArgs e)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;


            // Stays false unless a matching part size was found, which decides whether the failure
            // message is shown.
            bool sizeFound = false;

            this.Hide();

            PromptEntityOptions peo = new PromptEntityOptions("\nPick The Part -> ");

            if (PipeRB.Checked)
            {
                peo.SetRejectMessage("\nInvalid object selected. Please select a Pipe.");
                // Passing true allows only the Pipe class itself, so other entity types are
                // rejected with the message above.
                peo.AddAllowedClass(typeof(Pipe), true);
            }
            
            else if(StrRB.Checked)
            {
                peo.SetRejectMessage("\nInvalid object selected. Please select a Structure.");
                peo.AddAllowedClass(typeof(Structure), true);
            }


            // If neither radio button is checked no class restriction is set, and any entity may
            // be picked; the branch further down then asks for a part type.
            PromptEntityResult per = ed.GetEntity(peo);

            // On cancel or any other non-OK status nothing is read and the form is just shown
            // again.
            if (per.Status == PromptStatus.OK)
            {
                using (Transaction tx = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        if (PipeRB.Checked)
                        {
                            double ids = 0;
                            double idw = 0;
                            double idh = 0;

                            bool isPipe = false;

                            ObjectId pipeId = per.ObjectId;
                            Pipe pipe = tx.GetObject(pipeId, OpenMode.ForRead) as Pipe;

                            if (pipe != null && pipe.PartFamilyId != ObjectId.Null)
                            {
                                ObjectId networkId = pipe.NetworkId;
                                Network pipenetwork = tx.GetObject(networkId, OpenMode.ForRead) as Network;
                                PartsList pipelist = Common.Functions.GetPartlist(pipenetwork.PartsListId);

                                // Check if it's round
                                if (pipe.InnerDiameterOrWidth == pipe.InnerHeight)
                                {
                                    isPipe = true;
                                    ids = pipe.InnerDiameterOrWidth * 1000;
                                }
                                else
                                {
                                    idw = pipe.InnerDiameterOrWidth * 1000;
                                    idh = pipe.InnerHeight * 1000;
                                }

                                //Complete the matching process
                                (PartFamily, PartSize) result = Common.Functions.MatchPipePartSize(pipe, ids, idw, idh, pipelist, isPipe);
                                PartFamily pipePF = result.Item1;
                                PartSize pipePS = result.Item2;

                                //Feeding the data to the form

                                if (pipenetwork != null)
                                {
                                    // Network is set first because its change handler reloads the
                                    // family boxes, and the family must then be set before the
                                    // size, since a family change rebuilds the size list.
                                    NetworkCB.SelectedItem = pipenetwork;
                                    NetworkCB.Text = pipenetwork.Name;
                                }
                                if (pipePF != null)
                                {
                                    FindFamilyCB.SelectedItem = pipePF;
                                    FindFamilyCB.Text = pipePF.Name;
                                }
                                if (pipePS != null)
                                {
                                    FindPartCB.SelectedItem = pipePS;
                                    FindPartCB.Text = pipePS.Name;
                                    sizeFound = true;
                                }
                                if (sizeFound == false)
                                {
                                    // Shown when no size came back, even if the network and family
                                    // were already filled in.
                                    MessageBox.Show("Unable to recognize the specified PartSize. Please try again!");
                                }
                            }
                            else
                            {
                                MessageBox.Show("Family ID is invalid.");
                            }
                        }
                        else if (StrRB.Checked)
                        {
                            ObjectId strID = per.ObjectId;
                            // Structures are matched by the helper from the structure and its
                            // parts list alone, without any dimension scaling.
                            Structure structure = tx.GetObject(strID, OpenMode.ForRead) as Structure;
                            if (structure != null && structure.PartFamilyId != ObjectId.Null)
                            {
                                ObjectId networkId = structure.NetworkId;
                                Network strnetwork = tx.GetObject(networkId, OpenMode.ForRead) as Network;
                                PartsList strlist = Common.Functions.GetPartlist(strnetwork.PartsListId);
                                (PartFamily, PartSize) result = Common.Functions.MatchStrPartSize(structure, strlist);
                                PartFamily strPF = result.Item1;
                                PartSize strPS = result.Item2;

                                if (strnetwork != null)
                                {
                                    NetworkCB.SelectedItem = strnetwork;
                                    NetworkCB.Text = strnetwork.Name;
                                }
                                if (strPF != null)
                                {
                                    FindFamilyCB.SelectedItem = strPF;
                                    FindFamilyCB.Text = strPF.Name;
                                }
                                if (strPS != null)
                                {
                                    FindPartCB.SelectedItem = strPS;
                                    FindPartCB.Text = strPS.Name;
                                    sizeFound = true;
                                }
                                if (sizeFound == false)
                                {
                                    MessageBox.Show("Unable to recognize the specified PartSize. Please try again!");
                                }
                            }
                            else
                            {
                                MessageBox.Show("Family ID is invalid.");
                            }
                        }
                        else 
                        {
                            // Reached only when neither part type is chosen; the form is shown
                            // here and again after the transaction.
                            MessageBox.Show("Please choose the part type first.");
                            this.Show();
                        }
                        tx.Commit();
                    }
                    catch(Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        // Only AutoCAD runtime exceptions are caught here; the transaction is
                        // aborted so nothing read or changed is kept.
                        MessageBox.Show($"\nError: {ex.Message}");
                        tx.Abort();
                    }
                }
            }
            // Runs on every path that reaches the end, including a cancelled pick, so the hidden
            // dialog comes back.
            this.Show();
        }
    }
}
