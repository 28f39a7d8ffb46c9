/*
 * A dialog that copies text labels into the object data of the polylines that enclose them. The
 * user picks a polyline layer, a text layer, an object data table and a field, either by typing or
 * with the pick buttons. Picking a polyline fills the table list from that polyline's layer, and
 * choosing a table fills the field list. Process collects every polyline and single-line text on
 * the two layers and gives each polyline the first text whose insertion point lies inside it. That
 * polyline's record in the chosen table is then rewritten with the text string in the chosen
 * field. The count field adds up the type mismatches, and one message reports the total at the
 * end.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Common;
using Autodesk.Gis.Map.ObjectData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using OpenMode = Autodesk.Gis.Map.Constants.OpenMode;

namespace CydeVio.Map3DTools
{
    public class EnclosedText : Form
    {
        GroupBox groupBox1;
        Label label3;
        Button ProcessBtn;
        ComboBox TxtLayerCB;
        Label label2;
        Label label1;
        Button PickTxtBtn;
        Label label4;
        ComboBox PolygonLayerCB;
        Button PickPolyBtn;
        ComboBox ODPropCB;
        ComboBox ODTListCB;
        /// <summary>
        /// Number of records whose selected field rejected a text's content. It is set to zero only
        /// when the form is built, so it adds up across every Process click made on one dialog
        /// instance.
        /// </summary>
        int count = 0;
        private System.ComponentModel.IContainer components = null;

        public EnclosedText()
        {
            InitializeComponent();
            // The minimize and maximize buttons are removed so the dialog keeps its fixed designer
            // size.
            MinimizeBox = false;
            MaximizeBox = false;
        }

        private void EnclosedData_Load(object sender, EventArgs e)
        {
            var layers = Functions.GetLayerList();
            // Names containing a vertical bar belong to xref-dependent layers and are left out.
            // Each box gets its own ToList copy so the two combo boxes do not share one binding
            // list and move their selections together.
            PolygonLayerCB.DataSource = layers.Where(a => !a.Name.Contains("|")).OrderBy(a => a.Name).ToList();
            PolygonLayerCB.DisplayMember = "Name";

            TxtLayerCB.DataSource = layers.Where(a => !a.Name.Contains("|")).OrderBy(a => a.Name).ToList();
            TxtLayerCB.DisplayMember = "Name";


            // Subscribe to the SelectedIndexChanged event of the ODTListCB combo box
            ODTListCB.SelectedIndexChanged += OdtSelectionChanged;

            // Replaces the designer caption "Select Polygons".
            ProcessBtn.Text = "Process";
        }

        private void OdtSelectionChanged(object sender, EventArgs e)
        {

            // Retrieve the selected Table object from the ODTListCB combo box
            var selectedTable = (sender as System.Windows.Forms.ComboBox).SelectedItem as Autodesk.Gis.Map.ObjectData.Table;
            // Returns early when there is no selected table, for example while the DataSource is
            // being replaced or is empty.
            if (selectedTable == null) return;

            // update ODProCB
            var props = new List<string>();
            // Field names are collected in definition order. ODPropCB.Text must later match one of
            // them exactly for GetColumnIndex to find the column.
            for (int i = 0; i < selectedTable.FieldDefinitions.Count; i++)
            {
                var FieldDefine = selectedTable.FieldDefinitions[i];
                props.Add(selectedTable.FieldDefinitions[i].Name);
            }
            ODPropCB.DataSource = props;
            ODPropCB.DisplayMember = "Name";
        }

        private void PickTxtBtn_Click(object sender, EventArgs e)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var opts = new PromptEntityOptions("\nSelect text: ");
            opts.SetRejectMessage("\nOnly text is allowed.");
            opts.AddAllowedClass(typeof(DBText), true);
            var res = ed.GetEntity(opts);
            if (res.Status != PromptStatus.OK) return;
            var tObjId = res.ObjectId;
            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                var txt = tr.GetObject(tObjId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as DBText;
                if (txt == null) return;
                var pos = txt.Position;
                TxtLayerCB.SelectedItem = txt.Layer;
                // ValidateInputs and the processing step read TxtLayerCB.Text, so this Text
                // assignment carries the picked layer name forward.
                TxtLayerCB.Text = txt.Layer;
                tr.Commit();
            }
        }

        /// <summary>
        /// Closes the dialog only after success. On failure it stays open so the user can adjust
        /// the inputs and retry.
        /// </summary>
        private void ProcessBtn_Click(object sender, EventArgs e)
        {
            if (!ValidateInputs()) { return; }

            var polygons = GetEntitiesByLayerAndType(PolygonLayerCB.Text, typeof(Polyline));
            var texts = GetEntitiesByLayerAndType(TxtLayerCB.Text, typeof(DBText));

            if (ProcessPolygonsAndTexts(polygons, texts))
            {
                if (count != 0)
                {
                    System.Windows.Forms.MessageBox.Show($"The data types of {count} fields in this project do not match the values of the selected text.");
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show($"The process is done!");
                }
                this.Close();
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("Something went wrong. Please try again.");
            }
        }
        private bool ValidateInputs()
        {
            // Layer "0" is the default AutoCAD layer and is rejected as a choice, the same as an
            // empty entry.
            if (string.IsNullOrEmpty(TxtLayerCB.Text) || TxtLayerCB.Text == "0")
            {
                System.Windows.Forms.MessageBox.Show("Please select a text layer name");
                return false;
            }
            if (string.IsNullOrEmpty(PolygonLayerCB.Text) || PolygonLayerCB.Text == "0")
            {
                System.Windows.Forms.MessageBox.Show("Please select a polygon layer name");
                return false;
            }
            return true;
        }

        private List<Entity> GetEntitiesByLayerAndType(string layerName, Type entityType)
        {
            return Map3DTools.ObjectTableManager.GetObjectsByLayerAndTypeAndName(entityType, layerName, null);
        }

        /// <summary>
        /// One transaction covers all polylines. Any exception returns false, and the transaction
        /// is then disposed without Commit, which aborts the entity changes made through it.
        /// </summary>
        private bool ProcessPolygonsAndTexts(List<Entity> polygons, List<Entity> texts)
        {
            try
            {
                using (var trans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    foreach (var polygon in polygons)
                    {
                        var poly = trans.GetObject(polygon.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Polyline;
                        if (!poly.Closed)
                            continue;
                        foreach (var text in texts)
                        {
                            var txt = text as DBText;
                            // Convert2d with a default Plane projects the insertion point onto the
                            // WCS XY plane, so elevation is ignored.
                            if (txt != null && UpdateBlocksUsingOData.IsPointInPolygon(txt.Position.Convert2d(new Plane()), poly))
                            {
                                ProcessPolygonTextRelation(poly, txt);
                                // Only the first enclosing text in list order is used for a
                                // polyline. Any other texts inside it are ignored.
                                break; // Exit the loop once a text is found inside the polygon
                            }
                        }
                    }
                    trans.Commit();
                }
                return true;
            }
            catch (System.Exception ex)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage($"\nEnclosed text processing failed: {ex}");
                return false;
            }
        }

        private void ProcessPolygonTextRelation(Polyline polygon, DBText text)
        {
            // Only polylines on the selected layer are written.
            if (polygon.Layer == PolygonLayerCB.Text)
            {
                // Get the selected Table from the ODTListCB ComboBox
                var tables = Map3DTools.ObjectTableManager.GetODTListForOneEntity(polygon);
                if (tables.Count > 0)
                {
                    var selectedTableName = ODTListCB.Text;
                    var selectedTable = tables
                        .FirstOrDefault(table => table.Name == selectedTableName);

                    if (selectedTable != null)
                    {
                        UpdateObjectDataTable(selectedTable, polygon, text);
                    }
                }
            }
        }

        private void UpdateObjectDataTable(Autodesk.Gis.Map.ObjectData.Table table, Polyline polygon, DBText text)
        {
            // Get the ObjectTable records associated with the selected polygon
            using (Records records = table.GetObjectTableRecords(0, polygon.ObjectId, OpenMode.OpenForWrite, false))
            {
            FieldDefinitions fieldDefinitions = table.FieldDefinitions;

            if (records.Count > 0)
            {
                // Set the selected property in the Record to the content of the TEXT object
                foreach (Autodesk.Gis.Map.ObjectData.Record record in records)
                {
                    var objectTableRecord = Map3DTools.ObjectTableManager.GetRecordValues(record, fieldDefinitions);

                    // If the field name is not found, the index is -1 and the record is neither
                    // changed nor counted.
                    var index = fieldDefinitions.GetColumnIndex(ODPropCB.Text);
                    if (index != -1)
                    {
                        // A mismatch increments count and the loop moves on to the next record.
                        // The first record that passes is replaced: the old record is removed, the
                        // value map is edited, and a new record is built from it and attached to
                        // the polygon. The loop then stops, so at most one record per polygon
                        // changes.
                        if (ValidateFieldType(fieldDefinitions[index], text))
                        {
                            // Delete the old record
                            records.RemoveRecord();
                            // Change the record
                            objectTableRecord[ODPropCB.Text] = text.TextString;
                            var _Record = Map3DTools.ObjectTableManager.CreateUpdatedRecord(table, objectTableRecord);
                            // Add the record back to the table
                            table.AddRecord(_Record, polygon);
                            _Record.Dispose();
                            record.Dispose();
                            break;
                        }
                        else
                        {
                            count++;
                        }

                    }
                }
            }
            }
        }

        /// <summary>
        /// Maps the field's type name to a parse check. Character accepts any text. Integer needs
        /// int.TryParse in the current culture, so "12a" fails and is counted. Real passes any
        /// string that parses as float or double, such as "3.5". Every other type returns false and
        /// is always counted as a mismatch.
        /// </summary>
        private bool ValidateFieldType(Autodesk.Gis.Map.ObjectData.FieldDefinition fieldDef, DBText txt)
        {
            var valueTuple = false;
            switch (fieldDef.Type.ToString())
            { 
                case "Character":
                    valueTuple = true;
                    break;
                case "Integer":
                    valueTuple = int.TryParse(txt.TextString, out var ingeterValue);
                    break;
                case "Real":
                    valueTuple = float.TryParse(txt.TextString, out var floatValue) || double.TryParse(txt.TextString, out var doubleValue);
                    break;
                default:
                    valueTuple = false;
                    break;
            };
            return valueTuple;
        }

        private void PickPolyBtn_Click(object sender, EventArgs e)
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var opts = new PromptEntityOptions("\nSelect Polygon: ");
            opts.SetRejectMessage("\nOnly Polygon is allowed.");
            opts.AddAllowedClass(typeof(Polyline), true);
            var res = ed.GetEntity(opts);
            if (res.Status != PromptStatus.OK) return;
            var tObjId = res.ObjectId;

            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                var poly = tr.GetObject(tObjId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Polyline;

                // The early return disposes the read-only transaction without Commit. Nothing was
                // modified, so nothing is lost.
                if (!poly.Closed)
                {
                    System.Windows.Forms.MessageBox.Show("\nThe selected polyline is not closed. Please select a closed polyline.");
                    return;
                }

                PolygonLayerCB.SelectedItem = poly.Layer;
                PolygonLayerCB.Text = poly.Layer;

                var entityType = Functions.GetAutoCADTypeFromString("Polygon");
                // update ODTListCB

                var (tables, attributeReferences) = Map3DTools.ObjectTableManager.GetDataTableList(poly.Layer, entityType, "");
                // Replacing the DataSource lists the tables found for the picked polyline's layer.
                // When the selection changes, OdtSelectionChanged refills ODPropCB.
                ODTListCB.DataSource = tables;
                ODTListCB.DisplayMember = "Name";

                tr.Commit();
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout only. It wires the Load handler and the two pick buttons and the Process
        /// button. The table box's selection handler is attached in EnclosedData_Load instead.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.TxtLayerCB = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.PickTxtBtn = new System.Windows.Forms.Button();
            this.ProcessBtn = new System.Windows.Forms.Button();
            this.ODTListCB = new System.Windows.Forms.ComboBox();
            this.ODPropCB = new System.Windows.Forms.ComboBox();
            this.PickPolyBtn = new System.Windows.Forms.Button();

            this.PolygonLayerCB = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();

            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.PolygonLayerCB);
            this.groupBox1.Controls.Add(this.PickPolyBtn);
            this.groupBox1.Controls.Add(this.ODPropCB);
            this.groupBox1.Controls.Add(this.ODTListCB);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.TxtLayerCB);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.PickTxtBtn);
            this.groupBox1.Location = new System.Drawing.Point(13, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(440, 203);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(23, 113);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(71, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Object Table:";
            // 
            // TxtLayerCB
            // 
            this.TxtLayerCB.FormattingEnabled = true;
            this.TxtLayerCB.Location = new System.Drawing.Point(138, 69);
            this.TxtLayerCB.Name = "TxtLayerCB";
            this.TxtLayerCB.Size = new System.Drawing.Size(186, 21);
            this.TxtLayerCB.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(23, 74);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(85, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Text Layer Filter:";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(23, 34);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(102, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Polygon Layer Filter:";
            // 
            // PickTxtBtn
            // 
            this.PickTxtBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PickTxtBtn.Location = new System.Drawing.Point(344, 67);
            this.PickTxtBtn.Name = "PickTxtBtn";
            this.PickTxtBtn.Size = new System.Drawing.Size(90, 23);
            this.PickTxtBtn.TabIndex = 0;
            this.PickTxtBtn.Text = "Pick Object";
            this.PickTxtBtn.UseVisualStyleBackColor = true;
            this.PickTxtBtn.Click += new System.EventHandler(this.PickTxtBtn_Click);
            // 
            // ProcessBtn
            // 
            this.ProcessBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProcessBtn.Location = new System.Drawing.Point(263, 222);
            this.ProcessBtn.Name = "ProcessBtn";
            this.ProcessBtn.Size = new System.Drawing.Size(190, 27);
            this.ProcessBtn.TabIndex = 6;
            this.ProcessBtn.Text = "Select Polygons";
            this.ProcessBtn.UseVisualStyleBackColor = true;
            this.ProcessBtn.Click += new System.EventHandler(this.ProcessBtn_Click);
            // 
            // ODTListCB
            // 
            this.ODTListCB.FormattingEnabled = true;
            this.ODTListCB.Location = new System.Drawing.Point(138, 110);
            this.ODTListCB.Name = "ODTListCB";
            this.ODTListCB.Size = new System.Drawing.Size(186, 21);
            this.ODTListCB.TabIndex = 9;
            // 
            // ODPropCB
            // 
            this.ODPropCB.FormattingEnabled = true;
            this.ODPropCB.Location = new System.Drawing.Point(138, 152);
            this.ODPropCB.Name = "ODPropCB";
            this.ODPropCB.Size = new System.Drawing.Size(186, 21);
            this.ODPropCB.TabIndex = 10;
            // 
            // PickPolyBtn
            // 
            this.PickPolyBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.PickPolyBtn.Location = new System.Drawing.Point(344, 29);
            this.PickPolyBtn.Name = "PickPolyBtn";
            this.PickPolyBtn.Size = new System.Drawing.Size(90, 23);
            this.PickPolyBtn.TabIndex = 11;
            this.PickPolyBtn.Text = "Pick Object";
            this.PickPolyBtn.UseVisualStyleBackColor = true;
            this.PickPolyBtn.Click += new System.EventHandler(this.PickPolyBtn_Click);
            // 
            // PolygonLayerCB
            // 
            this.PolygonLayerCB.FormattingEnabled = true;
            this.PolygonLayerCB.Location = new System.Drawing.Point(138, 31);
            this.PolygonLayerCB.Name = "PolygonLayerCB";
            this.PolygonLayerCB.Size = new System.Drawing.Size(186, 21);
            this.PolygonLayerCB.TabIndex = 12;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(23, 155);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(109, 13);
            this.label4.TabIndex = 13;
            this.label4.Text = "Object Data Property:";
            // 
            // EnclosedData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(465, 261);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.ProcessBtn);
            this.Name = "EnclosedData";
            this.Text = "EnclosedData";
            this.Load += new System.EventHandler(this.EnclosedData_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
    }

}
