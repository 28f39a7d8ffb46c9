/*
 * Adds a PipeDataEditor command that builds the model, view model and WPF view and shows them in a
 * palette set docked at the bottom. The view is wrapped in a Windows Forms ElementHost, because a
 * palette set takes Windows Forms controls. Each run closes and disposes any palette set from a
 * previous run first, so repeated calls replace the window and do not stack copies.
 */
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using QuaviRen;
using Autodesk.AutoCAD.Windows;
using System.Drawing;
using System.Windows.Forms.Integration;

using acadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace NorriLix.PipeDataEditor
{
    internal class Commands
    {
        /// <summary>
        /// Kept between command runs so the next run can close the earlier palette.
        /// </summary>
        PaletteSet _ps;

        [CommandMethod("PipeDataEditor")]
        public void PipeDataEditor()
        {
            //WPF control and view model
            Model model = new Model();
            MainViewModel mainViewModel = new MainViewModel(model);
            View view = new View(mainViewModel);

            // Create the window on demand
            if (_ps != null)
            {
                _ps.Close();
                _ps.Dispose();
            }
            // Starts at the view's minimum width and height, docks only to the bottom, and uses an
            // opacity of 90.
            _ps = new PaletteSet("Pipe Data Editor")
            {
                Size = new Size((int)view.MinWidth, (int)view.MinHeight),
                DockEnabled = DockSides.Bottom,
                Opacity = 90
            };

            //WPF needs to be hosted in a Win Forms ElementHost
            ElementHost host = new ElementHost()
            {
                AutoSize = true,
                Dock = System.Windows.Forms.DockStyle.Fill,
                Child = view
            };
            _ps.Add("Group Manager", host);

            // Keeps keyboard focus in the palette rather than returning it to the drawing.
            _ps.KeepFocus = true;

            // Show the window
            _ps.Visible = true;
        }
    }
}
