/*
 * A dialog holds the point tag values. The select button checks that level and slope parse, then
 * hides the form while COGO points are picked. It writes the same tag to each picked point and
 * shows the form again with the count.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Civil.DatabaseServices;

namespace VELNODEX.MySoftware.Forms
{
    /// <summary>
    /// lp-LotGrader3DPoints: tags the selected COGO points with lot-grading data (XData
    /// "LotGrader3D", written by Common.Functions.AddPRData): the behaviour type, the level of
    /// control, a direction (or reverse flag for the override types) and a percent slope.
    /// </summary>
    public class LotGrader3DPoints : Form
    {
        private ComboBox TypeCB;
        private TextBox LevelTB;
        private TextBox DirectionTB;
        private TextBox SlopeTB;
        private Button SelectPointsBtn;
        private Button QuitBtn;

        public LotGrader3DPoints()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            TypeCB = new ComboBox { Name = "TypeCB", Left = 110, Top = 12, Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
            TypeCB.Items.AddRange(new object[] { "Straight Behavior", "Avg PR Slope Behavior", "Override sidefall", "Override raildelta" });
            TypeCB.SelectedIndex = 0;
            LevelTB = new TextBox { Name = "LevelTB", Left = 110, Top = 40, Width = 160, Text = "1" };
            DirectionTB = new TextBox { Name = "DirectionTB", Left = 110, Top = 68, Width = 160, Text = "" };
            SlopeTB = new TextBox { Name = "SlopeTB", Left = 110, Top = 96, Width = 160, Text = "2.0" };
            SelectPointsBtn = new Button { Name = "SelectPointsBtn", Text = "Select Points", Left = 110, Top = 128, Width = 90 };
            QuitBtn = new Button { Name = "QuitBtn", Text = "Quit", Left = 205, Top = 128, Width = 65, DialogResult = DialogResult.Cancel };
            SelectPointsBtn.Click += SelectPointsBtn_Click;
            Controls.AddRange(new Control[] {
                new Label { Text = "Type", Left = 12, Top = 15, Width = 95 }, TypeCB,
                new Label { Text = "Level", Left = 12, Top = 43, Width = 95 }, LevelTB,
                new Label { Text = "Direction", Left = 12, Top = 71, Width = 95 }, DirectionTB,
                new Label { Text = "Slope %", Left = 12, Top = 99, Width = 95 }, SlopeTB,
                SelectPointsBtn, QuitBtn });
            Name = "LotGrader3DPoints";
            Text = "Lot Grader 3D Points";
            ClientSize = new System.Drawing.Size(285, 165);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            CancelButton = QuitBtn;
        }

        private void SelectPointsBtn_Click(object sender, EventArgs e)
        {
            // Level must be a whole number and slope any number; a level of "1.5" fails here, and
            // nothing is selected or tagged.
            if (!long.TryParse(LevelTB.Text, out long level) || !double.TryParse(SlopeTB.Text, out double slope))
            {
                MessageBox.Show("Enter a whole level and a numeric slope.", "Lot Grader 3D Points");
                return;
            }
            Hide();
            // OfType keeps only CogoPoint objects, so the count shown is the points tagged.
            var points = Common.Functions.GetDBObjects("Select COGO points", typeof(CogoPoint)).OfType<CogoPoint>().ToList();
            // The type goes as the list index, 0 to 3, in the order the combo box lists them.
            foreach (var pt in points)
                Common.Functions.AddPRData(pt.ObjectId, TypeCB.SelectedIndex, level, DirectionTB.Text, slope);
            Show();
            MessageBox.Show(points.Count + " points tagged.", "Lot Grader 3D Points");
        }
    }
}
