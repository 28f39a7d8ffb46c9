using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

/// <summary>
/// User coordinate system helpers of the active document's editor.
/// </summary>
public static class qacUcs
{
    /// <summary>A point given in the current UCS, in world coordinates.</summary>
    public static Point3d TransormToWCS(Point3d ucsPoint)
    {
        Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;
        return ucsPoint.TransformBy(ed.CurrentUserCoordinateSystem);
    }

    /// <summary>
    /// The drawing point under the mouse cursor: the cursor's screen position through the current
    /// view of the drawing window.
    /// </summary>
    public static Point3d TransformScreenOfCurrentCursorPositionToWCS()
    {
        Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;
        System.Drawing.Point screen = System.Windows.Forms.Control.MousePosition;
        return ed.PointToWorld(new System.Windows.Point(screen.X, screen.Y));
    }
}
