/*
 * A Civil 3D dialog that annotates a road profile in model space for one picked alignment or for
 * each checked alignment in a batch. ProcessBtn_Click reads the options and the station range,
 * then runs the station, PVI, curve, distance-grade and flag passes in that order. Each pass walks
 * the profile's PVIs or entities, turns a station into X and Y at offset zero with PointLocation,
 * and takes a rotation from the point one unit further on. It keeps only stations inside the
 * requested range and passes each result to a helper that builds a MULTIFLAG XData buffer holding
 * the alignment name and a feature type. The progress bar pb1 is shared by every pass, and each
 * pass resets its Maximum and Value before using it.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;



namespace VELNODEX.MySoftware.Forms
{
    public partial class RoadPVIs : Form
    {



        /// <summary>
        /// Builds the dialog; InitializeComponent must run first because it creates every control
        /// and attaches the Load and click handlers used below.
        /// </summary>
        public RoadPVIs()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills the pickers from the active drawing when the form first loads, before the user can
        /// press Process, so the later passes can resolve style names from the combo boxes.
        /// </summary>
        private void RoadPVIs_Load(object sender, EventArgs e)
        {
            // Each alignment is listed by name only; batch processing later looks the object up
            // again by that name through GetAlignmentByName.
            var vv = Common.Functions.GetAlignments();

            foreach (var v in vv)
            {
                this.AlignmentListBox.Items.Add(v.Name);
            }

            // Text style names that contain "|" are dropped, which is the form AutoCAD gives to
            // symbols that come from external references.
            this.TextStyleCB.DataSource =  Common.Functions.GetTextStyles().Where(a=> !a.Name.Contains("|")).Select(a=> a.Name).ToList();

            // The label and marker style lists are bound by name, and AddRoadLabel resolves the
            // chosen names back to style objects when it places each label.
            this.LabelStyleCB.DataSource = Common.Functions.GetAlignStationOffsetLabelStyles().Select(a => a.Name).ToList();

            this.MarkerStyleCB.DataSource = Common.Functions.GetAlignMarkerStyles().Select(a => a.Name).ToList();

            // Defaults of text height 2 and station increment 5; both stay plain text and are
            // parsed again each time they are used.
            TextHeightTB.Text = "2";
            IncrementTB.Text = "5";



        }




 

      



        /// <summary>
        /// Lets the user pick one alignment in the drawing and then fills the profile and station
        /// fields from it.
        /// </summary>
        private void PickAlignBtn_Click(object sender, EventArgs e)
        {
            // The form is hidden so that the drawing editor can take the pick; without this the
            // selection prompt would sit behind the dialog.
            this.Hide();
            var align = Common.Functions.GetDBObject("Pick Alignment ->", typeof(Autodesk.Civil.DatabaseServices.Alignment)) as Autodesk.Civil.DatabaseServices.Alignment;
            if (align != null) { this.AlignName.Text = align.Name; }
            // Reloads the profile choice and the start and end station boxes for the picked
            // alignment; nothing is changed if the pick is cancelled or is not an alignment.
            if (align != null) { SetSelectedAlignment(align.Name); }
   
            // The form is shown again whether or not the pick succeeded.
            this.Show();
        }


   
        /// <summary>
        /// Places one station-offset label every inc units from startsta up to and including
        /// endsta, skipping any station where the profile returns the -99999.99 elevation. Each
        /// station sits in its own try block, so a failure at one station, such as a style name
        /// with no match, leaves that label out and the loop moves on.
        /// </summary>
        private void ProcessStationData(Autodesk.Civil.DatabaseServices.Alignment align, Autodesk.Civil.DatabaseServices.Profile prof, double startsta, double endsta, Int64 inc)
        {
            Autodesk.Civil.DatabaseServices.ProfilePVICollection pvis = prof.PVIs;
            // A profile with no PVIs, or an increment of zero or less, produces no labels; the
            // second test also stops the loop below from running without end.
            if (pvis.Count == 0) return;
            if (inc <= 0) return;

            double zc0 = 0;
            double lastang = 0;


            // Sizes the progress bar to the expected number of stations plus a margin of five; for
            // example, 0 to 100 at increment 5 gives 100 / 5 + 5 = 25.
            this.pb1.Maximum = (int)((endsta - startsta) / inc + 5);
            this.pb1.Value = 0;
            // The stations run from the start value and are not snapped to multiples of inc; for
            // example, start 12.5, end 30 and inc 5 visit 12.5, 17.5, 22.5 and 27.5.
            for (double station = startsta; station <= endsta; station += inc)
            {
                try
                {
                    var sta = (double)station;
                    double xn = 0, yn = 0;
                    align.PointLocation(sta, 0, ref xn, ref yn);
                    Point3d p0 = new Point3d(xn, yn, zc0);
                    // The elevation is read after p0 is built, so p0 carries the elevation from
                    // the previous station; p0 is only used for the direction angle, where Z plays
                    // no part.
                    zc0 = prof.ElevationAt(sta);

                    if (zc0 != -99999.99)
                    {
                        double xn1 = 0, yn1 = 0;
                        // The direction is taken from the point one unit further on (at most the
                        // alignment end, so the end station keeps its label). The same
                        // sentinel is then tested on the returned X and Y, and when it is hit the
                        // previous angle is reused.
                        align.PointLocation(Math.Min(sta + 1, align.EndingStation), 0, ref xn1, ref yn1);
                        Point3d p1 = new Point3d(xn1, yn1, 0);

                        double ang;

                        if (p1.X != -99999.99 && p1.Y != -99999.99) { ang = Common.Functions.RtnAngle(p0, p1); }
                        else { ang = lastang; }

                        if (sta >= startsta && sta <= endsta)
                        {
                            // The label uses the style and marker names currently shown in the
                            // combo boxes, with the feature type "STATION" written into its XData.
                            AddRoadLabel(align, sta, this.LabelStyleCB.Text, this.MarkerStyleCB.Text, "STATION");
                        }

                        lastang = ang;

                        // The bar only moves for stations that have an elevation, which is why its
                        // Maximum is given a margin.
                        pb1.Value++;

                    }


                }
                catch (Exception ex) { }

            }

        }
        /// <summary>
        /// Adds a COGO point described "PVI" at each PVI that falls inside the station range, at
        /// the profile elevation for that PVI's station, on layer C-NODE-RDCL.
        /// </summary>
        private void ProcessPVIData(Autodesk.Civil.DatabaseServices.Alignment align, Autodesk.Civil.DatabaseServices.Profile prof, double startsta, double endsta)
        {

 

            Autodesk.Civil.DatabaseServices.ProfilePVICollection pvis = prof.PVIs;
            if (pvis.Count == 0) return;

            double lastang = 0;

          
            // One progress step per PVI; the step sits outside the try block so the bar still
            // moves when a PVI is skipped or fails.
            pb1.Maximum = pvis.Count;
            pb1.Value = 0;

            foreach (Autodesk.Civil.DatabaseServices.ProfilePVI pvi in pvis)
            {
                try
                {
                    var sta = pvi.Station;
                    double xa = 0, ya = 0;
                    align.PointLocation(sta, 0, ref xa, ref ya);
                    Point3d p0 = new Point3d(xa, ya, 0);
                    var el = prof.ElevationAt(sta);

                    if (el != -99999.99)
                    {
                        double xn1 = 0, yn1 = 0;
                        align.PointLocation(Math.Min(sta + 1, align.EndingStation), 0, ref xn1, ref yn1);
                        Point3d p1 = new Point3d(xn1, yn1, 0);

                        double ang;

                        if (p1.X != -99999.99 && p1.Y != -99999.99) { ang = Common.Functions.RtnAngle(p0, p1); }
                        else { ang = lastang; }

        
                        // The PVI station is tested against the user range only here, so the
                        // location and angle are worked out even for PVIs that end up outside it.
                        if (sta >= startsta && sta <= endsta) { AddRoadPoint(p0.X, p0.Y, el, align.Name, "PVI", "PVI", "C-NODE-RDCL", ang); }


                        lastang = ang;


                    }


                }
                catch (Exception ex) { }

                // Runs once for each PVI, including those outside the range or with no elevation.
                pb1.Value++;

            }

        }

        /// <summary>
        /// Places BC, EC and a high- or low-point marker per PVI, at the start, end and middle of
        /// its vertical curve; a PVI without a curve gets none.
        /// </summary>
        private void ProcessCurveData(Autodesk.Civil.DatabaseServices.Alignment align, Autodesk.Civil.DatabaseServices.Profile prof, double startsta, double endsta)
        {
            Autodesk.Civil.DatabaseServices.ProfilePVICollection pvis = prof.PVIs;
            if (pvis.Count == 0) return;

            double lastang = 0;

            var ents = prof.Entities;


            // The bar is sized by profile entities, but it only moves once for each PVI that has a
            // vertical curve and gets through all three markers.
            pb1.Maximum = ents.Count;
            pb1.Value = 0;

            foreach (Autodesk.Civil.DatabaseServices.ProfilePVI pvi in prof.PVIs)
            {
                try
                {
                    // A PVI joined by straight grades has no vertical curve and is passed over
                    // with no marker and no progress step.
                    if (pvi.VerticalCurve == null) continue;
                    double elb=0,enc=0;
                    // The same description variable is reused in turn for BC, EC and then HP or
                    // LP, and each value becomes the point description written by AddRoadPoint.
                    string pvidesc = "BC";

                    //BC-
                    var sta = pvi.VerticalCurve.StartStation;
                    double xa = 0, ya = 0;
                    align.PointLocation(sta, 0, ref xa, ref ya);
                    var p= new Point3d(xa, ya, 0);
                    elb = prof.ElevationAt(sta);

                    double xn1 = 0, yn1 = 0;
                    align.PointLocation(Math.Min(sta + 1, align.EndingStation), 0, ref xn1, ref yn1);
                    Point3d p1 = new Point3d(xn1, yn1, 0);

                    double ang;

                    if (p1.X != -99999.99 && p1.Y != -99999.99)
                    {
                        ang = Common.Functions.RtnAngle(p, p1);
                    }
                    else
                    {
                        ang = lastang;
                    }


                    // The BC point is written at the curve's start station and its profile
                    // elevation, and its XData feature type is "CURVE".
                    if (sta >= startsta && sta <= endsta) { AddRoadPoint(p.X, p.Y, elb, align.Name, "CURVE", pvidesc, "C-NODE-RDCL", ang); }
                    lastang = ang;


                    pvidesc = "EC";

                    //EC-
                    sta = pvi.VerticalCurve.EndStation;
                    align.PointLocation(sta, 0, ref xa, ref ya);
                    p = new Point3d(xa, ya, 0);
                    enc = prof.ElevationAt(sta);

                    align.PointLocation(Math.Min(sta + 1, align.EndingStation), 0, ref xn1, ref yn1);
                    p1 = new Point3d(xn1, yn1, 0);

                    if (p1.X != -99999.99 && p1.Y != -99999.99)
                    {
                        ang = Common.Functions.RtnAngle(p, p1);
                    }
                    else
                    {
                        ang = lastang;
                    }


                    // The EC point is written the same way at the curve's end station; if any
                    // earlier call throws, the catch below drops the rest of this PVI's markers.
                    if (sta >= startsta && sta <= endsta) { AddRoadPoint(p.X, p.Y, enc, align.Name, "CURVE", pvidesc, "C-NODE-RDCL", ang); }
                    lastang = ang;


                    // Worked example: BC at elevation 100 and EC at 102 give a chord midpoint of
                    // 101; a curve elevation of 101.5 at the middle station marks an HP, and 100.6
                    // marks an LP.
                    var mpt = (elb + enc) / 2.0;



                    //center point of curve
                    sta = (pvi.VerticalCurve.StartStation + pvi.VerticalCurve.EndStation) / 2.0;
                    // The middle point is placed at half way between BC and EC by station, which
                    // is not necessarily where the true high or low of the curve lies.
                    align.PointLocation(sta, 0, ref xa, ref ya);
                    p = new Point3d(xa, ya, 0);
                    var el = prof.ElevationAt(sta);

                    align.PointLocation(Math.Min(sta + 1, align.EndingStation), 0, ref xn1, ref yn1);
                    p1 = new Point3d(xn1, yn1, 0);

                    if (p1.X != -99999.99 && p1.Y != -99999.99)
                    {
                        ang = Common.Functions.RtnAngle(p, p1);
                    }
                    else
                    {
                        ang = lastang;
                    }

                    // HP or LP is chosen by comparing the BC-EC chord midpoint elevation with the
                    // curve elevation at its middle station.
                    if (mpt < el) { pvidesc = "HP"; }
                    else { pvidesc = "LP"; }


                    // The HP or LP point is written at the curve's own elevation at that middle
                    // station, not at the chord midpoint elevation.
                    if (sta >= startsta && sta <= endsta) { AddRoadPoint(p.X, p.Y, el, align.Name, "CURVE", pvidesc, "C-NODE-RDCL", ang); }
                    lastang = ang;





                    // Counts only the PVIs that reached this line without an exception.
                    pb1.Value++;

                }
                catch (Exception ex) { }

            }

        }

        private void ProcessPIData(Autodesk.Civil.DatabaseServices.Alignment align, Autodesk.Civil.DatabaseServices.Profile prof)
        {
            Autodesk.Civil.DatabaseServices.ProfilePVICollection pvis = prof.PVIs;
            if (pvis.Count == 0) return;

            double startsta = 0, endsta = 0;
            double lastang = 0;

            var ents = align.Entities;


            string pidesc = "PI";
            long cnt = 0;
            foreach (Autodesk.Civil.DatabaseServices.AlignmentEntity aeb in ents)
            {
                try
                {
                    double elb, enc;


                    var el = ents.EntityAtId(aeb.EntityId) as Autodesk.Civil.DatabaseServices.AlignmentLine;

                    double sta = 0;

                    if (cnt == 0)
                    {
                        sta = el.StartStation;
                        if (sta >= prof.StartingStation && sta <= prof.EndingStation)
                        {
                            double xa = 0, ya = 0;
                            align.PointLocation(sta, 0, ref xa, ref ya);
                            var p = new Point3d(xa, ya, 0);
                            elb = prof.ElevationAt(sta);

                            if (elb != -99999.99)
                            {
                                double xn1 = 0, yn1 = 0;
                                align.PointLocation(sta + 1, 0, ref xn1, ref yn1);
                                Point3d p1 = new Point3d(xn1, yn1, 0);

                                double ang;

                                if (p1.X != -99999.99 && p1.Y != -99999.99)
                                {
                                    ang = Common.Functions.RtnAngle(p, p1);
                                }
                                else
                                {
                                    ang = lastang;
                                }

                                if (sta >= startsta && sta <= endsta) { AddRoadPoint(p.X, p.Y, elb, align.Name, "PI", pidesc, "C-NODE-RDCL", ang); }
                                lastang = ang;
                            }

                        }
                    }


                    sta = el.EndStation;
                    if (sta >= prof.StartingStation && sta <= prof.EndingStation)
                    {
                        double xa = 0, ya = 0;
                        align.PointLocation(sta, 0, ref xa, ref ya);
                        var p = new Point3d(xa, ya, 0);
                        elb = prof.ElevationAt(sta);

                        if (elb != -99999.99)
                        {
                            double xn1 = 0, yn1 = 0;
                            align.PointLocation(sta + 1, 0, ref xn1, ref yn1);
                            Point3d p1 = new Point3d(xn1, yn1, 0);

                            double ang;

                            if (p1.X != -99999.99 && p1.Y != -99999.99)
                            {
                                ang = Common.Functions.RtnAngle(p, p1);
                            }
                            else
                            {
                                ang = lastang;
                            }

                            if (sta >= startsta && sta <= endsta) { AddRoadPoint(p.X, p.Y, elb, align.Name, "PI", pidesc, "C-NODE-RDCL", ang); }
                            lastang = ang;
                        }

                    }


                    cnt++;

                }
                catch (Exception ex) { }

            }



        }

        /// <summary>
        /// Drops flag blocks along the alignment at grade breaks, taken from each profile entity's
        /// start and from the high or low point of each parabola, plus the profile's end. Each
        /// point's block name comes from how its elevation compares with the flags before and after
        /// it. Nothing here is wrapped in try, so an exception from a flag placement leaves this
        /// method and goes back to the caller.
        /// </summary>
        private void ProcessFlags(Autodesk.Civil.DatabaseServices.Alignment align, Autodesk.Civil.DatabaseServices.Profile prof, double startsta, double endsta)
        {
            Autodesk.Civil.DatabaseServices.ProfilePVICollection pvis = prof.PVIs;
            if (pvis.Count == 0) return;

            var ents = prof.Entities;

            this.pb1.Maximum = ents.Count;
            this.pb1.Value = 0;

            double sta, el;

            double zc0 = 0, zc1, zc2 = 0;
            double lastang = 0;
            double laststa;



            // Collects the grade-break points in entity order before any flag is drawn, because
            // choosing a flag needs both the previous and the next elevation.
            List<Flag> flags = new List<Flag>();


            //Get all curve intercepts
            foreach (Autodesk.Civil.DatabaseServices.ProfileEntity ent in ents)
            {


                // A tangent adds one entry at its start with V set to 0.
                if (ent.EntityType == Autodesk.Civil.DatabaseServices.ProfileEntityType.Tangent)
                {
                    var el0 = ent as Autodesk.Civil.DatabaseServices.ProfileTangent;

                    sta = el0.StartStation;
                    el = el0.StartElevation;

                    flags.Add(new Flag { station = sta, Z = el, V = 0 });


                }
                else
                if (ent.EntityType == Autodesk.Civil.DatabaseServices.ProfileEntityType.ParabolaSymmetric)
                {
                    // A symmetric parabola adds two entries, one at its start and one at its high
                    // or low point, and both carry the parabola length in V.
                    var el0 = ent as Autodesk.Civil.DatabaseServices.ProfileParabolaSymmetric;

                    sta = el0.StartStation;
                    el = el0.StartElevation;

                    flags.Add(new Flag { station = sta, Z = el, V = el0.Length });

                    sta = el0.HighLowPointStation;
                    el = el0.HighLowPointElevation;

                    flags.Add(new Flag { station = sta, Z = el, V = el0.Length });



                }
                else
                {
                    // Any entity that is neither a tangent nor a symmetric parabola is read as an
                    // asymmetric parabola and adds the same two entries.
                    var el0 = ent as Autodesk.Civil.DatabaseServices.ProfileParabolaAsymmetric;

                    sta = el0.StartStation;
                    el = el0.StartElevation;

                    flags.Add(new Flag { station = sta, Z = el, V = el0.Length });

                    sta = el0.HighLowPointStation;
                    el = el0.HighLowPointElevation;

                    flags.Add(new Flag { station = sta, Z = el, V = el0.Length });




                }

            }

            //final
            sta = Math.Round(prof.EndingStation, 3);
            // The closing entry is the profile end station and its elevation, both rounded to
            // three decimals, so the last grade always has a following point to compare against.
            el = Math.Round(prof.ElevationAt(prof.EndingStation), 3);

            flags.Add(new Flag { station = sta, Z = el, V = 0 });

            // The bar is given one step fewer than the number of flags, but it only moves once,
            // after the loop has finished.
            this.pb1.Maximum = flags.Count - 1;
            this.pb1.Value = 0;

            string flagdesc = "";

            var cnt = flags.Count;
            var cnt1 = cnt - 1;
            // zc0 holds this flag's elevation, zc1 the next flag's and zc2 the previous flag's,
            // and zc2 is refreshed at the bottom of each pass.
            for (int i = 0; i < flags.Count; i++)
            {   
                sta = flags[i].station;
                zc0 = flags[i].Z;
                var vertlen= flags[i].V;

                switch (i)
                {
                    // The first flag has no earlier point, so it looks only ahead: FLAGUP if the
                    // next elevation is higher, otherwise FLAGDN.
                    case 0:
                        //go up or down
                        zc1 = flags[i + 1].Z;
                        if (zc0 < zc1) { flagdesc = "FLAGUP"; }
                        else
                        {
                            flagdesc = "FLAGDN";
                        }

                        if (sta >= align.StartingStation && sta <= align.EndingStation)
                        {
                            double x0 = 0, y0 = 0;
                            align.PointLocation(sta, 0, ref x0, ref y0);
                            Point3d p0 = new Point3d(x0, y0, 0);

                            double x1 = 0, y1 = 0;
                            align.PointLocation(sta + 1, 0, ref x1, ref y1);

                            double ang;

                            if (x1 != -99999.99 && y1 != -99999.99)
                            {
                                Point3d p1 = new Point3d(x1, y1, 0);
                                ang = Common.Functions.RtnAngle(p0, p1);
                                lastang = ang;
                            }
                            else
                            {
                                ang = lastang + 3.1412;
                            }

                            if (sta >= startsta && sta <= endsta)
                            {
                                // The flag text is passed as the block name, so AddRoadFlag loads
                                // the DWG of that name from the Support folder; the XData feature
                                // type is "FLAG".
                                AddRoadFlag(flagdesc, p0.X, p0.Y, align.Name, "FLAG", "C-ROAD-TEXT", ang);
                            }


                        }


                        break;
                    // The last flag has no next point and compares with the previous one instead:
                    // FLAGUP if it ends higher than zc2, otherwise FLAGDN.
                    case int z when (z== cnt1) :

                        if (zc0 > zc2) { flagdesc = "FLAGUP"; }
                        else
                        {
                            flagdesc = "FLAGDN";
                        }

                        if (sta >= align.StartingStation && sta <= align.EndingStation)
                        {
                            double x0 = 0, y0 = 0;
                            align.PointLocation(sta, 0, ref x0, ref y0);
                            Point3d p0 = new Point3d(x0, y0, 0);



                            double x1 = 0, y1 = 0;
                            // The look-ahead station is held to the alignment end here, so a flag
                            // exactly at the end still gets a direction.
                            align.PointLocation(Math.Min(sta + 1,align.EndingStation), 0, ref x1, ref y1);

                            double ang;

                            if (x1 != -99999.99 && y1 != -99999.99)
                            {
                                Point3d p1 = new Point3d(x1, y1, 0);
                                ang = Common.Functions.RtnAngle(p0, p1);
                                lastang = ang;
                            }
                            else
                            {
                                ang = lastang + 3.1412;
                            }

                            if (sta >= startsta && sta <= endsta)
                            {
                                AddRoadFlag(flagdesc, p0.X, p0.Y, align.Name, "FLAG", "C-ROAD-TEXT", ang);
                            }


                        }



                        break;


                    default:

                        zc1 = flags[i + 1].Z;
                        // When this flag and the next one have the same elevation, no flag is
                        // drawn for this point.
                        if (zc0 == zc1)
                        {
                            
                           
                        }
                        else
                        {

                            // A rise to the next point gives FLAGUP, but if the previous point was
                            // also higher this is a sag and becomes FLAGLP; for example,
                            // elevations 10, 8, 9 make the middle flag FLAGLP.
                            if (zc0 < zc1)
                            {
                                flagdesc = "FLAGUP";
                                if (zc0 < zc2) { flagdesc = "FLAGLP"; }

                            }
                            
                            else 
                            if (zc0 > zc1)
                            {
                                flagdesc = "FLAGDN";
                                // A fall to the next point gives FLAGDN, turned into FLAGHP when
                                // the previous point was lower; for example, elevations 8, 10, 9
                                // make the middle flag FLAGHP.
                                if (zc2 < zc0) { flagdesc = "FLAGHP"; }

                            }

                            if (sta >= align.StartingStation && sta <= align.EndingStation)
                            {
                                double x0 = 0, y0 = 0;
                                align.PointLocation(sta, 0, ref x0, ref y0);
                                Point3d p0 = new Point3d(x0, y0, 0);

                                double x1 = 0, y1 = 0;
                                align.PointLocation(sta + 1, 0, ref x1, ref y1);

                                double ang;

                                if ((x1 != -99999.99) && (y1 != -99999.99))
                                {
                                    Point3d p1 = new Point3d(x1, y1, 0);
                                    ang = Common.Functions.RtnAngle(p0, p1);
                                    lastang = ang;
                                }
                                else
                                {
                                    ang = lastang + 3.1412;
                                }

                                if (sta >= startsta && sta <= endsta)
                                {
                                    AddRoadFlag(flagdesc, p0.X, p0.Y, align.Name, "FLAG", "C-ROAD-TEXT", ang);
                                }


                            }


                        }







                        break;
                }




                // The current elevation becomes the previous one for the next flag; this also
                // happens after the equal-elevation case that draws nothing.
                zc2 = zc0;
                laststa = sta;
            }


           

            pb1.Value++;
         

        }






        private void DeleteRoadData(string alnname, string featuretype)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = tr.GetObject(doc.Database.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTable;

                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord src_view_port = tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in src_view_port)
                {
                    Autodesk.AutoCAD.DatabaseServices.Entity ent = tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.Entity;

                    if (ent != null)
                    {
                        Autodesk.AutoCAD.DatabaseServices.ResultBuffer buffer = ent.XData;

                        if (buffer != null)
                        {
                            Autodesk.AutoCAD.DatabaseServices.TypedValue[] values = buffer.AsArray();
                            if (values.Length == 0) { continue; }

                            string valueRead = values[0].Value.ToString();

                            if (valueRead == "MULTIFLAG")
                            {
                                if (values.Length > 2)
                                {
                                    var n1 = values[1].Value.ToString();
                                    var n2 = values[2].Value.ToString();

                                    if (n1 == alnname && n2 == featuretype)
                                    {
                                        ent.UpgradeOpen();
                                        ent.Erase();
                                    }
                                }

                            }





                        }

                    }
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Fills the profile and station fields for an alignment name. In single mode the profile
        /// comes from the name-match box; in batch mode the combo box is refilled with every
        /// profile of the alignment and the first one is used.
        /// </summary>
        private void SetSelectedAlignment(string alnname)
        {
            AlignName.Text = alnname;

            // The station boxes are cleared first, so they stay empty when the alignment or the
            // profile cannot be found.
            this.StartStationTB.Text="";
            this.EndStationTB.Text = "";

            var align = Common.Functions.GetAlignmentByName(alnname);
            if (align != null)
            {
                Autodesk.Civil.DatabaseServices.Profile prof;
                if (this.SingleAlignBool.Checked)
                {
                    prof = Common.Functions.GetProfile(align, this.ProfileNameTextBox.Text);
                    if (prof != null) 
                    {
                        this.ProfileCB.Text = prof.Name;
                        // Stations are written with three decimals, and ProcessBtn_Click parses
                        // them back from this text as the single-mode range.
                        StartStationTB.Text = prof.StartingStation.ToString("0.000");
                        EndStationTB.Text = prof.EndingStation.ToString("0.000");
                    }
                    else 
                    {
                        // Only the message is shown; the profile combo box keeps whatever text it
                        // already had.
                        System.Windows.Forms.MessageBox.Show("No Profile Matching " + ProfileNameTextBox.Text);
                    }
          
                }
                else
                {
                    var profs = Common.Functions.GetProfiles(align);
                    // Setting DataSource selects the first name, so ProfileCB.Text read just below
                    // is that first profile's name.
                    this.ProfileCB.DataSource = profs.Select(a => a.Name).ToList();
                    if(profs.Count>0)
                    {
                        var profname = ProfileCB.Text;

                        prof = profs.Where(p => p.Name == profname).FirstOrDefault();

                        StartStationTB.Text = prof.StartingStation.ToString("0.000");
                        EndStationTB.Text = prof.EndingStation.ToString("0.000");



                    }
          

                }

   


            }
        }


        /// <summary>
        /// Adds one bottom-centre MText to model space in its own transaction, creating the layer
        /// and the MULTIFLAG application entry first; each call commits on its own, so texts placed
        /// before an exception stay in the drawing.
        /// </summary>
        public static void  AddRoadText(string s, double x,double y, double hgt, double wid, string xname, string xtype, string layer, double rotation)
        {
            
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = doc.TransactionManager.StartTransaction())
            {
                Autodesk.AutoCAD.DatabaseServices.BlockTable bt = tr.GetObject(doc.Database.BlockTableId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTable;

                Autodesk.AutoCAD.DatabaseServices.BlockTableRecord src_view_port = tr.GetObject(bt[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;

                Common.Functions.CreateLayer(layer);
                // The application name must be registered in the drawing before XData using it
                // with code 1001 can be attached, otherwise the XData assignment is rejected.
                Common.Functions.AddRegAppTableRecord("MULTIFLAG");


                Autodesk.AutoCAD.Geometry.Point3d basePt = new Autodesk.AutoCAD.Geometry.Point3d(x, y, 0);


                Autodesk.AutoCAD.DatabaseServices.MText txt = new Autodesk.AutoCAD.DatabaseServices.MText();
                txt.SetDatabaseDefaults();

          
                txt.Location = basePt;
                txt.Width = wid;
                txt.Contents = s;
                // Bottom-centre attachment makes the text sit just above the alignment point and
                // centred on it when rotated to the alignment direction.
                txt.Attachment= Autodesk.AutoCAD.DatabaseServices.AttachmentPoint.BottomCenter;
                txt.Layer = layer;

                txt.Rotation = rotation;
                txt.Height = hgt;


                // The buffer is the application name (1001) followed by two strings (1000), the
                // alignment name and the feature type, in the same order for every helper here.
                Autodesk.AutoCAD.DatabaseServices.ResultBuffer rb = new Autodesk.AutoCAD.DatabaseServices.ResultBuffer(
                                   new Autodesk.AutoCAD.DatabaseServices.TypedValue(1001, "MULTIFLAG"),
                                   new Autodesk.AutoCAD.DatabaseServices.TypedValue(1000, xname),
                                   new Autodesk.AutoCAD.DatabaseServices.TypedValue(1000, xtype)
                                  );


                txt.XData = rb;


                src_view_port.AppendEntity(txt);
                tr.AddNewlyCreatedDBObject(txt, true);
                tr.Commit();
            }

        }
        /// <summary>
        /// Inserts a flag drawing from the Support folder next to the running assembly, using the
        /// given layer and MULTIFLAG XData. The rotation argument is taken in but not passed on.
        /// </summary>
        private void AddRoadFlag( string blkName, double x, double y, string xName, string xType,  string layer,  double rotation)
        {
        
            Common.Functions.CreateLayer(layer);
            Common.Functions.AddRegAppTableRecord("MULTIFLAG");


            Autodesk.AutoCAD.Geometry.Point3d basePt = new Autodesk.AutoCAD.Geometry.Point3d(x, y, 0);

            var asm = System.Reflection.Assembly.GetExecutingAssembly();
            var spath = System.IO.Path.GetDirectoryName(asm.Location) + @"\Support\";
            // When the Support folder is missing, a message is shown for every flag and nothing is
            // inserted.
            if (!System.IO.Directory.Exists(spath)) { System.Windows.Forms.MessageBox.Show("Support Folder not Found"); return; }

            // The file name is the flag description plus ".DWG", for example Support\FLAGUP.DWG.
            string fpath = spath + blkName + ".DWG";


            double wt = System.Convert.ToDouble(this.TextHeightTB.Text);

            Autodesk.AutoCAD.DatabaseServices.ResultBuffer rb = new Autodesk.AutoCAD.DatabaseServices.ResultBuffer
            {
                new Autodesk.AutoCAD.DatabaseServices.TypedValue(1001, "MULTIFLAG"),
                new Autodesk.AutoCAD.DatabaseServices.TypedValue(1000, xName),
                new Autodesk.AutoCAD.DatabaseServices.TypedValue(1000, xType)
            };

            // The text-height value is handed to AddDWGBlock as its last argument along with the
            // block name, layer, base point and XData.
            Common.Functions.AddDWGBlock(fpath, layer, basePt, blkName, rb, 0,false , wt);

        }

        /// <summary>
        /// Creates one COGO point at X, Y, Z with the description and layer given, tagged with
        /// MULTIFLAG XData; the rotation argument is not used.
        /// </summary>
        public static void AddRoadPoint(double x, double y, double z, string xname, string xtype, string desc, string layer, double rotation)
        {
       

       

            Common.Functions.CreateLayer(layer);
            Common.Functions.AddRegAppTableRecord("MULTIFLAG");



            Autodesk.AutoCAD.DatabaseServices.ResultBuffer rb = new Autodesk.AutoCAD.DatabaseServices.ResultBuffer(
                                 new Autodesk.AutoCAD.DatabaseServices.TypedValue(1001, "MULTIFLAG"),
                                 new Autodesk.AutoCAD.DatabaseServices.TypedValue(1000, xname),
                                 new Autodesk.AutoCAD.DatabaseServices.TypedValue(1000, xtype)
                                );



            Common.Functions.AddCOGOPt(new Autodesk.AutoCAD.Geometry.Point3d(x, y, z), desc, layer, rb);



        }

        /// <summary>
        /// Creates a Civil 3D station-offset label at a station, at offset zero, on a per-alignment
        /// layer named "C-ROAD-LABL-" plus the alignment name, and tags it with MULTIFLAG XData.
        /// </summary>
        public static void AddRoadLabel(Autodesk.Civil.DatabaseServices.Alignment align, double sta, string LabelStyle, string MarkerStyle, string xType)
        {


            Common.Functions.CreateLayer("C-ROAD-LABL-" + align.Name);
            Common.Functions.AddRegAppTableRecord("MULTIFLAG");


            double x = 0;
            double y = 0;


            Autodesk.AutoCAD.DatabaseServices.ResultBuffer rb = new Autodesk.AutoCAD.DatabaseServices.ResultBuffer(
                                   new Autodesk.AutoCAD.DatabaseServices.TypedValue(1001, "MULTIFLAG"),
                                   new Autodesk.AutoCAD.DatabaseServices.TypedValue(1000, align.Name),   //MULTIFLAG_XNAME
                                   new Autodesk.AutoCAD.DatabaseServices.TypedValue(1000, xType)     //MULTIFLAG_XTYPE
                                  );


            // The label position is given as the plan X and Y of the station, not as a station
            // value.
            align.PointLocation(sta, 0, ref x, ref y);


            // Styles are matched by exact name; when no style matches, FirstOrDefault returns null
            // and reading its ObjectId throws, which the station loop catches.
            var styles = Common.Functions.GetAlignStationOffsetLabelStyles().Where(a => a.Name == LabelStyle).FirstOrDefault();


            var mrkrs = Common.Functions.GetAlignMarkerStyles().Where(a => a.Name == MarkerStyle).FirstOrDefault();


            // Create adds the label to the drawing at once and returns its id; the transaction
            // that follows only opens it again to set the layer, anchoring and XData.
            var id = Autodesk.Civil.DatabaseServices.StationOffsetLabel.Create(align.ObjectId, styles.ObjectId, mrkrs.ObjectId, new Autodesk.AutoCAD.Geometry.Point2d(x, y));
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Autodesk.AutoCAD.DatabaseServices.Database db = doc.Database;

            using (Autodesk.AutoCAD.DatabaseServices.Transaction tr = db.TransactionManager.StartTransaction())
            {

                var lbl = tr.GetObject(id, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite) as Autodesk.Civil.DatabaseServices.StationOffsetLabel;
                lbl.Layer = "C-ROAD-LABL-" + align.Name;
                lbl.AnchorAtXY = false;
                lbl.XData = rb;

                tr.Commit();




            }


        }

        private void AlignName_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs the annotation passes for each checked alignment in batch mode, or for the single
        /// alignment named in the text box otherwise. Both modes find the profile through the
        /// name-match box, not the profile combo box.
        /// </summary>
        private void ProcessBtn_Click(object sender, EventArgs e)
        {
            Autodesk.Civil.DatabaseServices.Alignment align;   
            Autodesk.Civil.DatabaseServices.Profile prof;

            // Holds 0 whenever the increment text fails to parse.
            Int32 inc = 0;

            if (this.BatchProcessBool.Checked)
            {
                for (int i=0; i < AlignmentListBox.Items.Count; i++)
                {
                    // Walking all items and testing CheckedItems keeps the list order, so
                    // alignments are processed from the top down.
                    if (this.AlignmentListBox.CheckedItems.Contains(AlignmentListBox.Items[i]))
                    {

                        align = Common.Functions.GetAlignmentByName(AlignmentListBox.Items[i].ToString());
                        if (align != null)
                        {
                            prof = Common.Functions.GetProfile(align, ProfileNameTextBox.Text);
                            if (prof != null)
                            {




               
                                // If the increment box fails to parse, inc stays 0. The range
                                // below then falls back to the profile stations, and
                                // ProcessStationData returns early because inc is not positive.
                                Int32.TryParse(IncrementTB.Text, out inc);

                                double startsta, endsta;

                                // The range is divided by inc and then multiplied back, which
                                // returns the profile's own stations; for example, start 12.5 with
                                // inc 5 gives 2.5 and then 12.5 again. In batch mode the station
                                // boxes are ignored.
                                startsta = prof.StartingStation / inc;
                                var tmp = inc != 0 ? startsta * inc : prof.StartingStation;


                                startsta = prof.EndingStation / inc;
                                var tmp1 = inc != 0 ? startsta * inc : prof.EndingStation;





                                // Station labels are optional and run before the PVI group, which
                                // then resets the progress bar.
                                if (this.AddLabelsBool.Checked)
                                {
                                    ProcessStationData(align, prof, tmp, tmp1, inc);
                                }


                                this.pb1.Value = 0;

                                if (this.AddPVIBool.Checked)
                                {
                                    // The PVI points, curve markers, distance-grade text and flags
                                    // all run together and in this order, each one resetting pb1
                                    // for its own count.
                                    ProcessPVIData(align, prof, tmp, tmp1);
                                    ProcessCurveData(align, prof, tmp, tmp1);
                                    ProcessDistanceGradeText(align, prof, tmp, tmp1);
                                    ProcessFlags(align, prof, tmp, tmp1);

                                }
                                this.pb1.Value = 0;


                            }


                        }


                    }



            }




            }
            else
            {
                // Single mode works from the typed or picked alignment name, so the list box
                // checks play no part here.
                align = Common.Functions.GetAlignmentByName(AlignName.Text);
                if (align != null)
                {
                    prof = Common.Functions.GetProfile(align, ProfileNameTextBox.Text);
                    if (prof != null)
                    {




                        Int32.TryParse(IncrementTB.Text, out inc);

                        double startsta, endsta;

                        // Text that fails to parse gives 0, so an empty end station box makes the
                        // range 0 to 0 and most items are filtered out.
                        Double.TryParse(StartStationTB.Text, out startsta);
                        Double.TryParse(EndStationTB.Text, out endsta);


                        if (this.AddLabelsBool.Checked)
                        {
                            ProcessStationData(align, prof, startsta, endsta, inc);
                        }


                        this.pb1.Value = 0;

                        if (this.AddPVIBool.Checked)
                        {
                            ProcessPVIData(align, prof, startsta, endsta);
                            ProcessCurveData(align, prof, startsta, endsta);
                            ProcessDistanceGradeText(align, prof, startsta, endsta);
                            ProcessFlags(align, prof, startsta, endsta);
                            
                        }
                        this.pb1.Value = 0;


                    }


                }
            }

            // The message is shown even when no alignment or profile was found and nothing was
            // added.
            System.Windows.Forms.MessageBox.Show("Done Processing");

            this.pb1.Value = 0;


        }

        /// <summary>
        /// Writes one MText per profile entity at the entity's middle station: tangents show length
        /// and grade, and parabolas show length and K. The text is placed on the alignment at that
        /// station, rotated to the alignment direction, with height 2, and is kept only when the
        /// middle station lies inside both the alignment and the requested range.
        /// </summary>
        private void ProcessDistanceGradeText(Autodesk.Civil.DatabaseServices.Alignment align, Autodesk.Civil.DatabaseServices.Profile prof, double mystartsta, double myendsta)
        {
            Autodesk.Civil.DatabaseServices.ProfilePVICollection pvis = prof.PVIs;
            if (pvis.Count == 0) return;

            double rt0;
            double lastrt = 0;

            var ents = prof.Entities;

            // One progress step is taken per entity, whether or not text is placed.
            this.pb1.Maximum = ents.Count;
            this.pb1.Value = 0;

            foreach (Autodesk.Civil.DatabaseServices.ProfileEntity ent in ents)
            {

                double length=0;
                double sta = 0;
                double mid = 0;
                double gr=0;    
                double newwidth=5;
                string newtextstr="";


                // Worked example: a tangent from 100 to 160 with grade -0.025 gives "60.00m @
                // 2.50%"; the absolute value means falling grades also read as positive.
                if (ent.EntityType == Autodesk.Civil.DatabaseServices.ProfileEntityType.Tangent)
                {
                    var el0 = ent as Autodesk.Civil.DatabaseServices.ProfileTangent;

                    var stasta = el0.StartStation;
                  var endsta = el0.EndStation;
                    length = endsta - stasta;
                    mid = stasta + (length / 2.0);
                    gr = Math.Abs(el0.Grade);

                    newtextstr = length.ToString("0.00") + "m @ " + (gr * 100.0).ToString("0.00") + "%";

                    // The width is a third of the increment box, about 1.67 for the default 5, and
                    // 0 when the text does not parse.
                    Double.TryParse(this.IncrementTB.Text, out double inc);
                    newwidth = inc/3;
                }
                else if (ent.EntityType == Autodesk.Civil.DatabaseServices.ProfileEntityType.ParabolaSymmetric)
                {
                    // Both parabola kinds build the same "L=... K= ..." text with a fixed width of
                    // 5.
                    var el0 = ent as Autodesk.Civil.DatabaseServices.ProfileParabolaSymmetric;

                    var stasta = el0.StartStation;
                    var endsta = el0.EndStation;
                    length = el0.Length;
                    mid = stasta + (length / 2.0);
                    var K = el0.K;

                    newtextstr= "L=" + length.ToString("0.00") + "m K= " +  K.ToString("0.00");
                    newwidth = 5;
                }
                else
                {
                    var el0 = ent as Autodesk.Civil.DatabaseServices.ProfileParabolaAsymmetric;

                    var stasta = el0.StartStation;
                    var endsta = el0.EndStation;
                    length = el0.Length;
                    mid = stasta + (length / 2.0);
                    var K = el0.K;

                    newtextstr = "L=" + length.ToString("0.00") + "m K= " + K.ToString("0.00");
                    newwidth = 5;
                }


                sta = mid;

                // The middle station must lie on the alignment before PointLocation is called for
                // it.
                if (sta >= align.StartingStation && sta <= align.EndingStation)
                {
                    double x0 = 0, y0 = 0;
                    align.PointLocation(sta, 0, ref x0, ref y0);
                    Point3d p0 = new Point3d(x0, y0, 0);

                    // If the look-ahead point or the angle cannot be computed, the rotation from
                    // the previous entity is reused.
                    try
                    {
                        double x1 = 0, y1 = 0;
                        align.PointLocation(sta + 1, 0, ref x1, ref y1);
                        Point3d p1 = new Point3d(x1, y1, 0);

                        rt0 = Common.Functions.RtnAngle(p0, p1);
                        lastrt = rt0;
                    }
                    catch 
                    {

                        rt0 = lastrt;
                    }

                    // Entities shorter than 10 units have their text turned a further quarter
                    // turn, across the alignment instead of along it.
                    if (length < 10)
                    {
                        rt0 += (Math.PI / 2.0);
                    }


                    if (sta >= mystartsta && sta <= myendsta)
                    {
                        // The feature type "DSTEXT" goes into the text's XData, and it is placed
                        // on layer C-ROAD-TEXT.
                        AddRoadText(newtextstr, p0.X, p0.Y, 2, newwidth, align.Name, "DSTEXT", "C-ROAD-TEXT", rt0);
                    }


                }

            
                pb1.Value++;

            }

        }

        private void groupBox2_Enter(object sender, EventArgs e)
        {

        }

        private void AlignmentListBox_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// One grade-break record for ProcessFlags: station along the profile, Z the elevation
        /// there, and V the parent entity length for parabola points and 0 for tangent and end
        /// points.
        /// </summary>
        private class Flag
        {
            public double station { get; set; }
            public double Z { get; set; }
            public double V { get; set; }
        }
    }
}
