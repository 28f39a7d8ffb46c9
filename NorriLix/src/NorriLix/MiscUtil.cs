/*
 * Helpers used by the plugin's commands on the active AutoCAD/Civil 3D drawing. They zoom the view
 * to a rectangle, flush graphics, create a layer, parse hex handles, turn an object id into a pipe
 * or structure, and prompt the user to pick one entity of given types. Each database helper starts
 * and commits its own transaction. The id resolvers first follow a profile view part to the model
 * part it shows. All Select methods go through GetPromptEntityResult, which builds the type
 * filter.
 */
using System;
using System.IO;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Internal;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.DatabaseServices.Styles;

namespace NorriLix
{
  class MiscUtil
  {
    /// <summary>
    /// Sets the current view to the rectangle spanned by two corners, dropping Z. For min (0,0) and
    /// max (100,50) the view is centred at (50,25) with width 100 and height 50, so min must be the
    /// lower-left corner for the sizes to be positive.
    /// </summary>
    public static void ZoomWindow(Editor ed, Point3d min, Point3d max)
    {

      Point2d minPoint = new Point2d(min.X, min.Y);
      Point2d maxPoint = new Point2d(max.X, max.Y);

      ViewTableRecord v = new ViewTableRecord();

      v.CenterPoint = minPoint + ((maxPoint - minPoint) / 2.0);
      v.Height = maxPoint.Y - minPoint.Y;
      v.Width = maxPoint.X - minPoint.X;
      ed.SetCurrentView(v);
    }


    public static void FlushGraphics()
    {
      // Turns on graphics flushing and queues an update for the active document, then forces an
      // immediate redraw through the Internal Utils call.
      Application.DocumentManager.MdiActiveDocument.TransactionManager.EnableGraphicsFlush(true);
      Application.DocumentManager.MdiActiveDocument.TransactionManager.QueueForGraphicsFlush();
      Utils.FlushGraphics();
    }

    /// <summary>
    /// Returns true only when a new layer was created. If the name already exists, nothing changes
    /// and the method returns false, though the transaction still commits.
    /// </summary>
    public static bool AddLayer(Database db, string newLayerName)
    {
      // Start a transaction
      bool b_Result = false;
      using (Transaction tr = db.TransactionManager.StartTransaction())
      {
        // Open the Layer table for read
        LayerTable lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

        // Check the layer name doesn't exist in the table
        // and add new layer
        string layerName = newLayerName;
        if (!lt.Has(layerName))
        {
          LayerTableRecord ltr = new LayerTableRecord();
          ltr.Name = layerName;

          // Add the new layer to the layer table
          lt.UpgradeOpen();
          // The table was upgraded to write just above so that Add can succeed. The new record
          // must also be passed to AddNewlyCreatedDBObject before the commit, or it is not saved
          // with the transaction.
          lt.Add(ltr);
          tr.AddNewlyCreatedDBObject(ltr, true);
          b_Result = true;
        }
        // Commit and dispose of the transaction
        tr.Commit();
      }
      return b_Result;
    }
    //==========================================
    /// <summary>
    /// Convert string to handle.
    /// </summary>
    /// <param name="handleStr"></param>
    /// <returns></returns>
    //==========================================
    public static Handle ConvertStringToHandle(string handleStr)
    {
      // Parses the text as hexadecimal, the form in which AutoCAD shows handles. For example,
      // "1A3" becomes 419; non-hex text throws FormatException.
      long longVal = Convert.ToInt64(handleStr, 16);
      return new Handle(longVal);
    }

    //==========================================
    /// <summary>
    /// Get pipe object from its id and open mode.   
    /// </summary>
    /// <param name="id"></param>
    /// <param name="mode"></param>
    /// <returns></returns>
    //==========================================
    public static Pipe GetPipeObjectFromId(ObjectId id, OpenMode mode)
    {
      Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
      Database db = Application.DocumentManager.MdiActiveDocument.Database;

      using (Transaction trans = db.TransactionManager.StartTransaction())
      {
        DBObject obj = trans.GetObject(id, mode);
        // A pipe picked in a profile view arrives as a ProfileViewPart. Its ModelPartId points at
        // the real pipe, which is opened in the same mode.
        if (obj is ProfileViewPart)
        {
          obj = trans.GetObject((obj as ProfileViewPart).ModelPartId, mode);
        }
        // Any other object, including a part whose model object is not a pipe, prints a message
        // and yields null, so callers must check for null.
        if (!(obj is Pipe))
        {
          ed.WriteMessage("\nNot a pipe object!");
          trans.Commit();
          return null;
        }
        Pipe pipe = obj as Pipe;
        trans.Commit();
        return pipe;
      }
    }

    //==========================================
    /// <summary>
    /// Get structure from id.   
    /// </summary>
    /// <param name="id"></param>
    /// <param name="mode"></param>
    /// <returns></returns>
    //==========================================
    public static Structure GetStructureObjectFromId(ObjectId id, OpenMode mode)
    {
      Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
      Database db = Application.DocumentManager.MdiActiveDocument.Database;

      using (Transaction trans = db.TransactionManager.StartTransaction())
      {
        DBObject obj = trans.GetObject(id, mode);

        //Handle a profileview part (such as a structure label)
        if (obj is ProfileViewPart)
        {
          obj = trans.GetObject((obj as ProfileViewPart).ModelPartId, mode);
        }
        // As with pipes, a result that is not a structure prints a message and returns null after
        // committing.
        if (!(obj is Structure))
        {
          ed.WriteMessage("\nNot a structure object!");
          trans.Commit();
          return null;
        }
        Structure structure = obj as Structure;
        trans.Commit();
        return structure;
      }
    }

    /// <summary>
    /// Each Select helper only pairs a reject message with its allowed types; GetPromptEntityResult
    /// applies the filter.
    /// </summary>
    public static PromptEntityResult SelectPipe(Editor ed, string prompt)
    {
      return GetPromptEntityResult(ed, prompt, "\nOnly pipes can be selected", new Type[] { typeof(Pipe) });
    }

    public static PromptEntityResult SelectStructure(Editor ed, string prompt)
    {
      return GetPromptEntityResult(ed, prompt, "\nOnly structures can be selected", new Type[] { typeof(Structure) });
    }

    public static PromptEntityResult SelectPipeOrStructure(Editor ed, string prompt)
    {
      return GetPromptEntityResult(ed, prompt, "\nOnly pipes or structures can be selected", new Type[] { typeof(Pipe), typeof(Structure) });
    }

    public static PromptEntityResult SelectAlignment(Editor ed, string prompt)
    {
      return GetPromptEntityResult(ed, prompt, "\nOnly alignments can be selected", new Type[] { typeof(Alignment) });
    }

    public static PromptEntityResult SelectProfileView(Editor ed, string prompt)
    {
      return GetPromptEntityResult(ed, prompt, "\nOnly profile views can be selected", new Type[] { typeof(ProfileView) });
    }

    public static PromptEntityResult SelectPvPart(Editor ed, string prompt)
    {
      return GetPromptEntityResult(ed, prompt, "\nOnly profile view parts may be selected", new Type[] { typeof(ProfileViewPart) });
    }

    public static PromptEntityResult SelectPipeOrPvPart(Editor ed, string prompt)
    {
      return GetPromptEntityResult(ed, prompt, "\nOnly pipes or profile view parts can be selected", new Type[] { typeof(Pipe), typeof(ProfileViewPart) });
    }

    public static PromptEntityResult SelectStructureOrPvPart(Editor ed, string prompt)
    {
      return GetPromptEntityResult(ed, prompt, "\nOnly structures or profile view parts can be selected", new Type[] { typeof(Structure), typeof(ProfileViewPart) });
    }

    public static PromptEntityResult SelectParcel(Editor ed, string prompt)
    {
      return GetPromptEntityResult(ed, prompt, "\nOnly parcels can be selected", new Type[] { typeof(Parcel) });
    }

    public static PromptEntityResult SelectPolyline(Editor ed, string prompt)
    {
      return GetPromptEntityResult(ed, prompt, "\nOnly polylines can be selected", new Type[] { typeof(Polyline) });
    }

    public static PromptEntityResult SelectBlock(Editor ed, string prompt)
    {
      return GetPromptEntityResult(ed, prompt, "\nOnly blocks can be selected", new Type[] { typeof(BlockReference) });
    }

    /// <summary>
    /// Prompts for a single entity and returns the editor's result. A cancel or a bad pick is
    /// reported in its Status rather than thrown, so callers check Status before using ObjectId.
    /// </summary>
    public static PromptEntityResult GetPromptEntityResult(Editor ed, string prompt, string rejectMessage, Type[] allowedTypes)
    {
      PromptEntityOptions opts = new PromptEntityOptions(prompt);
      // The type filter is added only when a reject message is given, because AutoCAD requires
      // SetRejectMessage before AddAllowedClass. With an empty message, any entity may be picked.
      if (!string.IsNullOrEmpty(rejectMessage))
      {
        opts.SetRejectMessage(rejectMessage);
        foreach (Type allowedType in allowedTypes)
        {
          // The true flag asks for an exact class match, so subclasses of an allowed type are
          // rejected.
          opts.AddAllowedClass(allowedType, true);
        }
      }

      return ed.GetEntity(opts);
    }

    public static string GetAssemblyPath(Type type)
    {
      // Location is the full path of the loaded assembly file that defines the type; only its
      // folder is returned.
      string codeBase = System.Reflection.Assembly.GetAssembly(type).Location;
      return Path.GetDirectoryName(codeBase);
    }




  } // End MiscUtil



  public class SurfaceTools
  {

  }

}
