/*
 * Registers the PipeCrossing command, which opens PipeCrossingView as a modal window in AutoCAD.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace NorriLix.PipeCrossing
{
  class Commands
  {
    [CommandMethod("PipeCrossing")]
    public void PipeCrossing()
    {
      Application.ShowModalWindow(new PipeCrossingView());
    }
  }
}
