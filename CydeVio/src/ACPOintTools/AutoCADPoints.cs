/*
 * Inserts a POINT block reference into model space at a given point and layer, asks at the command
 * line how to rotate it, then fills its PTNUM, ELEV and DESC attributes. The three overloads run
 * the same sequence with different argument types. The first two take the point number, elevation
 * and description as arguments and fall back to a default rotation option when the user just
 * presses Enter. The third takes the point number as text, has no default, and asks for the
 * description while the attributes are built. Each call names the block through ImportWBlock,
 * opens one transaction, appends the reference, settles its rotation, places the attributes with
 * the final block transform and commits, so nothing reaches the drawing unless Commit runs.
 */
using System;
using System.Windows.Forms;


namespace ACPOintTools
{
    public partial class AutoCADPoints
    {
        /// <summary>
        /// Numeric overload: ptnum and elev are turned into attribute text with Convert.ToString,
        /// and desc is written as given. It has to run where the active document's editor can
        /// prompt, because the rotation choice is read interactively while the transaction is still
        /// open.
        /// </summary>
        public static void AddBlock(string layName, Autodesk.AutoCAD.Geometry.Point3d insertionpt, int ptnum, double elev, string desc)
        {
            // The POINT lookup below indexes the block table by name and needs a record of that
            // name in this drawing, or the indexer throws. ImportWBlock is called with that name
            // before any transaction is opened.
            ImportWBlock("C:\\Users\\surveyor\\OneDrive\\Development\\Fennetia Add-Ons\\Velnodex\\Symbols\\POINT.dwg", "POINT");
            // Both the prompts and the database edits go through whichever document is active when
            // the call starts.
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            // Default option, used when the reply to the option prompt is empty, and shown in
            // angle brackets at the end of that prompt. With "4" an empty reply leads to the
            // D2R(0) branch.
            string rotoption = "4"; // set the default option here!!!
            // All database changes below share this single transaction. Disposing it without
            // reaching the Commit at the end aborts them, so a failure partway, or Esc at a
            // rotation prompt, leaves no half-built symbol in the drawing.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                string strBlockName = "POINT"; // Modify if your block has a different name
                // Read access is enough for the block table and the POINT definition. Only model
                // space is opened for write, because the new reference is appended to it.
                var BlockTable = db.BlockTableId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                var block = BlockTable[strBlockName].GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                var acBlkTblRec = BlockTable[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace].GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                // Define the block reference using using for automatic dispose
                using (Autodesk.AutoCAD.DatabaseServices.BlockReference br = new Autodesk.AutoCAD.DatabaseServices.BlockReference(insertionpt, block.ObjectId))
                {
                    // The reference has to be owned by model space and registered with the
                    // transaction before attribute references can be appended to it further down.
                    // The true flag hands it to the transaction from here on.
                    acBlkTblRec.AppendEntity(br);
                    acTrans.AddNewlyCreatedDBObject(br, true);
                    // layName has to name a layer that exists in the drawing for this assignment
                    // to succeed. Each attribute below copies br.Layer, so the whole symbol ends
                    // up on this layer.
                    br.Layer = layName;

                    // Handling rotations
                    Autodesk.AutoCAD.EditorInput.PromptStringOptions pko = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nSelect rotaion option number:" + "\n" +
                                                               "1.Custom" + "\n" + "2.Pick 2 Points" + "\n" + "3.Align Perpendicular" + "\n" + "4.AlignParralell" + "\n" + "<" + rotoption + ">");
                    // The reply is compared as exact text with "1" to "4". Anything else, such as
                    // "5" or "a", matches no branch, and the reference keeps the zero rotation it
                    // was constructed with.
                    Autodesk.AutoCAD.EditorInput.PromptResult pr = doc.Editor.GetString(pko);
                    if (pr.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) return;


                    // A non-empty reply replaces the default. The else branch further down handles
                    // an empty reply, in which case rotoption still holds the value set above.
                    if (pr.StringResult != string.Empty)
                    {
                        rotoption = pr.StringResult;
                        if (rotoption == "1")
                        {
                            // Custom option: Rotation is held in radians, and the typed degree
                            // value reaches it only through D2R.
                            Autodesk.AutoCAD.EditorInput.PromptDoubleOptions pdo = new Autodesk.AutoCAD.EditorInput.PromptDoubleOptions("\nRotation(degrees):");
                            Autodesk.AutoCAD.EditorInput.PromptDoubleResult pdr = doc.Editor.GetDouble(pdo);
                            if (pdr.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) return;
                            double rot = pdr.Value;
                            br.Rotation = D2R(rot);
                        }

                        else if (rotoption == "2")
                        {
                            // Two-point option: both picks accept only block references, whose
                            // insertion points give the angle.
                            Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a point:");
                            peo.SetRejectMessage("\nSelect a block reference.");
                            peo.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference), true);
                            Autodesk.AutoCAD.EditorInput.PromptEntityResult per = doc.Editor.GetEntity(peo);

                            // If either pick is cancelled, the rotation is left untouched and the
                            // method goes on to the attributes with the constructed rotation.
                            if (per.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                            {
                                Autodesk.AutoCAD.DatabaseServices.BlockReference pt1 = (Autodesk.AutoCAD.DatabaseServices.BlockReference)acTrans.GetObject(per.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                Autodesk.AutoCAD.Geometry.Point3d pt1position = pt1.Position;
                                Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo2 = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a point:");
                                peo2.SetRejectMessage("\nSelect a block reference.");
                                peo2.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference), true);
                                Autodesk.AutoCAD.EditorInput.PromptEntityResult per2 = doc.Editor.GetEntity(peo2);

                                if (per2.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                {
                                    Autodesk.AutoCAD.DatabaseServices.BlockReference pt2 = (Autodesk.AutoCAD.DatabaseServices.BlockReference)acTrans.GetObject(per2.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                    Autodesk.AutoCAD.Geometry.Point3d pt2position = pt2.Position;

                                    // This Line is never added to the database; it exists only so
                                    // its Angle can be read. Angle is measured from StartPoint
                                    // toward EndPoint, counterclockwise from the X axis, in
                                    // radians. Picking points at (0,0) then (10,10) gives π/4,
                                    // while picking them in the reverse order gives 5π/4 and turns
                                    // the symbol the opposite way.
                                    Autodesk.AutoCAD.DatabaseServices.Line angline = new Autodesk.AutoCAD.DatabaseServices.Line();
                                    angline.EndPoint = pt2position;
                                    angline.StartPoint = pt1position;

                                    double angcalc = angline.Angle;
                                    angline.Dispose();
                                    // The angle is already in radians, so unlike the custom option
                                    // it is assigned without D2R.
                                    br.Rotation = angcalc;
                                }
                            }
                        }
                        else if (rotoption == "3")
                        {
                            // Option 3 applies the fixed value D2R(90) and reads no other geometry
                            // from the drawing.
                            br.Rotation = D2R(90);
                        }
                        else if (rotoption == "4")
                        {
                            // Option 4 applies the fixed value D2R(0). Like option 3, it does not
                            // depend on surrounding objects.
                            br.Rotation = D2R(0);
                        }
                    }

                    else if (pr.StringResult == string.Empty)
                    {
                        {
                            // This branch is reached only on an empty reply, so rotoption still
                            // equals the default set above. Only the branch matching that default
                            // runs, and the other branches here come into play only if the default
                            // string is changed.
                            if (rotoption == "1")
                            {
                                Autodesk.AutoCAD.EditorInput.PromptDoubleOptions pdo = new Autodesk.AutoCAD.EditorInput.PromptDoubleOptions("\nRotation(degrees):");
                                Autodesk.AutoCAD.EditorInput.PromptDoubleResult pdr = doc.Editor.GetDouble(pdo);
                                double rot = pdr.Value;
                                br.Rotation = D2R(rot);
                            }

                            else if (rotoption == "2")
                            {
                                // The same two-point pick as above, reached on Enter only when the
                                // default is "2". The picks must again be block references.
                                Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a point:");
                                Autodesk.AutoCAD.EditorInput.PromptEntityResult per = doc.Editor.GetEntity(peo);

                                if (per.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                {
                                    Autodesk.AutoCAD.DatabaseServices.BlockReference pt1 = (Autodesk.AutoCAD.DatabaseServices.BlockReference)acTrans.GetObject(per.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                    Autodesk.AutoCAD.Geometry.Point3d pt1position = pt1.Position;
                                    Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo2 = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a point:");
                                    Autodesk.AutoCAD.EditorInput.PromptEntityResult per2 = doc.Editor.GetEntity(peo2);

                                    if (per2.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                    {
                                        Autodesk.AutoCAD.DatabaseServices.BlockReference pt2 = (Autodesk.AutoCAD.DatabaseServices.BlockReference)acTrans.GetObject(per2.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                        Autodesk.AutoCAD.Geometry.Point3d pt2position = pt2.Position;

                                        Autodesk.AutoCAD.DatabaseServices.Line angline = new Autodesk.AutoCAD.DatabaseServices.Line();
                                        angline.EndPoint = pt2position;
                                        angline.StartPoint = pt1position;

                                        double angcalc = angline.Angle;
                                        br.Rotation = angcalc;
                                    }
                                }
                            }
                            else if (rotoption == "3")
                            {
                                br.Rotation = D2R(90);
                            }
                            else if (rotoption == "4")
                            {
                                br.Rotation = D2R(0);
                            }
                        }
                    }
                    // accesing the block's attributes and customizing each attribute
                    if (block.HasAttributeDefinitions)
                    {
                        // Iterating a block table record yields the ids of every entity in the
                        // definition, and only attribute definitions survive the as-cast below.
                        // The loop runs after the rotation is settled because each attribute is
                        // placed with br.BlockTransform, which already includes that rotation.
                        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in block)
                        {
                            Autodesk.AutoCAD.DatabaseServices.DBObject obj = acTrans.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            // The as-cast returns null for any other entity in the definition, and
                            // the null check below skips those entities.
                            Autodesk.AutoCAD.DatabaseServices.AttributeDefinition at = obj as Autodesk.AutoCAD.DatabaseServices.AttributeDefinition;

                            if (at != null)
                            {
                                // We have to clone the attributeDefinition and change the position, rotation, layer and appends it to the block reference
                                if (!at.Constant)
                                {
                                    // Constant attributes are skipped because they display from
                                    // the definition itself. A reference is created for every
                                    // other definition, but only the tags ELEV, PTNUM and DESC are
                                    // appended. For any other tag the object is disposed without
                                    // joining the database, so that attribute is absent from this
                                    // insert. Tags are compared case-sensitively.
                                    using (Autodesk.AutoCAD.DatabaseServices.AttributeReference ar = new Autodesk.AutoCAD.DatabaseServices.AttributeReference())
                                    {
                                        // SetAttributeFromBlock copies the definition's text
                                        // properties and maps them through the block transform,
                                        // taking br's insertion point, scale and rotation into
                                        // account.
                                        ar.SetAttributeFromBlock(at, br.BlockTransform);
                                        string strTag = ar.Tag;
                                        if (strTag.Equals("ELEV"))
                                        {
                                            // Position is set again from the definition's position
                                            // mapped through the same transform. For example, with
                                            // unit scale, a definition at (1,0) in a symbol
                                            // rotated 90 degrees and inserted at (100,200) lands
                                            // at (100,201).
                                            ar.Position = at.Position.TransformBy(br.BlockTransform);
                                            ar.Layer = br.Layer;
                                            // Convert.ToString on a double uses the current
                                            // culture, so 123.45 is written as "123.45" under an
                                            // English culture but as "123,45" where the decimal
                                            // separator is a comma. No rounding or fixed digit
                                            // count is applied.
                                            ar.TextString = Convert.ToString(elev);
                                            // The attribute is appended to the reference first and
                                            // only then registered with the transaction. From this
                                            // point it is owned by br.
                                            br.AttributeCollection.AppendAttribute(ar);
                                            acTrans.AddNewlyCreatedDBObject(ar, true);

                                        }
                                        if (strTag.Equals("PTNUM"))
                                        {

                                            ar.Position = at.Position.TransformBy(br.BlockTransform);
                                            ar.Layer = br.Layer;
                                            // ptnum is an int here, so point number 7 becomes "7"
                                            // with no padding.
                                            ar.TextString = Convert.ToString(ptnum);
                                            br.AttributeCollection.AppendAttribute(ar);
                                            acTrans.AddNewlyCreatedDBObject(ar, true);

                                        }
                                        if (strTag.Equals("DESC"))
                                        {
                                            ar.Position = at.Position.TransformBy(br.BlockTransform);
                                            ar.Layer = br.Layer;
                                            // desc is written unchanged, so an empty string leaves
                                            // the attribute blank.
                                            ar.TextString = desc;
                                            br.AttributeCollection.AppendAttribute(ar);
                                            acTrans.AddNewlyCreatedDBObject(ar, true);
                                        }

                                    }
                                }
                            }
                        }
                    }
                    // Commit makes the reference and its attributes permanent. It runs inside br's
                    // using block, before br is disposed. Every call that reaches it adds one
                    // symbol, even when the reply matched no rotation branch.
                    acTrans.Commit();
                }
            }
        }
        /// <summary>
        /// String-elevation overload: the steps are the same as in the numeric one, but elev
        /// arrives as text and is written to ELEV unchanged. Its formatting, such as a trailing
        /// zero in "123.40", is therefore the caller's.
        /// </summary>
        public static void AddBlock(string layName, Autodesk.AutoCAD.Geometry.Point3d insertionpt, int ptnum, string elev, string desc)
        {
            ImportWBlock("C:\\Users\\surveyor\\OneDrive\\Development\\Fennetia Add-Ons\\Velnodex\\Symbols\\POINT.dwg", "POINT");
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            // This default is independent of the numeric overload's default, so changing one
            // leaves the other as it is.
            string rotoption = "4"; // set the default option here!!!
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                string strBlockName = "POINT"; // Modify if your block has a different name
                var BlockTable = db.BlockTableId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                var block = BlockTable[strBlockName].GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                var acBlkTblRec = BlockTable[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace].GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                // Define the block reference using using for automatic dispose
                using (Autodesk.AutoCAD.DatabaseServices.BlockReference br = new Autodesk.AutoCAD.DatabaseServices.BlockReference(insertionpt, block.ObjectId))
                {
                    acBlkTblRec.AppendEntity(br);
                    acTrans.AddNewlyCreatedDBObject(br, true);
                    br.Layer = layName;

                    // Handling rotations
                    Autodesk.AutoCAD.EditorInput.PromptStringOptions pko = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nSelect rotaion option number:" + "\n" +
                                                               "1.Custom" + "\n" + "2.Pick 2 Points" + "\n" + "3.Align Perpendicular" + "\n" + "4.AlignParralell" + "\n" + "<" + rotoption + ">");
                    // The prompt text ends with the default in angle brackets, built from
                    // rotoption at this moment.
                    Autodesk.AutoCAD.EditorInput.PromptResult pr = doc.Editor.GetString(pko);
                    if (pr.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) return;


                    // A non-empty reply overrides the default. An empty reply falls to the else
                    // branch, which still holds "4".
                    if (pr.StringResult != string.Empty)
                    {
                        rotoption = pr.StringResult;
                        if (rotoption == "1")
                        {
                            Autodesk.AutoCAD.EditorInput.PromptDoubleOptions pdo = new Autodesk.AutoCAD.EditorInput.PromptDoubleOptions("\nRotation(degrees):");
                            Autodesk.AutoCAD.EditorInput.PromptDoubleResult pdr = doc.Editor.GetDouble(pdo);
                            if (pdr.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) return;
                            double rot = pdr.Value;
                            br.Rotation = D2R(rot);
                        }

                        // These are separate if statements rather than an else-if chain. Since
                        // rotoption can equal only one of the four strings, at most one branch
                        // runs, and the outcome matches the chain in the numeric overload.
                        if (rotoption == "2")
                        {
                            Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a point:");
                            peo.SetRejectMessage("\nSelect a block reference.");
                            peo.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference), true);
                            Autodesk.AutoCAD.EditorInput.PromptEntityResult per = doc.Editor.GetEntity(peo);

                            if (per.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                            {
                                // The prompt accepts only a block reference.
                                // Its Position is the insertion point, so the angle follows the
                                // two symbols' insertion points rather than the spots where the
                                // user clicked.
                                Autodesk.AutoCAD.DatabaseServices.BlockReference pt1 = (Autodesk.AutoCAD.DatabaseServices.BlockReference)acTrans.GetObject(per.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                Autodesk.AutoCAD.Geometry.Point3d pt1position = pt1.Position;
                                Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo2 = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a point:");
                                peo2.SetRejectMessage("\nSelect a block reference.");
                                peo2.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference), true);
                                Autodesk.AutoCAD.EditorInput.PromptEntityResult per2 = doc.Editor.GetEntity(peo2);

                                if (per2.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                {
                                    Autodesk.AutoCAD.DatabaseServices.BlockReference pt2 = (Autodesk.AutoCAD.DatabaseServices.BlockReference)acTrans.GetObject(per2.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                    Autodesk.AutoCAD.Geometry.Point3d pt2position = pt2.Position;

                                    Autodesk.AutoCAD.DatabaseServices.Line angline = new Autodesk.AutoCAD.DatabaseServices.Line();
                                    angline.EndPoint = pt2position;
                                    // EndPoint is assigned before StartPoint, which has no effect
                                    // on the result because Angle is read only after both are set.
                                    angline.StartPoint = pt1position;

                                    double angcalc = angline.Angle;
                                    angline.Dispose();
                                    br.Rotation = angcalc;
                                }
                            }
                        }
                        if (rotoption == "3")
                        {
                            // Fixed value D2R(90), as in the numeric overload.
                            br.Rotation = D2R(90);
                        }
                        if (rotoption == "4")
                        {
                            // Fixed value D2R(0), as in the numeric overload.
                            br.Rotation = D2R(0);
                        }
                    }

                    else if (pr.StringResult == string.Empty)
                    {
                        {
                            // On Enter, rotoption is still the default, so only the branch for
                            // that option runs here.
                            if (rotoption == "1")
                            {
                                Autodesk.AutoCAD.EditorInput.PromptDoubleOptions pdo = new Autodesk.AutoCAD.EditorInput.PromptDoubleOptions("\nRotation(degrees):");
                                Autodesk.AutoCAD.EditorInput.PromptDoubleResult pdr = doc.Editor.GetDouble(pdo);
                                double rot = pdr.Value;
                                br.Rotation = D2R(rot);
                            }

                            if (rotoption == "2")
                            {
                                // Same two-point pick reached through the default, and it needs
                                // the same block reference picks.
                                Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a point:");
                                Autodesk.AutoCAD.EditorInput.PromptEntityResult per = doc.Editor.GetEntity(peo);

                                if (per.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                {
                                    Autodesk.AutoCAD.DatabaseServices.BlockReference pt1 = (Autodesk.AutoCAD.DatabaseServices.BlockReference)acTrans.GetObject(per.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                    Autodesk.AutoCAD.Geometry.Point3d pt1position = pt1.Position;
                                    Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo2 = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a point:");
                                    Autodesk.AutoCAD.EditorInput.PromptEntityResult per2 = doc.Editor.GetEntity(peo2);

                                    if (per2.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                                    {
                                        Autodesk.AutoCAD.DatabaseServices.BlockReference pt2 = (Autodesk.AutoCAD.DatabaseServices.BlockReference)acTrans.GetObject(per2.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                        Autodesk.AutoCAD.Geometry.Point3d pt2position = pt2.Position;

                                        Autodesk.AutoCAD.DatabaseServices.Line angline = new Autodesk.AutoCAD.DatabaseServices.Line();
                                        angline.EndPoint = pt2position;
                                        angline.StartPoint = pt1position;

                                        double angcalc = angline.Angle;
                                        br.Rotation = angcalc;
                                    }
                                }
                            }
                            if (rotoption == "3")
                            {
                                br.Rotation = D2R(90);
                            }
                            if (rotoption == "4")
                            {
                                br.Rotation = D2R(0);
                            }
                        }
                    }
                    // accesing the block's attributes and customizing each attribute
                    if (block.HasAttributeDefinitions)
                    {
                        // The same attribute loop as in the numeric overload. Rotation is already
                        // final, so br.BlockTransform includes it.
                        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in block)
                        {
                            Autodesk.AutoCAD.DatabaseServices.DBObject obj = acTrans.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            Autodesk.AutoCAD.DatabaseServices.AttributeDefinition at = obj as Autodesk.AutoCAD.DatabaseServices.AttributeDefinition;

                            if (at != null)
                            {
                                // We have to clone the attributeDefinition and change the position, rotation, layer and appends it to the block reference
                                if (!at.Constant)
                                {
                                    using (Autodesk.AutoCAD.DatabaseServices.AttributeReference ar = new Autodesk.AutoCAD.DatabaseServices.AttributeReference())
                                    {
                                        // The definition's properties and transformed placement
                                        // are copied before the tag is checked, so the tag read
                                        // next is the definition's tag.
                                        ar.SetAttributeFromBlock(at, br.BlockTransform);
                                        string strTag = ar.Tag;
                                        if (strTag.Equals("ELEV"))
                                        {
                                            ar.Position = at.Position.TransformBy(br.BlockTransform);
                                            ar.Layer = br.Layer;
                                            // elev is already a string here, so Convert.ToString
                                            // returns it as is, null included.
                                            ar.TextString = Convert.ToString(elev);
                                            br.AttributeCollection.AppendAttribute(ar);
                                            acTrans.AddNewlyCreatedDBObject(ar, true);

                                        }
                                        if (strTag.Equals("PTNUM"))
                                        {

                                            ar.Position = at.Position.TransformBy(br.BlockTransform);
                                            ar.Layer = br.Layer;
                                            // ptnum is still an int in this overload and is
                                            // formatted without padding.
                                            ar.TextString = Convert.ToString(ptnum);
                                            br.AttributeCollection.AppendAttribute(ar);
                                            acTrans.AddNewlyCreatedDBObject(ar, true);

                                        }
                                        if (strTag.Equals("DESC"))
                                        {
                                            ar.Position = at.Position.TransformBy(br.BlockTransform);
                                            ar.Layer = br.Layer;
                                            // desc is passed through untouched, as in the numeric
                                            // overload.
                                            ar.TextString = desc;
                                            br.AttributeCollection.AppendAttribute(ar);
                                            acTrans.AddNewlyCreatedDBObject(ar, true);
                                        }

                                    }
                                }
                            }
                        }
                    }
                    // Commit runs only after all three attributes have been appended. An exception
                    // earlier leaves the drawing unchanged.
                    acTrans.Commit();
                }
            }
        }
        /// <summary>
        /// Text point-number overload: ptnum is written as given, and elev goes through
        /// Convert.ToString as a double. The description is not a parameter; it is typed by the
        /// user while the attributes are built. The rotation prompt here offers no default.
        /// </summary>
        public static void AddBlock(string layName, Autodesk.AutoCAD.Geometry.Point3d insertionpt, string ptnum, double elev)
        {
            ImportWBlock("C:\\Users\\surveyor\\OneDrive\\Development\\Fennetia Add-Ons\\Velnodex\\Symbols\\POINT.dwg", "POINT");
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            // Unlike the other two overloads, rotoption is not declared before the transaction. It
            // comes straight from the reply inside the reference's using block.
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = db.TransactionManager.StartTransaction())
            {
                string strBlockName = "POINT"; // Modify if your block has a different name
                var BlockTable = db.BlockTableId.GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                var block = BlockTable[strBlockName].GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                var acBlkTblRec = BlockTable[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace].GetObject(Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                // Define the block reference using using for automatic dispose
                using (Autodesk.AutoCAD.DatabaseServices.BlockReference br = new Autodesk.AutoCAD.DatabaseServices.BlockReference(insertionpt, block.ObjectId))
                {
                    acBlkTblRec.AppendEntity(br);
                    acTrans.AddNewlyCreatedDBObject(br, true);
                    br.Layer = layName;

                    // Handling rotations
                    Autodesk.AutoCAD.EditorInput.PromptStringOptions pko = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nSelect rotaion option number:" + "\n" +
                                                               "1.Custom" + "\n" + "2.Pick 2 Points" + "\n" + "3.Align Perpendicular" + "\n" + "4.AlignParralell");
                    Autodesk.AutoCAD.EditorInput.PromptResult pr = doc.Editor.GetString(pko);
                    if (pr.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) return;
                    // With no default, an empty reply matches none of the four options, so the
                    // symbol keeps the zero rotation it was constructed with.
                    string rotoption = (pr.StringResult);

                    if (rotoption == "1")
                    {
                        Autodesk.AutoCAD.EditorInput.PromptDoubleOptions pdo = new Autodesk.AutoCAD.EditorInput.PromptDoubleOptions("\nRotation(degrees):");
                        Autodesk.AutoCAD.EditorInput.PromptDoubleResult pdr = doc.Editor.GetDouble(pdo);
                        if (pdr.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) return;
                        double rot = pdr.Value;
                        // The typed degrees reach Rotation through D2R, as in the other overloads.
                        br.Rotation = D2R(rot);
                    }

                    // The separate if statements act like a chain, since rotoption can equal only
                    // one option string.
                    if (rotoption == "2")
                    {
                        Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a point:");
                        peo.SetRejectMessage("\nSelect a block reference.");
                        peo.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference), true);
                        Autodesk.AutoCAD.EditorInput.PromptEntityResult per = doc.Editor.GetEntity(peo);

                        if (per.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                        {
                            // The picked symbols are opened only for read inside the open
                            // transaction and are left unchanged. Their insertion points set the
                            // direction.
                            Autodesk.AutoCAD.DatabaseServices.BlockReference pt1 = (Autodesk.AutoCAD.DatabaseServices.BlockReference)acTrans.GetObject(per.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            Autodesk.AutoCAD.Geometry.Point3d pt1position = pt1.Position;
                            Autodesk.AutoCAD.EditorInput.PromptEntityOptions peo2 = new Autodesk.AutoCAD.EditorInput.PromptEntityOptions("\nSelect a point:");
                            peo2.SetRejectMessage("\nSelect a block reference.");
                            peo2.AddAllowedClass(typeof(Autodesk.AutoCAD.DatabaseServices.BlockReference), true);
                            Autodesk.AutoCAD.EditorInput.PromptEntityResult per2 = doc.Editor.GetEntity(peo2);

                            if (per2.Status == Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                            {
                                Autodesk.AutoCAD.DatabaseServices.BlockReference pt2 = (Autodesk.AutoCAD.DatabaseServices.BlockReference)acTrans.GetObject(per2.ObjectId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                                Autodesk.AutoCAD.Geometry.Point3d pt2position = pt2.Position;

                                Autodesk.AutoCAD.DatabaseServices.Line angline = new Autodesk.AutoCAD.DatabaseServices.Line();
                                angline.EndPoint = pt2position;
                                angline.StartPoint = pt1position;

                                double angcalc = angline.Angle;
                                angline.Dispose();
                                // The line angle is in radians and goes straight to Rotation.
                                // Picking (5,5) then (5,15) points straight up, giving π/2.
                                br.Rotation = angcalc;
                            }
                        }
                    }

                    if (rotoption == "3")
                    {
                        // Fixed value D2R(90), applied without any pick.
                        br.Rotation = D2R(90);
                    }

                    if (rotoption == "4")
                    {
                        // Fixed value D2R(0), applied without any pick.
                        br.Rotation = D2R(0);
                    }


                    // accesing the block's attributes and customizing each attribute
                    if (block.HasAttributeDefinitions)
                    {
                        // The DESC prompt is issued from inside this loop. It appears only when
                        // the POINT definition has a non-constant DESC attribute, and it comes
                        // after the rotation has been chosen.
                        foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in block)
                        {
                            Autodesk.AutoCAD.DatabaseServices.DBObject obj = acTrans.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            Autodesk.AutoCAD.DatabaseServices.AttributeDefinition at = obj as Autodesk.AutoCAD.DatabaseServices.AttributeDefinition;

                            if (at != null)
                            {
                                // We have to clone the attributeDefinition and change the position, rotation, layer and appends it to the block reference
                                if (!at.Constant)
                                {
                                    using (Autodesk.AutoCAD.DatabaseServices.AttributeReference ar = new Autodesk.AutoCAD.DatabaseServices.AttributeReference())
                                    {
                                        ar.SetAttributeFromBlock(at, br.BlockTransform);
                                        string strTag = ar.Tag;
                                        if (strTag.Equals("ELEV"))
                                        {
                                            ar.Position = at.Position.TransformBy(br.BlockTransform);
                                            ar.Layer = br.Layer;
                                            // elev is a double here, so it is formatted with the
                                            // current culture, as in the numeric overload.
                                            ar.TextString = Convert.ToString(elev);
                                            br.AttributeCollection.AppendAttribute(ar);
                                            acTrans.AddNewlyCreatedDBObject(ar, true);

                                        }
                                        if (strTag.Equals("PTNUM"))
                                        {

                                            ar.Position = at.Position.TransformBy(br.BlockTransform);
                                            ar.Layer = br.Layer;
                                            // ptnum is text in this overload and is written
                                            // without conversion, so values such as "A12" or "007"
                                            // keep their form.
                                            ar.TextString = ptnum;
                                            br.AttributeCollection.AppendAttribute(ar);
                                            acTrans.AddNewlyCreatedDBObject(ar, true);

                                        }
                                        if (strTag.Equals("DESC"))
                                        {
                                            ar.Position = at.Position.TransformBy(br.BlockTransform);
                                            ar.Layer = br.Layer;
                                            // AllowSpaces is turned on, so the reply may contain
                                            // spaces and only Enter ends it. An empty reply writes
                                            // an empty description.
                                            Autodesk.AutoCAD.EditorInput.PromptStringOptions pso = new Autodesk.AutoCAD.EditorInput.PromptStringOptions("\nDESC:");
                                            pso.AllowSpaces = true;
                                            Autodesk.AutoCAD.EditorInput.PromptResult descResult = doc.Editor.GetString(pso);
                                            ar.TextString = (descResult.StringResult);
                                            br.AttributeCollection.AppendAttribute(ar);
                                            acTrans.AddNewlyCreatedDBObject(ar, true);
                                        }

                                    }
                                }
                            }
                        }
                    }
                    // Only here do the reference, its attributes and the typed description become
                    // part of the drawing. The DESC prompt above runs while the transaction is
                    // still open.
                    acTrans.Commit();
                }
            }
        }
    }
}
