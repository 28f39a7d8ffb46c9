// The stand-in host's answers to modal Windows Forms dialogs: a timer on the UI thread finds the
// topmost open dialog and plays the next script line on it. Message boxes print their caption and
// text; file dialogs take a path; a project form takes "Name=value" and "click Name" lines. While
// no dialog is open and a message filter is installed (a command tracking the mouse itself), the
// line is the user's mouse or key: a point moves the cursor there, "click" presses the left button,
// a key name (Space, Enter, ...) presses that key, an empty line is Enter and "*Cancel*" is Escape.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace StandIn
{
    internal static class Dialogs
    {
        [ThreadStatic] private static Timer timer;
        [ThreadStatic] private static HashSet<Form> busy;
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        internal static void Install()
        {
            if (timer != null) return;
            try
            {
                // The file dialogs under Mono open on the desktop folder and fail when it is missing.
                Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Desktop"));
                busy = new HashSet<Form>();
                timer = new Timer { Interval = 5 };
                timer.Tick += (s, e) => Tick();
                timer.Start();
            }
            catch (System.Exception e)
            {
                Host.Print("; no display for dialogs: " + e.Message + "\n");
            }
        }

        private static void Later(Form form, Action action)
        {
            busy.Add(form);
            form.BeginInvoke((Action)(() => { try { action(); } finally { busy.Remove(form); } }));
        }

        private static void Tick()
        {
            var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
            if (form == null) { Drag(); return; }
            if (busy.Contains(form) || !form.IsHandleCreated) return;
            var type = form.GetType();
            if (type.Name == "MessageBoxForm") MessageBoxAnswer(form);
            else if (type.Name == "DialogForm") CommonDialogAnswer(form, type.GetField("owner", Private)?.GetValue(form));
            else FormAnswer(form);
        }

        private const int WM_KEYDOWN = 0x0100, WM_MOUSEMOVE = 0x0200, WM_LBUTTONDOWN = 0x0201;

        [ThreadStatic] private static Message? moved;

        /// <summary>
        /// One event per screen update. A move warps the real pointer (which the command reads) and
        /// is sent on the next tick.
        /// </summary>
        private static void Drag()
        {
            var filters = typeof(Application).GetField("message_filters", BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) as System.Collections.IList;
            if (filters == null) return;
            for (int i = 0; i < filters.Count; i++)
                if (filters[i] is IMessageFilter f && !(f is Scripted) && f.GetType().Assembly != typeof(Application).Assembly) filters[i] = new Scripted(f);
            var scripted = filters.OfType<Scripted>().ToList();
            if (scripted.Count == 0) return;
            Message m;
            if (moved.HasValue) { m = moved.Value; moved = null; }
            else
            {
                if (!Autodesk.AutoCAD.EditorInput.Editor.Updated) return;
                var line = Host.Answer("[mouse] ");
                if (line == null) m = Message.Create(IntPtr.Zero, WM_KEYDOWN, (IntPtr)Keys.Escape, IntPtr.Zero);
                else if (line == "") m = Message.Create(IntPtr.Zero, WM_KEYDOWN, (IntPtr)Keys.Return, IntPtr.Zero);
                else if (line.Equals("click", StringComparison.OrdinalIgnoreCase)) m = Mouse(WM_LBUTTONDOWN);
                else if (Autodesk.AutoCAD.EditorInput.Editor.TryPoint(line, out var p))
                {
                    Cursor.Position = Autodesk.AutoCAD.EditorInput.Editor.ScreenOf(p);
                    moved = Mouse(WM_MOUSEMOVE);
                    return;
                }
                else if (Enum.TryParse(line, true, out Keys key)) m = Message.Create(IntPtr.Zero, WM_KEYDOWN, (IntPtr)key, IntPtr.Zero);
                else { Host.PushBack(line); m = Message.Create(IntPtr.Zero, WM_KEYDOWN, (IntPtr)Keys.Escape, IntPtr.Zero); }
            }
            Autodesk.AutoCAD.EditorInput.Editor.Updated = false;
            foreach (var f in scripted)
                if (f.Inner.PreFilterMessage(ref m)) break;
        }

        /// <summary>
        /// Stands in the application's filter list for a command's filter, so that only the script's
        /// mouse and key lines reach it, not the display's own messages; removing the command's
        /// filter removes it.
        /// </summary>
        private sealed class Scripted : IMessageFilter
        {
            internal readonly IMessageFilter Inner;
            internal Scripted(IMessageFilter inner) { Inner = inner; }
            public bool PreFilterMessage(ref Message m) => false;
            public override bool Equals(object o) => ReferenceEquals(o, this) || ReferenceEquals(o, Inner);
            public override int GetHashCode() => Inner.GetHashCode();
        }

        private static Message Mouse(int msg)
        {
            var at = Cursor.Position;
            return Message.Create(IntPtr.Zero, msg, IntPtr.Zero, (IntPtr)((at.Y << 16) | (at.X & 0xFFFF)));
        }

        private static void MessageBoxAnswer(Form box)
        {
            var text = box.GetType().GetField("msgbox_text", Private)?.GetValue(box) as string;
            Host.Print("[" + box.Text + "] " + text + "\n");
            var buttons = ((Button[])box.GetType().GetField("buttons", Private).GetValue(box)).Where(b => b != null).ToList();
            var next = Host.Peek()?.Trim();
            var chosen = buttons.FirstOrDefault(b => string.Equals(b.Text.Replace("&", ""), next, StringComparison.OrdinalIgnoreCase));
            if (chosen != null) { Host.Next(); Host.Print("  -> " + next + "\n"); }
            chosen = chosen ?? buttons.First();
            Later(box, () => chosen.PerformClick());
        }

        private static void CommonDialogAnswer(Form form, object owner)
        {
            if (owner is FileDialog fd)
            {
                var path = Host.Answer((string.IsNullOrEmpty(fd.Title) ? (fd is SaveFileDialog ? "Save As" : "Open") : fd.Title) + ": ");
                if (string.IsNullOrEmpty(path)) { Later(form, () => form.DialogResult = DialogResult.Cancel); return; }
                var combo = (ComboBox)typeof(FileDialog).GetField("fileNameComboBox", Private).GetValue(fd);
                var ok = (Button)typeof(FileDialog).GetField("openSaveButton", Private).GetValue(fd);
                combo.Text = Path.GetFullPath(path);
                Later(form, () => ok.PerformClick());
            }
            else if (owner is FolderBrowserDialog fb)
            {
                var path = Host.Answer((fb.Description ?? "Folder") + ": ");
                if (string.IsNullOrEmpty(path)) { Later(form, () => form.DialogResult = DialogResult.Cancel); return; }
                Later(form, () => { fb.SelectedPath = Path.GetFullPath(path); form.DialogResult = DialogResult.OK; });
            }
            else Later(form, () => form.DialogResult = DialogResult.Cancel);
        }

        /// <summary>"Name=value" sets a control, "click Name" clicks it; any other line closes the form.</summary>
        private static void FormAnswer(Form form)
        {
            var line = Host.Answer("[" + form.Name + "] ");
            if (line == null) { Later(form, () => form.DialogResult = DialogResult.Cancel); return; }
            if (line.StartsWith("click ", StringComparison.OrdinalIgnoreCase))
            {
                var control = Find(form, line.Substring(6).Trim());
                if (control == null) return;
                Later(form, () =>
                {
                    try
                    {
                        if (control is Button b) b.PerformClick();
                        else typeof(Control).GetMethod("OnClick", Private).Invoke(control, new object[] { EventArgs.Empty });
                    }
                    catch (System.Exception e)
                    {
                        Host.PrintError(e is TargetInvocationException t ? t.InnerException : e);
                    }
                });
                return;
            }
            int eq = line.IndexOf('=');
            var target = eq > 0 ? Find(form, line.Substring(0, eq).Trim()) : null;
            if (target == null)
            {
                Host.PushBack(line);
                Later(form, () => form.DialogResult = DialogResult.Cancel);
                return;
            }
            var value = line.Substring(eq + 1);
            Later(form, () => Set(target, value));
        }

        private static Control Find(Form form, string name)
        {
            var c = form.Controls.Find(name, true).FirstOrDefault();
            if (c == null) Host.Print("; no control named " + name + "\n");
            return c;
        }

        private static void Set(Control control, string value)
        {
            switch (control)
            {
                case CheckBox cb: cb.Checked = bool.Parse(value); break;
                case RadioButton rb: rb.Checked = bool.Parse(value); break;
                case NumericUpDown n: n.Value = decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
                case ComboBox combo:
                    int i = combo.FindStringExact(value);
                    if (i >= 0) combo.SelectedIndex = i; else combo.Text = value;
                    break;
                case CheckedListBox checks:
                    foreach (var item in value.Split('|')) { int k = checks.FindStringExact(item); if (k >= 0) { checks.SelectedIndex = k; checks.SetItemChecked(k, true); } }
                    break;
                case ListView view:
                    foreach (ListViewItem item in view.Items)
                        if (value.Split('|').Any(v => item.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(sub => sub.Text == v)))
                        { if (view.CheckBoxes) item.Checked = true; else item.Selected = true; }
                    break;
                case ListBox list:
                    list.ClearSelected();
                    foreach (var item in value.Split('|')) { int k = list.FindStringExact(item); if (k >= 0) list.SetSelected(k, true); }
                    break;
                default: control.Text = value; break;
            }
        }
    }
}
