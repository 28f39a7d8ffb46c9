using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;


using QuaviRen;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace QuaviRen.forms
{
    public partial class frmPlineCheckElevation : Form
    {
        public ObjectIdCollection operLsObjId = new ObjectIdCollection();
        public NumericTextBox numericTextBox1 = new NumericTextBox();

        public frmPlineCheckElevation()
        {
            InitializeComponent();
        }

        private void frmPlineCheckElevation_Load(object sender, EventArgs e)
        {
            //Creating NumericTextBox
            numericTextBox1.Parent = this;
            // The box belongs to the form, not the group box it overlaps, so BringToFront keeps it
            // drawn above the group box.
            numericTextBox1.Bounds = new System.Drawing.Rectangle(18, 54, 176, 62);
            numericTextBox1.BringToFront();
            
            //Making Right Alignment on the input text
            numericTextBox1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;

            //Selecting LW-Polylines from the drawing
            List<string> lsObjType = new List<string>() {
            "LWPOLYLINE"};
            // Selection runs during Load, before the form is shown. An empty result closes the
            // form at once.
            operLsObjId = qacSSet.qF_GetSelection(lsObjType);
            if (operLsObjId.Count > 0)
            {
                Document acDoc = Application.DocumentManager.MdiActiveDocument;
                List<string> lsObjElevation = new List<string>();
                using (Transaction acTrans = acDoc.TransactionManager.StartTransaction())
                {
                    //Get Each LW-Polyline Entity from Selection set
                    foreach (ObjectId objId in operLsObjId)
                    {
                        //Get Each LW-Polyline properties
                        Entity ent = acTrans.GetObject(objId, OpenMode.ForRead) as Entity;
                        Polyline acPoly = ent as Polyline;

                        //Convert Elevation to a string with 3 decimal place
                        string strElevation = acPoly.Elevation.ToString("0.###");

                        //Check is there unique Elevation on selection set
                        if (!lsObjElevation.Contains(strElevation))
                        {
                            // Elevations are compared after rounding to three decimals, so 10.0004
                            // and 9.9996 both become "10" and count as one value, while 12.5 stays
                            // "12.5".
                            lsObjElevation.Add(strElevation);
                        }
                    }
                    acTrans.Commit();
                }

                // With one distinct value the box is prefilled with it. With several it stays
                // empty, so Change needs a typed value. Index 0 exists because the selection was
                // not empty.
                if (lsObjElevation.Count > 1)
                {
                    lblHiddenMessage.Text = "Multiple Elevation";

                    //Show to user multiple Elevation
                    string strLsLayerNames = qLsFunc.qF_AggrStrLs(lsObjElevation, " ; ");
                    MessageBox.Show("LWPlines have Multiple evelvation" + Environment.NewLine + strLsLayerNames);
                }
                else
                    numericTextBox1.Text = lsObjElevation[0];
            }
            else
                Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            if (operLsObjId.Count > 0)
            {
                //Get Users Input
                string strElevation = numericTextBox1.Text;

                // Close below runs for both branches, so an empty box closes the form after the
                // message without changing anything.
                if (strElevation == "")
                {
                    MessageBox.Show("Elevation is empty");
                }
                else
                {
                    //Locks the document from accidental modifications by other processes or the user. 
                    using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        // Writing from a form, outside a command, needs the document lock.
                        Database acCurDb = Application.DocumentManager.MdiActiveDocument.Database;
                        //Start a transaction
                        using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
                        {

                            //Goes Though each Lw-Polylines
                            foreach (ObjectId objId in operLsObjId)
                            {
                                //Gets LW-Polylines
                                Entity ent = acTrans.GetObject(objId, OpenMode.ForWrite) as Entity;
                                Polyline acPoly = ent as Polyline;

                                //User's new Elevation
                                string newElevation = numericTextBox1.Text;

                                //Change type to double
                                double dblElevation = Convert.ToDouble(newElevation);

                                //Set to a new Elevation
                                acPoly.Elevation = dblElevation;

                            }
                            // Without Commit, disposing the transaction discards every change made
                            // in the loop.
                            acTrans.Commit();
                        }
                    }
                }
                Close();
            }
            else
            {
                MessageBox.Show("Nothig to change");
                return;
            }
        }
    }
}
