/*
 * Converts AutoCAD point nodes, single-line text and block references selected in the active
 * drawing into Civil 3D points by calling Common.Functions.SetAECCPt once for each accepted
 * object. The conversion mode is the text of the selected list box item. It decides the selection
 * filter, where the X, Y and elevation come from, and which block controls are enabled. Choosing a
 * block mode fills the block combo from Common.Functions.GetAllBlocks, and choosing a block fills
 * both attribute combos with its tag names. The database and editor captured in the constructor
 * serve every handler, and each handler opens its own transaction.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Conversion = Microsoft.VisualBasic.Conversion;

namespace VELNODEX.MySoftware
{
    /// <summary>
    /// Construct the form only while a drawing is active, since its controls and the db and editor
    /// fields are set up only in that case.
    /// </summary>
    public class ConvertAcadToAECC_FRM : Form
    {
        #region Field Region

        Document doc;
        /// <summary>
        /// Passed by ref to SetAECCPt, so that call may replace this field; every handler starts
        /// its transaction from it.
        /// </summary>
        Database db;
        /// <summary>
        /// Used for both selection prompts. ConvertBtn_Click prompts without hiding the form,
        /// whereas PickBlockBtn_Click hides it first.
        /// </summary>
        Editor editor;
        CivilDocument cDoc;

        private System.Windows.Forms.GroupBox propGB;
        private System.Windows.Forms.GroupBox convertGB;
        private System.Windows.Forms.Label layerLabel;
        private System.Windows.Forms.GroupBox attributesGB;
        private System.Windows.Forms.Button convertBtn;
        private System.Windows.Forms.TextBox descrTB;
        private System.Windows.Forms.TextBox layerTB;
        private System.Windows.Forms.Label dscrLabel;
        private System.Windows.Forms.CheckBox chkUseLayer;
        private System.Windows.Forms.CheckBox chkDelete;
        private System.Windows.Forms.Button quitBtn;
        private System.Windows.Forms.Label elevAttrLabel;
        private System.Windows.Forms.Button pickBlockBtn;
        private System.Windows.Forms.ComboBox descrAttributesCB;
        private System.Windows.Forms.Label descrAttrLabel;
        private System.Windows.Forms.ComboBox elevAttributesCB;
        /// <summary>
        /// Its Text is the mode key compared in ConvertBtn_Click and
        /// AcadObjTypeLB_SelectedIndexChanged, so the item strings added in InitializeComponent
        /// must stay identical to those case labels.
        /// </summary>
        private System.Windows.Forms.ListBox AcadObjTypeLB;
        /// <summary>
        /// Bound to the GetAllBlocks list with DisplayMember Name. Its Text, whether chosen from
        /// the list or set by PickBlockBtn_Click, is the name that block references are compared
        /// against.
        /// </summary>
        private System.Windows.Forms.ComboBox BlockNameCB;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructor Region

        /// <summary>
        /// When there is no active document, InitializeComponent is never called, so the form has
        /// no controls and db and editor stay null.
        /// </summary>
        public ConvertAcadToAECC_FRM()
        {
            // Read once, so the form keeps working on this document even if another drawing
            // becomes active while it is open.
            doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            cDoc = CivilApplication.ActiveDocument;
            // The constructor still returns a form object here, and the message is the only sign
            // that it has no controls.
            if (doc == null) { MessageBox.Show("No valid document found", "Point Tools Message", MessageBoxButtons.OK, MessageBoxIcon.Error); }
            else
            {
                db = doc.Database;
                editor = doc.Editor;
                // InitializeComponent has to run before the Enabled assignments below, because
                // those controls are created inside it.
                InitializeComponent();
                // Block-related controls start disabled until a block mode is chosen in the list
                // box.
                BlockNameCB.Enabled = false;
                elevAttributesCB.Enabled = false;
                descrAttributesCB.Enabled = false;
                pickBlockBtn.Enabled = false;
            }

        }
        #endregion
        #region Event Handling
        /// <summary>
        /// This prompts for entities of the chosen type and creates one survey point per supported
        /// object. It optionally erases each source object, and all work runs in one transaction.
        /// </summary>
        private void ConvertBtn_Click(object sender, EventArgs e)
        {
            //---------- Select Entities to Convert
            short[] DXFValue = new short[2];
            object[] obj = new object[2];
            // Declared outside the selection loop, so each branch has to assign elevOut before
            // calling SetAECCPt, or it keeps the previous object's value.
            double elevOut = 0.0;
            // Overwritten for every object in the selection, and only slots 0 and 1 reach
            // SetAECCPt.
            double[] coordOut = new double[3];
            DBPoint point;
            DBText text;
            BlockReference blkRef;
            // This counter is incremented per created point but is not shown to the user.
            long numberConverted = 0;
            string elevAttribute, descrAttribute;
            // Shared across the loop. In the 2D attribute mode, a first block that lacks the
            // chosen description tag is converted with this empty value.
            string description = "";
            string layer;
            // Checked before any transaction is started, so returning here changes nothing.
            if (AcadObjTypeLB.SelectedIndex == -1) { MessageBox.Show("Select a Conversion Type!", "Point Tools Message", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
            // The ObjectId.GetObject calls below open objects through this transaction, since it
            // is the top transaction while they run.
            using (var tr = db.TransactionManager.StartTransaction())
            {
                TypedValue[] dxfValues = new TypedValue[2];
                var acadObjType = AcadObjTypeLB.Text;
                // The object type is chosen by the list box text, so these case labels must match
                // the designer's item strings exactly.
                switch (acadObjType)
                {
                    case "3D Point Node":
                        dxfValues[0] = new TypedValue((int)DxfCode.Start, "POINT");
                        break;
                    case "Text Elevation - Insertion Point":
                        // Both text modes filter on TEXT only, so multiline text cannot be
                        // selected. The two modes differ only in which point of the DBText is
                        // used.
                        dxfValues[0] = new TypedValue((int)DxfCode.Start, "TEXT");
                        break;
                    case "Text Elevation - Attachment Point":
                        dxfValues[0] = new TypedValue((int)DxfCode.Start, "TEXT");
                        break;
                    case "3D Block":
                        // The filter admits every block reference. The block name test against
                        // BlockNameCB happens later, for each object.
                        dxfValues[0] = new TypedValue((int)DxfCode.Start, "INSERT");
                        break;
                    case "2D Block w Elev Attribute":
                        // When no elevation tag is chosen, the return leaves the using block, so
                        // the transaction is disposed without Commit and the drawing is untouched.
                        dxfValues[0] = new TypedValue((int)DxfCode.Start, "INSERT");
                        // check for elevation attribute comboBox
                        if (elevAttributesCB.SelectedIndex == -1) { MessageBox.Show("Select an Attribute!", "Point Tools Message", MessageBoxButtons.OK, MessageBoxIcon.Error); return; }
                        break;

                }
                // The "*" layer wildcard matches every layer, so this filter entry restricts only
                // the entity type set in slot 0.
                dxfValues[1] = new TypedValue((int)DxfCode.LayerName, "*");
                SelectionFilter filter = new SelectionFilter(dxfValues);
                // If the user cancels or selects nothing, the status is not OK. The transaction
                // still commits, but "Success" is not shown.
                PromptSelectionResult prompt = editor.GetSelection(filter);
                if (prompt.Status == PromptStatus.OK)
                {
                    // The using block disposes the selection set after the loop, while the
                    // transaction stays open for the erase and the Commit.
                    SelectionSet selSet = prompt.Value;
                    using (selSet)
                    {
                        foreach (SelectedObject obj1 in selSet)
                        {
                            if (!(obj1 is null))
                            {
                                // Opened for read only. The erase step later reopens the same id
                                // for write through tr.
                                DBObject dbObj = obj1.ObjectId.GetObject(OpenMode.ForRead);
                                // The unqualified class name decides the branch. For example, a
                                // selected TEXT entity yields "DBText".
                                string objType = dbObj.GetType().Name;
                                // Dispatch is by runtime class name, so the filter's DXF type
                                // names must stay consistent with these case labels.
                                switch (objType)
                                {
                                    case "DBPoint":
                                        point = (DBPoint)dbObj;
                                        // The point node's own Z becomes the new point's
                                        // elevation.
                                        elevOut = point.Position.Z;
                                        coordOut[0] = point.Position.X;
                                        coordOut[1] = point.Position.Y;
                                        // The Z slot is always 0 because the elevation is passed
                                        // separately to SetAECCPt.
                                        coordOut[2] = 0;
                                        description = descrTB.Text;
                                        // With chkUseLayer checked, the point goes on the source
                                        // object's layer. Otherwise it goes on the layerTB text,
                                        // which the designer presets to C-TOPO-PNTS.
                                        layer = (chkUseLayer.Checked) ? point.Layer : layerTB.Text;
                                        Common.Functions.SetAECCPt(ref db, coordOut[0], coordOut[1], elevOut, description, layer);
                                        numberConverted += 1;
                                        break;
                                    case "DBText":
                                        text = (DBText)dbObj;
                                        // Conversion.Val reads only the leading numeric part of
                                        // the label and returns 0 when there is none. For example,
                                        // "123.45 FT" gives 123.45 and "EL 123.45" gives 0.
                                        elevOut = Conversion.Val(text.TextString);
                                        // Insertion Point mode always uses Position. Any other
                                        // text mode that reaches here takes the attachment path in
                                        // the else branch.
                                        if (acadObjType == "Text Elevation - Insertion Point")
                                        {
                                            coordOut[0] = text.Position.X;
                                            coordOut[1] = text.Position.Y;
                                            coordOut[2] = 0;
                                        }
                                        else
                                        {
                                            // An alignment point at exactly (0,0) is treated as
                                            // unset, and the insertion point is used instead. Text
                                            // truly aligned at the drawing origin therefore also
                                            // falls back to its insertion point.
                                            if (text.AlignmentPoint.X == 0 && text.AlignmentPoint.Y == 0)
                                            {
                                                coordOut[0] = text.Position.X;
                                                coordOut[1] = text.Position.Y;
                                                coordOut[2] = 0;
                                            }
                                            else
                                            {
                                                // For example, text aligned at (10,5) gives a point
                                                // at X 10, Y 5 no matter where its insertion point
                                                // lies.
                                                coordOut[0] = text.AlignmentPoint.X;
                                                coordOut[1] = text.AlignmentPoint.Y;
                                                coordOut[2] = 0;
                                            }
                                        }
                                        description = descrTB.Text;
                                        layer = (chkUseLayer.Checked) ? text.Layer : layerTB.Text;
                                        Common.Functions.SetAECCPt(ref db, coordOut[0], coordOut[1], elevOut, description, layer);
                                        numberConverted += 1;
                                        break;
                                    case "BlockReference":
                                        // Shared by both block modes. X and Y always come from the
                                        // insertion point, and the elevation source depends on the
                                        // mode checked below.
                                        blkRef = (BlockReference)dbObj;
                                        coordOut[0] = blkRef.Position.X;
                                        coordOut[1] = blkRef.Position.Y;
                                        coordOut[2] = 0;
                                        if (acadObjType == "2D Block w Elev Attribute")
                                        {
                                            // Only references whose name equals the combo box's
                                            // Text get attribute values. Others are skipped, so they
                                            // produce no point and are not erased.
                                            if (blkRef.Name == BlockNameCB.Text)
                                            {
                                                // Read inside the block loop but changed only
                                                // between clicks, so every matching block uses the
                                                // same tags.
                                                elevAttribute = elevAttributesCB.Text;
                                                descrAttribute = descrAttributesCB.Text;
                                                // The elevation is reset for each block so that a
                                                // value from an earlier block cannot carry over when
                                                // this one lacks the elevation tag.
                                                elevOut = 0.0;
                                                // Every attribute is visited and nothing breaks the
                                                // loop, so if two attributes carry the elevation
                                                // tag, the last one's value wins. The same holds for
                                                // the description tag.
                                                foreach (ObjectId obj2 in blkRef.AttributeCollection)
                                                {
                                                    // Opened for read through the top transaction; each
                                                    // id in AttributeCollection is cast to
                                                    // AttributeReference.
                                                    AttributeReference attRef = (AttributeReference)obj2.GetObject(OpenMode.ForRead);
                                                    if (attRef.Tag == elevAttribute)
                                                        elevOut = Conversion.Val(attRef.TextString);
                                                    // With a description attribute chosen, only a
                                                    // matching tag changes the description, so a block
                                                    // without that tag keeps the description left from
                                                    // the previous object. With none chosen, the text
                                                    // box value is used.
                                                    if (!string.IsNullOrWhiteSpace(descrAttribute))
                                                    {
                                                        if (attRef.Tag == descrAttribute)
                                                            description = attRef.TextString;
                                                    }
                                                    else
                                                        description = descrTB.Text;
                                                }
                                            }
                                            else continue;

                                        }
                                        // A 3D block takes its elevation from its insertion Z, and
                                        // only references named as in the combo box's Text are
                                        // converted. In the 2D attribute mode, the elevation comes
                                        // only from the attribute.
                                        if (acadObjType == "3D Block") { if (blkRef.Name != BlockNameCB.Text) continue; elevOut = blkRef.Position.Z; description = descrTB.Text; }

                                        // Reached only by block references that are converted;
                                        // skipped ones have already left through continue.
                                        layer = (chkUseLayer.Checked) ? blkRef.Layer : layerTB.Text;
                                        // In the 2D attribute mode, elevOut is 0 here when no
                                        // attribute has the chosen elevation tag, or when its text
                                        // has no leading number, e.g. "N/A".
                                        Common.Functions.SetAECCPt(ref db, coordOut[0], coordOut[1], elevOut, description, layer);
                                        numberConverted += 1;

                                        break;
                                    // An object whose class name matches no case shows this
                                    // message once per object and, through continue, is neither
                                    // converted nor erased.
                                    default:
                                        MessageBox.Show("Invalid Block Type");
                                        continue;

                                }
                                // Erasing runs inside the same transaction as the point creation,
                                // so nothing is erased unless Commit below is reached. Any
                                // exception before then leaves the originals in place.
                                if (chkDelete.Checked == true)
                                {
                                    // Reopening the id for write through tr is needed because the
                                    // earlier open was read-only.
                                    var entToDelete = (Entity)tr.GetObject(obj1.ObjectId, OpenMode.ForWrite);
                                    entToDelete.Erase();
                                }


                            }
                        }

                    }
                }
                // Commit also runs when the prompt was cancelled; with no changes made, the
                // drawing is unaffected.
                tr.Commit();
            }
            // A run where every object was skipped, or where the prompt was cancelled, ends with
            // no message at all.
            if (numberConverted > 0) MessageBox.Show("Success");
            // Show() is called after the selection prompt so the dialog comes back into view once
            // the user has finished picking in the drawing.
            Show();
        }

        /// <summary>
        /// Lets the user pick one block reference in the drawing and copies its name into
        /// BlockNameCB, so the block does not have to be found in the list by hand.
        /// </summary>
        private void PickBlockBtn_Click(object sender, EventArgs e)
        {
            // The transaction is needed for the ObjectId.GetObject call below, which opens the
            // block reference through the top transaction.
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                TypedValue[] dxfValues = new TypedValue[1];
                // Restricting the filter to INSERT is what makes the BlockReference cast below
                // hold.
                dxfValues[0] = new TypedValue((int)DxfCode.Start, "INSERT");
                SelectionFilter filter = new SelectionFilter(dxfValues);
                PromptSelectionOptions promptOptions = new PromptSelectionOptions();
                // SingleOnly ends the prompt after the first pick. Only the first selected id is
                // used below.
                promptOptions.SingleOnly = true;
                promptOptions.MessageForAdding = "Select Block References:";
                // The form is hidden during the prompt so the user can pick in the drawing, then
                // shown again whatever the result.
                this.Hide();
                PromptSelectionResult prompt = editor.GetSelection(promptOptions, filter);
                this.Show();
                if (prompt.Status == PromptStatus.OK)
                {
                    SelectionSet selSet = prompt.Value;
                    //---- check if selection contains something
                    if (selSet.Count <= 0) { MessageBox.Show("No Valid Selection"); return; }
                    // Together with the Count check above, this guards the [0] index below. An
                    // empty selection returns inside the using block, so the transaction is
                    // disposed without Commit after making no changes.
                    ObjectId[] objIDs = selSet.GetObjectIds();
                    if (!objIDs.Any()) { MessageBox.Show("No Valid Selection"); return; }

                    // GetObjectIds is called again here, and only the first id is used.
                    ObjectId acadObj = selSet.GetObjectIds()[0];
                    BlockReference blockRef = (BlockReference)acadObj.GetObject(OpenMode.ForRead);
                    // Both SelectedText and Text are set. The conversion compares block names
                    // against Text.
                    BlockNameCB.SelectedText = blockRef.Name;
                    BlockNameCB.Text = blockRef.Name;




                }
                // Only reads were made, so committing records nothing in the drawing.
                tr.Commit();
            }
        }

        private void QuitBtn_Click(object sender, EventArgs e)
        {
            // Closing the form does not undo anything, because each conversion has already
            // committed its own transaction.
            Close();
        }

        /// <summary>
        /// This enables the block controls only for the two block modes, and refills the block list
        /// from GetAllBlocks each time one of those modes is chosen.
        /// </summary>
        private void AcadObjTypeLB_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Matched on item text, like ConvertBtn_Click; the three non-block modes fall to
            // default.
            switch (AcadObjTypeLB.Text)
            {
                    
                case "3D Block":
                    BlockNameCB.Enabled = true;
                    // The list is fetched again each time this mode is chosen, and the DataSource
                    // is reassigned.
                    var blockTableRecordList = Common.Functions.GetAllBlocks();
                    // Assigning a DataSource can raise SelectedIndexChanged on BlockNameCB, which
                    // refills the attribute lists for the first block.
                    BlockNameCB.DataSource = blockTableRecordList;
                    BlockNameCB.DisplayMember = "Name";
                    // In 3D Block mode the elevation comes from the insertion Z, so both attribute
                    // combos are disabled even if they are filled.
                    elevAttributesCB.Enabled = false;
                    descrAttributesCB.Enabled = false;
                    pickBlockBtn.Enabled = true;
                    break;
                case "2D Block w Elev Attribute":
                    BlockNameCB.Enabled = true;
                    var blockList = Common.Functions.GetAllBlocks();
                    BlockNameCB.DataSource = blockList;
                    BlockNameCB.DisplayMember = "Name";
                    // Only this mode uses the attribute combos, and ConvertBtn_Click requires an
                    // elevation tag to be chosen here.
                    elevAttributesCB.Enabled = true;
                    descrAttributesCB.Enabled = true;
                    pickBlockBtn.Enabled = true;
                    break;
                default:
                    // Disabling does not clear BlockNameCB or the attribute lists, so their values
                    // stay for the next time a block mode is chosen.
                    BlockNameCB.Enabled = false;
                    elevAttributesCB.Enabled = false;
                    descrAttributesCB.Enabled = false;
                    pickBlockBtn.Enabled = false;
                    break;
            }
        }



        private void ConvertAcadToAECC_FRM_Load(object sender, EventArgs e)
        {
        }
        #endregion

        #region Method Region
        /// <summary>
        /// This lists the attribute definition tags of the selected block in both attribute combo
        /// boxes. Each box is cleared first so tags from an earlier block do not remain.
        /// </summary>
        private void BlockNameCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            elevAttributesCB.Items.Clear();
            descrAttributesCB.Items.Clear();
            // The item is expected to be a BlockTableRecord from the data source. Any other item
            // makes this null.
            var blockInsert = BlockNameCB.SelectedItem as BlockTableRecord;
            // The transaction gives tr.GetObject a context for opening each entity of the block
            // definition.
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Iterating the record yields every entity id in the block definition. Only
                // AttributeDefinition objects contribute tags.
                if (blockInsert != null && blockInsert.HasAttributeDefinitions)
                {
                    // Enumerating the record yields its entity ids in order, and each one is
                    // opened to test whether it is an AttributeDefinition.
                    foreach (ObjectId id in blockInsert)
                    {
                        DBObject obj = tr.GetObject(id, OpenMode.ForRead);
                        AttributeDefinition attDef = obj as AttributeDefinition;
                        if (attDef != null)
                        {

                            // The same tag goes into both lists at the same index, so both combos
                            // offer identical choices. A definition with a repeated tag lists it
                            // twice.
                            elevAttributesCB.Items.Add(attDef.Tag);
                            descrAttributesCB.Items.Add(attDef.Tag);


                        }
                    }

                }
                // Committing a transaction that only read objects changes nothing in the database.
                tr.Commit();
            }
        }
        #endregion

        #region Designer Region
        /// <summary>
        /// Standard form disposal: the components container is disposed only when disposing is
        /// true, then base.Dispose releases the form and its controls.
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
        /// Creates the controls and wires six handlers: two SelectedIndexChanged handlers, three
        /// button Click handlers and Load. The constructor calls it only when a document exists.
        /// The AcadObjTypeLB item strings it adds are the mode keys that the handlers switch on.
        /// </summary>
        private void InitializeComponent()
        {
            this.propGB = new System.Windows.Forms.GroupBox();
            this.chkUseLayer = new System.Windows.Forms.CheckBox();
            this.descrTB = new System.Windows.Forms.TextBox();
            this.layerTB = new System.Windows.Forms.TextBox();
            this.dscrLabel = new System.Windows.Forms.Label();
            this.layerLabel = new System.Windows.Forms.Label();
            this.convertGB = new System.Windows.Forms.GroupBox();
            this.AcadObjTypeLB = new System.Windows.Forms.ListBox();
            this.chkDelete = new System.Windows.Forms.CheckBox();
            this.attributesGB = new System.Windows.Forms.GroupBox();
            this.descrAttributesCB = new System.Windows.Forms.ComboBox();
            this.descrAttrLabel = new System.Windows.Forms.Label();
            this.elevAttributesCB = new System.Windows.Forms.ComboBox();
            this.elevAttrLabel = new System.Windows.Forms.Label();
            this.pickBlockBtn = new System.Windows.Forms.Button();
            this.convertBtn = new System.Windows.Forms.Button();
            this.quitBtn = new System.Windows.Forms.Button();
            this.BlockNameCB = new System.Windows.Forms.ComboBox();
            this.propGB.SuspendLayout();
            this.convertGB.SuspendLayout();
            this.attributesGB.SuspendLayout();
            this.SuspendLayout();
            // 
            // propGB
            // 
            this.propGB.Controls.Add(this.chkUseLayer);
            this.propGB.Controls.Add(this.descrTB);
            this.propGB.Controls.Add(this.layerTB);
            this.propGB.Controls.Add(this.dscrLabel);
            this.propGB.Controls.Add(this.layerLabel);
            this.propGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.propGB.Location = new System.Drawing.Point(11, 12);
            this.propGB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.propGB.Name = "propGB";
            this.propGB.Padding = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.propGB.Size = new System.Drawing.Size(574, 96);
            this.propGB.TabIndex = 0;
            this.propGB.TabStop = false;
            this.propGB.Text = "AECC Point Default Properties:";
            // 
            // chkUseLayer
            // 
            this.chkUseLayer.AutoSize = true;
            this.chkUseLayer.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkUseLayer.Location = new System.Drawing.Point(248, 31);
            this.chkUseLayer.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.chkUseLayer.Name = "chkUseLayer";
            this.chkUseLayer.Size = new System.Drawing.Size(137, 21);
            this.chkUseLayer.TabIndex = 5;
            this.chkUseLayer.Text = "Use Object Layer";
            this.chkUseLayer.UseVisualStyleBackColor = true;
            // 
            // descrTB
            // 
            this.descrTB.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.descrTB.Location = new System.Drawing.Point(92, 58);
            this.descrTB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.descrTB.Name = "descrTB";
            this.descrTB.Size = new System.Drawing.Size(125, 23);
            this.descrTB.TabIndex = 3;
            this.descrTB.Text = "EXIST";
            // 
            // layerTB
            // 
            this.layerTB.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.layerTB.Location = new System.Drawing.Point(92, 31);
            this.layerTB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.layerTB.Name = "layerTB";
            this.layerTB.Size = new System.Drawing.Size(125, 23);
            this.layerTB.TabIndex = 2;
            this.layerTB.Text = "C-TOPO-PNTS";
            // 
            // dscrLabel
            // 
            this.dscrLabel.AutoSize = true;
            this.dscrLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dscrLabel.Location = new System.Drawing.Point(6, 60);
            this.dscrLabel.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.dscrLabel.Name = "dscrLabel";
            this.dscrLabel.Size = new System.Drawing.Size(83, 17);
            this.dscrLabel.TabIndex = 1;
            this.dscrLabel.Text = "Description:";
            // 
            // layerLabel
            // 
            this.layerLabel.AutoSize = true;
            this.layerLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.layerLabel.Location = new System.Drawing.Point(6, 31);
            this.layerLabel.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.layerLabel.Name = "layerLabel";
            this.layerLabel.Size = new System.Drawing.Size(48, 17);
            this.layerLabel.TabIndex = 0;
            this.layerLabel.Text = "Layer:";
            // 
            // convertGB
            // 
            this.convertGB.Controls.Add(this.AcadObjTypeLB);
            this.convertGB.Controls.Add(this.chkDelete);
            this.convertGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.convertGB.Location = new System.Drawing.Point(11, 124);
            this.convertGB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.convertGB.Name = "convertGB";
            this.convertGB.Padding = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.convertGB.Size = new System.Drawing.Size(315, 285);
            this.convertGB.TabIndex = 1;
            this.convertGB.TabStop = false;
            this.convertGB.Text = "Convert From:";
            // 
            // AcadObjTypeLB
            // 
            this.AcadObjTypeLB.FormattingEnabled = true;
            this.AcadObjTypeLB.ItemHeight = 15;
            this.AcadObjTypeLB.Items.AddRange(new object[] {
            "3D Point Node",
            "Text Elevation - Insertion Point",
            "Text Elevation - Attachment Point",
            "3D Block",
            "2D Block w Elev Attribute"});
            this.AcadObjTypeLB.Location = new System.Drawing.Point(9, 25);
            this.AcadObjTypeLB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.AcadObjTypeLB.Name = "AcadObjTypeLB";
            this.AcadObjTypeLB.Size = new System.Drawing.Size(297, 199);
            this.AcadObjTypeLB.TabIndex = 4;
            this.AcadObjTypeLB.SelectedIndexChanged += new System.EventHandler(this.AcadObjTypeLB_SelectedIndexChanged);
            // 
            // chkDelete
            // 
            this.chkDelete.AutoSize = true;
            this.chkDelete.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkDelete.Location = new System.Drawing.Point(9, 259);
            this.chkDelete.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.chkDelete.Name = "chkDelete";
            this.chkDelete.Size = new System.Drawing.Size(176, 21);
            this.chkDelete.TabIndex = 6;
            this.chkDelete.Text = "Delete after Conversion";
            this.chkDelete.UseVisualStyleBackColor = true;
            // 
            // attributesGB
            // 
            this.attributesGB.Controls.Add(this.BlockNameCB);
            this.attributesGB.Controls.Add(this.descrAttributesCB);
            this.attributesGB.Controls.Add(this.descrAttrLabel);
            this.attributesGB.Controls.Add(this.elevAttributesCB);
            this.attributesGB.Controls.Add(this.elevAttrLabel);
            this.attributesGB.Controls.Add(this.pickBlockBtn);
            this.attributesGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.attributesGB.Location = new System.Drawing.Point(336, 130);
            this.attributesGB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.attributesGB.Name = "attributesGB";
            this.attributesGB.Padding = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.attributesGB.Size = new System.Drawing.Size(249, 278);
            this.attributesGB.TabIndex = 2;
            this.attributesGB.TabStop = false;
            this.attributesGB.Text = "Block with Attributes:";
            // 
            // descrAttributesCB
            // 
            this.descrAttributesCB.FormattingEnabled = true;
            this.descrAttributesCB.Location = new System.Drawing.Point(7, 185);
            this.descrAttributesCB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.descrAttributesCB.Name = "descrAttributesCB";
            this.descrAttributesCB.Size = new System.Drawing.Size(237, 23);
            this.descrAttributesCB.TabIndex = 8;
            // 
            // descrAttrLabel
            // 
            this.descrAttrLabel.AutoSize = true;
            this.descrAttrLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.descrAttrLabel.Location = new System.Drawing.Point(4, 161);
            this.descrAttrLabel.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.descrAttrLabel.Name = "descrAttrLabel";
            this.descrAttrLabel.Size = new System.Drawing.Size(170, 17);
            this.descrAttrLabel.TabIndex = 7;
            this.descrAttrLabel.Text = "Pick Description Attribute:";
            // 
            // elevAttributesCB
            // 
            this.elevAttributesCB.FormattingEnabled = true;
            this.elevAttributesCB.Location = new System.Drawing.Point(7, 130);
            this.elevAttributesCB.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.elevAttributesCB.Name = "elevAttributesCB";
            this.elevAttributesCB.Size = new System.Drawing.Size(237, 23);
            this.elevAttributesCB.TabIndex = 6;
            // 
            // elevAttrLabel
            // 
            this.elevAttrLabel.AutoSize = true;
            this.elevAttrLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.elevAttrLabel.Location = new System.Drawing.Point(4, 107);
            this.elevAttrLabel.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.elevAttrLabel.Name = "elevAttrLabel";
            this.elevAttrLabel.Size = new System.Drawing.Size(157, 17);
            this.elevAttrLabel.TabIndex = 5;
            this.elevAttrLabel.Text = "Pick Elevation Attribute:";
            // 
            // pickBlockBtn
            // 
            this.pickBlockBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.pickBlockBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pickBlockBtn.Location = new System.Drawing.Point(7, 34);
            this.pickBlockBtn.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.pickBlockBtn.Name = "pickBlockBtn";
            this.pickBlockBtn.Size = new System.Drawing.Size(237, 28);
            this.pickBlockBtn.TabIndex = 1;
            this.pickBlockBtn.Text = "Pick Block";
            this.pickBlockBtn.UseVisualStyleBackColor = false;
            this.pickBlockBtn.Click += new System.EventHandler(this.PickBlockBtn_Click);
            // 
            // convertBtn
            // 
            this.convertBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.convertBtn.FlatAppearance.BorderColor = System.Drawing.Color.RoyalBlue;
            this.convertBtn.FlatAppearance.BorderSize = 3;
            this.convertBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.convertBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.convertBtn.Location = new System.Drawing.Point(11, 423);
            this.convertBtn.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.convertBtn.Name = "convertBtn";
            this.convertBtn.Size = new System.Drawing.Size(189, 43);
            this.convertBtn.TabIndex = 0;
            this.convertBtn.Text = "Convert";
            this.convertBtn.UseVisualStyleBackColor = false;
            this.convertBtn.Click += new System.EventHandler(this.ConvertBtn_Click);
            // 
            // quitBtn
            // 
            this.quitBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.quitBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.quitBtn.Location = new System.Drawing.Point(438, 423);
            this.quitBtn.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.quitBtn.Name = "quitBtn";
            this.quitBtn.Size = new System.Drawing.Size(147, 43);
            this.quitBtn.TabIndex = 3;
            this.quitBtn.Text = "Quit";
            this.quitBtn.UseVisualStyleBackColor = false;
            this.quitBtn.Click += new System.EventHandler(this.QuitBtn_Click);
            // 
            // BlockNameCB
            // 
            this.BlockNameCB.FormattingEnabled = true;
            this.BlockNameCB.Location = new System.Drawing.Point(7, 64);
            this.BlockNameCB.Margin = new System.Windows.Forms.Padding(1);
            this.BlockNameCB.Name = "BlockNameCB";
            this.BlockNameCB.Size = new System.Drawing.Size(237, 23);
            this.BlockNameCB.TabIndex = 9;
            this.BlockNameCB.SelectedIndexChanged += new System.EventHandler(this.BlockNameCB_SelectedIndexChanged);
            // 
            // ConvertAcadToAECC_FRM
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(598, 476);
            this.Controls.Add(this.quitBtn);
            this.Controls.Add(this.convertBtn);
            this.Controls.Add(this.attributesGB);
            this.Controls.Add(this.convertGB);
            this.Controls.Add(this.propGB);
            this.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.Name = "ConvertAcadToAECC_FRM";
            this.Text = "Convert AutoCAD Entities to Civil 3D AECC Points";
            this.Load += new System.EventHandler(this.ConvertAcadToAECC_FRM_Load);
            this.propGB.ResumeLayout(false);
            this.propGB.PerformLayout();
            this.convertGB.ResumeLayout(false);
            this.convertGB.PerformLayout();
            this.attributesGB.ResumeLayout(false);
            this.attributesGB.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
