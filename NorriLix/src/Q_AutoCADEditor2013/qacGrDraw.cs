/*
 * Lets the user define a rectangle in AutoCAD: two picked points fix one side, then the opposite
 * side follows the cursor as a temporary preview. After the two prompts, a Windows Forms message
 * filter is installed and a loop pumps messages with DoEvents, reading the filter's last recorded
 * action on each pass. Mouse moves redraw the preview, and Space, Enter, Escape or a left click
 * end the loop. The filter is removed in a finally block, and the corner list is returned only for
 * Space or a left click.
 */
using System;
using System.Collections.Generic;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;

using WelveTra;
using static WelveTra.qNGeom;
using System.Drawing;

namespace Q_AutoCADEditor2013
{
    public static class qacGrDraw
    {
        /// <summary>
        /// Command that runs the interactive rectangle and discards the returned corners.
        /// </summary>
        [CommandMethod("GrDrawTest")]
        public static void GrDrawTest()
        {
            List<qPoint> grDrawingList = GrDrawRectInteractive();
        }
        /// <summary>
        /// Returns the four corners (start, end, end offset, start offset). It returns an empty
        /// list when the user cancels a prompt or ends with Escape or Enter. Layer1Points and
        /// Layer2Points keep the last drawn preview, so the next mouse move can redraw it with
        /// color 0 before computing the new one.
        /// </summary>
        public static List<qPoint> GrDrawRectInteractive()
        {
            List<qPoint> pt3dColl = new List<qPoint>();
            List<qPoint> grDrawingList = new List<qPoint>();
            List<qPoint> Layer1Points = new List<qPoint>();
            List<qPoint> Layer2Points = new List<qPoint>();
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            PromptPointResult ppr;


            #region"Draw rectangle which upper left and low right points are dragging"
            PromptPointOptions ppo = new PromptPointOptions("");
            // For the prompt
            ppo.Message = "\nEnter the First Point Of Rectangle Side  ";
            ppr = acDoc.Editor.GetPoint(ppo);
            if (ppr.Status == PromptStatus.Cancel)
                return grDrawingList;
            else
            {
                Point3d startPt = ppr.Value;
                #region"get second point"
                //Rectangle
                ppo.Message = "\nEnter the Second Point Of Rectangle Side  ";
                // With a base point set, the second prompt shows a rubber-band line from the first
                // point.
                ppo.UseBasePoint = true;
                ppo.BasePoint = startPt;
                ppr = acDoc.Editor.GetPoint(ppo);

                if (ppr.Status == PromptStatus.Cancel)
                    return grDrawingList;
                else
                {
                    Point3d endpt = ppr.Value;

                    // Both points pass through qacUcs.TransormToWCS before the side is drawn, so
                    // all the geometry below works on the converted points.
                    startPt = qacUcs.TransormToWCS(startPt);
                    endpt = qacUcs.TransormToWCS(endpt);
                    ed.DrawVector(startPt, endpt, 7, false);

                    qPoint qPStart = qacMisc.PT2PT(startPt);
                    qPoint qPEnd = qacMisc.PT2PT(endpt);
                    // The angle and length of the first side drive the perpendicular line built
                    // from the cursor on each move.
                    double angle = qPStart.GetAngle(qPEnd);
                    qVector guideLine = new qVector(qPStart, qPEnd);
                    double dist = qPStart.GetDistance(qPEnd);
                    Point3d cPt = startPt;

                    MyMessageFilter filter = new MyMessageFilter();
                    // The filter sees messages before they are dispatched. It has to be removed
                    // afterwards, which the finally block does even if the loop throws.
                    System.Windows.Forms.Application.AddMessageFilter(filter);

                    ed.WriteMessage("\nPlease 'Space' to finish rectangle or Left Click / Press 'Escape' to Quiet");
                    string msg;
                    try
                    {
                    while (true)
                    {
                        // DoEvents runs pending messages through the filter, and curAction then
                        // holds the last one. Any unlisted message resets it to "", so a move is
                        // only handled when it was the last message of the pass.
                        System.Windows.Forms.Application.DoEvents();
                        msg = filter.curAction;

                        if (msg == "Escape")
                            break;
                        // Enter and Space both end the loop, but only Space returns the corners
                        // below.
                        if (msg == "Enter" || msg == "Space")
                        {
                            break;
                        }
                        if (msg == "mouseLeftDown" || msg == "mouseLeftDoubleClick")
                        {
                            break;
                        }
                        else if (msg == "mouseMove")
                        {
                            #region"clear cursor forwd/bckward"

                            // The previous preview is redrawn with color 0 before the new one is
                            // built.
                            if (Layer1Points.Count > 0)
                                qacVisual.DrawVecrtos(Layer1Points, true, 0, false);
                            if (Layer2Points.Count > 0)
                                qacVisual.DrawVecrtos(Layer2Points, true, 0, false);
                            pt3dColl.Clear();
                            grDrawingList.Clear();
                            System.Drawing.Point mPos = System.Windows.Forms.Control.MousePosition;
                            System.Windows.Point wPos = new System.Windows.Point(mPos.X, mPos.Y);

                            Point3d crPos = qacUcs.TransformScreenOfCurrentCursorPositionToWCS();
                            qPoint qcPos = qacMisc.PT2PT(crPos);
                            qVector quidWidthAddl = new qVector(qcPos, qcPos.Polar(angle + Math.PI, dist));

                            // Foot of the perpendicular from the cursor onto the line through the
                            // two picked points, found with qNGeom.qFM_GetInterSection2D.
                            qPoint topRight = qNGeom.qFM_GetInterSection2D(qPStart, qPEnd, qcPos,
                                qcPos.Polar(angle + Math.PI / 2.0, dist), false, 0.001);

                            // The vector from that foot to the cursor is the rectangle's width,
                            // and offsetting both picked points by it gives the other side. For
                            // example, start (0,0), end (10,0) and cursor (4,3) give foot (4,0),
                            // angle π/2 and distance 3, so lowRight is (0,3) and lowLeft is
                            // (10,3).
                            double anglNew = topRight.GetAngle(qcPos);
                            double distNew = topRight.GetDistance(qcPos);
                            qPoint lowRight = qPStart.Polar(anglNew, distNew);
                            qPoint lowLeft = qPEnd.Polar(anglNew, distNew);

                            // Corners are added in order around the rectangle: start, end,
                            // lowLeft, lowRight.
                            grDrawingList.Add(qPStart);
                            grDrawingList.Add(qPEnd);
                            grDrawingList.Add(lowLeft);
                            grDrawingList.Add(lowRight);

                            // The second preview list runs from the cursor to the corner beside
                            // the start point.
                            pt3dColl.Add(qcPos);
                            pt3dColl.Add(lowRight);

                            if (pt3dColl.Count > 0)
                                qacVisual.DrawVecrtos(pt3dColl, true, 7, false);

                            if (grDrawingList.Count > 0)
                                qacVisual.DrawVecrtos(grDrawingList, true, 7, false);

                            #endregion
                            
                            // The drawn points are copied into the layer lists because pt3dColl
                            // and grDrawingList are cleared at the start of the next move.
                            Layer1Points.Clear();
                            Layer2Points.Clear();

                            foreach (qPoint pt in grDrawingList)
                                Layer1Points.Add(pt);
                            foreach (qPoint pt in pt3dColl)
                                Layer2Points.Add(pt);

                            ed.UpdateScreen();
                        }
                        ed.UpdateScreen();
                    }
                    }
                    finally
                    {
                        System.Windows.Forms.Application.RemoveMessageFilter(filter);
                    }

                    // Escape and Enter both return an empty list. A loop that ends before any
                    // mouse move also yields no corners.
                    if (msg == "Space" || msg == "mouseLeftDown" ||
                        msg == "mouseLeftDoubleClick")
                        return grDrawingList;
                    return new List<qPoint>();

                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Records the last key or mouse message as a string in curAction. Once Escape, Enter,
        /// Space or a left click is recorded it is kept; before that, any message type not
        /// listed resets it to "".
        /// </summary>
        public class MyMessageFilter : System.Windows.Forms.IMessageFilter
        {
            public const int WM_KEYDOWN = 0x0100;
            public string curAction = "";

            public const int WM_MOUSEMOVE = 0x0200;
            public const int WM_LBUTTONDOWN = 0x0201;
            public const int WM_LBUTTONUP = 0x0202;
            public const int WM_LBUTTONDBLCLK = 0x0203;
            public const int WM_RBUTTONDOWN = 0x0204;
            public const int WM_RBUTTONUP = 0x0205;
            public const int WM_RBUTTONDBLCLK = 0x0206;
            public const int WM_MOUSEHWHEEL = 0x020E;
            public const int WM_MOUSEWHEEL = 0x020A;
            public const int WM_MBUTTONDBLCLK = 0x0209;
            public const int WM_MBUTTONDOWN = 0x0207;
            public const int WM_MBUTTONUP = 0x0208;
            public const int WM_USER = 0x400;

            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            /// <summary>
            /// Returning true swallows the message. Once a finishing action is recorded it is no
            /// longer overwritten, and only key-downs are still swallowed.
            /// </summary>
            public bool PreFilterMessage(ref System.Windows.Forms.Message m)
            {
                if (curAction == "Escape" || curAction == "Enter" || curAction == "Space" ||
                    curAction == "mouseLeftDown" || curAction == "mouseLeftDoubleClick")
                    return m.Msg == WM_KEYDOWN;
                if (m.Msg == WM_KEYDOWN)
                {
                    // The low 16 bits of WParam give the virtual-key code. Every key-down is
                    // swallowed, so typed keys do not reach AutoCAD while the filter is installed.
                    var keyCode = (System.Windows.Forms.Keys)((int)m.WParam & 0xFFFF);
                    if (m.Msg == WM_KEYDOWN && keyCode == System.Windows.Forms.Keys.Escape)
                        curAction = "Escape";
                    else if (m.Msg == WM_KEYDOWN && keyCode == System.Windows.Forms.Keys.Return)
                        curAction = "Enter";
                    else if (m.Msg == WM_KEYDOWN && keyCode == System.Windows.Forms.Keys.Space)
                        curAction = "Space";
                    else
                        curAction = "";
                    return true;
                }
                else
                {
                    if (m.Msg == WM_LBUTTONDOWN)
                        curAction = "mouseLeftDown";
                    else if (m.Msg == WM_LBUTTONUP)
                        curAction = "mouseLeftUp";
                    else if (m.Msg == WM_LBUTTONDBLCLK)
                        curAction = "mouseLeftDoubleClick";
                    else if (m.Msg == WM_RBUTTONDOWN)
                        curAction = "mouseRightDown";
                    else if (m.Msg == WM_RBUTTONUP)
                        curAction = "mouseRightUp";
                    else if (m.Msg == WM_RBUTTONDBLCLK)
                        curAction = "mouseRightDoubleClick";
                    else if (m.Msg == WM_MOUSEHWHEEL)
                        curAction = "mousehWheel";
                    else if (m.Msg == WM_MOUSEWHEEL)
                        curAction = "mouseWheel";
                    else if (m.Msg == WM_MBUTTONDOWN)
                        curAction = "mouseMiddletDown";
                    else if (m.Msg == WM_MBUTTONUP)
                        curAction = "mouseMiddleUp";
                    else if (m.Msg == WM_MBUTTONDBLCLK)
                        curAction = "mouseMiddleDoubleClick";
                    else if (m.Msg == WM_MOUSEMOVE)
                        curAction = "mouseMove";
                    else if (m.Msg == WM_USER)
                        curAction = "user";
                    else
                        curAction = "";
                    // Mouse and other messages are only recorded and still passed on, so the
                    // cursor, clicks and screen keep working.
                    return false;
                }


            }
        }
    }
}
