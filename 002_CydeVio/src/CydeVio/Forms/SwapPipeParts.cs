/*
 * Swaps the part family and size of chosen pipes: pick a network, check its pipes, choose a pipe
 * family and size from the network's parts list and press Swap. Written for lp-SwapPipeParts,
 * whose form was missing (see FindReplacePipeParts for the same swap by family and size).
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil;
using Autodesk.Civil.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace CydeVio.Forms
{
    public class SwapPipeParts : Form
    {
        private readonly Database db = Application.DocumentManager.MdiActiveDocument.Database;
        private readonly ComboBox NetworkCB = new ComboBox { Name = "NetworkCB", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", Left = 10, Top = 10, Width = 260 };
        private readonly CheckedListBox PipeCL = new CheckedListBox { Name = "PipeCL", DisplayMember = "Name", Left = 10, Top = 40, Width = 260, Height = 120, CheckOnClick = true };
        private readonly ComboBox FamilyCB = new ComboBox { Name = "FamilyCB", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", Left = 10, Top = 170, Width = 260 };
        private readonly ComboBox SizeCB = new ComboBox { Name = "SizeCB", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", Left = 10, Top = 200, Width = 260 };
        private readonly Button SwapBtn = new Button { Name = "SwapBtn", Text = "Swap", Left = 10, Top = 230, Width = 100 };

        public SwapPipeParts()
        {
            Text = "Swap Pipe Parts";
            ClientSize = new System.Drawing.Size(280, 265);
            Controls.AddRange(new Control[] { NetworkCB, PipeCL, FamilyCB, SizeCB, SwapBtn });
            NetworkCB.SelectedIndexChanged += NetworkCB_SelectedIndexChanged;
            FamilyCB.SelectedIndexChanged += FamilyCB_SelectedIndexChanged;
            SwapBtn.Click += SwapBtn_Click;
            foreach (var net in Common.Functions.GetNetworkList()) NetworkCB.Items.Add(net);
        }

        /// <summary>Lists the network's pipes and its parts list's pipe families.</summary>
        private void NetworkCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            PipeCL.Items.Clear();
            FamilyCB.Items.Clear();
            SizeCB.Items.Clear();
            if (!(NetworkCB.SelectedItem is Network net)) return;
            foreach (var pipe in Common.Functions.GetPipeList(net)) PipeCL.Items.Add(pipe);
            var list = Common.Functions.GetPartlist(net.PartsListId);
            if (list != null) foreach (var family in Common.Functions.GetPartFamilies(list, DomainType.Pipe)) FamilyCB.Items.Add(family);
        }

        private void FamilyCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            SizeCB.Items.Clear();
            if (FamilyCB.SelectedItem is PartFamily family) foreach (var size in Common.Functions.GetPartSizes(family)) SizeCB.Items.Add(size);
        }

        /// <summary>Gives every checked pipe the chosen family and size.</summary>
        private void SwapBtn_Click(object sender, EventArgs e)
        {
            var pipes = PipeCL.CheckedItems.OfType<Pipe>().ToList();
            if (pipes.Count == 0 || !(FamilyCB.SelectedItem is PartFamily family) || !(SizeCB.SelectedItem is PartSize size))
            {
                MessageBox.Show("Please select the pipes, the part family and the part size.", "Swap Pipe Parts");
                return;
            }
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                foreach (var p in pipes)
                {
                    var pipe = (Pipe)tr.GetObject(p.ObjectId, OpenMode.ForWrite);
                    pipe.SwapPartFamilyAndSize(family.ObjectId, size.ObjectId);
                }
                tr.Commit();
            }
            MessageBox.Show(pipes.Count + " pipe(s) swapped to " + size.Name + ".", "Swap Pipe Parts");
        }
    }
}
