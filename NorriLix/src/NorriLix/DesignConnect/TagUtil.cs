/*
 * Finds and edits AutoCAD objects that link area tags to pipes, on layers named from the Settings
 * prefixes. Tags are block references on the -AREA-DATA layers, and link lines are lightweight
 * polylines on the -AREA-LINK layers. A tag's PIPEAREATAG xdata holds the handle of its link
 * polyline, whose PIPEAREA xdata holds a pipe's handle, and GetTagFromPipe follows that chain back
 * from a pipe. The attribute getters and setters each use their own transaction to read or write
 * one attribute of a tag by its tag name.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;
using System;

namespace NorriLix.DesignConnect
{
    class TagUtil
    {
        public static SelectionSet SelectAllTags(Editor ed, Database db)
        {
            // The filter reads as: the layer is the storm prefix plus "-AREA-DATA" or the sanitary
            // prefix plus "-AREA-DATA", and the entity type is INSERT. With the default prefixes
            // that means C-STRM-AREA-DATA or C-SSWR-AREA-DATA.
            TypedValue[] tvs = {
                new TypedValue((int)DxfCode.Operator, "<and"),
                    new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.LayerName, DesignConnect.Settings.Default.StormLayerPrefix + "-AREA-DATA"),
                        new TypedValue((int)DxfCode.LayerName, DesignConnect.Settings.Default.SanitaryLayerPrefix + "-AREA-DATA"),
                    new TypedValue((int)DxfCode.Operator, "or>"),
                    new TypedValue((int)DxfCode.Start, "INSERT"),
                new TypedValue((int)DxfCode.Operator, "and>") };

            SelectionFilter filter = new SelectionFilter(tvs);
            PromptSelectionResult res = ed.SelectAll(filter);

            // Any non-OK status, such as when nothing matches, gives an empty set, so callers can
            // iterate without a null check.
            if (res.Status != PromptStatus.OK)
                return SelectionSet.FromObjectIds(new ObjectId[0]);

            return res.Value;
        }

        public static void RemoveAllLinkLines(Editor ed, Database db)
        {
            // Same layer test as SelectAllTags but on the -AREA-LINK layers, and limited to
            // LWPOLYLINE entities.
            TypedValue[] tvs = {
                new TypedValue((int)DxfCode.Operator, "<and"),
                    new TypedValue((int)DxfCode.Operator, "<or"),
                        new TypedValue((int)DxfCode.LayerName, DesignConnect.Settings.Default.StormLayerPrefix + "-AREA-LINK"),
                        new TypedValue((int)DxfCode.LayerName, DesignConnect.Settings.Default.SanitaryLayerPrefix + "-AREA-LINK"),
                    new TypedValue((int)DxfCode.Operator, "or>"),
                    new TypedValue((int)DxfCode.Start, "LWPOLYLINE"),
                new TypedValue((int)DxfCode.Operator, "and>") };

            SelectionFilter filter = new SelectionFilter(tvs);
            PromptSelectionResult res = ed.SelectAll(filter);

            if (res.Status != PromptStatus.OK)
                return;

            foreach (SelectedObject obj2 in res.Value)
            {
                // Each polyline is erased and committed in its own transaction, so erasures made
                // before a failure stay committed.
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    Polyline link = trans.GetObject(obj2.ObjectId, OpenMode.ForWrite) as Polyline;
                    link.Erase();
                    trans.Commit();
                }
            }
            return;
        }

        // this method finds the tag that is tied to the given pipe
        public static BlockReference GetTagFromPipe(Editor ed, Database db, Pipe pipe, OpenMode openMode)
        {
            // tag holds the candidate opened in the current pass and is reset at the end of each
            // pass, so it survives only through the break. The result is null when no tag matches
            // or no tags exist.
            BlockReference tag = null;
            
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                foreach (SelectedObject obj in SelectAllTags(ed, db))
                {
                    tag = trans.GetObject(obj.ObjectId, openMode) as BlockReference;

                    // AutoCAD runtime errors, such as a stored handle that no longer resolves, are
                    // swallowed, and the tag is then counted as non-matching.
                    try
                    {
                        ResultBuffer buf = tag.GetXDataForApplication("PIPEAREATAG");

                        // if the tag is linked to some line
                        if (buf != null)
                        {
                            // Element 1 of the tag's xdata is read as the link polyline's handle
                            // string.
                            string handleStr = buf.AsArray()[1].Value.ToString();
                            Handle linkedPipe = MiscUtil.ConvertStringToHandle(handleStr);

                            ObjectId pipeId = db.GetObjectId(false, linkedPipe, 0);
                            // Not a polyline leaves link null, and the tag is then treated as
                            // not matching.
                            Polyline link = trans.GetObject(pipeId, OpenMode.ForRead) as Polyline;
                            
                            ResultBuffer linkBuf = link == null ? null : link.GetXDataForApplication("PIPEAREA");
                            
                            if (linkBuf != null)
                            {
                                // and that pipe is the pipe we are looking for, we return the tag
                                string pipeHandleStr = linkBuf.AsArray()[1].Value.ToString();
                                Handle pipeHandle = MiscUtil.ConvertStringToHandle(pipeHandleStr);
                                // Handles are compared, so the match is on the pipe object itself,
                                // not on any name.
                                if (pipe.Handle == pipeHandle)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                    }
                    
                    tag = null;
                }
                trans.Commit();
            }
            return tag;
        }

        public static string GetTagArea(Database db, BlockReference tag)
        {
            return GetTagAttr(db, tag, "AREA");
        }

        public static string GetTagRunoffCoeff(Database db, BlockReference tag)
        {
            return GetTagAttr(db, tag, "COEFF");
        }

        public static string GetTagUnits(Database db, BlockReference tag)
        {
            return GetTagAttr(db, tag, "UNITS");
        }

        public static string GetTagPopulation(Database db, BlockReference tag)
        {
            return GetTagAttr(db, tag, "POP");
        }
        
        public static void SetTagRunoffCoeff(Database db, BlockReference tag, string coeffVal)
        {
            SetTagAttr(db, tag, "COEFF", coeffVal);
        }

        public static void SetTagUnits(Database db, BlockReference tag, string unitsVal)
        {
            SetTagAttr(db, tag, "UNITS", unitsVal);
        }

        public static void SetTagPopulation(Database db, BlockReference tag, string popVal)
        {
            SetTagAttr(db, tag, "POP", popVal);
        }

        private static string GetTagAttr(Database db, BlockReference tag, string attrTag)
        {
            // Returns "" when no attribute carries attrTag. If several do, the last one in the
            // collection wins, and the tag comparison is exact and case-sensitive.
            string attrValue = "";
            
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in tag.AttributeCollection)
                {
                    AttributeReference attrRef = trans.GetObject(id, OpenMode.ForRead) as AttributeReference;

                    if (attrRef.Tag == attrTag)
                    {
                        attrValue = attrRef.TextString;
                    }
                }
                trans.Commit();
            }

            return attrValue;
        }

        private static void SetTagAttr(Database db, BlockReference tag, string attrTag, string attrVal)
        {
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in tag.AttributeCollection)
                {
                    // Every attribute is opened for write, and every one with a matching tag
                    // receives attrVal. With no match, no value changes.
                    AttributeReference attrRef = trans.GetObject(id, OpenMode.ForWrite) as AttributeReference;

                    if (attrRef.Tag == attrTag)
                    {
                        attrRef.TextString = attrVal;
                    }
                }
                trans.Commit();
            }
        }
    }
}
