// Stand-in for the CAD host's palette sets: a titled set of named palettes (Windows Forms controls)
// held in memory. Showing, docking and opacity are display only.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum DockSides { None = 0, Left = 0x1000, Right = 0x2000, Top = 0x4000, Bottom = 0x8000 }

    public class PaletteSet : IDisposable
    {
        private readonly List<KeyValuePair<string, System.Windows.Forms.Control>> palettes = new List<KeyValuePair<string, System.Windows.Forms.Control>>();
        public PaletteSet(string name) { Name = name; }
        public string Name { get; set; }
        public Size Size { get; set; }
        public DockSides DockEnabled { get; set; }
        public int Opacity { get; set; } = 100;
        public bool KeepFocus { get; set; }
        public bool Visible { get; set; }
        public int Count => palettes.Count;
        public void Add(string name, System.Windows.Forms.Control control) => palettes.Add(new KeyValuePair<string, System.Windows.Forms.Control>(name, control));
        public void Remove(int index) => palettes.RemoveAt(index);
        public void Close() { Visible = false; }
        /// <summary>Releases the palettes' controls; the set is empty afterwards.</summary>
        public void Dispose() { foreach (var p in palettes) p.Value.Dispose(); palettes.Clear(); Visible = false; }
    }
}
