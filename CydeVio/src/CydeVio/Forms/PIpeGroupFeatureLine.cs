/*
 * Draws a feature line along a saved pipe group: pick a network and one of its saved groups (the
 * handle lists under "GROUPS" on the network), give an offset above the invert and press Create.
 * The line runs through the points CreatePolylineForPipes samples along the grouped pipes (their
 * ends and the structure faces), at the invert raised by the offset, and is named after the
 * group. Written for lp-PipeFeatureLine, whose form was missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace CydeVio.Forms
{
    public class PIpeGroupFeatureLine : Form
    {
        private readonly Database db = Application.DocumentManager.MdiActiveDocument.Database;
        private readonly ComboBox NetworkCB = new ComboBox { Name = "NetworkCB", DropDownStyle = ComboBoxStyle.DropDownList, DisplayMember = "Name", Left = 10, Top = 10, Width = 260 };
        private readonly ComboBox GroupCB = new ComboBox { Name = "GroupCB", DropDownStyle = ComboBoxStyle.DropDownList, Left = 10, Top = 40, Width = 260 };
        private readonly TextBox OffsetTB = new TextBox { Name = "OffsetTB", Text = "0", Left = 10, Top = 70, Width = 100 };
        private readonly Button CreateBtn = new Button { Name = "CreateBtn", Text = "Create", Left = 10, Top = 100, Width = 100 };

        public PIpeGroupFeatureLine()
        {
            Text = "Pipe Group Feature Line";
            ClientSize = new System.Drawing.Size(280, 135);
            Controls.AddRange(new Control[] { NetworkCB, GroupCB, OffsetTB, CreateBtn });
            NetworkCB.SelectedIndexChanged += NetworkCB_SelectedIndexChanged;
            CreateBtn.Click += CreateBtn_Click;
            foreach (var net in Common.Functions.GetNetworkList()) NetworkCB.Items.Add(net);
        }

        private void NetworkCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            GroupCB.Items.Clear();
            if (NetworkCB.SelectedItem is Network net) foreach (var name in Common.Functions.GetPipeGroupNames(net)) GroupCB.Items.Add(name);
        }

        private void CreateBtn_Click(object sender, EventArgs e)
        {
            string group = GroupCB.Text;
            if (!(NetworkCB.SelectedItem is Network net) || string.IsNullOrEmpty(group) || !double.TryParse(OffsetTB.Text, out double offset))
            {
                MessageBox.Show("Please select a network and a pipe group, and enter a numeric offset.", "Pipe Group Feature Line");
                return;
            }
            // The group's pipes go through CreatePolylineForPipes: its sampled points, dropped to
            // the invert and raised by the offset.
            var pipes = Common.Functions.GetPipeList(net).Where(p => Common.Functions.GetGroupNameOfPipe(net, p) == group).ToList();
            var builder = new CydeVio.Services.CreatePolylineForPipes();
            var drawn = pipes.Count == 0 ? null : builder.DrawPolyline(builder.GeneratePointsList(pipes), offset, null);
            if (drawn == null)
            {
                MessageBox.Show("The group holds no pipe.", "Pipe Group Feature Line");
                return;
            }
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                // The 3D polyline carries the points, since FeatureLine.Create works from an
                // entity; it is erased once the feature line exists.
                var poly = drawn.Item1;
                poly.SetDatabaseDefaults();
                ms.AppendEntity(poly);
                tr.AddNewlyCreatedDBObject(poly, true);
                FeatureLine.Create(net.Name + " " + group, poly.ObjectId);
                poly.Erase();
                tr.Commit();
            }
            MessageBox.Show("Feature line created for group " + group + ".", "Pipe Group Feature Line");
        }
    }
}
