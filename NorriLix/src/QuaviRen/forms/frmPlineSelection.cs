using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;


using QuaviRen;
using WelveTra;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace QuaviRen.forms
{
    public partial class frmPlineSelection : Form
    {
        /// <summary>
        /// Expected values are "Selection" and "Elevation". Any other value hides the elevation box
        /// and does nothing after the pick.
        /// </summary>
        private string m_mode;
        
        public List<string> LayerNames = new List<string>();
        public double qGL_step = Properties.Settings.Default.qLinearSegment;
        public double qGL_stepAng = Properties.Settings.Default.qArchSegment;
        public double qGL_presDouble = Properties.Settings.Default.qMathPrecision;


        public frmPlineSelection(string _m_mode)
        {
            InitializeComponent();
            m_mode = _m_mode;

            lstViewLayerList.Columns.Add("Layer Names");
            lstViewLayerList.Columns[0].Width = 421;

            if ("Elevation" != m_mode)
            {
                this.ntxtBoxElevation.Visible = false;
                this.ntxtBoxElevation.Enabled = false;

                this.grpBoxElevation.Visible = false;
                this.grpBoxElevation.Enabled = false;
            }
            else if ("Elevation" == m_mode)
                this.Text = "Update Elevation";
        }

        private void frmPlineSelection_Load(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = doc.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.LayerTable lt = tr.GetObject(db.LayerTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTable;
                LayerNames = new List<string>();
                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId objId in lt)
                {
                    Autodesk.AutoCAD.DatabaseServices.LayerTableRecord ltr = tr.GetObject(objId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.LayerTableRecord;
                    // Only layers that are on and not frozen are listed. Locked layers are kept.
                    if (!ltr.IsOff && !ltr.IsFrozen)
                    {
                        LayerNames.Add(ltr.Name);
                    }
                }
                // Sorted with the default culture-aware comparer, and every filter keeps this
                // order.
                if (LayerNames.Count > 0)
                    LayerNames.Sort();
            }

            // Checking Prefix fires its CheckedChanged, which fills the list for the first time.
            // Without it the list stays empty until the filter text changes.
            rdBtnPrefix.Checked = true;
        }

        private void txtBoxLayerFilter_TextChanged(object sender, EventArgs e)
        {
            UpdateListView();
        }

        private void rdBtnPrefix_CheckedChanged(object sender, EventArgs e)
        {
            UpdateListView();
        }

        private void rdBtnMiddle_CheckedChanged(object sender, EventArgs e)
        {
            UpdateListView();
        }

        private void rdBtnSuffix_CheckedChanged(object sender, EventArgs e)
        {
            UpdateListView();
        }

        private void UpdateListView()
        {
            string q_textValue = txtBoxLayerFilter.Text;
            lstViewLayerList.Items.Clear();
            // An empty filter lists every layer whatever the mode. The text is not trimmed, so a
            // lone space still filters.
            if (q_textValue == "")
            {
                foreach (string q in LayerNames)
                    lstViewLayerList.Items.Add(q);
            }
            else if (rdBtnPrefix.Checked)
            {
                // Matching is case-insensitive through ToUpper on both sides.
                foreach (string layerName in LayerNames.Where(q => q.ToUpper().StartsWith(q_textValue.ToUpper())).ToList())
                    lstViewLayerList.Items.Add(layerName);
            }
            else if (rdBtnSuffix.Checked)
            {
                foreach (string layerName in LayerNames.Where(q => q.ToUpper().EndsWith(q_textValue.ToUpper())).ToList())
                    lstViewLayerList.Items.Add(layerName);
            }
            else if (rdBtnMiddle.Checked)
            {
                // Middle excludes names that start or end with the text: with "AB", "XABY" matches
                // but "ABX", "XAB" and "ABXABY" do not.
                foreach (string layerName in LayerNames.Where(q => !q.ToUpper().StartsWith(q_textValue.ToUpper()) && !q.ToUpper().EndsWith(q_textValue.ToUpper()) && q.ToUpper().Contains(q_textValue.ToUpper())).ToList())
                    lstViewLayerList.Items.Add(layerName);
            }
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            List<string> q_selLayerNames = new List<string>();
            foreach (ListViewItem lvi in lstViewLayerList.SelectedItems)
            {
                q_selLayerNames.Add(lvi.Text);
            }

            double q_Elevation = 0;
            if ("Elevation" == m_mode)
                q_Elevation = (double) ntxtBoxElevation.Value;

            // Control values are read above because the form closes before the drawing prompt, so
            // the user can pick in the drawing. The method keeps running after Close.
            this.Hide();
            Close();

            int q_SubLength = 1;
            string q_FilterListStr = "";
            if (q_selLayerNames.Count > 0)
            {
                // Aggregate throws on an empty list, hence the guard. Names join with commas, e.g.
                // "ROAD,KERB", which the layer filter reads as alternatives.
                q_FilterListStr = q_selLayerNames.Select(qF_EscapeWildcards).Aggregate((q1, q2) => q1 + "," + q2);
                q_SubLength = 2;
            }
                

            // Code 0 filters by entity type, code 8 by layer. With no layer chosen only the type
            // entry exists, so every layer is allowed.
            Autodesk.AutoCAD.DatabaseServices.TypedValue[] flt = new Autodesk.AutoCAD.DatabaseServices.TypedValue[q_SubLength];
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            flt.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue(0, "LWPOLYLINE"), 0);
            if (q_selLayerNames.Count > 0)
            {
                flt.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue(8, q_FilterListStr), 1);
            }
            
            Autodesk.AutoCAD.EditorInput.SelectionFilter sf = new Autodesk.AutoCAD.EditorInput.SelectionFilter(flt);
            PromptSelectionResult res = ed.GetSelection(sf);

            // A cancelled or empty pick returns another status and nothing is changed.
            if (res.Status == PromptStatus.OK)
            {
                SelectionSet ss = res.Value;

                if ("Selection" == m_mode)
                {
                    UtilCivil3D.qF_OffsetLWPlineTo3DPline(ss, qGL_step, qGL_stepAng, qGL_presDouble);
                }
                else if ("Elevation" == m_mode)
                {
                    UtilCivil3D.qF_SetElevToLwPlineSSet(ss, q_Elevation);
                }
                ss.Dispose();
            }
        }

        private void lstViewLayerList_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private static string qF_EscapeWildcards(string q_name)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (char c in q_name)
            {
                if ("#@.*?~[]-`,".IndexOf(c) >= 0)
                    sb.Append('`');
                sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
