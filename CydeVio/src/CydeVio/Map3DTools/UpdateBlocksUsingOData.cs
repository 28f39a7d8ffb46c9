/*
 * Runs a modeless-style dialog that copies object data from closed polylines onto the attributes
 * of block references lying inside them. On load the two layer lists are filled. The pick buttons
 * fill the layer, block name and table choices from entities picked in the drawing. The Process
 * button collects the polylines on the chosen layer and the matching blocks, then tests each
 * block's insertion point against each polyline. For every hit, the records of the chosen table on
 * that polyline are written into attributes with equal tags. All writes run inside one outer
 * transaction that is committed only if nothing throws.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Gis.Map;
using Autodesk.Gis.Map.ObjectData;
using Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CydeVio.Map3DTools
{
    /// <summary>
    /// Dialog whose combo box and text box contents, not separate fields, carry the user's choices;
    /// the Process step reads them back through their Text properties, so typed and picked values
    /// work the same way.
    /// </summary>
    public class UpdateBlocksUsingOData : Form
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button ProcessBtn;
        private System.Windows.Forms.ComboBox OdtListCB;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button PickBLockBtn;
        private System.Windows.Forms.Button PickPolygonBtn;
        private System.Windows.Forms.ComboBox BlockLayerCB;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox PolygonLayerCB;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox BlockNameTB;

        /// <summary>
        /// Captured once by the field initializers, so prompts go to the document that was active
        /// when the form was built, even if the user switches drawings later.
        /// </summary>
        Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Editor acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

        private System.ComponentModel.IContainer components = null;

        public UpdateBlocksUsingOData()
        {
            InitializeComponent();
            MinimizeBox = false;
            MaximizeBox = false;
        }

        private void PickPolygonBtn_Click(object sender, EventArgs e)
        {
            PromptEntityOptions options = new PromptEntityOptions("\nSelect Polygon: ");
            options.SetRejectMessage("\nOnly Polygon is allowed.");
            options.AddAllowedClass(typeof(Polyline), true);

            PromptEntityResult result = acEd.GetEntity(options);

            if (result.Status != PromptStatus.OK)
                return;

            ObjectId polylineId = result.ObjectId;

            using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                Polyline polygon = tr.GetObject(polylineId, OpenMode.ForRead) as Polyline;

                if (!polygon.Closed)
                {
                    MessageBox.Show("\nThe selected polyline is not closed. Please select a closed polyline.");
                    return;
                }

                // The list holds layer objects rather than strings, so Text is also set, which
                // makes the layer name appear even when no item equals the string.
                PolygonLayerCB.SelectedItem = polygon.Layer;
                PolygonLayerCB.Text = polygon.Layer;

                Type type = Functions.GetAutoCADTypeFromString("Polygon");
                // Only the table list is used here; the chosen table is matched again by its name
                // when processing.
                var lists = ObjectTableManager.GetDataTableList(polygon.Layer, type, "");
                var odTableList = lists.Item1;
                var attList = lists.Item2;

                OdtListCB.DataSource = odTableList;
                OdtListCB.DisplayMember = "Name";

                tr.Commit();
            }
        }

        /// <summary>
        /// Layer names containing a pipe (layers from external references) are left out. Each combo
        /// box gets its own list so that choosing in one does not move the selection of the other
        /// through a shared binding.
        /// </summary>
        private void EnclosedObject_Load(object sender, EventArgs e)
        {
            var allLayers = Functions.GetLayerList();

            PolygonLayerCB.DataSource = allLayers.Where(a => !a.Name.Contains("|")).OrderBy(a => a.Name).ToList();
            PolygonLayerCB.DisplayMember = "Name";

            BlockLayerCB.DataSource = allLayers.Where(a => !a.Name.Contains("|")).OrderBy(a => a.Name).ToList();
            BlockLayerCB.DisplayMember = "Name";
        }

        private void PickBLockBtn_Click(object sender, EventArgs e)
        {
            PromptEntityOptions options = new PromptEntityOptions("\nSelect Block: ");
            options.SetRejectMessage("\nOnly Block is allowed.");
            options.AddAllowedClass(typeof(BlockReference), true);

            PromptEntityResult result = acEd.GetEntity(options);

            if (result.Status != PromptStatus.OK)
                return;

            ObjectId blockId = result.ObjectId;

            using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                BlockReference block = tr.GetObject(blockId, OpenMode.ForRead) as BlockReference;

                // As in the polygon picker, Text carries the name into later processing.
                BlockLayerCB.SelectedItem = block.Layer;
                BlockLayerCB.Text = block.Layer;
                BlockNameTB.Text = block.Name;

                tr.Commit();
            }
        }

        /// <summary>
        /// Layer and block name come from the controls' Text, so hand-typed names are accepted. The
        /// form closes only after a successful run, leaving the choices in place for a retry
        /// otherwise.
        /// </summary>
        private void ProcessBtn_Click(object sender, EventArgs e)
        {
            if (!ValidateInputs())
                return;

            List<Autodesk.AutoCAD.DatabaseServices.Entity> polygons = ObjectTableManager.GetObjectsByLayerAndTypeAndName(typeof(Autodesk.AutoCAD.DatabaseServices.Polyline), PolygonLayerCB.Text, null);
            List<Autodesk.AutoCAD.DatabaseServices.Entity> blocks = ObjectTableManager.GetObjectsByLayerAndTypeAndName(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference), BlockLayerCB.Text, BlockNameTB.Text);

            if (ProcessPolygonsAndBlocks(polygons, blocks))
            {
                MessageBox.Show("The process is done!");
                Close();
            }
            else
            {
                MessageBox.Show("Something went wrong. Please try again.");
            }
        }

        private bool ValidateInputs()
        {
            // Layer "0" is refused along with empty input, since it is AutoCAD's default layer
            // that every drawing has.
            if (string.IsNullOrEmpty(BlockLayerCB.Text) || BlockLayerCB.Text == "0")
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

        /// <summary>
        /// Every block is tested against every polygon, so the cost is polygons × blocks. A block
        /// inside overlapping polygons is written once per containing polygon, and for shared tags
        /// the last polygon in list order wins. Any exception leaves the outer transaction
        /// uncommitted, so disposing it rolls back the attribute changes made in the nested
        /// transactions as well.
        /// </summary>
        private bool ProcessPolygonsAndBlocks(List<Autodesk.AutoCAD.DatabaseServices.Entity> polygons, List<Autodesk.AutoCAD.DatabaseServices.Entity> blocks)
        {
            try
            {
                using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    foreach (Autodesk.AutoCAD.DatabaseServices.Entity entity in polygons)
                    {
                        Polyline polygon = tr.GetObject(entity.ObjectId, OpenMode.ForWrite) as Polyline;
                        if (!polygon.Closed)
                            continue;

                        foreach (Autodesk.AutoCAD.DatabaseServices.Entity blockRef in blocks)
                        {
                            BlockReference block = blockRef as BlockReference;
                            // The insertion point is projected onto the world XY plane, which
                            // drops Z, so elevation plays no part in the test.
                            if (block != null &&
                                IsPointInPolygon(block.Position.Convert2d(new Plane()), polygon))
                            {
                                MapObjectDataToBlock(polygon, block);
                            }
                        }
                    }

                    tr.Commit();
                    return true;
                }
            }
            catch (System.Exception ex)
            {
                acEd.WriteMessage($"\nBlock update processing failed: {ex}");
                return false;
            }
        }

        /// <summary>
        /// Even-odd ray casting: a ray from the point toward +X crosses the outline an odd number
        /// of times only when the point is inside. Example with square (0,0),(10,0),(10,10),(0,10)
        /// and point (5,5): only edge (10,0)-(10,10) straddles Y=5 with its crossing at X=10 &gt;
        /// 5, giving one toggle and true. An arc segment flips it again between its chord and the
        /// arc. EnclosedBlock and EnclosedText test their points with it too.
        /// </summary>
        internal static bool IsPointInPolygon(Point2d point, Polyline polygon)
        {
            int numVertices = polygon.NumberOfVertices;
            bool isInside = false;

            // j starts at the last vertex, so the first pass tests the closing edge from the last
            // vertex back to the first.
            for (int i = 0, j = numVertices - 1; i < numVertices; j = i++)
            {
                Point2d vertexI = polygon.GetPoint2dAt(i);
                Point2d vertexJ = polygon.GetPoint2dAt(j);

                // The division is reached only when the edge's ends lie on opposite sides of
                // point.Y, so vertexJ.Y − vertexI.Y is never zero there.
                if (((vertexI.Y > point.Y) != (vertexJ.Y > point.Y)) &&
                    (point.X < (vertexJ.X - vertexI.X) * (point.Y - vertexI.Y) / (vertexJ.Y - vertexI.Y) + vertexI.X))
                {
                    isInside = !isInside;
                }

                // An arc segment also toggles the result when the point lies between its chord
                // and the arc, i.e. inside the circle and on the arc's side of the chord.
                if (polygon.GetSegmentType(j) == SegmentType.Arc)
                {
                    double bulge = polygon.GetBulgeAt(j);
                    double side = (vertexI.X - vertexJ.X) * (point.Y - vertexJ.Y) - (vertexI.Y - vertexJ.Y) * (point.X - vertexJ.X);
                    CircularArc2d arc = polygon.GetArcSegment2dAt(j);
                    if (side * bulge < 0 && point.GetDistanceTo(arc.Center) < arc.Radius)
                    {
                        isInside = !isInside;
                    }
                }
            }

            return isInside;
        }

        /// <summary>
        /// Reads only the table whose name equals the table combo box text; a polygon without that
        /// table leaves the block untouched. When a polygon holds several records of that table,
        /// each one is applied in turn, so later records overwrite tags set by earlier ones.
        /// </summary>
        private void MapObjectDataToBlock(Polyline polygon, BlockReference blockRef)
        {
            List<Autodesk.Gis.Map.ObjectData.Table> odTableList = GetODTListForOneEntity(polygon);

            if (odTableList.Count > 0)
            {
                string selectedTableName = OdtListCB.Text;
                var odTable = odTableList.FirstOrDefault(table => table.Name == selectedTableName);
                if (odTable != null)
                {
                    using (var odrecords = odTable.GetObjectTableRecords(0, polygon.ObjectId, Autodesk.Gis.Map.Constants.OpenMode.OpenForWrite, false))
                    {
                        var fDefns = odTable.FieldDefinitions;
                        if (odrecords.Count > 0)
                        {
                            foreach (Autodesk.Gis.Map.ObjectData.Record rec in odrecords)
                            {
                                var odDict = ObjectTableManager.GetRecordValues(rec, fDefns);

                                SetBlockAttribute(blockRef, odDict);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns each distinct table that has at least one record on the entity, or an empty list
        /// when it has none. The name check prevents duplicates, because one object can carry
        /// several records from the same table.
        /// </summary>
        private List<Autodesk.Gis.Map.ObjectData.Table> GetODTListForOneEntity(Autodesk.AutoCAD.DatabaseServices.Entity entity)
        {
            var odTableList = new List<Autodesk.Gis.Map.ObjectData.Table>();
            ObjectId id = entity.ObjectId;
            Database db = HostApplicationServices.WorkingDatabase;

            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                Tables tables = HostMapApplicationServices.Application.ActiveProject.ODTables;
                using (Records odrecords = tables.GetObjectRecords(0, entity.ObjectId, Autodesk.Gis.Map.Constants.OpenMode.OpenForRead, true))
                {
                    if (odrecords.Count != 0)
                    {
                        foreach (Record odRecord in odrecords)
                        {
                            if (!odTableList.Any(table => table.Name == odRecord.TableName))
                            {
                                odTableList.Add(tables[odRecord.TableName]);
                            }
                        }
                    }
                }

                ts.Commit();
            }

            return odTableList;
        }

        private void SetBlockAttribute(BlockReference blockRef, Dictionary<string, string> odDict)
        {
            // Attributes whose tag is not a key in the dictionary keep their current text. The
            // transaction started here nests inside the caller's, so its commit takes effect only
            // if the outer one commits.
            if (blockRef.AttributeCollection.Count != 0)
            {
                using (Transaction ts = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    foreach (ObjectId attId in blockRef.AttributeCollection)
                    {
                        AttributeReference attRef = ts.GetObject(attId, OpenMode.ForWrite) as AttributeReference;
                        if (attRef != null)
                        {
                            if (odDict.ContainsKey(attRef.Tag))
                            {
                                attRef.TextString = odDict[attRef.Tag];
                            }
                        }
                    }
                    ts.Commit();
                }
            }
        }

        /// <summary>
        /// Releases designer components before letting the base form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls and wires the three button Click handlers and the form's Load
        /// handler; the tab order follows the TabIndex values set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.BlockNameTB = new System.Windows.Forms.TextBox();
            this.OdtListCB = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.PickBLockBtn = new System.Windows.Forms.Button();
            this.PickPolygonBtn = new System.Windows.Forms.Button();
            this.BlockLayerCB = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.PolygonLayerCB = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.ProcessBtn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.BlockNameTB);
            this.groupBox1.Controls.Add(this.OdtListCB);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.PickBLockBtn);
            this.groupBox1.Controls.Add(this.PickPolygonBtn);
            this.groupBox1.Controls.Add(this.BlockLayerCB);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.PolygonLayerCB);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(13, 14);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(430, 231);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Parameters:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(31, 194);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(97, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "Object Data Table:";
            // 
            // BlockNameTB
            // 
            this.BlockNameTB.Location = new System.Drawing.Point(139, 140);
            this.BlockNameTB.Name = "BlockNameTB";
            this.BlockNameTB.Size = new System.Drawing.Size(194, 20);
            this.BlockNameTB.TabIndex = 8;
            // 
            // OdtListCB
            // 
            this.OdtListCB.FormattingEnabled = true;
            this.OdtListCB.Location = new System.Drawing.Point(139, 191);
            this.OdtListCB.Name = "OdtListCB";
            this.OdtListCB.Size = new System.Drawing.Size(194, 21);
            this.OdtListCB.TabIndex = 7;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(31, 143);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(68, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Block Name:";
            // 
            // PickBLockBtn
            // 
            this.PickBLockBtn.Location = new System.Drawing.Point(339, 87);
            this.PickBLockBtn.Name = "PickBLockBtn";
            this.PickBLockBtn.Size = new System.Drawing.Size(75, 23);
            this.PickBLockBtn.TabIndex = 5;
            this.PickBLockBtn.Text = "Pick Object";
            this.PickBLockBtn.UseVisualStyleBackColor = true;
            this.PickBLockBtn.Click += new System.EventHandler(this.PickBLockBtn_Click);
            // 
            // PickPolygonBtn
            // 
            this.PickPolygonBtn.Location = new System.Drawing.Point(339, 39);
            this.PickPolygonBtn.Name = "PickPolygonBtn";
            this.PickPolygonBtn.Size = new System.Drawing.Size(75, 23);
            this.PickPolygonBtn.TabIndex = 4;
            this.PickPolygonBtn.Text = "Pick Object";
            this.PickPolygonBtn.UseVisualStyleBackColor = true;
            this.PickPolygonBtn.Click += new System.EventHandler(this.PickPolygonBtn_Click);
            // 
            // BlockLayerCB
            // 
            this.BlockLayerCB.FormattingEnabled = true;
            this.BlockLayerCB.Location = new System.Drawing.Point(139, 89);
            this.BlockLayerCB.Name = "BlockLayerCB";
            this.BlockLayerCB.Size = new System.Drawing.Size(194, 21);
            this.BlockLayerCB.TabIndex = 3;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(31, 92);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(91, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Block Layer Filter:";
            // 
            // PolygonLayerCB
            // 
            this.PolygonLayerCB.FormattingEnabled = true;
            this.PolygonLayerCB.Location = new System.Drawing.Point(139, 41);
            this.PolygonLayerCB.Name = "PolygonLayerCB";
            this.PolygonLayerCB.Size = new System.Drawing.Size(194, 21);
            this.PolygonLayerCB.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(31, 44);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(102, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Polygon Layer Filter:";
            // 
            // ProcessBtn
            // 
            this.ProcessBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ProcessBtn.Location = new System.Drawing.Point(272, 251);
            this.ProcessBtn.Name = "ProcessBtn";
            this.ProcessBtn.Size = new System.Drawing.Size(171, 31);
            this.ProcessBtn.TabIndex = 1;
            this.ProcessBtn.Text = "Process";
            this.ProcessBtn.UseVisualStyleBackColor = true;
            this.ProcessBtn.Click += new System.EventHandler(this.ProcessBtn_Click);
            // 
            // UpdateBlocksUsingOData
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(455, 296);
            this.Controls.Add(this.ProcessBtn);
            this.Controls.Add(this.groupBox1);
            this.Name = "UpdateBlocksUsingOData";
            this.Text = "EnclosedObject";
            this.Load += new System.EventHandler(this.EnclosedObject_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
