/*
 * A small dialog holds the tag values. The select button first checks that the slope parses, then
 * hides the form while feature lines are picked. It writes the same tag to each picked line and
 * shows the form again with the count.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Civil.DatabaseServices;

namespace VELNODEX.MySoftware.Forms
{
    /// <summary>
    /// lp-LotGrader3DFeatureLines: tags the selected feature lines as lot-grading lines (XData
    /// "FLGraderLine", written by Common.Functions.AddFLData): a type, a direction, a percent
    /// slope and an info text.
    /// </summary>
    public class LotGrader3DFeaturelines : Form
    {
        private ComboBox TypeCB;
        private TextBox DirectionTB;
        private TextBox SlopeTB;
        private TextBox InfoTB;
        private Button SelectFeaturelinesBtn;
        private Button QuitBtn;

        public LotGrader3DFeaturelines()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            TypeCB = new ComboBox { Name = "TypeCB", Left = 110, Top = 12, Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
            TypeCB.Items.AddRange(new object[] { "Straight Behavior", "Avg PR Slope Behavior", "Override sidefall", "Override raildelta" });
            TypeCB.SelectedIndex = 0;
            DirectionTB = new TextBox { Name = "DirectionTB", Left = 110, Top = 40, Width = 160, Text = "" };
            SlopeTB = new TextBox { Name = "SlopeTB", Left = 110, Top = 68, Width = 160, Text = "2.0" };
            InfoTB = new TextBox { Name = "InfoTB", Left = 110, Top = 96, Width = 160, Text = "" };
            SelectFeaturelinesBtn = new Button { Name = "SelectFeaturelinesBtn", Text = "Select Lines", Left = 110, Top = 128, Width = 90 };
            QuitBtn = new Button { Name = "QuitBtn", Text = "Quit", Left = 205, Top = 128, Width = 65, DialogResult = DialogResult.Cancel };
            SelectFeaturelinesBtn.Click += SelectFeaturelinesBtn_Click;
            Controls.AddRange(new Control[] {
                new Label { Text = "Type", Left = 12, Top = 15, Width = 95 }, TypeCB,
                new Label { Text = "Direction", Left = 12, Top = 43, Width = 95 }, DirectionTB,
                new Label { Text = "Slope %", Left = 12, Top = 71, Width = 95 }, SlopeTB,
                new Label { Text = "Info", Left = 12, Top = 99, Width = 95 }, InfoTB,
                SelectFeaturelinesBtn, QuitBtn });
            Name = "LotGrader3DFeaturelines";
            Text = "Lot Grader 3D Feature Lines";
            ClientSize = new System.Drawing.Size(285, 165);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            CancelButton = QuitBtn;
        }

        private void SelectFeaturelinesBtn_Click(object sender, EventArgs e)
        {
            // Only the slope is checked; direction and info are passed exactly as typed, even when
            // empty.
            if (!double.TryParse(SlopeTB.Text, out double slope))
            {
                MessageBox.Show("Enter a numeric slope.", "Lot Grader 3D Feature Lines");
                return;
            }
            Hide();
            // OfType drops anything that is not a FeatureLine, so the count shown is the lines
            // tagged, not the objects picked.
            var lines = Common.Functions.GetDBObjects("Select feature lines", typeof(FeatureLine)).OfType<FeatureLine>().ToList();
            // The type is passed as the list index, from 0 for Straight Behavior to 3 for Override
            // raildelta.
            foreach (var fl in lines)
                Common.Functions.AddFLData(fl.ObjectId, TypeCB.SelectedIndex, DirectionTB.Text, slope, InfoTB.Text);
            Show();
            MessageBox.Show(lines.Count + " feature lines tagged.", "Lot Grader 3D Feature Lines");
        }
    }
}
