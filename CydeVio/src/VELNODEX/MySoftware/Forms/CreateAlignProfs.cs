/*
 * Creates Civil 3D alignments, and optionally surface profiles, from lightweight polylines the
 * user selects, naming each one from a prefix, a delimiter and a letter or number sequence. The
 * constructor caches the active document, database, editor and Civil document, builds the
 * controls, then fills the style, label set and surface combos with names from Common.Functions.
 * ProcessBtn_Click reads those combos and fields, prompts for the polylines and handles them in
 * one transaction. The alignment is created first, the polyline is then erased if asked, and the
 * profile is made last, by alignment name. Any failed check or caught exception returns before
 * Commit.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Conversion = Microsoft.VisualBasic.Conversion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace VELNODEX.MySoftware.Forms
{
    /// <summary>
    /// The form holds no naming state between clicks. Each Process click rebuilds its counters from
    /// the controls.
    /// </summary>
    public class CreateAlignProfs : System.Windows.Forms.Form
    {
        /// <summary>
        /// doc, db and editor are set only when an active document exists. ProcessBtn_Click relies
        /// on db and editor, and the Process button exists only in that case.
        /// </summary>
        private Document doc;
        private Database db;
        private Editor editor;
        /// <summary>
        /// Passed to both Alignment.Create and Profile.CreateFromSurface. It is read even when doc
        /// is null.
        /// </summary>
        private CivilDocument cDoc;
        private GroupBox ParametersGB;
        private RadioButton StartNumberRB;
        private TextBox NamePrefixTB;
        private System.Windows.Forms.Label NameLbl;
        private ComboBox StartLetterCB;
        private RadioButton StartLetterRB;
        private TextBox StartNumberTB;
        private GroupBox AlignmentParametersGB;
        private System.Windows.Forms.Label label4;
        private ComboBox AlignLabelSetCB;
        private System.Windows.Forms.Label label3;
        private ComboBox AlignStylesCB;
        private CheckBox DeletePolylineCheckBox;
        private Button QuitBtn;
        private Button ProcessBtn;
        private GroupBox ProfileParameterGB;
        private CheckBox CreateSurfProfileCheckBox;
        private System.Windows.Forms.Label ProfileStylesLbl;
        private System.Windows.Forms.ComboBox ProfileStylesCB;
        private System.Windows.Forms.ComboBox SurfacesCB;
        private System.Windows.Forms.Label NameDelimiterLbl;
        private TextBox NameDelimiterTB;
        private System.Windows.Forms.Label ProfLabelSetLbl;
        private ComboBox ProfLabelSetCB;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public CreateAlignProfs()
        {
            doc = Application.DocumentManager.MdiActiveDocument;
            cDoc = CivilApplication.ActiveDocument;
            // Without an active document the controls are never built or filled, so the form opens
            // empty.
            if (doc == null)
            {
                MessageBox.Show("Error Loading AutoCAD Application Objects!", "Point Tools Message", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                db = doc.Database;
                editor = doc.Editor;
                // Must run before the combos below are filled, since it creates the control
                // objects they are added to.
                this.InitializeComponent();
                // The combo index doubles as the letter's position in the sequence, so the items
                // must stay in A..Z order.
                this.StartLetterCB.Items.AddRange(new object[] { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" });
                // Index 0 preselects "A", so letter mode starts at "A" by default.
                this.StartLetterCB.SelectedIndex = 0;
                // Only the names are kept. ProcessBtn_Click passes the chosen name text on to the
                // Civil API, not an object or id.
                var keys = Common.Functions.GetSurfaces().Select(a => a.Name).ToList();
                SurfacesCB.Items.AddRange(keys.ToArray());
                var profileStyles = Common.Functions.GetProfileStyles().Select(a => a.Name).ToList();
                ProfileStylesCB.Items.AddRange(profileStyles.ToArray());
                var alignStyleKeys = Common.Functions.GetAlignStyles().Select(a => a.Name).ToList();
                AlignStylesCB.Items.AddRange(alignStyleKeys.ToArray());
                var alignLabelKeys = Common.Functions.GetAlignLabelSetStyles().Select(a => a.Name).ToList();
                AlignLabelSetCB.Items.AddRange(alignLabelKeys.ToArray());
                var profLabelKeys = Common.Functions.GetProfileLabelSetStyles().Select(a => a.Name).ToArray();
                ProfLabelSetCB.Items.AddRange(profLabelKeys);
                // The "_No Labels" profile label set is preselected only when the drawing has it.
                if (ProfLabelSetCB.Items.Contains("_No Labels")) ProfLabelSetCB.SelectedItem = "_No Labels";
            }
        }

        /// <summary>
        /// Turns n into letters the way spreadsheet columns count, with no zero digit: 1 gives "A",
        /// 26 gives "Z", 27 gives "AA". Trace for 27: n becomes 26, 26 % 26 = 0 gives 'A', and n
        /// becomes 1; then n becomes 0, giving 'A' again, so the result is "AA". Zero or a negative
        /// value returns "".
        /// </summary>
        private static string LetterPrefix(long n)
        {
            string s = "";
            // The decrement before each digit shifts 1..26 onto 0..25, so that a multiple of 26
            // ends in 'Z' and not in a zero digit.
            while (n > 0) { n--; s = (char)('A' + n % 26) + s; n /= 26; }
            return s;
        }

        /// <summary>
        /// Closes the form without touching the drawing.
        /// </summary>
        private void QuitBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Captures all combo texts and the delete flag once, before the selection prompt. Every
        /// polyline in the batch therefore uses the same settings.
        /// </summary>
        private void ProcessBtn_Click(object sender, EventArgs e)
        {
            // Reading Text, not SelectedItem, also accepts a name typed into the combo. A name not
            // in the drawing surfaces only as an exception from the Civil API.
            string surface = SurfacesCB.Text;
            string profileStyle = ProfileStylesCB.Text;
            string alignStyle = AlignStylesCB.Text;
            string alignLabelSet = AlignLabelSetCB.Text;
            string profLabelSet = ProfLabelSetCB.Text;
            bool delPline = DeletePolylineCheckBox.Checked;
            string num = "";
            int i = 0;
            // The radio buttons decide how names are built. i seeds the letter sequence from the
            // selected combo index.
            if (StartLetterRB.Checked)
            {
                num = StartLetterCB.Text;
                // FindStringExact returns -1 for text that is not in the list. Max clamps that to
                // 0, so unknown text counts from "A".
                i = Math.Max(0, StartLetterCB.FindStringExact(StartLetterCB.Text));
            }
            else if (StartNumberRB.Checked)
            {
                // Only records the start text. Inside the loop num is rebuilt for every polyline
                // from StartNumberTB.
                num = StartNumberTB.Text;
                i = 0;
            }
            // One transaction covers the whole batch, so all alignments, profiles and erases
            // commit or roll back together.
            Transaction trans = db.TransactionManager.StartTransaction();
            using (trans)
            {
                // Getting objects  ---  Polylines
                TypedValue[] tvs = new TypedValue[]
                {
                    new TypedValue((int)DxfCode.Start, "LWPOLYLINE")
                };
                // Only lightweight polylines pass the filter, which is why each object is cast to
                // Polyline.
                SelectionFilter selFilter = new SelectionFilter(tvs);
                // Prompts in the drawing editor. Because of the DXF start filter, only LWPOLYLINE
                // entities can be picked.
                PromptSelectionResult promptResult = editor.GetSelection(selFilter);
                if (promptResult.Status == PromptStatus.OK)
                {
                    SelectionSet PIset = promptResult.Value;
                    // In letter mode idx starts at the chosen letter's index, so the prefix ranges
                    // count from that letter, not from the first polyline. In number mode it
                    // starts at 0.
                    long idx = i;
                    string letter = "";
                    foreach (SelectedObject selectObj in PIset)
                    {
                        if (selectObj != null)
                        {
                            // Opened for write because the polyline may be erased further down,
                            // inside the same transaction.
                            Polyline pline = trans.GetObject(selectObj.ObjectId, OpenMode.ForWrite) as Polyline;
                            // The mode is read again for each polyline rather than taken from the
                            // earlier branch. The two reads agree because the form is not changed
                            // during the loop.
                            if (StartLetterRB.Checked)
                            {
                                // Prefix letter from the position in the selection: 0 to 25 gives
                                // none, 26 to 51 gives "A", 52 to 77 gives "B", and so on, with
                                // "AA" after "Z". Starting at "A", the 27th polyline (idx 26) is named
                                // with prefix "A" and letter "A", giving "AA".
                                if ((idx >= 0) && (idx <= 25)) { letter = ""; }
                                else if ((idx >= 26) && (idx <= 51)) { letter = "A"; }
                                else if ((idx >= 52) && (idx <= 77)) { letter = "B"; }
                                else if ((idx >= 78) && (idx <= 103)) { letter = "C"; }
                                else if ((idx >= 104) && (idx <= 129)) { letter = "D"; }
                                else { letter = LetterPrefix(idx / 26); }
                                // i walks the 26 combo items and wraps back to "A" after "Z",
                                // while idx keeps counting. The two together yield A..Z, then
                                // AA..AZ, BA and so on.
                                if (i < 26)
                                {
                                    // Items[i] is formatted to a string, so num takes the combo's
                                    // letter text at position i.
                                    num = string.Format("{0}", StartLetterCB.Items[i]);
                                    i++;
                                }
                                else
                                {
                                    // After "Z" (i is 26), i resets so the next polyline takes "A"
                                    // again. Meanwhile idx has passed 26 and brings in the next
                                    // prefix.
                                    i = 0;
                                    num = string.Format("{0}", StartLetterCB.Items[i]);
                                    i++;
                                }
                            }
                            else
                            {
                                // Conversion.Val reads the leading number of the text and returns
                                // 0 if there is none. With start "1", the third polyline (idx 2)
                                // becomes "3".
                                num = string.Format("{0}", Conversion.Val(StartNumberTB.Text) + idx);
                            }
                            // With the defaults "STREET" and "-" in letter mode, the first
                            // polyline becomes "STREET-A" and the 27th "STREET-AA". In number mode
                            // the first becomes "STREET-1".
                            string alignName = NamePrefixTB.Text + NameDelimiterTB.Text + letter + num;
                            // Style and label set are checked inside the loop, so an empty combo
                            // is only reported once the first polyline is reached.
                            if (String.IsNullOrWhiteSpace(alignName) || String.IsNullOrWhiteSpace(alignStyle) || String.IsNullOrWhiteSpace(alignLabelSet))
                            {
                                MessageBox.Show("All alignment options must have a valid value");
                                // Returning here skips Commit, so disposing the transaction
                                // discards every alignment and erase made earlier in this click.
                                return;
                            }
                            // Stays the null id unless Create succeeds. The catch returns, so a
                            // null id is never opened.
                            ObjectId align = new ObjectId();
                            try
                            {
                                PolylineOptions polyOps = new PolylineOptions()
                                {
                                    PlineId = pline.ObjectId
                                };
                                // The empty string is passed as the site name. The alignment goes
                                // on the polyline's own layer, with the style and label set named
                                // in the combos.
                                align = Alignment.Create(cDoc, polyOps, alignName, "", pline.Layer, alignStyle, alignLabelSet);
                                // The polyline is erased only after Alignment.Create has read its
                                // geometry by id.
                                if (delPline) pline.Erase();
                            }
                            catch (Exception ex)
                            {
                                // Shown through AutoCAD's alert dialog rather than a WinForms
                                // MessageBox. The message text is the only detail reported.
                                Application.ShowAlertDialog("The following exception was caught:\n" + ex.Message);
                                // Same as above: one failed create rolls back all earlier
                                // polylines in this run.
                                return;
                            }
                            // The checkbox is read per polyline, so its state at click time
                            // applies to the whole batch.
                            if (this.CreateSurfProfileCheckBox.Checked)
                            {
                                // The new alignment's id is opened through the active top
                                // transaction.
                                Alignment alignment = align.GetObject(OpenMode.ForRead) as Alignment;
                                // The profile name joins the alignment name and surface name, e.g.
                                // "STREET-A" and "EG" give "STREET-A-EG".
                                var profName = alignName + "-" + surface;
                                // Profile options are checked per polyline, after that polyline's
                                // alignment already exists. Returning here still discards it along
                                // with the rest.
                                if (String.IsNullOrWhiteSpace(profLabelSet) || String.IsNullOrWhiteSpace(profileStyle) || String.IsNullOrWhiteSpace(surface))
                                {
                                    // Like the alignment check, this runs once per polyline. With
                                    // the profile box ticked and an empty surface, the first
                                    // polyline already ends the run without a commit.
                                    MessageBox.Show("All profile options must have a valid value");
                                    return;
                                }
                                try
                                {
                                    // Create profile from the surface
                                    Profile.CreateFromSurface(profName, cDoc, alignName, surface, pline.Layer, profileStyle, profLabelSet);
                                }
                                catch (Exception ex)
                                {
                                    // A failure here, such as a surface name that does not
                                    // resolve, also returns before Commit. The alignments created
                                    // so far in this click are then discarded.
                                    Application.ShowAlertDialog("The following exception was caught:\n" + ex.Message);
                                    return;
                                }
                            }
                        }
                        // idx advances even for a null entry, so names follow the position in the
                        // selection set.
                        idx++;
                    }
                }
                // Commit also runs when the selection is cancelled or empty, so "Success" shows
                // with nothing created.
                trans.Commit();
                MessageBox.Show("Success");
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned outside its null initializer, so for this form the base
            // call does the disposing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ParametersGB = new System.Windows.Forms.GroupBox();
            this.NameDelimiterTB = new System.Windows.Forms.TextBox();
            this.NameDelimiterLbl = new System.Windows.Forms.Label();
            this.StartLetterCB = new System.Windows.Forms.ComboBox();
            this.StartLetterRB = new System.Windows.Forms.RadioButton();
            this.StartNumberTB = new System.Windows.Forms.TextBox();
            this.StartNumberRB = new System.Windows.Forms.RadioButton();
            this.NamePrefixTB = new System.Windows.Forms.TextBox();
            this.NameLbl = new System.Windows.Forms.Label();
            this.AlignmentParametersGB = new System.Windows.Forms.GroupBox();
            this.DeletePolylineCheckBox = new System.Windows.Forms.CheckBox();
            this.label4 = new System.Windows.Forms.Label();
            this.AlignLabelSetCB = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.AlignStylesCB = new System.Windows.Forms.ComboBox();
            this.QuitBtn = new System.Windows.Forms.Button();
            this.ProcessBtn = new System.Windows.Forms.Button();
            this.ProfileParameterGB = new System.Windows.Forms.GroupBox();
            this.ProfLabelSetLbl = new System.Windows.Forms.Label();
            this.ProfLabelSetCB = new System.Windows.Forms.ComboBox();
            this.CreateSurfProfileCheckBox = new System.Windows.Forms.CheckBox();
            this.ProfileStylesLbl = new System.Windows.Forms.Label();
            this.ProfileStylesCB = new System.Windows.Forms.ComboBox();
            this.SurfacesCB = new System.Windows.Forms.ComboBox();
            this.ParametersGB.SuspendLayout();
            this.AlignmentParametersGB.SuspendLayout();
            this.ProfileParameterGB.SuspendLayout();
            this.SuspendLayout();
            // 
            // ParametersGB
            // 
            this.ParametersGB.Controls.Add(this.NameDelimiterTB);
            this.ParametersGB.Controls.Add(this.NameDelimiterLbl);
            this.ParametersGB.Controls.Add(this.StartLetterCB);
            this.ParametersGB.Controls.Add(this.StartLetterRB);
            this.ParametersGB.Controls.Add(this.StartNumberTB);
            this.ParametersGB.Controls.Add(this.StartNumberRB);
            this.ParametersGB.Controls.Add(this.NamePrefixTB);
            this.ParametersGB.Controls.Add(this.NameLbl);
            this.ParametersGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.ParametersGB.Location = new System.Drawing.Point(9, 13);
            this.ParametersGB.Margin = new System.Windows.Forms.Padding(1);
            this.ParametersGB.Name = "ParametersGB";
            this.ParametersGB.Padding = new System.Windows.Forms.Padding(1);
            this.ParametersGB.Size = new System.Drawing.Size(410, 134);
            this.ParametersGB.TabIndex = 0;
            this.ParametersGB.TabStop = false;
            this.ParametersGB.Text = "Name Parameters";
            // 
            // NameDelimiterTB
            // 
            this.NameDelimiterTB.Location = new System.Drawing.Point(158, 53);
            this.NameDelimiterTB.Margin = new System.Windows.Forms.Padding(1);
            this.NameDelimiterTB.Name = "NameDelimiterTB";
            this.NameDelimiterTB.Size = new System.Drawing.Size(63, 21);
            this.NameDelimiterTB.TabIndex = 18;
            this.NameDelimiterTB.Text = "-";
            // 
            // NameDelimiterLbl
            // 
            this.NameDelimiterLbl.AutoSize = true;
            this.NameDelimiterLbl.Location = new System.Drawing.Point(10, 54);
            this.NameDelimiterLbl.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.NameDelimiterLbl.Name = "NameDelimiterLbl";
            this.NameDelimiterLbl.Size = new System.Drawing.Size(97, 15);
            this.NameDelimiterLbl.TabIndex = 17;
            this.NameDelimiterLbl.Text = "Name Delimiter:";
            // 
            // StartLetterCB
            // 
            this.StartLetterCB.FormattingEnabled = true;
            this.StartLetterCB.Location = new System.Drawing.Point(158, 80);
            this.StartLetterCB.Margin = new System.Windows.Forms.Padding(1);
            this.StartLetterCB.Name = "StartLetterCB";
            this.StartLetterCB.Size = new System.Drawing.Size(63, 23);
            this.StartLetterCB.TabIndex = 6;
            // 
            // StartLetterRB
            // 
            this.StartLetterRB.AutoSize = true;
            this.StartLetterRB.Checked = true;
            this.StartLetterRB.Location = new System.Drawing.Point(13, 80);
            this.StartLetterRB.Margin = new System.Windows.Forms.Padding(1);
            this.StartLetterRB.Name = "StartLetterRB";
            this.StartLetterRB.Size = new System.Drawing.Size(127, 19);
            this.StartLetterRB.TabIndex = 4;
            this.StartLetterRB.TabStop = true;
            this.StartLetterRB.Text = "Letter - Starting at: ";
            this.StartLetterRB.UseVisualStyleBackColor = true;
            // 
            // StartNumberTB
            // 
            this.StartNumberTB.Location = new System.Drawing.Point(158, 104);
            this.StartNumberTB.Margin = new System.Windows.Forms.Padding(1);
            this.StartNumberTB.Name = "StartNumberTB";
            this.StartNumberTB.Size = new System.Drawing.Size(63, 21);
            this.StartNumberTB.TabIndex = 3;
            this.StartNumberTB.Text = "1";
            // 
            // StartNumberRB
            // 
            this.StartNumberRB.AutoSize = true;
            this.StartNumberRB.Location = new System.Drawing.Point(13, 106);
            this.StartNumberRB.Margin = new System.Windows.Forms.Padding(1);
            this.StartNumberRB.Name = "StartNumberRB";
            this.StartNumberRB.Size = new System.Drawing.Size(141, 19);
            this.StartNumberRB.TabIndex = 2;
            this.StartNumberRB.Text = "Number - Starting at: ";
            this.StartNumberRB.UseVisualStyleBackColor = true;
            // 
            // NamePrefixTB
            // 
            this.NamePrefixTB.Location = new System.Drawing.Point(112, 26);
            this.NamePrefixTB.Margin = new System.Windows.Forms.Padding(1);
            this.NamePrefixTB.Name = "NamePrefixTB";
            this.NamePrefixTB.Size = new System.Drawing.Size(256, 21);
            this.NamePrefixTB.TabIndex = 1;
            this.NamePrefixTB.Text = "STREET";
            // 
            // NameLbl
            // 
            this.NameLbl.AutoSize = true;
            this.NameLbl.Location = new System.Drawing.Point(10, 26);
            this.NameLbl.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.NameLbl.Name = "NameLbl";
            this.NameLbl.Size = new System.Drawing.Size(78, 15);
            this.NameLbl.TabIndex = 0;
            this.NameLbl.Text = "Name Prefix:";
            // 
            // AlignmentParametersGB
            // 
            this.AlignmentParametersGB.Controls.Add(this.DeletePolylineCheckBox);
            this.AlignmentParametersGB.Controls.Add(this.label4);
            this.AlignmentParametersGB.Controls.Add(this.AlignLabelSetCB);
            this.AlignmentParametersGB.Controls.Add(this.label3);
            this.AlignmentParametersGB.Controls.Add(this.AlignStylesCB);
            this.AlignmentParametersGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.AlignmentParametersGB.Location = new System.Drawing.Point(9, 152);
            this.AlignmentParametersGB.Margin = new System.Windows.Forms.Padding(1);
            this.AlignmentParametersGB.Name = "AlignmentParametersGB";
            this.AlignmentParametersGB.Padding = new System.Windows.Forms.Padding(1);
            this.AlignmentParametersGB.Size = new System.Drawing.Size(410, 124);
            this.AlignmentParametersGB.TabIndex = 1;
            this.AlignmentParametersGB.TabStop = false;
            this.AlignmentParametersGB.Text = "Alignment Parameters";
            // 
            // DeletePolylineCheckBox
            // 
            this.DeletePolylineCheckBox.AutoSize = true;
            this.DeletePolylineCheckBox.Location = new System.Drawing.Point(13, 92);
            this.DeletePolylineCheckBox.Margin = new System.Windows.Forms.Padding(1);
            this.DeletePolylineCheckBox.Name = "DeletePolylineCheckBox";
            this.DeletePolylineCheckBox.Size = new System.Drawing.Size(108, 19);
            this.DeletePolylineCheckBox.TabIndex = 16;
            this.DeletePolylineCheckBox.Text = "Delete Polyline";
            this.DeletePolylineCheckBox.UseVisualStyleBackColor = true;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 61);
            this.label4.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(120, 15);
            this.label4.TabIndex = 14;
            this.label4.Text = "Alignment Label Set:";
            // 
            // AlignLabelSetCB
            // 
            this.AlignLabelSetCB.FormattingEnabled = true;
            this.AlignLabelSetCB.Location = new System.Drawing.Point(142, 59);
            this.AlignLabelSetCB.Margin = new System.Windows.Forms.Padding(1);
            this.AlignLabelSetCB.Name = "AlignLabelSetCB";
            this.AlignLabelSetCB.Size = new System.Drawing.Size(238, 23);
            this.AlignLabelSetCB.TabIndex = 13;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 31);
            this.label3.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(94, 15);
            this.label3.TabIndex = 12;
            this.label3.Text = "Alignment Style:";
            // 
            // AlignStylesCB
            // 
            this.AlignStylesCB.FormattingEnabled = true;
            this.AlignStylesCB.Location = new System.Drawing.Point(142, 31);
            this.AlignStylesCB.Margin = new System.Windows.Forms.Padding(1);
            this.AlignStylesCB.Name = "AlignStylesCB";
            this.AlignStylesCB.Size = new System.Drawing.Size(238, 23);
            this.AlignStylesCB.TabIndex = 11;
            // 
            // QuitBtn
            // 
            this.QuitBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.QuitBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.QuitBtn.Location = new System.Drawing.Point(294, 421);
            this.QuitBtn.Margin = new System.Windows.Forms.Padding(1);
            this.QuitBtn.Name = "QuitBtn";
            this.QuitBtn.Size = new System.Drawing.Size(95, 34);
            this.QuitBtn.TabIndex = 2;
            this.QuitBtn.Text = "Quit";
            this.QuitBtn.UseVisualStyleBackColor = false;
            this.QuitBtn.Click += new System.EventHandler(this.QuitBtn_Click);
            // 
            // ProcessBtn
            // 
            this.ProcessBtn.BackColor = System.Drawing.SystemColors.ControlLight;
            this.ProcessBtn.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.ProcessBtn.Location = new System.Drawing.Point(9, 421);
            this.ProcessBtn.Margin = new System.Windows.Forms.Padding(1);
            this.ProcessBtn.Name = "ProcessBtn";
            this.ProcessBtn.Size = new System.Drawing.Size(162, 34);
            this.ProcessBtn.TabIndex = 3;
            this.ProcessBtn.Text = "Process";
            this.ProcessBtn.UseVisualStyleBackColor = false;
            this.ProcessBtn.Click += new System.EventHandler(this.ProcessBtn_Click);
            // 
            // ProfileParameterGB
            // 
            this.ProfileParameterGB.Controls.Add(this.ProfLabelSetLbl);
            this.ProfileParameterGB.Controls.Add(this.ProfLabelSetCB);
            this.ProfileParameterGB.Controls.Add(this.CreateSurfProfileCheckBox);
            this.ProfileParameterGB.Controls.Add(this.ProfileStylesLbl);
            this.ProfileParameterGB.Controls.Add(this.ProfileStylesCB);
            this.ProfileParameterGB.Controls.Add(this.SurfacesCB);
            this.ProfileParameterGB.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.ProfileParameterGB.Location = new System.Drawing.Point(9, 286);
            this.ProfileParameterGB.Margin = new System.Windows.Forms.Padding(1);
            this.ProfileParameterGB.Name = "ProfileParameterGB";
            this.ProfileParameterGB.Padding = new System.Windows.Forms.Padding(1);
            this.ProfileParameterGB.Size = new System.Drawing.Size(410, 113);
            this.ProfileParameterGB.TabIndex = 17;
            this.ProfileParameterGB.TabStop = false;
            this.ProfileParameterGB.Text = "Profile Parameters";
            // 
            // ProfLabelSetLbl
            // 
            this.ProfLabelSetLbl.AutoSize = true;
            this.ProfLabelSetLbl.Location = new System.Drawing.Point(10, 86);
            this.ProfLabelSetLbl.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.ProfLabelSetLbl.Name = "ProfLabelSetLbl";
            this.ProfLabelSetLbl.Size = new System.Drawing.Size(100, 15);
            this.ProfLabelSetLbl.TabIndex = 17;
            this.ProfLabelSetLbl.Text = "Profile Label Set:";
            // 
            // ProfLabelSetCB
            // 
            this.ProfLabelSetCB.FormattingEnabled = true;
            this.ProfLabelSetCB.Location = new System.Drawing.Point(170, 84);
            this.ProfLabelSetCB.Margin = new System.Windows.Forms.Padding(1);
            this.ProfLabelSetCB.Name = "ProfLabelSetCB";
            this.ProfLabelSetCB.Size = new System.Drawing.Size(220, 23);
            this.ProfLabelSetCB.TabIndex = 16;
            // 
            // CreateSurfProfileCheckBox
            // 
            this.CreateSurfProfileCheckBox.AutoSize = true;
            this.CreateSurfProfileCheckBox.Location = new System.Drawing.Point(13, 28);
            this.CreateSurfProfileCheckBox.Margin = new System.Windows.Forms.Padding(1);
            this.CreateSurfProfileCheckBox.Name = "CreateSurfProfileCheckBox";
            this.CreateSurfProfileCheckBox.Size = new System.Drawing.Size(145, 19);
            this.CreateSurfProfileCheckBox.TabIndex = 15;
            this.CreateSurfProfileCheckBox.Text = "Create Surface Profile";
            this.CreateSurfProfileCheckBox.UseVisualStyleBackColor = true;
            // 
            // ProfileStylesLbl
            // 
            this.ProfileStylesLbl.AutoSize = true;
            this.ProfileStylesLbl.Location = new System.Drawing.Point(10, 57);
            this.ProfileStylesLbl.Margin = new System.Windows.Forms.Padding(1, 0, 1, 0);
            this.ProfileStylesLbl.Name = "ProfileStylesLbl";
            this.ProfileStylesLbl.Size = new System.Drawing.Size(74, 15);
            this.ProfileStylesLbl.TabIndex = 10;
            this.ProfileStylesLbl.Text = "Profile Style:";
            // 
            // ProfileStylesCB
            // 
            this.ProfileStylesCB.FormattingEnabled = true;
            this.ProfileStylesCB.Location = new System.Drawing.Point(170, 55);
            this.ProfileStylesCB.Margin = new System.Windows.Forms.Padding(1);
            this.ProfileStylesCB.Name = "ProfileStylesCB";
            this.ProfileStylesCB.Size = new System.Drawing.Size(220, 23);
            this.ProfileStylesCB.TabIndex = 9;
            // 
            // SurfacesCB
            // 
            this.SurfacesCB.FormattingEnabled = true;
            this.SurfacesCB.Location = new System.Drawing.Point(170, 26);
            this.SurfacesCB.Margin = new System.Windows.Forms.Padding(1);
            this.SurfacesCB.Name = "SurfacesCB";
            this.SurfacesCB.Size = new System.Drawing.Size(220, 23);
            this.SurfacesCB.TabIndex = 7;
            // 
            // CreateAlignProfs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(429, 476);
            this.Controls.Add(this.ProfileParameterGB);
            this.Controls.Add(this.ProcessBtn);
            this.Controls.Add(this.QuitBtn);
            this.Controls.Add(this.AlignmentParametersGB);
            this.Controls.Add(this.ParametersGB);
            this.Margin = new System.Windows.Forms.Padding(1);
            this.Name = "CreateAlignProfs";
            this.Text = "Create Alignments and Profiles from Polylines";
            this.ParametersGB.ResumeLayout(false);
            this.ParametersGB.PerformLayout();
            this.AlignmentParametersGB.ResumeLayout(false);
            this.AlignmentParametersGB.PerformLayout();
            this.ProfileParameterGB.ResumeLayout(false);
            this.ProfileParameterGB.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
