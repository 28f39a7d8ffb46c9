/*
 * A modal picker turns clicks in a profile view into plan COGO points. The pick button hides the
 * form and asks for one profile view. It then loops over point prompts and maps each pick to a
 * station and elevation on that view. It projects the pick onto the view's alignment at the typed
 * offset and adds a point. The form comes back with a count.
 */
using System;
using System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using OpenMode = Autodesk.AutoCAD.DatabaseServices.OpenMode;

namespace VELNODEX.MySoftware.Forms
{
    /// <summary>
    /// lp-CaptureProfilePts: points picked in a profile view become COGO points in plan, on the
    /// view's alignment at the picked station (plus an offset) with the picked elevation.
    /// </summary>
    public class CaptureProfilePoints : Form
    {
        private TextBox DescTB;
        private TextBox LayerTB;
        private TextBox OffsetTB;
        private Button PickBtn;
        private Button QuitBtn;

        public CaptureProfilePoints()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            DescTB = new TextBox { Name = "DescTB", Left = 110, Top = 12, Width = 140, Text = "PROF" };
            LayerTB = new TextBox { Name = "LayerTB", Left = 110, Top = 40, Width = 140, Text = "C-TOPO-PNTS" };
            OffsetTB = new TextBox { Name = "OffsetTB", Left = 110, Top = 68, Width = 140, Text = "0" };
            PickBtn = new Button { Name = "PickBtn", Text = "Pick Points", Left = 94, Top = 100 };
            QuitBtn = new Button { Name = "QuitBtn", Text = "Quit", Left = 175, Top = 100, DialogResult = DialogResult.Cancel };
            PickBtn.Click += PickBtn_Click;
            Controls.AddRange(new Control[] {
                new Label { Text = "Description", Left = 12, Top = 15, Width = 95 }, DescTB,
                new Label { Text = "Layer", Left = 12, Top = 43, Width = 95 }, LayerTB,
                new Label { Text = "Offset", Left = 12, Top = 71, Width = 95 }, OffsetTB,
                PickBtn, QuitBtn });
            Name = "CaptureProfilePoints";
            Text = "Capture Profile Points";
            ClientSize = new System.Drawing.Size(265, 135);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            CancelButton = QuitBtn;
        }

        private void PickBtn_Click(object sender, EventArgs e)
        {
            // Offset text that does not parse leaves offset at 0, so the points land on the
            // alignment itself.
            double.TryParse(OffsetTB.Text, out double offset);
            // The form is hidden so the drawing can take the picks, and both return paths below
            // show it again.
            Hide();
            var view = Common.Functions.GetDBObject("Select Profile View", typeof(ProfileView)) as ProfileView;
            if (view == null)
            {
                Show();
                MessageBox.Show("No profile view selected.", "Capture Profile Points");
                return;
            }
            var align = (Alignment)view.AlignmentId.GetObject(OpenMode.ForRead);
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Common.Functions.CreateLayer(LayerTB.Text);
            int count = 0;
            while (true)
            {
                PromptPointResult res = ed.GetPoint("\nPick a point in the profile view (Enter to finish): ");
                // Enter, Esc or any other non-OK prompt status ends the loop.
                if (res.Status != PromptStatus.OK) break;
                double sta = 0, elev = 0, x = 0, y = 0;
                view.FindStationAndElevationAtXY(res.Value.X, res.Value.Y, ref sta, ref elev);
                // A pick whose station lies outside the view is reported and skipped without
                // counting; with a view from 0 to 500, a pick at station 520 adds no point.
                if (sta < view.StationStart || sta > view.StationEnd)
                {
                    ed.WriteMessage("\nPoint is outside the profile view.");
                    continue;
                }
                // x and y come from the alignment while Z keeps the picked elevation: a pick at
                // station 120, elevation 52.3, with offset 5 gives a point 5 units off the
                // alignment at station 120 with Z 52.3.
                align.PointLocation(sta, offset, ref x, ref y);
                Common.Functions.AddCOGOPt(new Point3d(x, y, elev), DescTB.Text, LayerTB.Text);
                count++;
            }
            Show();
            MessageBox.Show(count + " points captured.", "Capture Profile Points");
        }
    }
}
