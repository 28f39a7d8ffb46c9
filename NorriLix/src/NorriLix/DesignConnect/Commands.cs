using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using DialogResult = System.Windows.Forms.DialogResult;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButton = System.Windows.Forms.MessageBoxButtons;
using MessageBoxImage = System.Windows.Forms.MessageBoxIcon;

namespace NorriLix.DesignConnect
{
    /// <summary>
    /// Each public method with a CommandMethod attribute is an AutoCAD command. Commands without
    /// CommandFlags run with AutoCAD's default flags.
    /// </summary>
    class Commands
    {
        [CommandMethod("DesignConnect", CommandFlags.Modal)]
        public void DesignConnect()
        {
            // The Controller constructor does all the work. The instance is not kept after the
            // command ends.
            Controller newController = new Controller();
        }

        [CommandMethod("UpdateParcelTags")]
        public void UpdateParcelTags()
        {
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            // Tags are linked to parcels through PIPEAREATAG xdata, and parcels to pipes through
            // PIPEAREA xdata; InsertParcelTag writes both. This command follows that chain to
            // recompute each tag's area.
            SelectionSet tagList = TagUtil.SelectAllTags(ed, db);

            foreach (SelectedObject selObj in tagList)
            {
                // Each tag gets its own transaction, so an AutoCAD error on one tag skips only
                // that tag.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        BlockReference tag = trans.GetObject(selObj.ObjectId, OpenMode.ForWrite) as BlockReference;
                        ResultBuffer tagRb = tag.GetXDataForApplication("PIPEAREATAG");
                        if (tagRb != null)
                        {
                            // Entry 0 of the xdata is the application name (code 1001). Entry 1 is
                            // the parcel handle, stored as a hex string.
                            Handle plineHandle = new Handle(long.Parse(tagRb.AsArray()[1].Value.ToString(), System.Globalization.NumberStyles.HexNumber));
                            // Passing false means a handle that is no longer in the drawing is not
                            // recreated.
                            ObjectId plineId = db.GetObjectId(false, plineHandle, 0);
                            Polyline parcel = trans.GetObject(plineId, OpenMode.ForRead) as Polyline;
                            foreach (ObjectId attId in tag.AttributeCollection)
                            {
                                AttributeReference attRef = trans.GetObject(attId, OpenMode.ForWrite) as AttributeReference;
                                if (parcel != null && attRef.Tag.Equals("AREA"))
                                {
                                    // Converts square metres to hectares, assuming the drawing is
                                    // in metres. For example, 25000 m² becomes "2.50". N2
                                    // formatting uses the current culture's separators.
                                    attRef.TextString = (parcel.Area / 10000).ToString("N2");
                                }
                            }
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception) { }
                    // The transaction is still committed after a caught AutoCAD exception, so any
                    // edits made before the error are kept.
                    trans.Commit();
                }
            }
        }

        [CommandMethod("ToggleLinksDisplay")]
        public void ToggleLinksDisplay()
        {
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            PromptResult pr = ed.GetKeywords("Select link display state", new string[] { "Shown", "Hidden" });

            if (pr.Status != PromptStatus.OK) return;

            // Add layers
            MiscUtil.AddLayer(db, Settings.Default.StormLayerPrefix + "-AREA-LINK");
            MiscUtil.AddLayer(db, Settings.Default.SanitaryLayerPrefix + "-AREA-LINK");

            // Existing links are always removed first. Shown then redraws them without duplicates,
            // and Hidden simply leaves them removed.
            TagUtil.RemoveAllLinkLines(ed, db);

            if (pr.StringResult == "Shown")
            {
                SelectionSet tagList = TagUtil.SelectAllTags(ed, db);
                foreach (SelectedObject selObj in tagList)
                {
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {
                        try
                        {
                            BlockReference tag = tr.GetObject(selObj.ObjectId, OpenMode.ForWrite) as BlockReference;
                            ResultBuffer tagRb = tag.GetXDataForApplication("PIPEAREATAG");
                            if (tagRb != null && tagRb.AsArray().Length != 0)
                            {
                                Handle plineHandle = new Handle(long.Parse(tagRb.AsArray()[1].Value.ToString(), System.Globalization.NumberStyles.HexNumber));
                                ObjectId plineId = db.GetObjectId(false, plineHandle, 0);
                                Polyline parcel = tr.GetObject(plineId, OpenMode.ForRead) as Polyline;
                                ResultBuffer plineRb = parcel == null ? null : parcel.GetXDataForApplication("PIPEAREA");
                                if (plineRb != null)
                                {
                                    // Follows the second link of the chain: the parcel's PIPEAREA
                                    // xdata holds the pipe handle at entry 1.
                                    Handle pipeHandle = new Handle(long.Parse(plineRb.AsArray()[1].Value.ToString(), System.Globalization.NumberStyles.HexNumber));
                                    ObjectId pipeId = db.GetObjectId(false, pipeHandle, 0);
                                    Pipe desPipe = tr.GetObject(pipeId, OpenMode.ForRead) as Pipe;

                                    Polyline newLink = new Polyline();
                                    // This matches a layer created above only when the parcel sits
                                    // on a layer named prefix + "-AREA".
                                    newLink.Layer = parcel.Layer + "-LINK";
                                    newLink.AddVertexAt(0, new Point2d(tag.Position.X, tag.Position.Y), 0, 0, 0);
                                    // This is the parcel's first vertex, not its centroid.
                                    Point3d parcelCenter = parcel.GetPoint3dAt(0);
                                    newLink.AddVertexAt(1, new Point2d(parcelCenter.X, parcelCenter.Y), 0, 0, 0);
                                    // The link ends at the point on the pipe nearest the tag, so
                                    // it follows the tag when the tag moves.
                                    Point3d desPipeCenter = desPipe.GetClosestPointTo(tag.Position);
                                    newLink.AddVertexAt(2, new Point2d(desPipeCenter.X, desPipeCenter.Y), 0, 0, 0);

                                    BlockTable blkTbl = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                                    BlockTableRecord blkTblRecord = tr.GetObject(blkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord; //Block table record for model space

                                    blkTblRecord.AppendEntity(newLink);
                                    tr.AddNewlyCreatedDBObject(newLink, true);
                                }
                            }
                        }
                        catch (Autodesk.AutoCAD.Runtime.Exception) { }
                        tr.Commit();
                    }
                }
            }
        }

        [CommandMethod("ElevationBands")]
        public void ElevationBands()
        {
            QuaviRen.frmColourBanding colBanding = new QuaviRen.frmColourBanding();
            // Shown as a modal dialog through AutoCAD, so the drawing cannot change while it is
            // open.
            DialogResult result = Application.ShowModalDialog(null, colBanding, false);

            if (result == DialogResult.OK)
            {
                Autodesk.AutoCAD.ApplicationServices.Document doc = Application.DocumentManager.MdiActiveDocument;
                // Regenerates only after OK, so the display picks up the banding changes.
                doc.Editor.Regen();
            }
        }

        [CommandMethod("InsertParcelTag")]
        public void InsertParcelTag()
        {
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            ObjectId blkId = ObjectId.Null;

            OpenFileDialog openFileDialog = new OpenFileDialog();
            // Set filter options.
            openFileDialog.Title = "Open Tag File";
            openFileDialog.DefaultExt = ".dwg";
            openFileDialog.Filter = "Tag files|*.dwg";

            string filepath = "";
            string pipeType = "";
            string blkName = "";

            // Add layers
            MiscUtil.AddLayer(db, Settings.Default.StormLayerPrefix + "-AREA-DATA");
            MiscUtil.AddLayer(db, Settings.Default.SanitaryLayerPrefix + "-AREA-DATA");

            // Tag needs to be added?
            PromptResult pr1 = ed.GetKeywords("Set or Edit Area Tag Block?", new string[] { "Set", "Edit" });
            // Edit reuses a tag block already in the drawing. It skips block import, attribute
            // checks and layer assignment.
            if (pr1.Status != PromptStatus.OK) return;
            string addTagInput = pr1.StringResult;

            if (addTagInput == "Set")
            {
                PromptResult pr2 = ed.GetKeywords("Storm or Sanitary tag?", new string[] { "Storm", "Sanitary" });
                if (pr2.Status != PromptStatus.OK) return;
                pipeType = pr2.StringResult;

                PromptResult pr3 = ed.GetKeywords("Default or Custom tag?", new string[] { "Default", "Custom" });
                if (pr3.Status != PromptStatus.OK) return;
                string defaultTag = pr3.StringResult;
                if (defaultTag == "Custom")
                {
                    DialogResult result = openFileDialog.ShowDialog();
                    // Cancel and close both end the command.
                    if (result != DialogResult.OK) return;

                    filepath = openFileDialog.FileName;
                    // A custom tag's block name is its file name, so C:\x\MYTAG.dwg defines block
                    // MYTAG.
                    blkName = Path.GetFileNameWithoutExtension(filepath);
                }
                else
                {
                    if (pipeType == "Storm") blkName = "STMTAG";
                    else blkName = "SANTAG";
                    // The default tags are STMTAG.dwg and SANTAG.dwg in a Support folder beside
                    // the add-in assembly.
                    filepath = MiscUtil.GetAssemblyPath(GetType()) + @"\Support" + @"\" + blkName + ".dwg";
                }

                // The external drawing is read without a document, only to copy it in as a block
                // definition.
                using (Database extDb = new Database(false, true))
                {
                    extDb.ReadDwgFile(filepath, FileShare.ReadWrite, false, null);
                    blkId = db.Insert(blkName, extDb, false);
                }

                List<string> attNames = new List<string>();
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTableRecord blkRef = tr.GetObject(blkId, OpenMode.ForRead) as BlockTableRecord;
                    foreach (ObjectId id in blkRef)
                    {
                        AttributeDefinition attDef = tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                        if (attDef != null)
                        {
                            // Constant attributes are skipped because a reference cannot hold a
                            // computed value for them.
                            if (!attDef.Constant)
                            {
                                attNames.Add(attDef.Tag);
                            }
                        }
                    }
                    tr.Commit();
                }

                // Every tag needs AREA. Storm tags also need COEFF, and sanitary tags need POP and
                // UNITS.
                if (!attNames.Contains("AREA"))
                {
                    MessageBox.Show("Tag must have AREA attribute!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (pipeType == "Storm" && !attNames.Contains("COEFF"))
                {
                    MessageBox.Show("Storm tag must have AREA and COEFF attributes!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                if (pipeType == "Sanitary" && (!attNames.Contains("POP") || !attNames.Contains("UNITS")))
                {
                    MessageBox.Show("Sanitary tag must have POP and UNITS attributes!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            PromptEntityResult pr = MiscUtil.SelectPipe(ed, "Select pipe");
            // Repeats pipe → parcel → tag until the user cancels the pipe prompt. Each round
            // commits on its own, so a cancel later in a round discards only that round.
            while (pr.Status == PromptStatus.OK)
            {
                Transaction tr = db.TransactionManager.StartTransaction();
                using (tr)
                {
                    Pipe pipe = tr.GetObject(pr.ObjectId, OpenMode.ForRead) as Pipe;

                    Polyline pline = null;
                    while (true)
                    {
                        PromptEntityResult parcelRes = MiscUtil.SelectPolyline(ed, "Select polyline parcel");
                        if (parcelRes.Status != PromptStatus.OK) return;
                        // Opened for write because PIPEAREA xdata is written to the parcel.
                        pline = tr.GetObject(parcelRes.ObjectId, OpenMode.ForWrite) as Polyline;
                        // Only a closed polyline is accepted, since the tag reports its area.
                        if (pline.Closed) break;
                        else ed.WriteMessage("SelectedComponentGroup polyline parcel is not closed! Select again.\n");
                    }
                    // The application name must be registered before xdata using it is assigned.
                    RegisterAppName("PIPEAREA", db);
                    ResultBuffer rb = new ResultBuffer(new TypedValue(1001, "PIPEAREA"), new TypedValue(1000, pipe.Handle));
                    // This replaces any earlier PIPEAREA xdata, so a parcel links to one pipe at a
                    // time.
                    pline.XData = rb;

                    BlockReference blk;
                    if (addTagInput == "Set")
                    {
                        PromptPointResult ppr = ed.GetPoint("Select insertion point");
                        if (ppr.Status != PromptStatus.OK) return;

                        //Tag block needs to be added
                        //Open the Block table record for write
                        BlockTableRecord btr = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

                        //Insert a new Block reference
                        blk = new BlockReference(ppr.Value, blkId);

                        // Set layer
                        if (pipeType == "Storm") blk.Layer = Settings.Default.StormLayerPrefix + "-AREA-DATA";
                        else blk.Layer = Settings.Default.SanitaryLayerPrefix + "-AREA-DATA";

                        //Add the new object to the Block table record and the transaction
                        btr.AppendEntity(blk);
                        // The reference is added to the database before its attributes, because
                        // attributes can only be appended to a database-resident reference.
                        tr.AddNewlyCreatedDBObject(blk, true);

                        //Open the block table
                        BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;

                        //Open the Block table record block definition
                        BlockTableRecord bd = tr.GetObject(bt[blkName], OpenMode.ForWrite) as BlockTableRecord;

                        //Loop through the entities in the block table record definition
                        foreach (ObjectId objID in bd)
                        {
                            AttributeDefinition ad = tr.GetObject(objID, OpenMode.ForRead) as AttributeDefinition;

                            //If there is an attribute definition
                            if (ad != null)
                            {
                                //If attribute is not a constant
                                if (!ad.Constant)
                                {
                                    //Create a new attribute reference from attribute definition
                                    AttributeReference ar = new AttributeReference();
                                    // BlockTransform places each attribute relative to the
                                    // insertion point.
                                    ar.SetAttributeFromBlock(ad, blk.BlockTransform);
                                    //Add the attribute to the block reference
                                    blk.AttributeCollection.AppendAttribute(ar);
                                    tr.AddNewlyCreatedDBObject(ar, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        PromptEntityResult res = MiscUtil.SelectBlock(ed, "Select tag block");
                        if (res.Status != PromptStatus.OK) return;
                        blk = tr.GetObject(res.ObjectId, OpenMode.ForWrite) as BlockReference;
                    }

                    foreach (ObjectId attrId in blk.AttributeCollection)
                    {
                        AttributeReference ref1 = tr.GetObject(attrId, OpenMode.ForWrite) as AttributeReference;
                        // Only AREA is filled in. The other attributes keep their definition
                        // defaults or their existing values.
                        if (ref1.Tag == "AREA")
                        {
                            ref1.TextString = (pline.Area / 10000).ToString("N2");
                        }
                    }

                    // The tag stores the parcel handle. This completes the chain tag → parcel →
                    // pipe that UpdateParcelTags and ToggleLinksDisplay follow.
                    RegisterAppName("PIPEAREATAG", db);
                    rb = new ResultBuffer(new TypedValue(1001, "PIPEAREATAG"), new TypedValue(1000, pline.Handle));
                    blk.XData = rb;

                    tr.Commit();
                }
                pr = MiscUtil.SelectPipe(ed, "Select pipe");
            }
        }

        private void RegisterAppName(string appName, Database db)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                RegAppTable regTable = trans.GetObject(db.RegAppTableId, OpenMode.ForRead) as RegAppTable;
                // The record is added only when the name is missing. The table is upgraded to
                // write only in that case.
                if (!regTable.Has(appName))
                {
                    using (RegAppTableRecord regRecord = new RegAppTableRecord())
                    {
                        regRecord.Name = appName;

                        regTable.UpgradeOpen();
                        regTable.Add(regRecord);
                        trans.AddNewlyCreatedDBObject(regRecord, true);
                    }
                }
                trans.Commit();
            }
        }
    }
}
