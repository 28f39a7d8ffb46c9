/*
 * Runs a Windows Forms dialog inside AutoCAD that finds the profile named in the text box for each
 * checked Civil 3D alignment. For that profile it draws flag blocks, calls
 * Common.Functions.SetAECCPt for points, and adds MText labels at plan positions along the
 * alignment. On load it reads a comma-separated settings file into fileContent and binds the
 * alignment, layer and text style lists. Selecting an alignment then looks up its stored layer.
 * The import button creates the layer and text style, runs PVI flags, curve flags and length/grade
 * labels in that order for each alignment, and writes that alignment's settings row. Each flag's
 * angle comes from the direction between a station and the station one unit further on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Common;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using System.Drawing;
using System.Linq;
using System.ComponentModel;
using Autodesk.AutoCAD.Colors;
using Alignment = Autodesk.Civil.DatabaseServices.Alignment;

namespace CydeVio.Forms
{
    /// <summary>
    /// The dialog's three data lists are queried by field initializers, so they reflect the drawing
    /// at the time the form is constructed, not when it is shown.
    /// </summary>
    public class ImportProfFlagsPoints : Form
    {
        /// <summary>
        /// Rows of the settings file, each split on commas. Row 0 is the file's first line,
        /// normally the header, so the first data row is index 1. The field is null when reading
        /// failed.
        /// </summary>
        private string[][] fileContent;

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button PickAlignBtn;
        private System.Windows.Forms.TextBox ProfileNameTB;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ComboBox LayerCB;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox TextStyleCB;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox DeleteDataBool;
        private System.Windows.Forms.TextBox TextHeightTB;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button ImportBtn;
        private System.Windows.Forms.CheckedListBox AlignmentLB;
        private System.Windows.Forms.CheckBox SuffixCB;

        /// <summary>
        /// Full path of the settings file. FindTxtFile sets it, and SaveInFile writes back to it.
        /// </summary>
        private string txtFilePath = "";
        /// <summary>
        /// This list is the DataSource of AlignmentLB, so the list's items, checked items and
        /// selected items are all Alignment objects.
        /// </summary>
        private List<Alignment> alignmentList = Common.Functions.GetAlignments();
        /// <summary>
        /// setLayerName replaces this list after creating a layer. LayerCB is bound to a filtered
        /// copy made at load, so replacing this field does not change the combo's items.
        /// </summary>
        private List<LayerTableRecord> layers = Common.Functions.GetLayerList();
        private List<TextStyleTableRecord> styles = Common.Functions.GetTextStyles();
        /// <summary>
        /// Layer whose content is deleted when Delete Previous Flag Data is confirmed. An empty
        /// value skips the deletion and changes only the wording of the prompt.
        /// </summary>
        private string prevLay = "";
        /// <summary>
        /// The Support folder beside this assembly's DLL. Flag symbols are loaded from
        /// appPath\&lt;block name&gt;.DWG, and an empty value stops both loading and importing.
        /// </summary>
        private string appPath = string.Empty;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Field initializers run before this body, so the lists are filled even if
        /// InitializeComponent fails.
        /// </summary>
        public ImportProfFlagsPoints()
        {
            InitializeComponent();
            MaximizeBox = false;
            MinimizeBox = false;
        }

        /// <summary>
        /// Hides the dialog so the user can pick in the drawing, adds the picked alignment to the
        /// list selection, and shows the dialog again whatever the prompt's outcome.
        /// </summary>
        private void PickAlignBtn_Click(object sender, EventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // The dialog stays hidden for the whole prompt. The Show at the end runs on OK, on
            // cancel and after an error.
            this.Hide();

            PromptEntityOptions peo = new PromptEntityOptions("\nPick Alignment -> ");

            peo.SetRejectMessage("\nInvalid object selected. Please select an alignment.");
            // Only allow alignments
            peo.AddAllowedClass(typeof(Autodesk.Civil.DatabaseServices.Alignment), true);

            // A cancelled or failed pick has a non-OK status and skips straight to Show.
            PromptEntityResult per = ed.GetEntity(peo);

            if (per.Status == PromptStatus.OK)
            {
                using (Transaction trans2 = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        ObjectId objectId = per.ObjectId;

                        // The as cast yields null for any other type. The class filter above keeps
                        // other entities from being returned.
                        Autodesk.Civil.DatabaseServices.Alignment align =
                            trans2.GetObject(objectId, OpenMode.ForRead)
                                as Autodesk.Civil.DatabaseServices.Alignment;

                        // Select the picked alignment in the list
                        AlignmentLB.SelectedItems.Add(align);
                        // The transaction only reads, so committing just ends it.
                        trans2.Commit();
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        // If an error was encountered along
                        // the way, just display an error
                        // message.
                        ed.WriteMessage("\nError: " + ex.Message);
                        // Only AutoCAD runtime exceptions are caught here. Other exception types
                        // leave the method, and Show is then not reached.
                        trans2.Abort();
                    }
                }
            }
            this.Show();
            return;
        }

        private void label2_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Order matters: appPath first, then the settings rows, then the bindings, then the first
        /// alignment's layer. The change handler is attached last, so binding the data source
        /// cannot call setAlignValues before fileContent and the combos are ready.
        /// </summary>
        private void ImportProfFlagsPoints_Load(object sender, EventArgs e)
        {
            appPath = Common.Functions.GetDllPath(GetType().Assembly);
            // Returning here leaves every list unbound and fileContent null.
            if (string.IsNullOrEmpty(appPath))
            {
                MessageBox.Show("Quaviren Symbols Path is not set!", "Quaviren Tool Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Must run before setAlignValues, which reads fileContent to choose a layer.
            fileContent = FindTxtFile();

            AlignmentLB.DataSource = alignmentList;
            AlignmentLB.DisplayMember = "Name";

            // Drops layer names containing a pipe, the form AutoCAD uses for layers of attached
            // external references, and sorts the rest by name. The combo gets its own list,
            // separate from the layers field.
            LayerCB.DataSource = layers.Where(a => !a.Name.Contains("|")).OrderBy(a => a.Name).ToList();

            LayerCB.DisplayMember = "Name";
            TextStyleCB.DataSource = styles;
            TextStyleCB.DisplayMember = "Name";
            // FirstOrDefault gives null when the drawing has no alignments. setAlignValues catches
            // every exception, so the load still finishes.
            setAlignValues(alignmentList.FirstOrDefault());
            // Attached after binding so that setting DataSource does not fire the handler early.
            AlignmentLB.SelectedIndexChanged += AlignmentLBChanged;
        }

        /// <summary>
        /// Finds the text file that contains the layer names for alignments
        /// </summary>
        private string[][] FindTxtFile()
        {
            // File.ReadAllText throws when the file is missing or cannot be read. Any such
            // exception lands in the catch below, and the method returns null.
            try
            {
                txtFilePath = Common.Functions.GetSettingFolderPath("PlanFlags.ini");

                return SplitContent(txtFilePath);
            }
            catch
            {
                MessageBox.Show("An error occurred while creating the text file.");
                return null;
            }
        }

        /// <summary>
        ///  Seperate the Alignments and Layernames by commans in text file
        /// </summary>
        private string[][] SplitContent(string path)
        {
            // Reads the whole file at once. The result depends only on the text read here, not on
            // the header written below.
            string content = File.ReadAllText(path);
            // An empty file gets the header line written to disk. The content variable is still
            // empty, so the method returns one row holding one empty field.
            if (content == null || content == string.Empty)
            {
                using (StreamWriter writer = new StreamWriter(path, false))
                {
                    writer.WriteLine("#Alignment,LayerName,TextStyle,TextHeight,DeletePrevious");
                }
            }
            // Splits only on CRLF. A file with LF-only endings becomes a single row. A trailing
            // CRLF adds a last row holding one empty field.
            var split = content.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            // Example: the text "A1,LAY,Standard,1.5,False" becomes the row
            // ["A1","LAY","Standard","1.5","False"], with field order alignment, layer, text
            // style, height, delete flag.
            var myMap = new string[split.Length][];

            for (int i = 0; i < split.Length; i++)
            {
                // Fields are not trimmed, so a space after a comma stays in the value.
                // setAlignValues calls TrimStart on layer names for that reason.
                myMap[i] = split[i].Split(new string[] { "," }, StringSplitOptions.None);
            }
            return myMap;
        }

        /// <summary>
        /// Saves user input for alignment and layers into text file
        /// </summary>
        /// <param name="alignName"> - alignment name selection </param>
        /// <param name="layerName"> - combo box corresponding layer name selection </param>
        /// <param name="txtStyleName"> - combo box text style selection </param>
        /// <param name="txtHeight"> - text height </param>
        /// <param name="delete"> - delete previous flag data </param>
        private void SaveInFile(string alignName, string layerName, string txtStyleName, string txtHeight, bool delete)
        {
            // Becomes true once any row's first field equals alignName exactly, case included.
            // Only then is the append branch skipped.
            bool replaced = false;
            // Count() is the LINQ call on the array, and it needs fileContent to be non-null.
            if (fileContent.Count() != 0)
            {
                foreach (var line in fileContent)
                {
                    // A matching row needs at least five fields, because fields 1 to 4 are
                    // overwritten in place.
                    if (line[0] == alignName)
                    {
                        if (SuffixCB.Checked)
                        {
                            // With the suffix option, layer "FLAGS" for alignment "A1" is stored
                            // as "FLAGS-A1". setAlignValues removes the "-A1" again when it reads
                            // the row back.
                            line[1] = layerName + "-" + alignName;
                        }
                        else { line[1] = layerName; }

                        line[2] = txtStyleName;
                        line[3] = txtHeight;
                        line[4] = delete.ToString();

                        // The row is edited in memory, then the whole table is rewritten. Every
                        // row, comments included, is written back through
                        // Common.Functions.ArrayToString, once for each matching row.
                        string updatedContent = Common.Functions.ArrayToString(fileContent);
                        System.IO.File.WriteAllText(txtFilePath, updatedContent);
                        replaced = true;
                    }
                }
            }
            // The new row goes to disk only. fileContent does not gain it, so setAlignValues in
            // this session does not see it, and a second save for the same name appends again.
            if (!replaced)
                try
                {
                    // AppendText creates the file if it is missing and writes at the end of the
                    // current text.
                    using (StreamWriter writer = File.AppendText(txtFilePath))
                    {
                        writer.WriteLine(alignName + "," + layerName + "," + txtStyleName + "," + txtHeight + "," + delete.ToString());
                    }
                    // Writes to the process console, not the AutoCAD command line.
                    Console.WriteLine("New line added to the text file.");
                }
                catch (Exception) { MessageBox.Show("Error occured while adding layers to the text file."); }
        }

        //  Selects the layer stored for the given alignment in the text file;
        //  otherwise the layer of the first entry in the text file is used.
        private void setAlignValues(Alignment align)
        {
            // Every exception is swallowed, so any failure here leaves the layer combo as it was.
            try
            {
                prevLay = "";
                // First pass: the first row whose field 0 equals the alignment name wins. Rows
                // with fewer than two fields, such as an empty trailing row, are skipped.
                if (fileContent != null && fileContent.Count() > 0)
                {
                    foreach (var line in fileContent)
                    {
                        if (line.Length > 1)
                        {
                            // An exact, case-sensitive comparison. A null align throws here and
                            // ends in the catch.
                            if (align.Name == line[0])
                            {
                                string mylayername = line[1].TrimStart();
                                // Removes a stored suffix. For alignment "A1", "FLAGS-A1" becomes
                                // "FLAGS", and a name without the suffix is used as is.
                                if (mylayername.EndsWith("-" + align.Name)) { mylayername = mylayername.Substring(0, mylayername.Length - (align.Name.Length + 1)); }
                                prevLay = mylayername;
                                setLayerName(mylayername);
                                return;
                            }
                        }
                    }
                }

                // Fallback when no row matches: uses row 1, the first line after the header. A
                // null fileContent throws here and is swallowed.
                if (fileContent.Count() > 1 && layers.Any())
                {
                    string mylayername = fileContent[1][1].TrimStart();
                    string alignname = fileContent[1][0].TrimStart();
                    string toSerch = "-" + alignname;
                    // The search ignores case, but nPos must be above zero. A suffix at position 0
                    // or no suffix at all selects nothing.
                    int nPos = mylayername.LastIndexOf(toSerch, StringComparison.OrdinalIgnoreCase);
                    if (nPos > 0)
                    {
                        if (mylayername.EndsWith(toSerch)) { mylayername = mylayername.Substring(0, nPos).TrimEnd(); }
                        setLayerName(mylayername);
                        return;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// An empty name changes nothing. Otherwise the layer is selected, and created first if it
        /// does not exist.
        /// </summary>
        private void setLayerName(string layerName)
        {
            if (!string.IsNullOrEmpty(layerName))
            {
                // An exact, case-sensitive match against the layer records loaded into the layers
                // field.
                LayerTableRecord foundLayer = layers.FirstOrDefault(x => x.Name == layerName);
                if (foundLayer != null)
                {
                    LayerCB.SelectedItem = foundLayer;
                    // Text is set as well because importBtn_Clicked reads LayerCB.Text, not
                    // SelectedItem.
                    LayerCB.Text = foundLayer.Name;
                    return;
                }
                else
                {
                    // Creates the layer in the drawing, then reloads the layer list so that the
                    // new record can be found.
                    Common.Functions.CreateLayer(layerName);
                    layers.Clear();
                    layers = Common.Functions.GetLayerList();

                    foundLayer = layers.FirstOrDefault(x => x.Name == layerName);
                    // This relies on CreateLayer having added the layer. If it did not, foundLayer
                    // is null, and the next line throws into the caller's catch.
                    LayerCB.SelectedItem = foundLayer;
                    LayerCB.Text = foundLayer.Name;
                    return;
                }
            }
        }

        /// <summary>
        /// Reloads layer combobox content after alignment selection is changed
        /// </summary>
        private void AlignmentLBChanged(object sender, EventArgs e)
        {
            // AlignmentLB.Text is the Name of the selected item. Every alignment whose name
            // matches, ignoring case, gets setAlignValues, and the last one called decides the
            // layer.
            foreach (Alignment align in alignmentList)
            {
                if (align != null && align.Name.Equals(AlignmentLB.Text, StringComparison.OrdinalIgnoreCase)) { setAlignValues(align); }
            }
        }

        /// <summary>
        /// Create plan flags to each PVI and run flags. PVIs are points with
        /// description of the elevation difference to the Next PVI in the alignment.
        /// </summary>
        private void importBtn_Clicked(object sender, EventArgs e)
        {
            // Runs the whole import. Any exception not caught inside ends in the single message
            // below, and objects already drawn stay in the drawing.
            try
            {
                double mystartsta, myendsta;
                string mylayername = LayerCB.Text;

                if (string.IsNullOrEmpty(appPath))
                {
                    MessageBox.Show("The process cannot continue because the required symbol files are missing.", "Quaviren Tool Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (AlignmentLB.CheckedItems.Count == 0)
                {
                    MessageBox.Show("Please select the alignment.");
                    return;
                }

                // Deletion needs the box checked and a Yes answer. Even after Yes, an empty
                // prevLay deletes nothing.
                if (DeleteDataBool.Checked)
                {
                    DialogResult dr;
                    if (!string.IsNullOrEmpty(prevLay))
                    {
                        dr = MessageBox.Show("Are you sure you want to delete all content on layer [" + prevLay + "] ?", "Confirm Deletion", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    }
                    else
                        dr = MessageBox.Show("Are you sure you want to delete previous layers?", "Confirm Deletion", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr == DialogResult.Yes)
                    {
                        if (!string.IsNullOrEmpty(prevLay))
                        {
                            LayerTableRecord layer = Common.Functions.GetLayerByName(prevLay);
                            // Deletes every object on prevLay before the new flags are drawn, so
                            // this must stay ahead of the alignment loop.
                            Common.Functions.deleteObjByLayer(prevLay);
                        }
                    }
                }
                if (!string.IsNullOrEmpty(LayerCB.Text))
                {
                    mylayername = LayerCB.Text;
                }
                else { mylayername = "Default"; }
                try
                {
                    // The layer and text style are created once, before any alignment is
                    // processed. A failure here returns before anything is drawn.
                    Common.Functions.CreateLayer(mylayername.TrimStart());
                    Common.Functions.CreateTextStyle(TextStyleCB.Text.TrimStart());
                }
                catch
                {
                    MessageBox.Show("Error");
                    return;
                }
                // Walks the checked items, not the selection, and casts each to Alignment because
                // the list is bound to alignmentList.
                foreach (Alignment myalign in AlignmentLB.CheckedItems)
                {
                    if (myalign != null)
                    {
                        // Looks up the profile by the name typed in the box, which the designer
                        // defaults to "FG".
                        Autodesk.Civil.DatabaseServices.Profile myprof = Common.Functions.GetProfile(myalign, ProfileNameTB.Text);
                        if (myprof != null)
                        {
                            // The profile's start and end stations, rounded to three decimals,
                            // form the window inside which flags and labels are placed.
                            mystartsta = Math.Round(myprof.StartingStation, 3);
                            myendsta = Math.Round(myprof.EndingStation, 3);

                            // Plan Flags
                            ProcessPVIFlags(myalign, myprof, mystartsta, myendsta, mylayername);

                            // Curve Flags
                            ProcessCurveFlags(myalign, myprof, mystartsta, myendsta, mylayername);

                            // Dist + Grade

                            ProcessDistanceGradeText(myalign, myprof, mystartsta, myendsta, mylayername);
                        }
                        else
                        {
                            // A missing profile stops the loop at that alignment. Alignments
                            // already processed keep their objects and saved rows, later ones are
                            // skipped, and the regen and Done message do not run.
                            MessageBox.Show("No matching profile was found. Please verify that the profile name entered in the text box is correct and try again.");
                            return;
                        }
                        // save all to file
                        SaveInFile(myalign.Name, LayerCB.Text, TextStyleCB.Text, TextHeightTB.Text, DeleteDataBool.Checked);
                    }
                }
                // Refreshes the Drawing
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // Redraws the screen and regenerates so the new blocks, points and text appear
                // without user action.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.UpdateScreen();
                doc.Editor.Regen();

                MessageBox.Show("Done!", "Processing Message", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The dialog is hidden, not closed, so it can be shown again with its state
                // intact.
                this.Hide();
            }
            catch (Exception ex)
            {
                MessageBox.Show("An error occurred: " + ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Writes one MText label at the middle station of each profile entity. Tangents show
        /// length and grade, and curves show length and K value.
        /// </summary>
        private void ProcessDistanceGradeText(Alignment align, Autodesk.Civil.DatabaseServices.Profile prof, double mystartsta, double myendsta, string layername)
        {
            double x = 0, y = 0;

            Autodesk.Civil.DatabaseServices.ProfilePVICollection pvis = prof.PVIs;
            // A profile without PVIs gets no labels and no message.
            if (pvis.Count == 0)
            {
                return;
            }

            Autodesk.Civil.DatabaseServices.ProfileEntityCollection profEntities = prof.Entities;

            foreach (Autodesk.Civil.DatabaseServices.ProfileEntity pe in profEntities)
            {
                double BCSta, ECSta, Length, mid, K, HPLP;
                string txt;

                // Entities with type code 257 are read as tangents. Example: start 100, end 220,
                // grade 0.025 gives Length 120, mid 160, text "120.00m @ 2.50%" and HPLP 96.
                if ((int)pe.EntityType == 257)
                {
                    Autodesk.Civil.DatabaseServices.ProfileTangent pvi = (Autodesk.Civil.DatabaseServices.ProfileTangent)pe;
                    BCSta = pvi.StartStation;
                    ECSta = pvi.EndStation;
                    Length = ECSta - BCSta;
                    mid = BCSta + (Length / 2);
                    // The absolute value drops the sign, so rising and falling grades print the
                    // same way.
                    double grade = Math.Abs(pvi.Grade);
                    txt = string.Format("{0:0.00}m @ {1:0.00}%", Length, grade * 100);

                    // HPLP holds 0.8 × Length here and is passed as the width argument of
                    // AddRoadText. It has nothing to do with high or low points.
                    HPLP = 0.8 * Length;
                }
                else if ((int)pe.EntityType == 260)
                {
                    // Type code 260 is read as an asymmetric parabola. With L 80 and K 25.3 the
                    // text is "L=80.00m K= 25.30".
                    Autodesk.Civil.DatabaseServices.ProfileParabolaAsymmetric pvi = (Autodesk.Civil.DatabaseServices.ProfileParabolaAsymmetric)pe;
                    BCSta = pvi.StartStation;
                    ECSta = pvi.EndStation;
                    Length = pvi.Length;
                    mid = BCSta + (Length / 2);
                    K = pvi.K;
                    txt = string.Format("L={0:0.00}m K= {1:0.00}", Length, K);

                    HPLP = 0.8 * Length;
                }
                else if ((int)pe.EntityType == 259)
                {
                    Autodesk.Civil.DatabaseServices.ProfileParabolaSymmetric pvi = (Autodesk.Civil.DatabaseServices.ProfileParabolaSymmetric)pe;
                    BCSta = pvi.StartStation;
                    ECSta = pvi.EndStation;
                    Length = pvi.Length;
                    mid = BCSta + (Length / 2);
                    K = pvi.K;
                    txt = string.Format("L={0:0.00}m K= {1:0.00}", Length, K);
                    HPLP = 0.8 * Length;
                }
                else
                {
                    // Every other type code is cast to ProfileCircular. The direct cast throws if
                    // the entity is not one, and that ends the import in importBtn_Clicked's
                    // catch.
                    Autodesk.Civil.DatabaseServices.ProfileCircular pvi = (Autodesk.Civil.DatabaseServices.ProfileCircular)pe;
                    BCSta = pvi.StartStation;
                    ECSta = pvi.EndStation;
                    Length = pvi.Length;
                    mid = BCSta + (Length / 2);
                    K = pvi.K;
                    txt = string.Format("L={0:0.00}m K= {1:0.00}", Length, K);
                    HPLP = 0.8 * Length;
                }

                // Only middle stations within the alignment's range are turned into plan
                // coordinates.
                if (mid >= align.StartingStation && mid <= align.EndingStation)
                {
                    align.PointLocation(mid, 0.0, ref x, ref y);
                    Point3d pnt = new Point3d(x, y, 0);

                    Point3d prevPnt;
                    try
                    {
                        // The point one station further gives the direction for the text rotation.
                        // Near the alignment's end this call can throw.
                        align.PointLocation(mid + 1, 0.0, ref x, ref y);
                        prevPnt = new Point3d(x, y, 0);
                    }
                    catch (Exception)
                    {
                        // The fallback builds the second point from the x and y currently held.
                        prevPnt = new Point3d(x, y, 0);
                    }
                    // FindFlagRotationAngle returns degrees, and the next line converts them to
                    // radians, so 45 becomes about 0.785.
                    double rotation = FindFlagRotationAngle(pnt, prevPnt);
                    rotation = rotation * (Math.PI / 180.0);

                    // Places the text anchor 3 units below the average Y of the two points.
                    Point3d distTxtPnt = new Point3d(pnt.X, (pnt.Y + prevPnt.Y) / 2 - 3, 0);
                    // For entities shorter than 10 units, the rotation is increased by 1.5708, the
                    // width set to 20 and the anchor moved 10 units below.
                    if (Length < 10)
                    {
                        rotation += 1.5708;
                        HPLP = 20;
                        distTxtPnt = new Point3d(pnt.X, (pnt.Y + prevPnt.Y) / 2 - 10, 0);
                    }
                    double rotation2 = rotation;

                    // Labels are written only for middle stations inside the profile's rounded
                    // station window.
                    if (mid >= mystartsta && mid <= myendsta)
                    {
                        // The text height is parsed again for every entity. A non-numeric value
                        // throws out to importBtn_Clicked.
                        AddRoadText(txt, pnt.X, pnt.Y, TextStyleCB.Text.TrimStart(), double.Parse(TextHeightTB.Text), HPLP, align.Name, "DSTEXT", layername, rotation, distTxtPnt);
                    }
                }
            }
        }

        /// <summary>
        /// Checks for any station that matches the curve start, end and max ordinate
        /// This info will help to identify if the station to be added is also a HP or LP
        /// </summary>
        /// <param name= "prof"> - Current profile where the flag will be added</param>
        /// <param name= "align" > - Current alignment where the flag will be added </param>
        /// <param name= "layername" > - Current layer where the flag will be added</param>
        private void ProcessCurveFlags(Alignment align, Autodesk.Civil.DatabaseServices.Profile prof, double startsta, double endsta, string layername)
        {
            // Collects the start, end and high/low stations of every curve into curveframe, then
            // places a flag block and a point for each station within range.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            double x = 0, y = 0;

            Autodesk.Civil.DatabaseServices.ProfilePVICollection pvis = prof.PVIs;

            // Stops with a message when the profile has no PVIs, before any curve is looked at.
            if (pvis.Count == 0)
            {
                MessageBox.Show("no data found in this profile");
                return;
            }

            //*Create a list of the stations with curve, which will hold the BCstation, BCelev, type name, and rotation value
            List<string> curveframe = new List<string>();
            foreach (Autodesk.Civil.DatabaseServices.ProfileEntity pe in prof.Entities)
            {
                // These values are reset for every entity. If an as cast below yields null, they
                // stay 0.
                double Length = 0;
                double BCSta = 0;
                double BCElev = 0;
                double EC = 0;
                double HPLP = 0;
                double HPLPElev = 0;
                double EC_E = 0;

                //*Gets the properties of the asymetric parabola
                if ((int)pe.EntityType == 260)
                {
                    Autodesk.Civil.DatabaseServices.ProfileParabolaAsymmetric pvi = pe as Autodesk.Civil.DatabaseServices.ProfileParabolaAsymmetric;
                    if (pvi != null)
                    {
                        Length = pvi.Length;
                        BCSta = pvi.StartStation;
                        BCElev = pvi.StartElevation;
                        HPLP = pvi.HighLowPointStation;
                        HPLPElev = pvi.HighLowPointElevation;
                        EC = pvi.EndStation;
                        EC_E = pvi.EndElevation;
                    }
                }
                //*Gets the properties of the symetric parabola
                else if ((int)pe.EntityType == 259)
                {
                    Autodesk.Civil.DatabaseServices.ProfileParabolaSymmetric pvi = pe as Autodesk.Civil.DatabaseServices.ProfileParabolaSymmetric;
                    if (pvi != null)
                    {
                        Length = pvi.Length;
                        BCSta = pvi.StartStation;
                        BCElev = pvi.StartElevation;
                        HPLP = pvi.HighLowPointStation;
                        HPLPElev = pvi.HighLowPointElevation;
                        EC = pvi.EndStation;
                        EC_E = pvi.EndElevation;
                    }
                }
                //*Gets the properties of arc/circular
                else if ((int)pe.EntityType == 258)
                {
                    Autodesk.Civil.DatabaseServices.ProfileCircular pvi = pe as Autodesk.Civil.DatabaseServices.ProfileCircular;
                    if (pvi != null)
                    {
                        Length = pvi.Length;
                        BCSta = pvi.StartStation;
                        BCElev = pvi.StartElevation;
                        HPLP = pvi.HighLowPointStation;
                        HPLPElev = pvi.HighLowPointElevation;
                        EC = pvi.EndStation;
                        EC_E = pvi.EndElevation;
                    }
                }
                else { continue; }
                //*If the BC station is lower than the highest point of the parabola/arc,
                //*The BC will be marked as a point (begining of a road path)
                string typename = string.Empty;
                string typestr = string.Empty;
                // A start station lying before the high/low station gets a BC entry. Example: BC
                // at 200, elevation 50, high point 51.2 gives "BC" (or "BC/PVI" when a PVI sits at
                // 200) with FLAGUP.
                if (BCSta < HPLP)
                {
                    typestr = CheckforPVI(prof, BCSta) ? "BC/PVI" : "BC";
                    typename = typestr;

                    string rotationName = (BCElev < HPLPElev) ? "FLAGUP" : "FLAGDN";
                    // Each entry reads "station,elevation,point description,flag block,attribute
                    // text" and is split apart again below.
                    curveframe.Add(BCSta + "," + BCElev + "," + typestr + "," + rotationName + "," + typename);
                }
                //*If the End station is higher than the highest point of the parabola/arc,
                //*The EC will be marked as a point (ending of a road path)
                if (EC > HPLP)
                {
                    typestr = CheckforPVI(prof, EC) ? "EC/PVI" : "EC";
                    typename = typestr;

                    string rotationName = (EC_E > HPLPElev) ? "FLAGUP" : "FLAGDN";
                    curveframe.Add(EC + "," + EC_E + "," + typestr + "," + rotationName + "," + typename);
                }
                // Describe the high/low point relative to the BC and EC elevations
                string rotationNameHP = GetHpLpDesc(BCElev, HPLPElev, EC_E);
                string rotationNameHP2 = GetHpLpFlag(BCElev, HPLPElev, EC_E);

                typestr = rotationNameHP;
                typename = rotationNameHP;
                // Only the attribute text gets a suffix, and later tests replace earlier ones: PVI
                // beats /EC, and /EC beats /BC.
                if (BCSta == HPLP)
                {
                    typename = rotationNameHP + "/BC";
                }
                if (EC == HPLP)
                {
                    typename = rotationNameHP + "/EC";
                }
                if (CheckforPVI(prof, HPLP))
                {
                    typename = rotationNameHP + "/PVI";
                }

                // A high/low entry is added for every curve, even when it shares its station with
                // the BC or EC entry.
                curveframe.Add(HPLP + "," + HPLPElev + "," + typestr + "," + rotationNameHP2 + "," + typename);
            }

            for (int i = 0; i < curveframe.Count; i++)
            {
                // The fields are read back in the order they were joined above.
                string[] vars = curveframe[i].ToString().Split(',');
                double identifiersta = Convert.ToDouble(vars[0]);
                double elev = Convert.ToDouble(vars[1]);
                string type = vars[2];
                string rotationName = vars[3];
                string typeName = vars[4];

                // Skips stations outside the alignment, where PointLocation cannot give plan
                // coordinates.
                if (identifiersta >= align.StartingStation && identifiersta <= align.EndingStation)
                {
                    // Reset for every station. That is why the fallback angle below is always 0 +
                    // 3.1412.
                    double ANgle = 0;

                    align.PointLocation(identifiersta, 0.0, ref x, ref y);
                    Point3d pnt = new Point3d(x, y, 0);
                    Point3d prevPnt, myProfpnt;

                    try
                    {
                        align.PointLocation(identifiersta + 1, 0.0, ref x, ref y);
                        prevPnt = new Point3d(x, y, 0);
                        // The angle is in degrees, the direction from this station to the one a
                        // unit further on.
                        double angle = FindFlagRotationAngle(pnt, prevPnt);
                        ANgle = angle;
                    }
                    catch (Exception)
                    {
                        prevPnt = new Point3d(x, y, 0);
                        double angle = ANgle + 3.1412;
                        ANgle = angle;
                    }

                    // Only stations inside the profile's rounded window get a flag and a point.
                    if (identifiersta >= startsta && identifiersta <= endsta)
                    {
                        // The attribute text is typeName, such as "HP/PVI", while the point
                        // description uses type, such as "HP".
                        AddRoadFlag(rotationName, pnt.X, pnt.Y, align.Name, "FLAG", layername, ANgle, type, true, typeName);
                        // The point is turned 90 degrees from the flag and converted to radians. A
                        // 30-degree flag gives 120 degrees, about 2.094.
                        double ang = (ANgle + 90) * (Math.PI / 180.0);
                        Common.Functions.SetAECCPt(db, pnt.X, pnt.Y, elev, type, layername, ang);
                    }
                }
            }
        }

        /// <summary>
        /// Names the curve's extreme point from its start, extreme and end elevations. Returns an
        /// empty string when all three are equal.
        /// </summary>
        private string GetHpLpDesc(double BCelev, double HPLPElev, double ECElev)
        {
            // Both ends below the extreme means a crest. Example: 50, 51, 49 gives "HP".
            if (BCelev < HPLPElev && ECElev < HPLPElev)
            {
                return "HP";
            }
            else if (BCelev > HPLPElev && ECElev > HPLPElev)
            {
                return "LP";
            }
            else if (BCelev == HPLPElev && BCelev > ECElev)
            {
                return "HP";
            }
            else if (BCelev == HPLPElev && BCelev < ECElev)
            {
                return "LP";
            }
            else if (ECElev == HPLPElev && BCelev < ECElev)
            {
                return "HP";
            }
            else if (ECElev == HPLPElev && BCelev > ECElev)
            {
                return "LP";
            }
            else if (BCelev > HPLPElev && ECElev < HPLPElev)
            {
                return "LP";
            }
            else if (BCelev < HPLPElev && ECElev > HPLPElev)
            {
                return "HP";
            }
            return string.Empty;
        }

        /// <summary>
        /// Chooses the flag block for the high/low entry. Crests give FLAGHP, sags give FLAGLP, and
        /// monotonic curves give FLAGUP or FLAGDN by direction. Returns empty when all three
        /// elevations are equal.
        /// </summary>
        private string GetHpLpFlag(double BCelev, double HPLPElev, double ECElev)
        {
            if (BCelev < HPLPElev && ECElev < HPLPElev)
            {
                return "FLAGHP";
            }
            else if (BCelev < HPLPElev && ECElev > HPLPElev)
            {
                return "FLAGUP";
            }
            else if (BCelev > HPLPElev && ECElev < HPLPElev)
            {
                return "FLAGDN";
            }
            else if (BCelev > HPLPElev && ECElev > HPLPElev)
            {
                return "FLAGLP";
            }
            else if (BCelev == HPLPElev && BCelev > ECElev)
            {
                return "FLAGDN";
            }
            else if (BCelev == HPLPElev && BCelev < ECElev)
            {
                return "FLAGUP";
            }
            else if (ECElev == HPLPElev && BCelev < ECElev)
            {
                return "FLAGUP";
            }
            else if (ECElev == HPLPElev && BCelev > ECElev)
            {
                return "FLAGDN";
            }
            return string.Empty;
        }

        /// <summary>
        /// Flags PVIs that do not lie on a curve. Each flag's block depends on the next elevation
        /// and on the previous one, and a point is set beside every flag.
        /// </summary>
        public void ProcessPVIFlags(Alignment align, Autodesk.Civil.DatabaseServices.Profile prof, double startsta, double endsta, string layername)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            double x = 0, y = 0;

            double elev = 0;

            Autodesk.Civil.DatabaseServices.ProfilePVICollection pvis = prof.PVIs;

            // Stops with a message when the profile has no PVIs.
            if (pvis.Count == 0)
            {
                MessageBox.Show("No Data found in this profile");
                return;
            }

            // create collection of stations and description
            //Station,Text
            List<string> objFLags = new List<string>();
            foreach (Autodesk.Civil.DatabaseServices.ProfilePVI pvi in pvis)
            {
                // PVIs inside any curve's station range are left out, because ProcessCurveFlags
                // flags those stations.
                if (!CheckforCurve(prof, pvi.RawStation))
                {
                    // Stored as "station,elevation,PVI" with three decimals and parsed back below.
                    objFLags.Add(string.Format("{0:0.000},{1:0.000},PVI", pvi.RawStation, pvi.Elevation));
                }
            }

            string rotationName;

            // rotationName2 and Elevate carry the previous flag and the previous elevation into
            // the next pass.
            string rotationName2 = string.Empty;
            string Elevate = string.Empty;
            double sta = 0;
            double LastVal = 0;

            // Every entry except the last is handled here, because each pass compares with the
            // next entry. The last one is handled after the loop.
            for (int q = 0; q < (objFLags.Count - 1); q++)
            {
                string[] data = objFLags[q].ToString().Split(',');
                sta = double.Parse(data[0]);
                elev = double.Parse(data[1]);
                string desc = data[2];

                string[] data2 = objFLags[q + 1].ToString().Split(',');
                double elev2 = double.Parse(data2[1]);
                switch (q)
                {
                    case 0:
                        // The first PVI has no predecessor, so only the next elevation decides.
                        // Example elevations 10, 12, 11: q=0 gives FLAGUP.
                        rotationName = (elev < elev2) ? "FLAGUP" : "FLAGDN";
                        break;

                    default:
                        // A rise after a fall marks a low point. In the example, q=1 with 12 > 11
                        // gives FLAGDN, and since 10 < 12 it becomes FLAGHP.
                        if (elev < elev2)
                        {
                            rotationName = "FLAGUP";
                            if (elev < double.Parse(Elevate))
                                rotationName = "FLAGLP";
                        }
                        else if (elev > elev2)
                        {
                            rotationName = "FLAGDN";
                            if (double.Parse(Elevate) < elev)
                                rotationName = "FLAGHP";
                        }
                        else
                        {
                            // When two neighbouring PVIs have equal elevations, the previous flag
                            // is reused.
                            rotationName = rotationName2;
                        }
                        break;
                }

                // The alignment's range is rounded to three decimals to match the three-decimal
                // stations stored above.
                if (sta >= double.Parse(align.StartingStation.ToString("0.000")) && sta <= double.Parse(align.EndingStation.ToString("0.000")))
                {
                    // Stations exactly on the alignment's ends are moved 0.001 inward. For
                    // example, 1250.000 becomes 1249.999.
                    if (sta == double.Parse(align.StartingStation.ToString("0.000")))
                    {
                        sta += 0.001;
                    }

                    if (sta == double.Parse(align.EndingStation.ToString("0.000")))
                    {
                        sta -= 0.001;
                    }
                    align.PointLocation(sta, 0.0, ref x, ref y);
                    Point3d pnt = new Point3d(x, y, 0);
                    Point3d prevPnt;
                    double angle = 0;
                    // The angle of each flag is remembered in LastVal, and the fallback adds
                    // 3.1412 to the previous value.
                    try
                    {
                        align.PointLocation(sta + 1, 0.0, ref x, ref y);
                        prevPnt = new Point3d(x, y, 0);
                        angle = FindFlagRotationAngle(pnt, prevPnt);
                        LastVal = angle;
                    }
                    catch (Exception)
                    {
                        prevPnt = new Point3d(x, y, 0);
                        angle = LastVal + 3.1412;
                    }
                    if (rotationName != null)
                    {
                        // Checked again because the station may have been moved by 0.001.
                        if (!CheckforCurve(prof, sta))
                        {
                            AddRoadFlag(rotationName, pnt.X, pnt.Y, align.Name, "FLAG", layername, angle);
                            double ang = (angle + 90) * (Math.PI / 180.0);
                            Common.Functions.SetAECCPt(db, pnt.X, pnt.Y, elev, desc, layername, ang);
                        }
                    }
                }
                Elevate = elev.ToString();
                rotationName2 = rotationName;
            }
            // Lists with no entries have no last item, and Last() throws. With a single entry,
            // Elevate is still empty and double.Parse throws. Both cases reach importBtn_Clicked's
            // catch.
            string[] lastentry = objFLags.Last().ToString().Split(',');
            sta = double.Parse(lastentry[0]);
            elev = double.Parse(lastentry[1]);
            string mytext = lastentry[2];

            // The last PVI compares only with the one before it. In the example, 11 < 12 gives
            // FLAGDN.
            rotationName = (elev < double.Parse(Elevate)) ? "FLAGDN" : "FLAGUP";
            if (sta >= double.Parse(align.StartingStation.ToString("0.000")) && sta <= double.Parse(align.EndingStation.ToString("0.000")))
            {
                if (sta == double.Parse(align.StartingStation.ToString("0.000")))
                {
                    sta += 0.001;
                }

                if (sta == double.Parse(align.EndingStation.ToString("0.000")))
                {
                    sta -= 0.001;
                }
                align.PointLocation(sta, 0.0, ref x, ref y);
                Point3d pnt = new Point3d(x, y, 0);
                Point3d prevPnt;
                double angle = 0;

                try
                {
                    align.PointLocation(sta + 1, 0.0, ref x, ref y);
                    prevPnt = new Point3d(x, y, 0);
                    angle = FindFlagRotationAngle(pnt, prevPnt);
                    LastVal = angle;
                }
                catch (Exception)
                {
                    prevPnt = new Point3d(x, y, 0);
                    angle = LastVal + 3.1412;
                }

                AddRoadFlag(rotationName, pnt.X, pnt.Y, align.Name, "FLAG", layername, angle);
                var arcAngle = (angle + 90) * (Math.PI / 180.0);
                Common.Functions.SetAECCPt(db, pnt.X, pnt.Y, elev, mytext, layername, arcAngle);
            }
        }

        /// <summary>
        /// Returns true when the station lies within [start, end] of any curve entity, with both
        /// ends rounded to three decimals. A station of 200.000 matches a curve starting at
        /// 200.0004.
        /// </summary>
        private bool CheckforCurve(Autodesk.Civil.DatabaseServices.Profile prof, double sta)
        {
            Autodesk.Civil.DatabaseServices.ProfileEntityCollection pvis = prof.Entities;
            foreach (Autodesk.Civil.DatabaseServices.ProfileEntity pe in pvis)
            {
                double startsta = 0;
                double endsta = 0;
                double maxsta = 0;
                if ((int)pe.EntityType == 260)
                {
                    // The direct casts assume that codes 260, 259 and 258 always belong to these
                    // three classes.
                    Autodesk.Civil.DatabaseServices.ProfileParabolaAsymmetric pvi = (Autodesk.Civil.DatabaseServices.ProfileParabolaAsymmetric)pe;

                    startsta = double.Parse(pvi.StartStation.ToString("0.000"));
                    if (sta == startsta) { return true; }
                    endsta = double.Parse(pvi.EndStation.ToString("0.000"));
                    if (sta == endsta) { return true; }
                    maxsta = double.Parse(pvi.HighLowPointStation.ToString("0.000"));
                    if (sta >= startsta && sta <= endsta) { return true; } // if THE STATION IS IN BETWEEN THE CURVE
                }
                else if ((int)pe.EntityType == 259)
                {
                    Autodesk.Civil.DatabaseServices.ProfileParabolaSymmetric pvi = (Autodesk.Civil.DatabaseServices.ProfileParabolaSymmetric)pe;
                    startsta = double.Parse(pvi.StartStation.ToString("0.000"));
                    if (sta == startsta) { return true; }
                    endsta = double.Parse(pvi.EndStation.ToString("0.000"));
                    if (sta == endsta) { return true; }
                    maxsta = double.Parse(pvi.HighLowPointStation.ToString("0.000"));
                    if (sta >= startsta && sta <= endsta) { return true; } // if THE STATION IS IN BETWEEN THE CURVE
                }
                else if ((int)pe.EntityType == 258)
                {
                    Autodesk.Civil.DatabaseServices.ProfileCircular pvi = (Autodesk.Civil.DatabaseServices.ProfileCircular)pe;
                    startsta = double.Parse(pvi.StartStation.ToString("0.000"));
                    if (sta == startsta) { return true; }
                    endsta = double.Parse(pvi.EndStation.ToString("0.000"));
                    if (sta == endsta) { return true; }
                    maxsta = double.Parse(pvi.HighLowPointStation.ToString("0.000"));
                    if (sta >= startsta && sta <= endsta) { return true; } // if THE STATION IS IN BETWEEN THE CURVE
                }
            }
            return false;
        }

        /// <summary>
        /// Compares PVI stations and the given station after rounding both to three decimals
        /// through text. 345.0004 and 345.0001 both become 345.000 and match.
        /// </summary>
        private bool CheckforPVI(Autodesk.Civil.DatabaseServices.Profile prof, double sta)
        {
            Autodesk.Civil.DatabaseServices.ProfilePVICollection pvis = prof.PVIs;
            foreach (Autodesk.Civil.DatabaseServices.ProfilePVI pvi in pvis)
            {
                if (double.Parse(pvi.Station.ToString("0.000")) == double.Parse(sta.ToString("0.000")))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Passes the text, anchor, height, rotation in radians, width and midSta on to
        /// CreateMText. Any exception is swallowed, so one failed label does not stop the others.
        /// </summary>
        private void AddRoadText(string s, double x, double y, string txtstyle, double hgt, double wid, string xname, string xtype, string layer, double rotation, Point3d midSta)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            try
            {
                Common.Functions.CreateMText(s, x, y, 0, hgt, rotation, txtstyle, layer, wid, midSta);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Inserts the flag block whose drawing file has the same name as the block. The angle
        /// arrives in degrees.
        /// </summary>
        private void AddRoadFlag(string blkname, double x, double y, string xname, string xtype, string layer, double rotation, string desc = "", bool addatt = false, string attval = "")
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Point3d p1;
            string path = "";

            p1 = new Point3d(x, y, 0);

            if (string.IsNullOrEmpty(appPath))
            {
                MessageBox.Show("Quaviren Symbols Path is not set!", "Quaviren Tool Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // Example: block FLAGUP is read from appPath\FLAGUP.DWG, and the same name is then
            // looked up in the block table.
            path = appPath + "\\" + blkname + ".DWG";
            // The degrees are cast to int, which drops the fraction: 45.7 becomes 45. The
            // attribute text goes to every non-constant attribute.
            AddDWGBlock(path, layer, p1, blkname, null, (int)rotation, false, 1.0, attval);
        }

        /// <summary>
        /// Sets a point at the given coordinates on the active document's database through
        /// SetAECCPt.
        /// </summary>
        private void AddRoadPoint(double x, double y, double z, string xname, string xtype, string desc, string layer, double rotation)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            Common.Functions.SetAECCPt(db, x, y, z, desc, layer, rotation);
        }

        /// <summary>
        /// Brings the block definition in from the drawing file, then inserts one reference of it,
        /// with layer, scale, rotation, optional xdata and attributes. The reference goes into
        /// model space, or paper space when paper is true.
        /// </summary>
        public static void AddDWGBlock(string blockDWG, string layName, Point3d insertionpt, string desc, ResultBuffer rb = null, int rotationAng = 0, bool paper = false, double scale = 1, string attribute = "")
        {
            if (!File.Exists(blockDWG)) { MessageBox.Show("DWG STRING PATH ERROR"); return; }
            // ImportDWG is expected to define a block named desc. The bt[blockName] lookup below
            // throws when no block of that name exists.
            Common.Functions.ImportDWG(blockDWG, desc);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // The document is locked because this write comes from a form event and not from a
            // command.
            using (doc.LockDocument())
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    string blockName = desc;
                    BlockTable bt = db.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = bt[blockName].GetObject(OpenMode.ForRead) as BlockTableRecord;
                    BlockTableRecord space;
                    if (paper)
                        space = bt[BlockTableRecord.PaperSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;
                    else
                        space = bt[BlockTableRecord.ModelSpace].GetObject(OpenMode.ForWrite) as BlockTableRecord;

                    using (BlockReference br = new BlockReference(insertionpt, btr.ObjectId))
                    {
                        Matrix3d curUCSMatrix = doc.Editor.CurrentUserCoordinateSystem;
                        CoordinateSystem3d curUCS = curUCSMatrix.CoordinateSystem3d;
                        br.ScaleFactors = new Scale3d(scale);
                        // The reference must be appended to the space and registered with the
                        // transaction before its layer and attributes are set.
                        space.AppendEntity(br);
                        trans.AddNewlyCreatedDBObject(br, true);
                        br.Layer = layName;
                        // Only positive angles rotate, about the current UCS Z axis at the
                        // insertion point. An angle of 0 or below leaves the block unrotated, and
                        // 90 degrees becomes π/2.
                        if (rotationAng > 0)
                        {
                            double theta = rotationAng * (Math.PI / 180.0);
                            br.TransformBy(Matrix3d.Rotation(theta, curUCS.Zaxis, insertionpt));
                        }
                        if (rb != null)
                            br.XData = rb;
                        // Creates an attribute reference for each non-constant definition. All of
                        // them get the same text.
                        if (btr.HasAttributeDefinitions)
                        {
                            foreach (ObjectId id in btr)
                            {
                                DBObject obj = trans.GetObject(id, OpenMode.ForWrite);
                                if (obj is AttributeDefinition)
                                {
                                    AttributeDefinition ad = (AttributeDefinition)obj;
                                    if (!ad.Constant)
                                    {
                                        using (AttributeReference ar = new AttributeReference())
                                        {
                                            ar.SetAttributeFromBlock(ad, br.BlockTransform);
                                            string tmpTag = ar.Tag;
                                            // The definition's position is moved by the block
                                            // transform, so the attribute follows the block's
                                            // scale and rotation.
                                            ar.Position = ad.Position.TransformBy(br.BlockTransform);
                                            ar.Layer = br.Layer;
                                            ar.TextString = attribute;
                                            br.AttributeCollection.AppendAttribute(ar);
                                            trans.AddNewlyCreatedDBObject(ar, true);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Nothing is saved until this commit. An exception before it discards this
                    // block only, not blocks inserted by earlier calls.
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Returns the direction from p1 to p2 in degrees, from 0 up to but not including 360.
        /// Coincident points and eastward steps give 0, westward steps 180, northward steps 90 and
        /// southward steps 270.
        /// </summary>
        private double FindFlagRotationAngle(Point3d p1, Point3d p2)
        {
            //use point 1 as centre
            //get angle between points
            double res = 0;
            double x1 = p1.X;
            double y1 = p1.Y;
            double x2 = p2.X;
            double y2 = p2.Y;
            if (x1 == x2 && y1 == y2)
                return 0.0;
            else if (x1 < x2 && y1 == y2)
                return 0.0;
            else if (x1 > x2 && y1 == y2)
                return 180.0;
            else if (x1 == x2 && y1 < y2)
                return 90;
            else if (x1 == x2 && y1 > y2)
                return 270;
            else
            {
                double yDiff, xDiff, angle;
                yDiff = Math.Abs(y2 - y1);
                xDiff = Math.Abs(x2 - x1);
                // Atan of the absolute differences gives the acute angle, and the quadrant tests
                // below place it. Example: p1 (0,0) to p2 (-1,1) gives 45, then 180 - 45 = 135.
                angle = Math.Atan(yDiff / xDiff);

                if (x1 < x2 && y1 < y2) { res = angle; }
                if (x1 > x2 && y1 < y2) { res = (Math.PI) - angle; }
                if (x1 > x2 && y1 > y2) { res = (Math.PI) + angle; }
                if (x1 < x2 && y1 > y2) { res = (2 * (Math.PI)) - angle; }

                res = res * (180 / Math.PI);
                return res;
            }
        }

        /// <summary>
        /// Disposes the designer's component container, which stays null in this class, and then
        /// the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires the Click and Load handlers. The profile name starts as
        /// "FG" and the text height as "1.5".
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.AlignmentLB = new System.Windows.Forms.CheckedListBox();
            this.ProfileNameTB = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.PickAlignBtn = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.SuffixCB = new System.Windows.Forms.CheckBox();
            this.DeleteDataBool = new System.Windows.Forms.CheckBox();
            this.TextHeightTB = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.TextStyleCB = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.LayerCB = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.ImportBtn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.AlignmentLB);
            this.groupBox1.Controls.Add(this.ProfileNameTB);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.PickAlignBtn);
            this.groupBox1.Location = new System.Drawing.Point(9, 10);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox1.Size = new System.Drawing.Size(380, 227);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Select Alignments:";
            // 
            // AlignmentLB
            // 
            this.AlignmentLB.FormattingEnabled = true;
            this.AlignmentLB.Location = new System.Drawing.Point(12, 19);
            this.AlignmentLB.Name = "AlignmentLB";
            this.AlignmentLB.Size = new System.Drawing.Size(363, 169);
            this.AlignmentLB.TabIndex = 4;
            // 
            // ProfileNameTB
            // 
            this.ProfileNameTB.Location = new System.Drawing.Point(276, 200);
            this.ProfileNameTB.Margin = new System.Windows.Forms.Padding(2);
            this.ProfileNameTB.Name = "ProfileNameTB";
            this.ProfileNameTB.Size = new System.Drawing.Size(76, 20);
            this.ProfileNameTB.TabIndex = 3;
            this.ProfileNameTB.Text = "FG";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(168, 203);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(103, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Profile Name Match:";
            // 
            // PickAlignBtn
            // 
            this.PickAlignBtn.Location = new System.Drawing.Point(8, 199);
            this.PickAlignBtn.Margin = new System.Windows.Forms.Padding(2);
            this.PickAlignBtn.Name = "PickAlignBtn";
            this.PickAlignBtn.Size = new System.Drawing.Size(150, 24);
            this.PickAlignBtn.TabIndex = 1;
            this.PickAlignBtn.Text = "Pick Alignment Onscreen";
            this.PickAlignBtn.UseVisualStyleBackColor = true;
            this.PickAlignBtn.Click += new System.EventHandler(this.PickAlignBtn_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.SuffixCB);
            this.groupBox2.Controls.Add(this.DeleteDataBool);
            this.groupBox2.Controls.Add(this.TextHeightTB);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.TextStyleCB);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.LayerCB);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Location = new System.Drawing.Point(9, 241);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(2);
            this.groupBox2.Size = new System.Drawing.Size(380, 176);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Drafting:";
            // 
            // SuffixCB
            // 
            this.SuffixCB.AutoSize = true;
            this.SuffixCB.Location = new System.Drawing.Point(4, 72);
            this.SuffixCB.Margin = new System.Windows.Forms.Padding(2);
            this.SuffixCB.Name = "SuffixCB";
            this.SuffixCB.Size = new System.Drawing.Size(211, 17);
            this.SuffixCB.TabIndex = 7;
            this.SuffixCB.Text = "Include Alignment Name Suffix to Layer";
            this.SuffixCB.UseVisualStyleBackColor = true;
            // 
            // DeleteDataBool
            // 
            this.DeleteDataBool.AutoSize = true;
            this.DeleteDataBool.Location = new System.Drawing.Point(4, 140);
            this.DeleteDataBool.Margin = new System.Windows.Forms.Padding(2);
            this.DeleteDataBool.Name = "DeleteDataBool";
            this.DeleteDataBool.Size = new System.Drawing.Size(150, 17);
            this.DeleteDataBool.TabIndex = 6;
            this.DeleteDataBool.Text = "Delete Previous Flag Data";
            this.DeleteDataBool.UseVisualStyleBackColor = true;
            // 
            // TextHeightTB
            // 
            this.TextHeightTB.Location = new System.Drawing.Point(276, 104);
            this.TextHeightTB.Margin = new System.Windows.Forms.Padding(2);
            this.TextHeightTB.Name = "TextHeightTB";
            this.TextHeightTB.Size = new System.Drawing.Size(76, 20);
            this.TextHeightTB.TabIndex = 5;
            this.TextHeightTB.Text = "1.5";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(206, 107);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 13);
            this.label4.TabIndex = 4;
            this.label4.Text = "Text Height:";
            // 
            // TextStyleCB
            // 
            this.TextStyleCB.FormattingEnabled = true;
            this.TextStyleCB.Location = new System.Drawing.Point(73, 103);
            this.TextStyleCB.Margin = new System.Windows.Forms.Padding(2);
            this.TextStyleCB.Name = "TextStyleCB";
            this.TextStyleCB.Size = new System.Drawing.Size(120, 21);
            this.TextStyleCB.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(5, 106);
            this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(57, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Text Style:";
            // 
            // LayerCB
            // 
            this.LayerCB.FormattingEnabled = true;
            this.LayerCB.Location = new System.Drawing.Point(73, 38);
            this.LayerCB.Margin = new System.Windows.Forms.Padding(2);
            this.LayerCB.Name = "LayerCB";
            this.LayerCB.Size = new System.Drawing.Size(279, 21);
            this.LayerCB.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(5, 41);
            this.label2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(36, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Layer:";
            this.label2.Click += new System.EventHandler(this.label2_Click);
            // 
            // ImportBtn
            // 
            this.ImportBtn.Location = new System.Drawing.Point(105, 422);
            this.ImportBtn.Name = "ImportBtn";
            this.ImportBtn.Size = new System.Drawing.Size(284, 60);
            this.ImportBtn.TabIndex = 5;
            this.ImportBtn.Text = "Import Plan Flags";
            this.ImportBtn.UseVisualStyleBackColor = true;
            this.ImportBtn.Click += new System.EventHandler(this.importBtn_Clicked);
            // 
            // ImportProfFlagsPoints
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(398, 494);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.ImportBtn);
            this.Controls.Add(this.groupBox1);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "ImportProfFlagsPoints";
            this.Text = "Import Plan Flag Points";
            this.Load += new System.EventHandler(this.ImportProfFlagsPoints_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
