/*
 * Inserts a POINT block reference into model space of the active drawing, lets the user choose its
 * rotation, and fills its ELEV, PTNUM and DESC attributes. The three AddBlock overloads follow the
 * same steps. Each imports the block drawing through ImportWBlock and opens one transaction. It
 * then appends the reference on the given layer and prompts for a rotation option: a typed angle,
 * the direction between two picked block references, or a fixed 90 or 0. Rotation is settled
 * before the attributes are built, because attribute placement reads the reference's
 * BlockTransform, and the reference persists only if the transaction reaches Commit at the end.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ACPOintTools;

public partial class AutoCADPoints
{
    /// <summary>
    /// Takes the elevation as a double and the point number as an int, and writes both into
    /// attributes as text. It is the only overload that returns early when a prompt is cancelled;
    /// returning before Commit disposes the transaction uncommitted, which discards the appended
    /// reference.
    /// </summary>
    public static void AddBlock(string layName, Point3d insertionpt, int ptnum, double elev, string desc)
    {
        // ImportWBlock reads the drawing of this name from the plug-in's folder, whatever folder
        // this path names.
        string sym_container_dll = @"C:\Users\Surveyor\OneDrive\Development\Plugins\Velnodex\Symbols\POINT.dwg";

        // The block table indexer below looks up POINT and throws if no such record exists, so the
        // import has to run before that lookup.
        ImportWBlock(sym_container_dll, "POINT");

        var doc = Application.DocumentManager.MdiActiveDocument;

        var db = doc.Database;

        
        // Default rotation option, shown at the end of the prompt as <4>; an empty reply keeps it,
        // which leads to rotation 0.
        var answer = "4";

        // Every object opened or created below belongs to this transaction, so its Commit or
        // disposal decides whether the insertion is kept.
        using var trans = db.TransactionManager.StartTransaction();

        var blockName = "POINT";
        // The as casts give null rather than throwing on a type mismatch, and the later container
        // check relies on that pattern.
        var blockTable = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;

        var container = blockTable[blockName].GetObject(OpenMode.ForRead) as BlockTableRecord;
        // Model space is opened for write because the new reference is appended to it.
        var model = blockTable[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;

        // The reference points at the POINT definition by its ObjectId and starts with rotation 0,
        // which stays in place if no option below changes it.
        using (var block = new BlockReference(insertionpt, container.ObjectId))
        {
            model.AppendEntity(block);
            trans.AddNewlyCreatedDBObject(block, true);
            // The attribute references built further down copy this layer from the block, so it
            // must be set before them.
            block.Layer = layName;
            
            // The reply is read as text, so a value other than 1 to 4 matches no branch and leaves
            // the rotation at 0, while an empty reply goes to the branch that keeps answer at its
            // default.
            var prStrOpts = new PromptStringOptions("\nSelect rotaion option number:\n1.Custom\n2.Pick 2 Points\n3.Align Perpendicular\n4.AlignParralell" + "\n<" + answer + ">");
            var prStrRes = doc.Editor.GetString(prStrOpts);
            
            // A cancel or other non-OK status leaves here before Commit, rolling back the
            // reference appended above.
            if (prStrRes.Status != PromptStatus.OK) return;
            if(prStrRes.StringResult != string.Empty)
            {
                answer = prStrRes.StringResult;

                if (answer == "1")
                {
                    // The prompt asks for degrees; whatever is typed goes through D2R before
                    // becoming Rotation, which AutoCAD holds in radians.
                    var rotationpro = new PromptDoubleOptions("\nRotation(degrees):");
                    var rotation = doc.Editor.GetDouble(rotationpro);
                    // Cancelling the angle prompt also ends the method without Commit.
                    if (rotation.Status != PromptStatus.OK) return;
                    var rotationvalue = rotation.Value;
                    block.Rotation = D2R(rotationvalue);
                }else if (answer == "2")
                {
                    // The two picks define a direction, from the first selected block reference's
                    // insertion point to the second's.
                    var opt0 = new PromptEntityOptions("\nSelect a point:");
                    opt0.SetRejectMessage("\nSelect a block reference.");
                    // Passing true for an exact match rejects classes derived from BlockReference,
                    // such as tables, and the reject message is shown for anything else that is
                    // picked.
                    opt0.AddAllowedClass(typeof(BlockReference), true);

                    var res0 = doc.Editor.GetEntity(opt0);

                    // If either pick is cancelled, the rotation stays as it was and the method
                    // still goes on to the attributes and Commit.
                    if (res0.Status == PromptStatus.OK)
                    {
                        var id0 = res0.ObjectId;
                        // Both picks accept only block references, so this cast always applies
                        // to a block reference.
                        var block0 = (BlockReference)trans.GetObject(id0, OpenMode.ForRead);
                        var pos0 = block0.Position;

                        var opt1 = new PromptEntityOptions("\nSelect a point:");
                        opt1.SetRejectMessage("\nSelect a block reference.");
                        opt1.AddAllowedClass(typeof(BlockReference), true);

                        var res1 = doc.Editor.GetEntity(opt1);

                        if (res1.Status == PromptStatus.OK)
                        {
                            var id1 = res1.ObjectId;
                            var block1 = (BlockReference)trans.GetObject(id1, OpenMode.ForRead);
                            var pos1 = block1.Position;

                            // The temporary Line is never added to the database; it only supplies
                            // the angle and is disposed at the end of this block.
                            using var segment = new Line
                            {
                                EndPoint = pos1,
                                StartPoint = pos0
                            };

                            // Line.Angle is measured in the XY plane from the X axis toward the
                            // end point, in radians from 0 to 2π. Positions (0,0) then (10,10)
                            // give π/4, and picking them in the reverse order gives 5π/4.
                            double alignrotation = segment.Angle;
                            block.Rotation = alignrotation;
                        }
                    }
                } else if (answer == "3")
                {
                    // Option 3 is a fixed 90 passed through D2R and does not depend on any other
                    // entity.
                    block.Rotation = D2R(90);
                } else if (answer == "4")
                {
                    // Option 4 sets the default rotation explicitly, matching the value a new
                    // reference already has.
                    block.Rotation = D2R(0);
                }
                
                
            } else if (prStrRes.StringResult == string.Empty)
            {
                // An empty reply reaches this branch with answer still at its default of 4.
                if (answer == "1")
                {
                    var rotationpro = new PromptDoubleOptions("\nRotation(degrees):");
                    var rotation = doc.Editor.GetDouble(rotationpro);
                    var rotationvalue = rotation.Value;
                    block.Rotation = D2R(rotationvalue);
                }else if (answer == "2")
                {
                    var opt0 = new PromptEntityOptions("\nSelect a point:");

                    var res0 = doc.Editor.GetEntity(opt0);

                    if (res0.Status == PromptStatus.OK)
                    {
                        var id0 = res0.ObjectId;
                        var block0 = (BlockReference)trans.GetObject(id0, OpenMode.ForRead);
                        var pos0 = block0.Position;

                        var opt1 = new PromptEntityOptions("\nSelect a point:");

                        var res1 = doc.Editor.GetEntity(opt1);

                        if (res1.Status == PromptStatus.OK)
                        {
                            var id1 = res1.ObjectId;
                            var block1 = (BlockReference)trans.GetObject(id1, OpenMode.ForRead);
                            var pos1 = block1.Position;

                            var segment = new Line
                            {
                                EndPoint = pos1,
                                StartPoint = pos0
                            };

                            double alignrotation = segment.Angle;
                            block.Rotation = alignrotation;
                        }
                    }
                } else if (answer == "3")
                {
                    block.Rotation = D2R(90);
                } else if (answer == "4")
                {
                    block.Rotation = D2R(0);
                }
                
                
            }
            
            

            // The property pattern also fails on a null container, and attribute references are
            // only built when the definition has attribute definitions.
            if (container is { HasAttributeDefinitions: true })
            {
                foreach (var id in container)
                {
                    var obj = trans.GetObject(id, OpenMode.ForRead);

                    if (obj is not AttributeDefinition ad) continue;
                    // Constant attributes are skipped because their value lives in the definition
                    // and references do not carry their own copy.
                    if (ad.Constant) continue;

                    using var ar = new AttributeReference();

                    // SetAttributeFromBlock copies the definition's properties, its tag included,
                    // through the block transform, which already carries the rotation chosen
                    // above.
                    ar.SetAttributeFromBlock(ad, block.BlockTransform);
                    var tag = ar.Tag;

                    // Tags are compared exactly and case-sensitively. A definition with any other
                    // tag still gets a reference built, but it is never appended, so it does not
                    // appear on the block.
                    if (tag == "ELEV")
                    {
                        // The position is recomputed from the definition's position through the
                        // same transform, so the text lands where the definition puts it relative
                        // to the inserted, rotated block.
                        ar.Position = ad.Position.TransformBy(block.BlockTransform);
                        ar.Layer = block.Layer;
                        // Convert.ToString on a double uses the current culture, so 12.5 can
                        // appear as 12,5 where the decimal separator is a comma.
                        ar.TextString = Convert.ToString(elev);
                        block.AttributeCollection.AppendAttribute(ar);
                        trans.AddNewlyCreatedDBObject(ar, true);
                    }

                    if (tag == "PTNUM")
                    {
                        ar.Position = ad.Position.TransformBy(block.BlockTransform);
                        ar.Layer = block.Layer;
                        ar.TextString = Convert.ToString(ptnum);
                        block.AttributeCollection.AppendAttribute(ar);
                        trans.AddNewlyCreatedDBObject(ar, true);
                    }

                    if (tag == "DESC")
                    {
                        ar.Position = ad.Position.TransformBy(block.BlockTransform);
                        ar.Layer = block.Layer;
                        // The description argument is written as given, with no conversion.
                        ar.TextString = desc;
                        block.AttributeCollection.AppendAttribute(ar);
                        trans.AddNewlyCreatedDBObject(ar, true);
                    }

                }
            }

            // Commit keeps the reference, its rotation and the appended attributes together; any
            // early return above skips it.
            trans.Commit();
        }
    }
    
    
    /// <summary>
    /// Same steps as the overload above, but the elevation comes in as text and reaches ELEV
    /// unchanged. Prompt results here are read without a status check, and there is no early return
    /// before Commit.
    /// </summary>
    public static void AddBlock(string layName, Point3d insertionpt, int ptnum, string elev, string desc)
    {
        string sym_container_dll = @"C:\Users\Surveyor\OneDrive\Development\Plugins\Velnodex\Symbols\POINT.dwg";

        ImportWBlock(sym_container_dll, "POINT");

        var doc = Application.DocumentManager.MdiActiveDocument;

        var db = doc.Database;

        
        // As above, the default 4 is shown in the prompt and kept on an empty reply.
        var answer = "4";

        using var trans = db.TransactionManager.StartTransaction();

        var blockName = "POINT";
        var blockTable = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;

        var container = blockTable[blockName].GetObject(OpenMode.ForRead) as BlockTableRecord;
        var model = blockTable[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;

        using (var block = new BlockReference(insertionpt, container.ObjectId))
        {
            model.AppendEntity(block);
            trans.AddNewlyCreatedDBObject(block, true);
            block.Layer = layName;

            var prStrOpts = new PromptStringOptions("\nSelect rotaion option number:\n1.Custom\n2.Pick 2 Points\n3.Align Perpendicular\n4.AlignParralell" + "\n<" + answer + ">");
            var prStrRes = doc.Editor.GetString(prStrOpts);
            
            // The options are tested with separate if statements rather than else-if, but answer
            // holds a single value, so at most one of them matches.
            if(prStrRes.StringResult != string.Empty)
            {
                answer = prStrRes.StringResult;

                if (answer == "1")
                {
                    var rotationpro = new PromptDoubleOptions("\nRotation(degrees):");
                    var rotation = doc.Editor.GetDouble(rotationpro);
                    // The typed degrees pass through D2R before being stored as the rotation.
                    var rotationvalue = rotation.Value;
                    block.Rotation = D2R(rotationvalue);
                }

                if (answer == "2")
                {
                    var opt0 = new PromptEntityOptions("\nSelect a point:");

                    var res0 = doc.Editor.GetEntity(opt0);

                    if (res0.Status == PromptStatus.OK)
                    {
                        var id0 = res0.ObjectId;
                        var block0 = (BlockReference)trans.GetObject(id0, OpenMode.ForRead);
                        var pos0 = block0.Position;

                        var opt1 = new PromptEntityOptions("\nSelect a point:");

                        var res1 = doc.Editor.GetEntity(opt1);

                        if (res1.Status == PromptStatus.OK)
                        {
                            var id1 = res1.ObjectId;
                            var block1 = (BlockReference)trans.GetObject(id1, OpenMode.ForRead);
                            var pos1 = block1.Position;

                            var segment = new Line
                            {
                                EndPoint = pos1,
                                StartPoint = pos0
                            };

                            // The angle runs from the first pick toward the second, so the order
                            // of the two picks decides which of two opposite directions is used.
                            double alignrotation = segment.Angle;
                            block.Rotation = alignrotation;
                        }
                    }
                }

                if (answer == "3")
                {
                    block.Rotation = D2R(90);
                }

                if (answer == "4")
                {
                    block.Rotation = D2R(0);
                }
                
                
            } else if (prStrRes.StringResult == string.Empty)
            {
                // An empty reply reaches this branch with answer still at its default of 4.
                if (answer == "1")
                {
                    var rotationpro = new PromptDoubleOptions("\nRotation(degrees):");
                    var rotation = doc.Editor.GetDouble(rotationpro);
                    var rotationvalue = rotation.Value;
                    block.Rotation = D2R(rotationvalue);
                }

                if (answer == "2")
                {
                    var opt0 = new PromptEntityOptions("\nSelect a point:");

                    var res0 = doc.Editor.GetEntity(opt0);

                    if (res0.Status == PromptStatus.OK)
                    {
                        var id0 = res0.ObjectId;
                        var block0 = (BlockReference)trans.GetObject(id0, OpenMode.ForRead);
                        var pos0 = block0.Position;

                        var opt1 = new PromptEntityOptions("\nSelect a point:");

                        var res1 = doc.Editor.GetEntity(opt1);

                        if (res1.Status == PromptStatus.OK)
                        {
                            var id1 = res1.ObjectId;
                            var block1 = (BlockReference)trans.GetObject(id1, OpenMode.ForRead);
                            var pos1 = block1.Position;

                            var segment = new Line
                            {
                                EndPoint = pos1,
                                StartPoint = pos0
                            };

                            double alignrotation = segment.Angle;
                            block.Rotation = alignrotation;
                        }
                    }
                } else if (answer == "3")
                {
                    block.Rotation = D2R(90);
                } else if (answer == "4")
                {
                    block.Rotation = D2R(0);
                }
                
                
            }

            // The attribute handling is the same as in the first overload, with the same placement
            // after rotation has been set.
            if (container is { HasAttributeDefinitions: true })
            {
                foreach (var id in container)
                {
                    var obj = trans.GetObject(id, OpenMode.ForRead);

                    if (obj is not AttributeDefinition ad) continue;
                    if (ad.Constant) continue;

                    using var ar = new AttributeReference();

                    ar.SetAttributeFromBlock(ad, block.BlockTransform);
                    var tag = ar.Tag;

                    if (tag == "ELEV")
                    {
                        ar.Position = ad.Position.TransformBy(block.BlockTransform);
                        ar.Layer = block.Layer;
                        // Convert.ToString on a string returns it unchanged, so elev is written to
                        // ELEV exactly as it was passed.
                        ar.TextString = Convert.ToString(elev);
                        block.AttributeCollection.AppendAttribute(ar);
                        trans.AddNewlyCreatedDBObject(ar, true);
                    }

                    if (tag == "PTNUM")
                    {
                        ar.Position = ad.Position.TransformBy(block.BlockTransform);
                        ar.Layer = block.Layer;
                        ar.TextString = Convert.ToString(ptnum);
                        block.AttributeCollection.AppendAttribute(ar);
                        trans.AddNewlyCreatedDBObject(ar, true);
                    }

                    if (tag == "DESC")
                    {
                        ar.Position = ad.Position.TransformBy(block.BlockTransform);
                        ar.Layer = block.Layer;
                        ar.TextString = desc;
                        block.AttributeCollection.AppendAttribute(ar);
                        trans.AddNewlyCreatedDBObject(ar, true);
                    }

                }
            }

            // Nothing before this returns early, so the reference is committed once every prompt
            // has been answered.
            trans.Commit();
        }
    }


    /// <summary>
    /// Takes the point number as text and has no description argument; the description is asked for
    /// when a DESC attribute definition is reached. Its rotation prompt shows no default.
    /// </summary>
    public static void AddBlock(string layName, Point3d insertionpt, string ptnum, double elev)
    {
        string sym_container_dll = @"C:\Users\Surveyor\OneDrive\Development\Plugins\Velnodex\Symbols\POINT.dwg";

        ImportWBlock(sym_container_dll, "POINT");

        var doc = Application.DocumentManager.MdiActiveDocument;

        var db = doc.Database;

        using var trans = db.TransactionManager.StartTransaction();

        var blockName = "POINT";
        var blockTable = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;

        var container = blockTable[blockName].GetObject(OpenMode.ForRead) as BlockTableRecord;
        var model = blockTable[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;

        // Here the reference is named br, and the two picked references are read only for their
        // positions.
        using (var br = new BlockReference(insertionpt, container.ObjectId))
        {
            model.AppendEntity(br);
            trans.AddNewlyCreatedDBObject(br, true);
            br.Layer = layName;
            
            var layPrStrOpts = new PromptStringOptions("\nSelect rotaion option number:\n1.Custom\n2.Pick 2 Points\n3.Align Perpendicular\n4.AlignParralell");
            var layPrStrRes = doc.Editor.GetString(layPrStrOpts);
            // With no default, an empty reply matches none of the options below, and the rotation
            // stays at 0.
            var layAnswer = layPrStrRes.StringResult;

            if (layAnswer == "1")
            {
                var rotationpro = new PromptDoubleOptions("\nRotation(degrees):");
                var rotation = doc.Editor.GetDouble(rotationpro);
                var rotationvalue = rotation.Value;
                br.Rotation = D2R(rotationvalue);
            }

            // Same two-pick direction as in the overloads above, from the first pick's insertion
            // point toward the second's.
            if (layAnswer == "2")
            {
                var opt0 = new PromptEntityOptions("\nSelect a point:");

                var res0 = doc.Editor.GetEntity(opt0);

                if (res0.Status == PromptStatus.OK)
                {
                    var id0 = res0.ObjectId;
                    var block0 = (BlockReference)trans.GetObject(id0, OpenMode.ForRead);
                    var pos0 = block0.Position;

                    var opt1 = new PromptEntityOptions("\nSelect a point:");

                    var res1 = doc.Editor.GetEntity(opt1);

                    if (res1.Status == PromptStatus.OK)
                    {
                        var id1 = res1.ObjectId;
                        var block1 = (BlockReference)trans.GetObject(id1, OpenMode.ForRead);
                        var pos1 = block1.Position;

                        var segment = new Line
                        {
                            EndPoint = pos1,
                            StartPoint = pos0
                        };

                        double alignrotation = segment.Angle;
                        br.Rotation = alignrotation;
                    }
                }
            }

            if (layAnswer == "3")
            {
                br.Rotation = D2R(90);
            }

            // As in the other overloads, option 4 sets the rotation explicitly to the starting
            // value.
            if (layAnswer == "4")
            {
                br.Rotation = D2R(0);
            }
            
            // Attributes are handled in the definition's entity order, so the DESC prompt appears
            // when that definition comes up, after any earlier attributes have been built, and
            // once for each DESC definition present.
            if (container is { HasAttributeDefinitions: true })
            {
                foreach (var id in container)
                {
                    var obj = trans.GetObject(id, OpenMode.ForRead);

                    if (obj is not AttributeDefinition ad) continue;
                    // Constant attribute definitions get no reference, as in the overloads above.
                    if (ad.Constant) continue;

                    using var ar = new AttributeReference();

                    ar.SetAttributeFromBlock(ad, br.BlockTransform);
                    var tag = ar.Tag;

                    if (tag == "ELEV")
                    {
                        ar.Position = ad.Position.TransformBy(br.BlockTransform);
                        ar.Layer = br.Layer;
                        // Elevation is formatted with the current culture, as in the first
                        // overload.
                        ar.TextString = Convert.ToString(elev);
                        br.AttributeCollection.AppendAttribute(ar);
                        trans.AddNewlyCreatedDBObject(ar, true);
                    }

                    if (tag == "PTNUM")
                    {
                        ar.Position = ad.Position.TransformBy(br.BlockTransform);
                        ar.Layer = br.Layer;
                        // ptnum is already text and goes into the attribute as given.
                        ar.TextString = ptnum;
                        br.AttributeCollection.AppendAttribute(ar);
                        trans.AddNewlyCreatedDBObject(ar, true);
                    }

                    if (tag == "DESC")
                    {
                        ar.Position = ad.Position.TransformBy(br.BlockTransform);
                        ar.Layer = br.Layer;
                        // AllowSpaces lets the description contain spaces; without it, pressing
                        // space would end the input.
                        var descPrStrOpts = new PromptStringOptions("\nDESC:");
                        descPrStrOpts.AllowSpaces = true;
                        var descPrStrRes = doc.Editor.GetString(descPrStrOpts);
                        // The reply is written as returned by the editor, and the prompt's status
                        // is not checked before use.
                        ar.TextString = descPrStrRes.StringResult;
                        br.AttributeCollection.AppendAttribute(ar);
                        trans.AddNewlyCreatedDBObject(ar, true);
                    }
                }
            }

            // Commit keeps the reference together with the description typed during the attribute
            // loop.
            trans.Commit();
        }
    }
}
