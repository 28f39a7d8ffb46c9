/*
 * Builds a depth report for pipe networks in the active drawing. The dialog lists networks, their
 * pipe groups and their pipes, and keeps the pipe check list in step as networks or groups are
 * checked or pipes are picked on screen. On Process, each checked pipe is sampled every sampleNum
 * units along the straight line between its end points, and the chosen surface is read at each
 * sample. The pipe length lying in each reportNum-wide depth band is summed into per-pipe rows,
 * and the pipe's end structures become structure rows. Shared fields carry state between these
 * steps: groundElevations holds the samples of the pipe read last, and depthIntervals must be
 * built before any pipe is totalled. ExportToExcel then sorts and groups the rows into four
 * sheets.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.DatabaseServices;
using CydeVio.Common;
using CydeVio.Model;
using CydeVio.Model.DTO;
using CydeVio.PipeDataManager;
using CydeVio.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;


namespace CydeVio.Forms
{
    public class PipeDepthReport : Form
    {
        /// <summary>
        /// Both are read once, when the form is constructed, so every transaction, lock and prompt
        /// in this form works on the document that was active at that moment.
        /// </summary>
        readonly Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
        readonly Autodesk.AutoCAD.DatabaseServices.Database db = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
        /// <summary>
        /// Bound as the data source of NetworkCL in the load handler, so an item index in that list
        /// is also an index into this list; NetworkBoxChanged relies on that to map e.Index back to
        /// a network.
        /// </summary>
        private List<Network> networks = new List<Network>();
        private List<Pipe> pipeLists = new List<Pipe>();
        /// <summary>
        /// Rebuilt on each Process click with the checked pipes whose surface samples were all
        /// found; only these pipes are totalled.
        /// </summary>
        private List<Pipe> selectedPipeList = new List<Pipe>();
        /// <summary>
        /// Rows accumulate for the life of the form and are keyed by the pipe's ObjectId.
        /// CalculateDepthReport adds a pipe only if no row with its id exists yet, so a pipe
        /// processed twice keeps its first totals.
        /// </summary>
        private List<ReportRowsModel<PipeDepthDTO>> pipeReportRows = new List<ReportRowsModel<PipeDepthDTO>>();
        /// <summary>
        /// One row per structure, keyed by ObjectId and filled from the start and end structures of
        /// each reported pipe; a manhole shared by several pipes is listed once.
        /// </summary>
        private List<ReportRowsModel<StructureDepthDTO>> structureReportRows = new List<ReportRowsModel<StructureDepthDTO>>();
        private Dictionary<string, string> depthLengthDict = new Dictionary<string, string>();
        private string selectedSurface;
        /// <summary>
        /// Holds the label returned by GetDrawingUnits; CalculateDepthReport compares it with the
        /// exact meters label to decide whether pipe sizes are scaled by 1000.
        /// </summary>
        private string drawingUnit;
        /// <summary>
        /// Width of each depth band, read from DepthTB; always positive once Process has validated
        /// it.
        /// </summary>
        private double reportNum;
        /// <summary>
        /// Spacing of sample points along a pipe, read from SampleTB and also validated as
        /// positive.
        /// </summary>
        private double sampleNum;
        /// <summary>
        /// True when the Obvert radio button is chosen; pipe elevations are then taken half a bore
        /// above the sample point instead of half a bore below it.
        /// </summary>
        private bool IsObvert;
        private string fullFilePath = string.Empty;
        /// <summary>
        /// Per-pipe buffer that every GetSurfaceElevationsForPipe call clears and refills, in the
        /// order GetSamplePoints returns the points. Index i holds the ground at sample i, so
        /// callers must read it before another pipe is sampled.
        /// </summary>
        private List<double> groundElevations = new List<double>();
        /// <summary>
        /// Deepest pipe-end depth seen, rounded up to a whole unit, which sets how many bands
        /// GetDepthIntervals creates; it is only ever raised, so it carries over between Process
        /// clicks on the same form.
        /// </summary>
        private double reportEndElevationPoint = 0;
        /// <summary>
        /// Band keys formatted as start-end, for example 0-1, used as the column keys of every pipe
        /// and structure row; they must be built before CalculateDepthReport and
        /// CreateStrReportByCount run.
        /// </summary>
        private List<string> depthIntervals = new List<string>();
        /// <summary>
        /// Data source of PipeGroupTB; each entry pairs a network with one of its group names, so
        /// the same group name can appear once per network.
        /// </summary>
        private List<NetworkGroupModel> groupModelList = new List<NetworkGroupModel>();
        /// <summary>
        /// Newline-separated names of pipes whose samples fell off the surface, gathered during one
        /// Process click and shown once afterwards.
        /// </summary>
        private string boundryMessage = string.Empty;
        public PipeDepthReport()
        {
            InitializeComponent();
            this.MaximizeBox = false;
            this.MinimizeBox = false;
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }
        private void label6_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Maps the drawing's insertion units to a display label that is written into every sheet;
        /// any other unit, including unitless, gets the fallback label. The meters label also works
        /// as a switch in CalculateDepthReport, so changing its text changes how pipe sizes are
        /// scaled.
        /// </summary>
        public static string GetDrawingUnits()
        {
            var doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;

            UnitsValue units = db.Insunits;

            switch (units)
            {
                case UnitsValue.Inches:
                    return "Imperial (Inches/Feet)";
                case UnitsValue.Feet:
                    return "Imperial (Feet/Inches)";
                case UnitsValue.Millimeters:
                    return "Metric (Millimeters)";
                case UnitsValue.Centimeters:
                    return "Metric (Centimeters)";
                case UnitsValue.Meters:
                    return "Metric (Meters/Millimeters)";

                default:
                    return "Unknown or Unitless";
            }
        }
        /// <summary>
        /// Fills the network and surface lists from the drawing and attaches the check handlers
        /// only after the lists are bound, so binding does not trigger them; with no surface at all
        /// the form closes before any handler is attached.
        /// </summary>
        private void PipeDepthReport_Load(object sender, EventArgs e)
        {
            drawingUnit = GetDrawingUnits();

            // The pipe list starts empty and is filled only once a network, a group or a picked
            // pipe supplies pipes.
            for (int i = 0; i < PipeCheckList.Items.Count; i++)
            {
                PipeCheckList.SetItemChecked(i, false);
            }

            PipeCheckList.Items.Clear();

            networks = Functions.GetNetworkList();

            if (networks.Count != 0)
            {

                NetworkCL.DataSource = networks;
                NetworkCL.DisplayMember = "Name";

            }


            var surfaces = Functions.GetSurfaces().Select(a => a.Name).ToList();

            if (surfaces.Count != 0)
            {
                // The first surface becomes the default; Process later looks the surface up by the
                // combo box text, so a typed name is accepted here and checked only when the pipes
                // are sampled.
                SurfaceCB.DataSource = surfaces;
                SurfaceCB.SelectedText = surfaces[0];
                SurfaceCB.Text = surfaces[0];
            }
            else
            {
                MessageBox.Show("No surface has been defined yet.");
                this.Close();
                return;
            }

            PipeGroupTB.DisplayMember = "groupName";

            // ItemCheck fires before the checked state changes; both handlers defer their work
            // with BeginInvoke, so CheckedItems already reflects the click when they run.
            PipeGroupTB.ItemCheck += PipeGroupTB_ItemCheck;
            NetworkCL.ItemCheck += NetworkBoxChanged;
            BottomRB.Checked = true;

            AllPipesCB.CheckedChanged += AllPipesCB_CheckedChanged;

            // The output folder defaults to the drawing's folder as given by
            // Functions.GetDrawingPath; the file name is the base name of fullFilePath plus a
            // fixed suffix.
            ExcelPathTB.Text = Functions.GetDrawingPath(db);

            ExcelNameTB.Text = Path.GetFileNameWithoutExtension(fullFilePath) + "_PipeDepthReport";

        }

        /// <summary>
        /// Checks or unchecks every entry currently in the pipe list to match the Select All box;
        /// pipes added to the list later are not affected.
        /// </summary>
        private void AllPipesCB_CheckedChanged(object sender, EventArgs e)
        {
            bool items = AllPipesCB.Checked;
            for (int i = 0; i < PipeCheckList.Items.Count; i++)
            {
                PipeCheckList.SetItemChecked(i, items);
            }
        }

        /// <summary>
        /// Recomputes which pipes should be checked from the pipe groups. Pipe names from every
        /// checked group are collected, the clicked group's pipes are added or removed according to
        /// e.NewValue, and the pipe list is then reset so that exactly the pipes whose names are in
        /// that set are checked, overriding any manual checks.
        /// </summary>
        private void PipeGroupTB_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // Use BeginInvoke to ensure changes occur after the itemCheck event completes
            this.BeginInvoke(new Action(() =>
            {

                var checkedListBox = sender as CheckedListBox;
                if (checkedListBox == null) return;

                List<string> totalPipeGroupObjects = new List<string>();

                foreach (NetworkGroupModel item in PipeGroupTB.CheckedItems)
                {
                    if (item == null) continue;


                    // GetGroupObjects opens its own locked transaction, so the drawing is read
                    // once per checked group; only Pipe objects count, and they are matched by
                    // name.
                    var allGroupObjects = GetGroupObjects(item.network, item.groupName);

                    foreach (var noo in allGroupObjects)
                    {
                        var opyp = noo as Pipe;

                        if (opyp != null)
                        {

                            if (!totalPipeGroupObjects.Contains(opyp.Name))
                            {
                                totalPipeGroupObjects.Add(opyp.Name);
                            }
                        }

                    }

                }


                // The deferred action captures e, so it still knows which group was clicked and
                // its new state after the event has returned.
                var currentClickedItem = (NetworkGroupModel)PipeGroupTB.Items[e.Index];

                var allNewGroupObjects = GetGroupObjects(currentClickedItem.network, currentClickedItem.groupName);

                if (e.NewValue == CheckState.Checked)
                {

                    foreach (var nt in allNewGroupObjects)
                    {
                        var pipeInGroup = nt as Pipe;

                        if (pipeInGroup != null)
                        {
                            if (!totalPipeGroupObjects.Contains(pipeInGroup.Name))
                            {
                                totalPipeGroupObjects.Add(pipeInGroup.Name);

                            }
                        }
                    }

                }

                else
                {

                    foreach (var nt in allNewGroupObjects)
                    {
                        var pipeInGroup = nt as Pipe;

                        if (pipeInGroup != null)
                        {
                            if (totalPipeGroupObjects.Contains(pipeInGroup.Name))
                            {
                                totalPipeGroupObjects.Remove(pipeInGroup.Name);

                            }

                        }

                    }
                }

                // Every pipe is unchecked first, so the list ends up checked only for names in the
                // group set.
                for (int i = 0; i < PipeCheckList.Items.Count; i++)
                {
                    PipeCheckList.SetItemChecked(i, false);
                }

                for (int i = 0; i < PipeCheckList.Items.Count; i++)
                {

                    var pipe = (Pipe)PipeCheckList.Items[i];

                    if (totalPipeGroupObjects.Contains(pipe.Name))
                    {
                        PipeCheckList.SetItemChecked(i, true);
                    }

                }

            }));
        }

        /// <summary>
        /// Keeps the pipe list and the group list in step with the checked networks. The pipe list
        /// is rebuilt from scratch, so the names of pipes checked beforehand are recorded first and
        /// re-checked afterwards wherever a pipe with that name is still listed. The group list is
        /// then rebuilt from the same networks.
        /// </summary>
        private void NetworkBoxChanged(object sender, ItemCheckEventArgs e)
        {

            // Use BeginInvoke to ensure changes occur after the itemCheck event completes
            this.BeginInvoke(new Action(() =>
            {
                // Get the checked networks
                var checkedNetworks = NetworkCL.CheckedItems.Cast<Network>().ToList();


                // Determine if the item was checked or unchecked
                if (e.NewValue == CheckState.Checked)
                {
                    // Add the newly checked network to the list
                    var networkChecked = networks[e.Index];
                    // networks[e.Index] is the clicked network because NetworkCL is bound to that
                    // list; the Contains checks keep it from being added twice or removed when it
                    // is already absent.
                    if (!checkedNetworks.Contains(networkChecked))
                    {
                        checkedNetworks.Add(networkChecked);
                    }
                }
                else if (e.NewValue == CheckState.Unchecked)
                {
                    // Remove the unchecked network from the list
                    var networkChecked = networks[e.Index];
                    if (checkedNetworks.Contains(networkChecked))
                    {
                        checkedNetworks.Remove(networkChecked);
                    }
                }

                // Preserve the checked state of pipes in PipeCheckList
                var previousCheckedPipes = new HashSet<string>();
                // Checked pipes are remembered by name, so the match does not depend on the
                // rebuilt list holding the same pipe objects.
                for (int i = 0; i < PipeCheckList.Items.Count; i++)
                {
                    if (PipeCheckList.GetItemChecked(i))
                    {
                        var pipe = (Pipe)PipeCheckList.Items[i];
                        previousCheckedPipes.Add(pipe.Name);
                    }
                }

                // Update PipeCheckList with pipes from the currently checked networks
                UpdatePipeCheckList(checkedNetworks);

                // Restore the checked state of pipes that remain in the list
                for (int i = 0; i < PipeCheckList.Items.Count; i++)
                {
                    var pipe = PipeCheckList.Items[i] as Pipe;
                    if (pipe != null && previousCheckedPipes.Contains(pipe.Name))
                    {
                        PipeCheckList.SetItemChecked(i, true);
                    }
                }

                // Update the PipeGroupTB
                UpdateGroupNames(checkedNetworks);

            }));
        }

        /// <summary>
        /// Replaces the pipe list with the pipes of all given networks, each added unchecked; an
        /// empty network list leaves the pipe list empty, and the HashSet drops a pipe returned
        /// twice.
        /// </summary>
        private void UpdatePipeCheckList(List<Network> checkedNetworks)
        {

            // Combine pipe lists from all checked networks
            var allPipes = new HashSet<Pipe>();

            foreach (var network in checkedNetworks)
            {

                var pipes = Functions.GetPipeList(network);

                foreach (var pipe in pipes)
                {
                    if (!allPipes.Contains(pipe))
                    {
                        allPipes.Add(pipe);
                    }

                }

            }


            // Update the PipeCheckList DataSource
            PipeCheckList.Items.Clear();

            // Add all pipes to the PipeCheckList
            foreach (var pipe in allPipes)
            {
                PipeCheckList.Items.Add(pipe, false); // Adds each pipe to the list as a new item
            }

            PipeCheckList.DisplayMember = "Name"; // Ensure the PipeCheckList shows pipe names


        }

        /// <summary>
        /// Rebuilds groupModelList with one entry per network and group name, then rebinds
        /// PipeGroupTB to it; with no checked network the group list is emptied.
        /// </summary>
        private void UpdateGroupNames(List<Network> checkedNetworks)
        {
            groupModelList.Clear();

            if (checkedNetworks.Count != 0)
            {
                foreach (var network in checkedNetworks)
                {
                    var pipeGroups = Functions.GetPipeGroupNames(network);

                    foreach (var group in pipeGroups)
                    {
                        groupModelList.Add(new NetworkGroupModel(network, group));

                    }
                }
            }

            // DataSource is set to null first because assigning the same list instance again would
            // not make the list box reload its items.
            PipeGroupTB.DataSource = null;

            PipeGroupTB.DataSource = groupModelList;

            PipeGroupTB.DisplayMember = "groupName";

        }
        /// <summary>
        /// Builds band keys from 0 upward in steps of reportNum while the band start stays at or
        /// below endReportPoint, so the last band always reaches past it. With endReportPoint 5 and
        /// reportNum 1 the keys are 0-1 through 5-6, six bands; with 4 and 2.5 they are 0-2.5 and
        /// 2.5-5.
        /// </summary>
        private List<string> GetDepthIntervals(double endReportPoint, double reportNum)
        {
            List<string> intervals = new List<string>();


            for (double i = 0; i <= endReportPoint; i += reportNum)
            {
                intervals.Add(string.Format("{0}-{1}", i, i + reportNum));
            }

            return intervals;
        }


        /// <summary>
        /// Samples the selected surface at each point from GetSamplePoints and stores the results
        /// in groundElevations in the same order. It returns false after a message box when no
        /// surface has that name, or when FindElevationAtXY throws for any sample; in that case the
        /// pipe name is appended to boundryMessage and the partly filled list is left behind.
        /// </summary>
        public bool GetSurfaceElevationsForPipe(Pipe p)
        {
            // Get the surface object based on the selected surface name
            Autodesk.Civil.DatabaseServices.Surface surface = Functions.GetSurfaceByName(selectedSurface);
            groundElevations.Clear();


            if (surface == null)
            {
                MessageBox.Show("Surface not found.");
                return false;
            }

            // The same spacing is used by every later call for this pipe, so the elevation list
            // and the sample points line up index for index.
            List<Point3d> points = GetSamplePoints(p, sampleNum);

            // The transaction only scopes the surface read; on the false return it is disposed
            // without Commit, which discards it, and nothing is changed either way.
            using (Transaction tr = surface.Database.TransactionManager.StartTransaction())
            {

                try
                {
                    // Loop through each sample point and find the corresponding surface elevation
                    foreach (var point in points)
                    {


                        // Find the elevation at the given X, Y coordinates on the surface
                        double surfaceElevation = surface.FindElevationAtXY(point.X, point.Y);

                        groundElevations.Add(surfaceElevation);

                    }



                }

                catch
                {
                    boundryMessage += p.Name + "\n";

                    return false;
                }

                tr.Commit();

            }

            return true;
        }

        /// <summary>
        /// Returns points on the straight line from pipe.StartPoint to pipe.EndPoint, beginning at
        /// the start point and spaced sampleIncrement apart, with the end point appended when the
        /// last step does not land on it. A pipe 10.5 long sampled every 2 gives distances 0, 2, 4,
        /// 6, 8 and 10 plus the end point: seven points and six segments, the last only 0.5 long.
        /// </summary>
        public List<Point3d> GetSamplePoints(Pipe pipe, double sampleIncrement)
        {
            List<Point3d> samplePoints = new List<Point3d>();

            // Get the start and end points of the pipe
            Point3d startPoint = pipe.StartPoint;
            Point3d endPoint = pipe.EndPoint;

            // Calculate the direction vector and the total length of the pipe
            Vector3d directionVector = endPoint - startPoint;
            double totalLength = directionVector.Length;
            // Dividing by the length turns the vector into a unit direction, so multiplying it by
            // a distance moves exactly that far along the pipe.
            directionVector /= totalLength;  // Normalize the vector


            // Generate sample points at each increment
            for (double distance = 0; distance <= totalLength; distance += sampleIncrement)
            {
                // Calculate the sample point's position along the pipe
                Point3d samplePoint = startPoint + directionVector * distance;

                // Add the sample point to the list
                samplePoints.Add(samplePoint);
            }

            // Ensure the end point is included if the pipe length isn't perfectly divisible by sampleIncrement
            if (!samplePoints.Contains(endPoint))
            {
                samplePoints.Add(endPoint);
            }

            return samplePoints;
        }
        /// <summary>
        /// Linear interpolation between start and end at position along totalLength: start 100, end
        /// 98, position 5 and totalLength 20 give 100 + (-2 × 5 / 20) = 99.5. A zero totalLength
        /// gives a non-finite result, because double division by zero does not throw.
        /// </summary>
        public static double InterpolateElevation(double start, double end, double position, double totalLength)
        {
            return start + ((end - start) * position / totalLength);
        }

        /// <summary>
        /// Runs the report. It validates the band width and sample spacing, samples every checked
        /// pipe against the surface and keeps the pipes lying fully on it, widens the band range to
        /// the deepest pipe end, builds the band keys, totals each kept pipe, then exports and
        /// hides the form. An invalid number or an empty kept list stops the run before anything is
        /// totalled.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            boundryMessage = string.Empty;

            selectedSurface = SurfaceCB.Text;

            // If neither radio button is checked, IsObvert keeps its value from the previous run.
            if (BottomRB.Checked)
            {
                IsObvert = false;
            }
            else if (TopRB.Checked)
            {
                IsObvert = true;

            }

            double reportNumberInput;

            // TryParse uses the current culture; zero and negative widths are rejected, since the
            // band and sampling loops step by these values.
            if (double.TryParse(DepthTB.Text, out reportNumberInput) && reportNumberInput > 0)
            {

                reportNum = reportNumberInput;
            }

            else
            {
                MessageBox.Show("Invalid report number.");
                return;
            }

            double sampleNumberInput;

            if (double.TryParse(SampleTB.Text, out sampleNumberInput) && sampleNumberInput > 0)
            {

                sampleNum = sampleNumberInput;
            }

            else
            {
                MessageBox.Show("Invalid sample number.");
                return;
            }

            selectedPipeList.Clear();

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {

                // Each checked item is reopened inside this transaction by its ObjectId. Any
                // exception for one pipe is swallowed by the empty catch, and the loop moves on to
                // the next pipe.
                foreach (Pipe p in PipeCheckList.CheckedItems)
                {
                    try
                    {
                        if (tr.GetObject(p.ObjectId, OpenMode.ForRead) is Pipe checkedPipe)
                        {
                            if (GetSurfaceElevationsForPipe(checkedPipe))
                            {
                                selectedPipeList.Add(checkedPipe);

                                if (groundElevations.Count == 0)
                                {
                                    MessageBox.Show("Something went wrong. Please try again.");

                                    return;

                                }


                                var pipeSamples = GetSamplePoints(checkedPipe, sampleNum);

                                // The depth at the pipe's end is the last ground sample minus the
                                // last sample's Z; when it reaches the current maximum, the
                                // maximum becomes that depth rounded up. Ground at 105.4 over an
                                // end Z of 101.2 gives 4.2, stored as 5.
                                if (groundElevations[groundElevations.Count - 1] - pipeSamples[pipeSamples.Count - 1].Z >= reportEndElevationPoint)
                                {
                                    reportEndElevationPoint = Math.Ceiling(groundElevations[groundElevations.Count - 1] - pipeSamples[pipeSamples.Count - 1].Z);
                                }

                            }

                            else
                            {
                                continue;
                            }

                        }

                    }

                    catch
                    { }
                }

            }


            // Pipes whose samples left the surface are not in selectedPipeList; if none remain,
            // the run stops here, before the boundary message is shown.
            if (selectedPipeList.Count == 0)
            {
                MessageBox.Show("No valid pipes have been selected.");
                return;
            }

            // Pipes named in this message are left out of the totals but do not stop the run.
            if (!string.IsNullOrEmpty(boundryMessage))
            {
                MessageBox.Show("These points are outside the boundry: \n " + boundryMessage);
            }


            // The band keys are rebuilt only after every pipe has raised reportEndElevationPoint,
            // and before CalculateDepthReport seeds each pipe's row with them.
            depthIntervals.Clear();

            depthIntervals = GetDepthIntervals(reportEndElevationPoint, reportNum);


            using (Transaction tr = db.TransactionManager.StartTransaction())
            foreach (var pipe in selectedPipeList)
            {

                // CalculateDepthReport samples the surface for the pipe again, because
                // groundElevations only holds the last pipe read in the loop above. The pipe is
                // opened again, since the transaction that read it above has ended.
                CalculateDepthReport((Pipe)tr.GetObject(pipe.ObjectId, OpenMode.ForRead));

            }


            if (PipeCheckList.CheckedItems.Count == 0)
            {

                MessageBox.Show("No pipes has been selected");

            }

            else
            {
                // The form is hidden, not closed, after export, so its fields and accumulated rows
                // remain if it is shown again.
                ExportToExcel();
                this.Hide();
            }

        }

        /// <summary>
        /// Totals the length of one pipe lying in each depth band, then adds a pipe row and its
        /// end-structure rows unless the pipe is already reported. Segments run between consecutive
        /// sample points, and for each segment every band from 0 down to the pipe's overall depth
        /// is tested. Each band is measured down from the ground at the segment's start sample.
        /// Nothing is added if the surface cannot be sampled along the whole pipe.
        /// </summary>
        public void CalculateDepthReport(Pipe pipe)
        {

            if (GetSurfaceElevationsForPipe(pipe))
            {
                var pipeInvertElevation = new List<double>();


                // Recomputing the points with the same spacing gives the list
                // GetSurfaceElevationsForPipe just sampled, so groundElevations[i] is the ground
                // above pipeSamples[i].
                var pipeSamples = GetSamplePoints(pipe, sampleNum);

                foreach (var sample in pipeSamples)
                {
                    // The pipe elevation is the sample's Z shifted by half the inner diameter or
                    // width, up for obvert and down for invert. A sample at Z 100 on a pipe 0.6
                    // wide gives 100.3 or 99.7.
                    var pipesamplepts = IsObvert ? (sample.Z + (pipe.InnerDiameterOrWidth / 2)) : (sample.Z - (pipe.InnerDiameterOrWidth / 2));

                    pipeInvertElevation.Add(pipesamplepts);
                }

                // Highest ground minus lowest pipe elevation bounds the band loop below. Ground up
                // to 105 over a pipe down to 101.5 gives 3.5, so bands starting at 0, 1, 2 and 3
                // are tested when reportNum is 1.
                var pipeDepthCount = groundElevations.Max() - pipeInvertElevation.Min();

                // This local dictionary hides the field of the same name; each pipe gets a fresh
                // one, seeded with every band key at 0.0, so all rows share the same columns.
                var depthLengthDict = new Dictionary<string, string>();

                foreach (var item in depthIntervals)
                {
                    depthLengthDict[item] = "0.0";
                }

                // Iterate through each segment of the pipe

                for (int i = 0; i < pipeSamples.Count - 1; i++)
                {



                    var startGroundElevation = groundElevations[i];
                    var endGroundElevation = groundElevations[i + 1];

                    var startPipeElevation = pipeInvertElevation[i];
                    var endPipeElevation = pipeInvertElevation[i + 1];


                    var startPoint = pipeSamples[i];
                    var endPoint = pipeSamples[i + 1];



                    for (double startValue = 0; startValue <= pipeDepthCount; startValue += reportNum)
                    {
                        double endValue = startValue + reportNum;

                        // startGround and endground are the top and bottom elevations of the band
                        // below the segment's start ground: ground at 105 with band 1-2 gives 104
                        // and 103.
                        double startGround = startGroundElevation - startValue;
                        double endground = startGroundElevation - endValue;



                        // The comparisons are strict, so a pipe point exactly on a band boundary
                        // is in neither band. For the band from 104 to 103, a start at 103.5 is in
                        // range and an end at 102.8 is not.
                        bool startInRange = startPipeElevation < startGround && startPipeElevation > endground;
                        bool endInRange = endPipeElevation < startGround && endPipeElevation > endground;

                        if (startInRange || endInRange)
                        {
                            // Calculate the length of this pipe segment
                            double pipeTotalLength = (endPoint - startPoint).Length;

                            // Both ends are inside the band, so the whole segment length goes to
                            // it.
                            if (startInRange && endInRange)
                            {
                                // The key is formatted the same way as in GetDepthIntervals, so it
                                // lands on a seeded column when the numbers print identically;
                                // otherwise AddLengthToDepthInterval creates a new key.
                                AddLengthToDepthInterval(depthLengthDict, string.Format("{0}-{1}", startValue, endValue), pipeTotalLength);

                            }

                            // Exactly one end is inside the band, so the band gets only the share
                            // returned by GetSegmentFractionInDepthRange, rounded to three
                            // decimals.
                            if (startInRange != endInRange)
                            {
                                var fraction = GetSegmentFractionInDepthRange(
                                    startPoint,
                                    endPoint,
                                    startGround,
                                    endground,
                                    startPipeElevation,
                                    endPipeElevation
                                    );

                                var pipeLength = Math.Round(pipeTotalLength * fraction, 3);

                                // Add the calculated length to the depth interval dictionary
                                AddLengthToDepthInterval(depthLengthDict, string.Format("{0}-{1}", startValue, endValue), pipeLength);

                            }

                        }
                    }

                }

                // Update the dictionary to reflect pipe length data for the network and pipe
                if (!pipeReportRows.Any(dto => dto.record.id.Equals(pipe.ObjectId)))
                {
                    // Reached only when no row for this pipe's ObjectId exists yet; the
                    // transaction reads the network and the end structures for the descriptive
                    // columns, and the depth totals computed above are attached unchanged.
                    using (Transaction tr = db.TransactionManager.StartTransaction())
                    {

                        var network = tr.GetObject(pipe.NetworkId, OpenMode.ForRead) as Network;


                        var pipeGroupName = Functions.GetGroupNameOfPipe(network, pipe);

                        Structure startManhole = null;
                        Structure endManhole = null;

                        // A pipe with no structure at an end reports that end as Deleted Object,
                        // and no structure row is added for it.
                        var startManholeName = "Deleted Object";
                        var endManholeName = "Deleted Object";

                        if (pipe.StartStructureId != ObjectId.Null)
                        {
                            startManhole = tr.GetObject(pipe.StartStructureId, OpenMode.ForRead) as Structure;
                            startManholeName = startManhole.Name;
                        }

                        if (pipe.EndStructureId != ObjectId.Null)
                        {
                            endManhole = tr.GetObject(pipe.EndStructureId, OpenMode.ForRead) as Structure;
                            endManholeName = endManhole.Name;
                        }


                        // Only the meters label scales sizes: diameter or width and height are
                        // multiplied by 1000, so a pipe 0.45 wide is written as 450, while other
                        // units keep the drawing values. Length is rounded to 2 decimals and slope
                        // becomes a percentage, 0.0125 turning into 1.25.
                        if (drawingUnit == "Metric (Meters/Millimeters)")
                        {
                            var pipePart = new PipeDepthDTO(pipe.ObjectId, pipe.NetworkName, pipe.Name, pipeGroupName, (pipe.InnerDiameterOrWidth * 1000), pipe.InnerHeight * 1000, pipe.Material, Math.Round(pipe.Length2D, 2), startManholeName, endManholeName, Math.Round(pipe.Slope * 100, 2));
                            pipeReportRows.Add(new ReportRowsModel<PipeDepthDTO>(pipePart, depthLengthDict));
                        }

                        else
                        {
                            var pipePart = new PipeDepthDTO(pipe.ObjectId, pipe.NetworkName, pipe.Name, pipeGroupName, pipe.InnerDiameterOrWidth, pipe.InnerHeight, pipe.Material, Math.Round(pipe.Length2D, 2), startManholeName, endManholeName, Math.Round(pipe.Slope * 100, 2));
                            pipeReportRows.Add(new ReportRowsModel<PipeDepthDTO>(pipePart, depthLengthDict));
                        }


                        var startGroupName = Functions.GetGroupNameOfStr(network, startManhole);
                        var endGroupName = Functions.GetGroupNameOfStr(network, endManhole);


                        // Each end structure is added once across all pipes, matched by ObjectId,
                        // with rim and sump elevations rounded to 2 decimals; any exception is
                        // written to the console, so the remaining rows still get built.
                        try
                        {
                            if (startManhole != null)
                            {
                                if (!structureReportRows.Any(dto => dto.record.id.Equals(startManhole.ObjectId)))
                                {
                                    var strPart = new StructureDepthDTO(
                                        startManhole.ObjectId,
                                        pipe.NetworkName,
                                        startManhole.PartSizeName,
                                        startManhole.Name,
                                        startGroupName,
                                        startManhole.Material,
                                        Math.Round(startManhole.RimElevation, 2),
                                        Math.Round(startManhole.SumpElevation, 2));

                                    structureReportRows.Add(new ReportRowsModel<StructureDepthDTO>(strPart));
                                }

                            }
                        }
                        catch
                        {
                            Console.WriteLine("Object is deleted");
                        }

                        try //for the objects which are grouped but deleted it will throw an error, wont let exporation to happen
                        {
                            if (endManhole != null)
                            {
                                if (!structureReportRows.Any(dto => dto.record.id.Equals(endManhole.ObjectId)))
                                {
                                    var strPart = new StructureDepthDTO(
                                        endManhole.ObjectId,
                                        pipe.NetworkName,
                                        endManhole.PartSizeName,
                                        endManhole.Name,
                                        endGroupName,
                                        endManhole.Material,
                                        Math.Round(endManhole.RimElevation, 2),
                                        Math.Round(endManhole.SumpElevation, 2));

                                    structureReportRows.Add(new ReportRowsModel<StructureDepthDTO>(strPart));
                                }
                            }
                        }
                        catch
                        {
                            Console.WriteLine("Object is deleted");
                        }

                        tr.Commit();
                    }
                }
            }


        }


        /// <summary>
        /// Writes the four sheets in a fixed order: pipe rows sorted by network, group and pipe
        /// name; pipe totals grouped by size and material; structure rows sorted the same way; and
        /// structure counts per band. Each sheet carries the surface name and units label. The
        /// success message appears only when ExportExcel returns true, and the file is opened with
        /// the shell's default program when the checkbox is set.
        /// </summary>
        private void ExportToExcel()
        {
            ExportToExcel excel = new ExportToExcel();

            // The path joins the folder and name boxes with a backslash and appends the extension,
            // so the name box is expected to hold a name without one.
            var filePath = ExcelPathTB.Text + @"\" + ExcelNameTB.Text + ".xlsx";



            // A null group name sorts as empty text, which places ungrouped pipes first within a
            // network.
            pipeReportRows = pipeReportRows
           .OrderBy(row => row.record.networkName)
           .ThenBy(row => row.record.groupName ?? string.Empty)
           .ThenBy(row => row.record.pipeName)
           .ToList();

            var pipeReportModel = new SheetModel<PipeDepthDTO>(pipeReportRows, "Pipe Depth", selectedSurface, drawingUnit);

            excel.AddSheet(pipeReportModel);




            // The grouped sheet is built from the sorted pipeReportRows, and GroupBy keeps groups
            // in the order of their first row.
            var pipeDepthByGroupRows = CreatePipeDepthReportBySize();


            var pipeDepthByGroupModel = new SheetModel<PipeDepthBySizeDTO>(pipeDepthByGroupRows, "Pipe Depth By Size/Material", selectedSurface, drawingUnit);

            excel.AddSheet(pipeDepthByGroupModel);


            structureReportRows = structureReportRows
           .OrderBy(row => row.record.networkName)
           .ThenBy(row => row.record.groupName ?? string.Empty)
           .ThenBy(row => row.record.structureName)
           .ToList();

            var strDepthModel = new SheetModel<StructureDepthDTO>(structureReportRows, "Structure Depth", selectedSurface, drawingUnit);

            excel.AddSheet(strDepthModel);


            var strReportByCount = CreateStrReportByCount();

            var strDepthByCountModel = new SheetModel<StructureDepthByCountDTO>(strReportByCount, "Structure Depth By Count", selectedSurface, drawingUnit);

            excel.AddSheet(strDepthByCountModel);

            var exportResult = excel.ExportExcel(filePath);


            if (exportResult)
            {
                MessageBox.Show("The process is done successfully.");
            }

            if (PopulateExcelCB.Checked)
            {
                var psi = new ProcessStartInfo
                {
                    FileName = filePath,
                    UseShellExecute = true
                };

                Process.Start(psi);
            }


        }

        /// <summary>
        /// Adds a length to one band and stores the sum back as text with two decimals. The added
        /// length is rounded to 2 decimals first, so an entry of 1.25 plus 0.333 becomes 1.58. A
        /// missing key starts from the rounded length; an entry that does not parse is stored as
        /// 0.00, because TryParse leaves currentLength at zero and nothing is added.
        /// </summary>
        void AddLengthToDepthInterval(Dictionary<string, string> depthLengthDict, string interval, double length)
        {
            // Try to parse the current value to a double
            double currentLength = 0;

            if (depthLengthDict.ContainsKey(interval))
            {
                if (double.TryParse(depthLengthDict[interval], out currentLength))
                {
                    currentLength += Math.Round(length, 2);
                }

            }
            else
            {
                currentLength = Math.Round(length, 2);

            }

            // Update the dictionary with the new summed length formatted to 2 decimal places
            depthLengthDict[interval] = currentLength.ToString("F2");  // Sum with 2 decimals and store as string
        }

        /// <summary>
        /// Returns the share of a segment that is credited to a band when only one end lies inside
        /// it: the part of the segment's rise or fall that lies between the band top and bottom;
        /// the caller multiplies the segment length by it.
        /// </summary>
        double GetSegmentFractionInDepthRange(Point3d startPoint, Point3d endPoint, double depthStartElevation, double depthEndElevation,
                                              double startPipeElevation, double endPipeElevation)
        {

            var pipeTotalLength = (endPoint - startPoint).Length;


            var fraction = (Math.Min(Math.Max(startPipeElevation, endPipeElevation), depthStartElevation) - Math.Max(Math.Min(startPipeElevation, endPipeElevation), depthEndElevation))
                / Math.Abs(endPipeElevation - startPipeElevation);

            return fraction;
        }

        /// <summary>
        /// Hides the form so the user can pick pipes in the drawing, with the DXF entity-name
        /// filter limiting the selection to pipe objects. Each picked pipe is checked in the pipe
        /// list, matched by name or else added, and its network is checked in NetworkCL. Newly
        /// checking a network raises the deferred network handler, which rebuilds the pipe list and
        /// re-checks pipes by name, so the picks stay checked. The form is shown again whatever the
        /// outcome.
        /// </summary>
        private void PickPipesButton_Click(object sender, EventArgs e)
        {
            Editor ed = doc.Editor;
            this.Hide();
            PromptSelectionOptions pso = new PromptSelectionOptions
            {
                MessageForAdding = "\nSelect multiple pipes: "
            };

            SelectionFilter filter = new SelectionFilter(new TypedValue[]
            {
                new TypedValue((int)DxfCode.Start, "AECC_PIPE")
            });

            PromptSelectionResult psr = ed.GetSelection(pso, filter);

            if (psr.Status == PromptStatus.OK)
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    try
                    {
                        // Initialize lists to store pipes and unique network names
                        List<Pipe> selectedPipes = new List<Pipe>();
                        List<string> networkNames = new List<string>(); // List to track unique network names

                        // Process selected objects
                        foreach (var selectedObject in psr.Value)
                        {
                            if (selectedObject != null)
                            {
                                // Open the object for reading
                                if (tr.GetObject(selectedObject.ObjectId, OpenMode.ForRead) is Pipe pipe)
                                {
                                    // Add pipe to list and track its network name
                                    selectedPipes.Add(pipe);
                                    if (!networkNames.Contains(pipe.NetworkName))
                                    {
                                        networkNames.Add(pipe.NetworkName); // Add network name only if it's unique
                                    }

                                }
                            }
                        }

                        // Add each pipe to the CheckedListBox, preserving existing entries
                        foreach (var newPipe in selectedPipes)
                        {
                            bool exists = false;

                            // Check if the pipe already exists in the CheckedListBox
                            for (int i = 0; i < PipeCheckList.Items.Count; i++)
                            {
                                if (PipeCheckList.Items[i] is Pipe existingPipe && existingPipe.Name == newPipe.Name)
                                {
                                    exists = true; // Pipe already exists in the list
                                    PipeCheckList.SetItemChecked(i, true); // Keep it checked
                                    break; // No need to continue checking
                                }
                            }

                            // If the pipe doesn't exist, add it as a checked item
                            if (!exists)
                            {
                                PipeCheckList.Items.Add(newPipe, true); // Add the pipe with isChecked = true
                            }
                        }

                        // Check corresponding network names in NetworkCL
                        foreach (var networkName in networkNames)
                        {
                            for (int i = 0; i < NetworkCL.Items.Count; i++)
                            {
                                if (NetworkCL.Items[i] is Network network && network.Name == networkName)
                                {
                                    NetworkCL.SetItemChecked(i, true); // Check the network
                                    break; // No need to continue if found
                                }
                            }
                        }

                        tr.Commit();
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception ex)
                    {
                        MessageBox.Show("\nError: " + ex.Message);
                        tr.Abort();
                    }
                }
            }
            else
            {
                MessageBox.Show("No valid pipes selected.");
            }

            // Display the form after the pipes are selected
            this.Show();
        }
        /// <summary>
        /// Returns the drawing objects listed in one named group of a network. Groups live in the
        /// network's extension dictionary under a GROUPS dictionary whose entries are Xrecords
        /// keyed by group name. Each handle-coded value in the record is turned into an ObjectId
        /// and opened, and objects that fail to open are skipped. An empty collection comes back
        /// when the network has no extension dictionary, no GROUPS entry or no such group.
        /// </summary>
        public DBObjectCollection GetGroupObjects(Network network, string groupName)
        {
            DBObjectCollection result = new DBObjectCollection();

            // The document is locked for the duration of the read, since this is called from form
            // event handlers.
            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {

                    network = tr.GetObject(network.ObjectId, OpenMode.ForRead) as Network;


                    ObjectId netDictID = network.ExtensionDictionary;
                    if (netDictID == ObjectId.Null)
                    {
                        // Returning here disposes the transaction without Commit; it has only
                        // read, so nothing is lost.
                        return result;
                    }

                    DBDictionary netDict = tr.GetObject(netDictID, OpenMode.ForRead) as DBDictionary;

                    if (netDict.Contains("GROUPS"))
                    {
                        ObjectId groupMasterDictID = netDict.GetAt("GROUPS");
                        DBDictionary grpsDict = tr.GetObject(groupMasterDictID, OpenMode.ForRead) as DBDictionary;

                        // Check and process the specific group by groupName
                        if (grpsDict.Contains(groupName))
                        {
                            ObjectId groupID = grpsDict.GetAt(groupName);
                            Xrecord grpData = tr.GetObject(groupID, OpenMode.ForRead) as Xrecord;

                            if (grpData.Data != null)
                            {
                                ResultBufferEnumerator rbe = grpData.Data.GetEnumerator();
                                while (rbe.MoveNext())
                                {
                                    TypedValue tv = rbe.Current;
                                    if (tv.TypeCode != 1005)  // Assuming 1005 is reserved for handle strings
                                        continue;

                                    Handle h = MiscUtil.ConvertStringToHandle(tv.Value as string);

                                    try
                                    {
                                        // GetObjectId throws for a handle no longer in the drawing
                                        // and GetObject for an erased object; the catch skips
                                        // either so the rest of the group is still returned.
                                        ObjectId id = db.GetObjectId(false, h, 0);
                                        DBObject dbObj = tr.GetObject(id, OpenMode.ForRead);
                                        result.Add(dbObj);

                                    }

                                    catch
                                    {
                                        Console.WriteLine("The object has been erased");
                                    }
                                }
                            }
                        }
                    }
                    tr.Commit();
                }
            }

            return result;
        }

        /// <summary>
        /// Lets the user choose the output folder; only the folder of the chosen file is kept, and
        /// the name box is left as it was.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Filter = "Excel files (*.xlsx)|*.xlsx|All files (*.*)|*.*";
                saveFileDialog.Title = "Save Excel File";
                saveFileDialog.FileName = ExcelNameTB.Text;

                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {

                    ExcelPathTB.Text = Path.GetDirectoryName(saveFileDialog.FileName);
                }

            }
        }

        /// <summary>
        /// Merges pipe rows that share network, diameter or width, height and material into one
        /// row. Band lengths are summed per key, the pipe count and total length are added, and the
        /// sums are written back as two-decimal text. Two rows of the same size with 0-1 values of
        /// 0.40 and 0.25 give 0.65 and a count of 2.
        /// </summary>
        private List<ReportRowsModel<PipeDepthBySizeDTO>> CreatePipeDepthReportBySize()
        {
            var result = pipeReportRows
                         .GroupBy(p => new { p.record.networkName, p.record.diameterOrWidth, p.record.height, p.record.material })
                         .Select(g =>
                         {

                             // The band keys for the summed row are taken from the group's first
                             // row.
                             Dictionary<string, double> summedDepthResults = g.FirstOrDefault().depthResults.Keys.ToDictionary(
                                 interval => interval,
                                 interval => 0.0);


                             // Sum up the depth results for each group
                             foreach (var pipe in g)
                             {


                                 foreach (var depthInterval in pipe.depthResults.Keys)
                                 {
                                     if (double.TryParse(pipe.depthResults[depthInterval], out double depthResult))
                                     {
                                         summedDepthResults[depthInterval] += depthResult;

                                     }
                                 }

                             }

                             Dictionary<string, string> formattedDepthResults = summedDepthResults.ToDictionary(
                            kvp => kvp.Key,
                            kvp => kvp.Value.ToString("F2")); // Format to 2 decimal places


                             // Create the new PipeDepthBySize instance with summed results
                             ReportRowsModel<PipeDepthBySizeDTO> pipeDepthBySize = new ReportRowsModel<PipeDepthBySizeDTO>(
                                 new PipeDepthBySizeDTO
                                 {
                                     networkName = g.Key.networkName,

                                     diameterOrWidth = g.Key.diameterOrWidth,

                                     height = g.Key.height,
                                     material = g.Key.material,
                                     totalNumber = g.Count(),  // Total number of pipes in the group
                                     Length = g.Sum(p => p.record.length)
                                 },
                                 formattedDepthResults
                             );

                             return pipeDepthBySize;
                         }).ToList();

            return result;
        }

        /// <summary>
        /// Counts structures per band for each network, part size and material. A structure's depth
        /// is its rim minus its sump elevation, so a rim at 102.5 over a sump at 99.8 gives 2.7 and
        /// is counted in band 2-3 when bands are 1 wide. Counts start at 0 for every band in
        /// depthIntervals.
        /// </summary>
        private List<ReportRowsModel<StructureDepthByCountDTO>> CreateStrReportByCount()
        {
            var result = structureReportRows
            .GroupBy(s => new
            {
                s.record.networkName,
                s.record.partSizeName,
                s.record.material
            })
            .Select(g =>
            {
                // Initialize the dictionary for depth intervals, with counts starting at "0"
                var depthIntervalDict = depthIntervals.ToDictionary(
                    interval => interval,
                    interval => "0"
                );

                // Iterate over each structure in the group and calculate depth
                foreach (var str in g)
                {
                    var depth = str.record.RIMElevation - str.record.SumpElevation;

                    IncrementStructureCountInIntervals(depthIntervalDict, depth);
                }

                // Return a new ReportRowsModel with the collected data
                return new ReportRowsModel<StructureDepthByCountDTO>(
                    new StructureDepthByCountDTO(
                        g.Key.networkName,
                        g.Key.partSizeName,
                        g.Key.material,
                        g.Count()), // Total number of structures in the group
                    depthIntervalDict // Pass the updated dictionary with incremented counts
                );
            }).ToList();

            return result;
        }

        /// <summary>
        /// Finds the first band whose start is at or below depth and whose end is above it, and
        /// adds one to that band's count. Bands are half open, so a depth of exactly 2 counts in
        /// 2-3, not in 1-2; a depth beyond the last band, or below 0, is not counted.
        /// </summary>
        private void IncrementStructureCountInIntervals(Dictionary<string, string> depthIntervalDict, double depth)
        {
            // Iterate over each interval in depthIntervals to find a match for the depth
            foreach (var interval in depthIntervals)
            {
                // Parse the start and end values from the interval string
                var bounds = interval.Split('-');
                // The bounds are parsed back from the band key text, so the key format set in
                // GetDepthIntervals must stay start-end.
                double start = double.Parse(bounds[0]);
                double end = double.Parse(bounds[1]);

                // Check if depth falls within the range of the current interval
                if (depth >= start && depth < end)
                {
                    // Try to parse the current count in the dictionary for this interval
                    if (depthIntervalDict.TryGetValue(interval, out string currentCountStr) &&
                        int.TryParse(currentCountStr, out int currentCount))
                    {
                        // Increment the count by 1
                        currentCount += 1;
                        depthIntervalDict[interval] = currentCount.ToString(); // Convert back to string and store as int count
                    }
                    else
                    {
                        // If no entry, start with 1
                        depthIntervalDict[interval] = "1";
                    }

                    break; // Exit loop once we find the matching interval
                }
            }
        }

        private void NetworkCL_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void AllPipesCB_CheckedChanged_1(object sender, EventArgs e)
        {

        }

        private void BottomRB_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void TopRB_CheckedChanged(object sender, EventArgs e)
        {

        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.NetworkCL = new System.Windows.Forms.CheckedListBox();
            this.SampleTB = new System.Windows.Forms.TextBox();
            this.DepthTB = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SurfaceCB = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.TopRB = new System.Windows.Forms.RadioButton();
            this.label5 = new System.Windows.Forms.Label();
            this.BottomRB = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.PipeGroupTB = new System.Windows.Forms.CheckedListBox();
            this.AllPipesCB = new System.Windows.Forms.CheckBox();
            this.PickPipesButton = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.PipeCheckList = new System.Windows.Forms.CheckedListBox();
            this.label6 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.button2 = new System.Windows.Forms.Button();
            this.PopulateExcelCB = new System.Windows.Forms.CheckBox();
            this.ExcelNameTB = new System.Windows.Forms.TextBox();
            this.ExcelPathTB = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.NetworkCL);
            this.groupBox1.Controls.Add(this.SampleTB);
            this.groupBox1.Controls.Add(this.DepthTB);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.SurfaceCB);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.TopRB);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.BottomRB);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Location = new System.Drawing.Point(12, 24);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(377, 348);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Calculation Options:";
            // 
            // NetworkCL
            // 
            this.NetworkCL.FormattingEnabled = true;
            this.NetworkCL.Location = new System.Drawing.Point(140, 229);
            this.NetworkCL.Name = "NetworkCL";
            this.NetworkCL.Size = new System.Drawing.Size(213, 94);
            this.NetworkCL.TabIndex = 9;
            this.NetworkCL.SelectedIndexChanged += new System.EventHandler(this.NetworkCL_SelectedIndexChanged);
            // 
            // SampleTB
            // 
            this.SampleTB.Location = new System.Drawing.Point(139, 177);
            this.SampleTB.Name = "SampleTB";
            this.SampleTB.Size = new System.Drawing.Size(213, 20);
            this.SampleTB.TabIndex = 8;
            this.SampleTB.Text = "1";
            // 
            // DepthTB
            // 
            this.DepthTB.Location = new System.Drawing.Point(139, 129);
            this.DepthTB.Name = "DepthTB";
            this.DepthTB.Size = new System.Drawing.Size(213, 20);
            this.DepthTB.TabIndex = 7;
            this.DepthTB.Text = "1";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(23, 184);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(69, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Pipe Interval:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(23, 136);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(89, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Depth Increment:";
            // 
            // SurfaceCB
            // 
            this.SurfaceCB.FormattingEnabled = true;
            this.SurfaceCB.Location = new System.Drawing.Point(139, 87);
            this.SurfaceCB.Name = "SurfaceCB";
            this.SurfaceCB.Size = new System.Drawing.Size(213, 21);
            this.SurfaceCB.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(25, 90);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(47, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Surface:";
            // 
            // TopRB
            // 
            this.TopRB.AutoSize = true;
            this.TopRB.Location = new System.Drawing.Point(247, 39);
            this.TopRB.Name = "TopRB";
            this.TopRB.Size = new System.Drawing.Size(57, 17);
            this.TopRB.TabIndex = 2;
            this.TopRB.TabStop = true;
            this.TopRB.Text = "Obvert";
            this.TopRB.UseVisualStyleBackColor = true;
            this.TopRB.CheckedChanged += new System.EventHandler(this.TopRB_CheckedChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(26, 235);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(50, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Network:";
            // 
            // BottomRB
            // 
            this.BottomRB.AutoSize = true;
            this.BottomRB.Location = new System.Drawing.Point(140, 39);
            this.BottomRB.Name = "BottomRB";
            this.BottomRB.Size = new System.Drawing.Size(52, 17);
            this.BottomRB.TabIndex = 1;
            this.BottomRB.TabStop = true;
            this.BottomRB.Text = "Invert";
            this.BottomRB.UseVisualStyleBackColor = true;
            this.BottomRB.CheckedChanged += new System.EventHandler(this.BottomRB_CheckedChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(26, 41);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(101, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Calculation Options:";
            this.label1.Click += new System.EventHandler(this.label1_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.PipeGroupTB);
            this.groupBox2.Controls.Add(this.AllPipesCB);
            this.groupBox2.Controls.Add(this.PickPipesButton);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.PipeCheckList);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Location = new System.Drawing.Point(404, 24);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(384, 348);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Pipe Selection:";
            // 
            // PipeGroupTB
            // 
            this.PipeGroupTB.FormattingEnabled = true;
            this.PipeGroupTB.Location = new System.Drawing.Point(110, 70);
            this.PipeGroupTB.Name = "PipeGroupTB";
            this.PipeGroupTB.Size = new System.Drawing.Size(255, 79);
            this.PipeGroupTB.TabIndex = 7;
            // 
            // AllPipesCB
            // 
            this.AllPipesCB.AutoSize = true;
            this.AllPipesCB.Location = new System.Drawing.Point(113, 161);
            this.AllPipesCB.Name = "AllPipesCB";
            this.AllPipesCB.Size = new System.Drawing.Size(99, 17);
            this.AllPipesCB.TabIndex = 6;
            this.AllPipesCB.Text = "Select All Pipes";
            this.AllPipesCB.UseVisualStyleBackColor = true;
            this.AllPipesCB.CheckedChanged += new System.EventHandler(this.AllPipesCB_CheckedChanged_1);
            // 
            // PickPipesButton
            // 
            this.PickPipesButton.Location = new System.Drawing.Point(110, 33);
            this.PickPipesButton.Name = "PickPipesButton";
            this.PickPipesButton.Size = new System.Drawing.Size(258, 23);
            this.PickPipesButton.TabIndex = 3;
            this.PickPipesButton.Text = "Pick Pipes On Screen";
            this.PickPipesButton.UseVisualStyleBackColor = true;
            this.PickPipesButton.Click += new System.EventHandler(this.PickPipesButton_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(27, 70);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(63, 13);
            this.label7.TabIndex = 5;
            this.label7.Text = "Pipe Group:";
            // 
            // PipeCheckList
            // 
            this.PipeCheckList.FormattingEnabled = true;
            this.PipeCheckList.Location = new System.Drawing.Point(110, 184);
            this.PipeCheckList.Name = "PipeCheckList";
            this.PipeCheckList.Size = new System.Drawing.Size(258, 139);
            this.PipeCheckList.TabIndex = 3;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(27, 184);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(50, 13);
            this.label6.TabIndex = 2;
            this.label6.Text = "Pipe List:";
            this.label6.Click += new System.EventHandler(this.label6_Click);
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.button1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button1.Location = new System.Drawing.Point(590, 484);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(198, 41);
            this.button1.TabIndex = 2;
            this.button1.Text = "Process";
            this.button1.UseVisualStyleBackColor = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.button2);
            this.groupBox3.Controls.Add(this.PopulateExcelCB);
            this.groupBox3.Controls.Add(this.ExcelNameTB);
            this.groupBox3.Controls.Add(this.ExcelPathTB);
            this.groupBox3.Controls.Add(this.label9);
            this.groupBox3.Controls.Add(this.label8);
            this.groupBox3.Location = new System.Drawing.Point(13, 378);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(775, 100);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Export Output:";
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(440, 29);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(32, 22);
            this.button2.TabIndex = 5;
            this.button2.Text = "...";
            this.button2.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // PopulateExcelCB
            // 
            this.PopulateExcelCB.AutoSize = true;
            this.PopulateExcelCB.Location = new System.Drawing.Point(513, 27);
            this.PopulateExcelCB.Name = "PopulateExcelCB";
            this.PopulateExcelCB.Size = new System.Drawing.Size(100, 17);
            this.PopulateExcelCB.TabIndex = 4;
            this.PopulateExcelCB.Text = "Open Excel File";
            this.PopulateExcelCB.UseVisualStyleBackColor = true;
            // 
            // ExcelNameTB
            // 
            this.ExcelNameTB.Location = new System.Drawing.Point(121, 65);
            this.ExcelNameTB.Name = "ExcelNameTB";
            this.ExcelNameTB.Size = new System.Drawing.Size(313, 20);
            this.ExcelNameTB.TabIndex = 3;
            // 
            // ExcelPathTB
            // 
            this.ExcelPathTB.Location = new System.Drawing.Point(121, 29);
            this.ExcelPathTB.Name = "ExcelPathTB";
            this.ExcelPathTB.ReadOnly = true;
            this.ExcelPathTB.Size = new System.Drawing.Size(313, 20);
            this.ExcelPathTB.TabIndex = 2;
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(25, 65);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(86, 13);
            this.label9.TabIndex = 1;
            this.label9.Text = "Excel File Name:";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(25, 32);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(80, 13);
            this.label8.TabIndex = 0;
            this.label8.Text = "Excel File Path:";
            // 
            // PipeDepthReport
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 537);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "PipeDepthReport";
            this.Text = "Pipe Depth Report";
            this.Load += new System.EventHandler(this.PipeDepthReport_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton TopRB;
        private System.Windows.Forms.RadioButton BottomRB;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox SampleTB;
        private System.Windows.Forms.TextBox DepthTB;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox SurfaceCB;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckedListBox PipeCheckList;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button PickPipesButton;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox PopulateExcelCB;
        private System.Windows.Forms.TextBox ExcelNameTB;
        private System.Windows.Forms.TextBox ExcelPathTB;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.CheckBox AllPipesCB;
        private System.Windows.Forms.CheckedListBox PipeGroupTB;
        private System.Windows.Forms.CheckedListBox NetworkCL;
    }

}
