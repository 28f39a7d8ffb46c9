/*
 * Reads and edits Civil 3D surfaces in the active drawing. It can list the names of TIN surfaces,
 * TIN volume surfaces and surface styles, and look up a surface or style id by a case-insensitive
 * name. It can also build a volume surface from two surfaces, build a TIN surface from a point
 * file, and erase surfaces by name. Each method fetches the active document and Civil document
 * itself, so no state is kept between calls. Name lookups return ObjectId.Null when nothing
 * matches, and CreateTinSurfacePointFile uses GetStyleByName to turn a style name into the id that
 * TinSurface.Create needs.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Surface = Autodesk.Civil.DatabaseServices.Surface;

/// <summary>
/// Holds only static methods and no fields, so every call works on whichever drawing is active at
/// that moment.
/// </summary>
public class qacsSurfTools
{
    /// <summary>
    /// Lists the names of surfaces in the drawing whose runtime class is named TinSurface; it
    /// returns an empty list when the drawing has no surfaces.
    /// </summary>
    public static List<string> GetNameList()
    {
        List<string> objectIds = new List<string>();
        // A SystemException is shown in a message box instead of being thrown, and the caller gets
        // whatever names were collected before it happened.
        try
        {

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            ObjectIdCollection surfIds = civDoc.GetSurfaceIds();

            if (surfIds.Count > 0)
            {

                // The transaction is only read from and is never committed; disposing it ends it
                // without saving anything.
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    // Open the Surface object for read

                    foreach (ObjectId objId in surfIds)
                    {

                        Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForRead);
                        // This compares the exact runtime type name, so only objects whose class
                        // is called TinSurface are listed and other surface kinds are skipped.
                        if (ent.GetType().Name == "TinSurface")
                        {
                            objectIds.Add(((Surface)ent).Name);
                            TinSurface tinSurf = (TinSurface)ent;
                        }
                    }

                }

            }
        }
        catch (System.SystemException ex)
        {
            MessageBox.Show(ex.Message);
        }
        return objectIds;
    }
    /// <summary>
    /// Despite its name, this matches any surface kind: every surface id is cast to Surface and
    /// compared by name. It returns the id of the first match, or ObjectId.Null when there are no
    /// surfaces, no match, or an exception.
    /// </summary>
    public static ObjectId GetObIdByNameTinSurf(string surfName)
    {
        try
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            ObjectIdCollection surfIds = civDoc.GetSurfaceIds();

            if (surfIds.Count > 0)
            {

                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    // Open the Surface object for read

                    foreach (ObjectId objId in surfIds)
                    {

                        Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForRead);
                        Surface surf = (Surface)ent;
                        // Both sides are upper-cased, so "ground" finds a surface named "GROUND".
                        // A null surfName throws NullReferenceException, which is a
                        // SystemException, so it lands in the message box.
                        if (surf.Name.ToUpper() == surfName.ToUpper())
                        {
                            // Returning from inside the using block still disposes the
                            // transaction.
                            return surf.ObjectId;

                        }
                    }

                }

            }
        }
        catch (System.SystemException ex)
        {
            MessageBox.Show(ex.Message);
        }
        finally
        {
        }
        return ObjectId.Null;
    }

    /// <summary>
    /// Creates a TIN volume surface named surfName from the base and comparison surface ids, gives
    /// it the style styleObjId, and returns its id. The document is locked because the database is
    /// changed.
    /// </summary>
    public static ObjectId CreateVolumeTinSurf(string surfName, ObjectId baseSurf, ObjectId compSurf, ObjectId styleObjId)
    {
        ObjectId surfaceId = ObjectId.Null;
        try
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            ObjectIdCollection surfIds = civDoc.GetSurfaceIds();
            using (Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // Failures inside this block are written to the command line instead of
                        // the message box, and the transaction is still committed afterwards.
                        ObjectId firstExampleSurfaceId = TinVolumeSurface.Create(surfName, baseSurf, compSurf);
                        // ObjectId.GetObject opens the object through the database's top
                        // transaction, which is the one started above; if the id is not a
                        // TinVolumeSurface, the as-cast yields null and the next line throws into
                        // the inner catch.
                        TinVolumeSurface firstExampleSurface = firstExampleSurfaceId.GetObject(OpenMode.ForWrite) as TinVolumeSurface;
                        firstExampleSurface.StyleId = styleObjId;
                        // surfaceId is set only after the style is assigned, so any earlier
                        // failure makes the method return ObjectId.Null.
                        surfaceId = firstExampleSurface.ObjectId;
                    }
                    catch (System.Exception exs)
                    {
                        ed.WriteMessage("Surface create failed: {0}", exs.Message);
                    }
                    tr.Commit();
                }
            }
        }

        catch (System.SystemException ex)
        {
            MessageBox.Show(ex.Message);
        }
        return surfaceId;
    }
    /// <summary>
    /// Erases every surface whose name matches surfName, ignoring case and surface kind, not just
    /// the first one. For "Existing", surfaces named "EXISTING" and "existing" would both be
    /// erased.
    /// </summary>
    public static void DeleteTinSurfByName(string surfName)
    {
        try
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            ObjectIdCollection surfIds = civDoc.GetSurfaceIds();

            if (surfIds.Count > 0)
            {
                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    using (Transaction tr = doc.TransactionManager.StartTransaction())
                    {


                        foreach (ObjectId objId in surfIds)
                        {
                            if (objId != ObjectId.Null)
                            {
                                // Every surface is opened for write, matching or not, which is why
                                // the document lock above is needed.
                                Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForWrite);
                                {
                                    Surface surf = (Surface)ent;
                                    if (surf.Name.ToUpper() == surfName.ToUpper())
                                    {
                                        // The IsErased check avoids calling Erase on an object
                                        // that is already erased.
                                        if (!surf.IsErased)
                                            surf.Erase();
                                    }
                                }
                            }
                        }
                        // All erasures are committed together; if an exception escapes the loop
                        // first, the transaction is disposed without a commit and none of them are
                        // kept.
                        tr.Commit();
                    }

                }
            }
        }
        catch (System.SystemException ex)
        {
            MessageBox.Show(ex.Message);
        }
        finally
        {

        }


    }
    /// <summary>
    /// Returns the names of all surface styles in the order the style collection yields them. There
    /// is no try block, so errors reach the caller.
    /// </summary>
    public static List<string> GetListStyleNames()
    {
        CivilDocument civDoc = CivilApplication.ActiveDocument;
        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

        List<string> nameStyles = new List<string>();

        using (Transaction tr =
                       db.TransactionManager.StartTransaction())
        {
            foreach (ObjectId surfaceStyleId in civDoc.Styles.SurfaceStyles)
            {
                SurfaceStyle ss =
                    tr.GetObject(surfaceStyleId, OpenMode.ForRead)
                    as
                    SurfaceStyle;
                nameStyles.Add(ss.Name);
            }
        }
        return nameStyles;
    }
    /// <summary>
    /// Returns the id of the first surface style whose name matches, ignoring case, or
    /// ObjectId.Null if none does; the transaction is only read from.
    /// </summary>
    public static ObjectId GetStyleByName(string name)
    {
        ObjectId objStyle = ObjectId.Null;
        CivilDocument civDoc = CivilApplication.ActiveDocument;
        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;


        using (Transaction tr =
                       db.TransactionManager.StartTransaction())
        {
            foreach (ObjectId surfaceStyleId in civDoc.Styles.SurfaceStyles)
            {
                SurfaceStyle ss =
                    tr.GetObject(surfaceStyleId, OpenMode.ForRead)
                    as
                    SurfaceStyle;
                if (name.ToUpper() == ss.Name.ToUpper())
                    return surfaceStyleId;
            }
        }
        return objStyle;
    }
    /// <summary>
    /// Works like GetNameList but keeps only objects whose runtime class is named TinVolumeSurface.
    /// </summary>
    public static List<string> GetNameTinVolumeList()
    {
        List<string> objectIds = new List<string>();
        try
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            CivilDocument civDoc = CivilApplication.ActiveDocument;
            ObjectIdCollection surfIds = civDoc.GetSurfaceIds();

            if (surfIds.Count > 0)
            {

                using (Transaction tr = doc.TransactionManager.StartTransaction())
                {


                    foreach (ObjectId objId in surfIds)
                    {

                        Entity ent = (Entity)tr.GetObject(objId, OpenMode.ForRead);
                        if (ent.GetType().Name == "TinVolumeSurface")
                        {
                            {
                                objectIds.Add(((Surface)ent).Name);

                            }
                        }
                    }

                }

            }
        }
        catch (System.SystemException ex)
        {
            MessageBox.Show(ex.Message);
        }
        return objectIds;
    }

    /// <summary>
    /// Creates a TIN surface with the style found by styleName, sets its description and layer, and
    /// adds fileName as a point file source. The document is locked for the database change.
    /// </summary>
    public static void CreateTinSurfacePointFile(string fileName, string surfaceName, string styleName, string layerName, string desciption)
    {
        Database db = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
        Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
        CivilDocument civDoc = CivilApplication.ActiveDocument;

        // Create the TIN surface
        using (Application.DocumentManager.MdiActiveDocument.LockDocument())
        {
            using (Transaction tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    // If styleName matches no style, GetStyleByName passes ObjectId.Null to
                    // Create.
                    ObjectId firstExampleSurfaceId = TinSurface.Create(surfaceName, GetStyleByName(styleName));
                    TinSurface firstExampleSurface = firstExampleSurfaceId.GetObject(OpenMode.ForWrite) as TinSurface;
                    firstExampleSurface.Description = desciption;
                    firstExampleSurface.Layer = layerName;
                    PointFileFormatCollection pff = Autodesk.Civil.DatabaseServices.PointFileFormatCollection.GetPointFileFormats(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase);
                    // The format is looked up by its display name; PENZ space delimited means each
                    // line holds point number, easting, northing and elevation separated by
                    // spaces.
                    PointFileFormat pffSelect = pff["PENZ (space delimited)"];

                    firstExampleSurface.PointFilesDefinition.AddPointFile(fileName, pffSelect);
                    ed.WriteMessage("Surface has been built");
                }
                catch (System.Exception ex)
                {
                    ed.WriteMessage("Failed: {0}", ex.Message);
                }
                // The commit runs even after a caught failure, so a surface created before the
                // error is kept.
                tr.Commit();
            }
        }

    }

}
