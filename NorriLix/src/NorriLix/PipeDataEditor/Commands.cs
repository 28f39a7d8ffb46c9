/*
 * Registers the PipeDataEditor command, which builds a Model, a MainViewModel over it and a WPF
 * View over that, then hosts the view through an ElementHost inside a palette set that docks at
 * the bottom. A static map keyed by palette title lets each run close the palette from the run
 * before it, and then open a new one.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace NorriLix.PipeDataEditor
{
    class Commands
    {
        /// <summary>
        /// Static, so it is shared across every call of the command; it holds at most one palette
        /// per title, and a second run can therefore find and close the first.
        /// </summary>
        internal static Dictionary<string, PaletteSet> _paletteSets = new Dictionary<string, PaletteSet>();

        [Autodesk.AutoCAD.Runtime.CommandMethod("PipeDataEditor")]
        public void PipeDataEditor()
        {
            Model model = new Model();
            MainViewModel vm = new MainViewModel(model);
            View view = new View(vm);

            // Runs before the new palette is built, so repeating the command replaces the open
            // panel rather than stacking a second one.
            FindAndClosePaletteSet("Pipe Data Editor");

            // Create palette set and set size
            var ps = new PaletteSet("Pipe Data Editor")
            {
                Size = new Size((int)view.MinWidth, (int)view.MinHeight),
                DockEnabled = DockSides.Bottom,
                Opacity = 90
            };

            // Create ElementHost control to manage the View
            ElementHost elementHost = new ElementHost()
            {
                AutoSize = true,
                Dock = DockStyle.Fill,
                Child = view
            };

            // Add control to palette
            ps.Add("Group Manager", elementHost);

            ps.KeepFocus = true;


            // Show palette set
            ps.Visible = true;
            // Recorded under the same title that FindAndClosePaletteSet looks up, so the next run
            // can close this palette.
            _paletteSets["Pipe Data Editor"] = ps;
        }

        public void FindAndClosePaletteSet(string name)
        {
            if (_paletteSets.TryGetValue(name, out PaletteSet ps))
            {
                ps.Close();   // Close the palette set
                ps.Dispose();
                _paletteSets.Remove(name);
            }
        }

    }
}
