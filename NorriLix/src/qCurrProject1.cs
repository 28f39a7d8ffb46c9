/*
 * Builds rough-grade quantity data for a Civil 3D drawing and keeps the xdata that links sub-site
 * polylines to their labels. CreateCutFillReport takes grid rows keyed by polyline handle and
 * offsets each polyline into a polygon. It then either builds a chain of TIN surfaces (SUB-, DD-,
 * then plain STRIP and PREGRADE, then a named cut/fill volume surface) or reuses an existing
 * volume surface, and appends bounded volumes to each row. The cleanup methods read the xdata
 * layout that insertVolumeLabel writes: an application name, then the sub-site handle, then the
 * entity's own handle. GetDepthOfMaterial and GetMaterilListFromFile read the same material XML
 * table schema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil;
using System.Windows.Forms;
using static WelveTra.qNGeom;
using Autodesk.AutoCAD.Colors;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Surface = Autodesk.Civil.DatabaseServices.Surface;
using AcCm = Autodesk.AutoCAD.Colors;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using QuaviRen.forms;
using QuaviRen;
using Q_AutoCADEditor2013;

/// <summary>
/// All members are static and work on the active document; each surface step commits its own
/// transaction, so a later failure does not roll back surfaces already built.
/// </summary>
public static class qCurrProject1
{
    /// <summary>
    /// Static initializers run once, when the class is first used, so later changes to the settings
    /// are not picked up by these four fields.
    /// </summary>
    public static double qGL_step = QuaviRen.Properties.Settings.Default.qLinearSegment;
    public static double qGL_stepAng = QuaviRen.Properties.Settings.Default.qArchSegment;
    public static double qGL_presDouble = QuaviRen.Properties.Settings.Default.qMathPrecision;
    public static double qGL_3DPlineOffset = QuaviRen.Properties.Settings.Default.qOffsetSegment;


    /// <summary>
    /// Erases every entity selected by the xdata application name str whose element 2 differs from
    /// the entity's own handle; entities whose stored handle matches are kept.
    /// </summary>
    public static void CleanUpLabel(string str)
    {
        var a_objColl = qacSSet.SelectByXData(str, true);

        foreach (ObjectId id in a_objColl)
        {
            if (id !=
                      ObjectId.Null &&
                      !id.IsErased)
            {

                ResultBuffer rb = qacXData.GetXData(id);
                // Element 0 is the 1001 application name, element 1 the linked sub-site handle and
                // element 2 the handle the label was written with; a buffer with fewer than three
                // items throws here.
                string testStr = rb.AsArray()[2].Value.ToString();
                if (testStr != id.Handle.ToString())
                {
                    //Get handle from xdata and check it against the handle of the current object

                    Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                    // Each erase gets its own lock and transaction, so a failure on one label is
                    // swallowed by the empty catch and the loop goes on with the next.
                    using (DocumentLock l = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                Entity ent = (Entity)tr.GetObject(id, OpenMode.ForWrite);
                                ent.Erase();
                                tr.Commit();
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first label in objColl_lbl whose element 1 equals handlePl, or ObjectId.Null
    /// when the handle does not resolve to a live object or no label matches.
    /// </summary>
    public static ObjectId GetLabelByPlineHandle(string handlePl, ObjectIdCollection objColl_lbl)
    {
        ObjectId returnLabel = ObjectId.Null;
        // A handle whose polyline was erased yields Null or an erased id here, so labels of
        // deleted polylines are never returned.
        ObjectId pl = qacMisc.GetObjectIdByHandle(handlePl);
        if (pl !=
            ObjectId.Null &&
            !pl.IsErased)
        {
            //Now we have a valid pl

            foreach (ObjectId id in objColl_lbl)
            {
                if (id !=
                    ObjectId.Null &&
                    !id.IsErased)
                {

                    ResultBuffer rb = qacXData.GetXData(id);
                    string testStr = rb.AsArray()[1].Value.ToString();
                    if (testStr == handlePl)
                    {
                        {
                            //We have a valid label for the an object
                            returnLabel = id;
                            // Only the first match is returned; further labels that point at the
                            // same handle stay in the drawing.
                            break;
                        }
                    }

                }
            }
        }
        return returnLabel;
    }

    /// <summary>
    /// Erases, for every non-blank handle in the first column of dg, the label that
    /// GetLabelByPlineHandle finds for it, so that labeling can start again without duplicates.
    /// </summary>
    public static void CleanUpBeforeLabeling(ref DataGridView dg, string xdataName)
    {
        /*
         Get all the rows in the existing project
         Delete any holdover labels that may have existed from deleted gradeLines
         */

        List<string> cb_handlesOfExisting = new List<string>();

        // Each inner list is one grid row as strings, and column 0 holds the polyline handle.
        List<List<string>> ch_strLsLs = qLsFunc.GetContentOfDataGridRow(ref dg);
        foreach (List<string> s in ch_strLsLs)
        {
            cb_handlesOfExisting.Add(s[0]);
        }

        // The label set is collected once before the loop; entries erased along the way are
        // skipped by the IsErased checks in GetLabelByPlineHandle.
        ObjectIdCollection existingLabelsColl = qacSSet.SelectByXData(xdataName, false);

        foreach (string s in cb_handlesOfExisting)
        {
            if (!string.IsNullOrWhiteSpace(s))
            {
                // At most one label is erased per handle, because the lookup stops at the first
                // match.
                ObjectId label = GetLabelByPlineHandle(s, existingLabelsColl);
                if (label != ObjectId.Null)
                {
                    Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                    using (DocumentLock l = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
                    {
                        using (Transaction tr = db.TransactionManager.StartTransaction())
                        {
                            try
                            {
                                //remove the label, so nothing will be duplicated after 'resetting' the grades
                                Entity ent = (Entity)tr.GetObject(label, OpenMode.ForWrite);
                                ent.Erase();
                                tr.Commit();
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Labels with mismatched handles are erased first. Then every sub-site entity whose element 1
    /// differs from its own handle gets its xdata rebuilt with its own handle, and any values after
    /// element 1 are kept.
    /// </summary>
    public static void CleanUpSubSites()
    {
        // Mismatched labels are erased before any sub-site xdata is rewritten.
        CleanUpLabel("SDCVL3D_SubSiteManager_Label");

        var a_objColl = qacSSet.SelectByXData("SDCVL3D_SubSiteManager", true);

        foreach (ObjectId id in a_objColl)
        {
            if (id !=
                      ObjectId.Null &&
                      !id.IsErased)
            {

                ResultBuffer rb = qacXData.GetXData(id);
                string testStr = rb.AsArray()[1].Value.ToString();
                // A mismatch means the xdata names another entity; the buffer is rebuilt rather
                // than edited in place.
                if (testStr != id.Handle.ToString())
                {
                    //Get handle from xdata and replace it
                    
                    ResultBuffer newrb = new ResultBuffer(new TypedValue(1001, "SDCVL3D_SubSiteManager"));
                    newrb.Add(new TypedValue(1000, id.Handle.ToString()));
                    // Elements from index 2 on are copied in order, so a buffer of name, old
                    // handle, A, B becomes name, own handle, A, B.
                    if (rb.AsArray().Length > 2)
                    {
                        for (int k = 2; k < rb.AsArray().Length; k++)
                            newrb.Add(rb.AsArray()[k]);
                    }


                    // Only reached when the handle differs, so entities already in step are not
                    // rewritten.
                    qacXData.SetXData(id,ref newrb,true);
                }
            }
        }
    }

    /*
     Code for pregrade and grade volume calcs.
     */

    public static double GetDepthOfMaterial(string material)
    {
        // Sums the thickness of every row in the material file whose listName matches material,
        // ignoring case, and converts each row to the drawing's units. The total comes back as a
        // negative depth: metres rounded to three places in metric drawings, feet rounded to one
        // place otherwise. Example, metric with rows of 150 and 50: 200 * -0.001 = -0.2. With no
        // matching row the result is zero.
        var IntType = System.Type.GetType("System.Int32");
        var StrType = System.Type.GetType("System.String");
        var DbType = System.Type.GetType("System.Double");

        DataTable dt = new DataTable();
        DataSet ds = new DataSet();

        // Column order matters: the loop reads listName at index 1, Units at 3 and Thickness at 4
        // by position.
        dt.Columns.Add(new DataColumn { ColumnName = "ind", Caption = "ind", DataType = IntType });
        dt.Columns.Add(new DataColumn { ColumnName = "listName", Caption = "listName", DataType = StrType });
        dt.Columns.Add(new DataColumn { ColumnName = "Name", Caption = "Name", DataType = StrType });
        dt.Columns.Add(new DataColumn { ColumnName = "Units", Caption = "Units", DataType = StrType });
        dt.Columns.Add(new DataColumn { ColumnName = "Thickness", Caption = "Thickness(mm)", DataType = DbType });
        ds.Tables.Add(dt);

        // A missing or unreadable file makes ReadXml throw, and the exception goes to the caller.
        string fileName = qmsIO.GetFileNameLocalCFG("MATERIALLIST");

        ds.ReadXml(fileName);

        int b_dummy;
        int units = 0;
        //check 'Measurement' Environment Variable
        if (int.TryParse(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("Measurement").ToString(), out b_dummy))
        {
            // Measurement 1 selects the metric path; any other integer, or a value that fails to
            // parse, leaves units at 0 and the imperial path.
            units = (b_dummy == 1) ? 1 : 0;
        }
        //Units - (1/0) (Metric/Imperial)

        double totDepth = 0;

        foreach (DataRow row in dt.Rows)
        {
            // Rows with a different listName are ignored, and all rows that share the name add to
            // one depth.
            if (row.ItemArray[1].ToString().ToUpper() == material.ToUpper())
            {
                //If the listName = material, get the Thickness
                //1. get the thickness
                double thick = double.Parse(row.ItemArray[4].ToString());

                //2. see if the belows units, what the measurement units are default,
                //if not, convert the thickness to what they need
                if (units == 1 && row[3].ToString().Contains("y"))
                    thick *= 25.4;
                else if (units == 0 && row[3].ToString().Contains("m"))
                    thick /= 25.4;

                // A metric drawing multiplies a thickness whose unit text contains "y" by 25.4,
                // and an imperial drawing divides one whose unit text contains "m" by 25.4; other
                // rows are added as stored.
                totDepth += thick;
            }
        }


        if (units == 1)
        {
            totDepth *= -0.001;
            totDepth = Math.Round(totDepth, 3);
        }
        else if (units == 0)
        {
            // Imperial example: one row of 152.4 whose unit contains "m" becomes 6, and 6 / -12 =
            // -0.5, rounded to one place.
            totDepth /= -12;
            totDepth = Math.Round(totDepth, 1);
        }


        return totDepth;
    }

    /// <summary>
    /// Returns each distinct listName in the file once, in first-seen order, using the same table
    /// schema as GetDepthOfMaterial.
    /// </summary>
    public static List<string> GetMaterilListFromFile(string fileName)
    {
        List<string> result = new List<string>();
        var IntType = System.Type.GetType("System.Int32");
        var StrType = System.Type.GetType("System.String");
        var DbType = System.Type.GetType("System.Double");

        DataTable dt = new DataTable();
        DataSet ds = new DataSet();

        dt.Columns.Add(new DataColumn { ColumnName = "ind", Caption = "ind", DataType = IntType });
        dt.Columns.Add(new DataColumn { ColumnName = "listName", Caption = "listName", DataType = StrType });
        dt.Columns.Add(new DataColumn { ColumnName = "Name", Caption = "Name", DataType = StrType });
        dt.Columns.Add(new DataColumn { ColumnName = "Units", Caption = "Units", DataType = StrType });
        dt.Columns.Add(new DataColumn { ColumnName = "Thickness", Caption = "Thickness(mm)", DataType = DbType });
        ds.Tables.Add(dt);

        string json_File = fileName;

        ds.ReadXml(json_File);

        foreach (DataRow row in dt.Rows)
        {
            // Contains is a linear scan, so the cost grows with the square of the row count; the
            // comparison is case-sensitive, unlike the lookup in GetDepthOfMaterial.
            if (!result.Contains(row.ItemArray[1].ToString()))
            {
                result.Add(row.ItemArray[1].ToString());
            }
        }

        return result;
    }


    /// <summary>
    /// Rows use column 0 for the polyline handle, 2 as a multiplier, 4 for the material, and 7 and
    /// 8 for the top and bottom elevations. The list is edited in place and returned: rows with
    /// dead handles are removed and each remaining row gains four values. An empty list is returned
    /// when the dialog is cancelled or fails, when an offset fails, or when the user stops after a
    /// volume error.
    /// </summary>
    public static List<List<string>> CreateCutFillReport(List<List<string>> q_strLsLs, double offset)
    {

        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
        
        // Iterating backwards keeps RemoveAt from shifting rows that have not been checked yet.
        for (int cO_indx = q_strLsLs.Count - 1; cO_indx >= 0; cO_indx--)
        {
            ObjectId co_poly = qacMisc.GetObjectIdByHandle(q_strLsLs[cO_indx][0]);
            if (co_poly == ObjectId.Null || co_poly.IsErased)
            {
                q_strLsLs.RemoveAt(cO_indx);
            }
        }

        // BreakLinesList gets one polygon per remaining row in the same order, and the volume loop
        // pairs the two lists by index.
        List<List<string>> returnStrLsLs = new List<List<string>>();
        List<Point2dCollection> BreakLinesList = new List<Point2dCollection>();

        double cfvH = 0;
        double df_Segment = qGL_step;
        double df_SegmentRad = qGL_stepAng;
        double len_rounding_float = qGL_presDouble;
        Document currDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database currDD = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        string strBase = "";
        string strComp = "";
        string roughGradeTemplateName = "";
        string currentExistingCutFill = "";
        bool usePolygonBoundary = false;
        ObjectId styleId = ObjectId.Null;
        bool createTemporary = true;
        // The dialog is disposed in the finally block on every path out of the try, including the
        // early returns.
        frmSelectSurfaceToCompare multiSlct = new frmSelectSurfaceToCompare();
        try
        {
            // Cancelling the dialog returns an empty list before any surface is touched. If the
            // dialog throws, the message is shown and an empty list is returned as well.
            DialogResult mr = multiSlct.ShowDialog();
            if (mr == DialogResult.OK)
            {
                strBase = multiSlct.cmbB_BaseSurf.Items[multiSlct.cmbB_BaseSurf.SelectedIndex].ToString();
                strComp = multiSlct.cmbB_ComparisonSurf.Items[multiSlct.cmbB_ComparisonSurf.SelectedIndex].ToString();
                styleId = qacsSurfTools.GetStyleByName(multiSlct.cmbSurfaceStyle.Items[multiSlct.cmbSurfaceStyle.SelectedIndex].ToString());
                roughGradeTemplateName = multiSlct.txtBNameCutFill.Text;
                // Checked means new surfaces are built from the base and comparison surfaces;
                // otherwise an existing volume surface picked in the dialog is reused and only the
                // polygons are computed.
                createTemporary = multiSlct.rdbCreateCutFillSurface.Checked;
                usePolygonBoundary = multiSlct.boundaryCheck.Checked;
                if(!createTemporary)
                    currentExistingCutFill = multiSlct.cmbSelectExistingCutFill.Items[multiSlct.cmbSelectExistingCutFill.SelectedIndex].ToString();
            }
            else
                return returnStrLsLs;


        }
        catch (System.Exception ex)
        {
            MessageBox.Show(ex.Message);
            return returnStrLsLs;
        }
        finally
        {
            multiSlct.Dispose();
        }
        

        if (createTemporary)
        {
            
            ObjectId closedPolyObjId = ObjectId.Null;

            // The prompt filters by the Polyline class only.
            if (usePolygonBoundary)
            {
                PromptEntityOptions plPOpt = new PromptEntityOptions("Select closed 2d Polyline, for boundary:");
                plPOpt.SetRejectMessage("Entity must be closed 2d Polyline.");
                plPOpt.AddAllowedClass(typeof(Polyline), false);
                PromptEntityResult plPRes = ed.GetEntity(plPOpt);

                if (plPRes.Status == PromptStatus.OK)
                {
                    closedPolyObjId = plPRes.ObjectId;
                }

            }
            // Surfaces left from an earlier run are deleted by name before being rebuilt,
            // including any surface already carrying the new cut/fill name.
            qacsSurfTools.DeleteTinSurfByName("SUB-STRIP");
            qacsSurfTools.DeleteTinSurfByName("SUB-PREGRADE");
            qacsSurfTools.DeleteTinSurfByName("DD-STRIP");
            qacsSurfTools.DeleteTinSurfByName("DD-PREGRADE");
            qacsSurfTools.DeleteTinSurfByName("STRIP");
            qacsSurfTools.DeleteTinSurfByName("PREGRADE");
            qacsSurfTools.DeleteTinSurfByName(roughGradeTemplateName);

            // The comparison surface later feeds DD-PREGRADE and the base surface feeds DD-STRIP.
            ObjectId compObjId = qacsSurfTools.GetObIdByNameTinSurf(strComp);
            ObjectId baseObjId = qacsSurfTools.GetObIdByNameTinSurf(strBase);

            // The progress form is shared through frmSubsiteManager.FrmWorking and is closed on
            // every exit after this point, including the error returns.
            frmSubsiteManager.FrmWorking = new frmWorking();
            frmSubsiteManager.FrmWorking.Show();
            frmSubsiteManager.FrmWorking.lblWorikng.Text = "Creating Boundaries";
            frmSubsiteManager.FrmWorking.progBarWorking.Maximum = 50;
            frmSubsiteManager.FrmWorking.progBarWorking.Minimum = 1;
            frmSubsiteManager.FrmWorking.progBarWorking.Value = 1;
            frmSubsiteManager.FrmWorking.progBarWorking.Step = 10;
            frmSubsiteManager.FrmWorking.Refresh();
 
            Point3dCollection p3dcPoly = new Point3dCollection();
            double sitePlDeltaZ = 0;


            // Reads the Y extents of both surfaces; this transaction only reads, and it is
            // disposed without a commit.
            using (Transaction tr = currDD.TransactionManager.StartTransaction())
            {
                Entity compSurface = tr.GetObject(compObjId, OpenMode.ForRead) as Entity;
                Entity baseSurface = tr.GetObject(baseObjId, OpenMode.ForRead) as Entity;

                Extents3d extCompSurface = compSurface.Bounds.Value;
                Extents3d extBaseSurface = baseSurface.Bounds.Value;

                double hiExtent = 0, lowExtent = 0;
                bool bMoveUp = true;

                lowExtent = (extCompSurface.MinPoint.Y > extBaseSurface.MinPoint.Y) ? extBaseSurface.MinPoint.Y : extCompSurface.MinPoint.Y;
                hiExtent = (extCompSurface.MaxPoint.Y > extBaseSurface.MaxPoint.Y) ? extCompSurface.MaxPoint.Y : extBaseSurface.MaxPoint.Y;
                sitePlDeltaZ = hiExtent - lowExtent;
            
            }



            frmSubsiteManager.FrmWorking.lblWorikng.Text = "Creating SUB-STRIP and SUB-PREGRADE";
            frmSubsiteManager.FrmWorking.progBarWorking.PerformStep();
            frmSubsiteManager.FrmWorking.Refresh();

            using (DocumentLock l = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr = currDD.TransactionManager.StartTransaction())
                {
                    CivilDocument doc1 = CivilApplication.ActiveDocument;

                    // Both SUB surfaces use the style chosen in the dialog and start empty; the
                    // loop below gives each one flat breaklines per polyline.
                    ObjectId substripTinObjId = TinSurface.Create("SUB-STRIP", styleId);
                    ObjectId subpregradeTinObjId = TinSurface.Create("SUB-PREGRADE", styleId);

                    TinSurface substripTinSurface = substripTinObjId.GetObject(OpenMode.ForWrite) as TinSurface;
                    TinSurface subpregradeTinSurface = subpregradeTinObjId.GetObject(OpenMode.ForWrite) as TinSurface;

                    foreach (List<string> trp_safe in q_strLsLs)
                    {
                        ObjectId id_safestrProfileHandle = qacMisc.GetObjectIdByHandle(trp_safe[0]);
                        // Absolute values are taken, so a negative relative elevation in the grid
                        // gives the same breakline height as a positive one.
                        double dbl_elevRelTopMaterial = Math.Abs(Convert.ToDouble(trp_safe[7]));
                        double dbl_elevRelBottomMaterial = Math.Abs(Convert.ToDouble(trp_safe[8]));

                        bool hasError = false;

                        Entity pline_safestrSearch = tr.GetObject(id_safestrProfileHandle, OpenMode.ForWrite) as Entity;

                        if (pline_safestrSearch != null)
                        {
                            Polyline pline_mat = (Polyline)pline_safestrSearch;
                            try
                            {
                                // Offsetting both ways by offset gives two parallel curves; when a
                                // call yields several curves, the loops below keep only the last
                                // one.
                                DBObjectCollection upper = pline_mat.GetOffsetCurves(offset);
                                DBObjectCollection lower = pline_mat.GetOffsetCurves(-offset);

                                Polyline ply1 = new Polyline();

                                Polyline ply2 = new Polyline();
                                foreach (Entity ent in upper)
                                {
                                    ply2 = (Polyline)ent; ;
                                }
                                ply2.ColorIndex = 5; //Blue for the Fill

                                foreach (Entity ent in lower)
                                {
                                    ply1 = (Polyline)ent;
                                }
                                ply1.ColorIndex = 3; //Green for the Cut

                                Polyline fooPoly = new Polyline();

                                // The shorter of the two offsets becomes the polygon for this row.
                                if (ply2.Length > ply1.Length)
                                    fooPoly = ply1;
                                else
                                    fooPoly = ply2; //Order doesn't matter. We only want an area

                                Point3d plineLow = fooPoly.GeometricExtents.MinPoint;
                                Point3d plineHi = fooPoly.GeometricExtents.MaxPoint;
                                // cfvH is the height in Y of the polygon's extents. It is passed
                                // as the distance argument of the breaklines here and of the
                                // boundaries below, so the boundary uses the last row's value.
                                cfvH = Math.Abs(plineLow.Y - plineHi.Y);
                                Point2dCollection p2dcPoly = PolyToPoints(fooPoly);
                                // Stored before the breaklines are added, so a row whose breakline
                                // call fails still has its polygon recorded, though the method
                                // returns at once in that case.
                                BreakLinesList.Add(p2dcPoly);


                                // The same polygon is added to SUB-STRIP at the top elevation and
                                // to SUB-PREGRADE at the bottom elevation; the last three
                                // arguments are fixed at 5, 1.0 and 4 degrees converted to
                                // radians.
                                substripTinSurface.BreaklinesDefinition.AddStandardBreaklines(twodeetothreedee(p2dcPoly, dbl_elevRelTopMaterial), cfvH, 5, 1.0, 4 * Math.PI / 180);
                                subpregradeTinSurface.BreaklinesDefinition.AddStandardBreaklines(twodeetothreedee(p2dcPoly, dbl_elevRelBottomMaterial), cfvH, 5, 1.0, 4 * Math.PI / 180);

                                substripTinSurface.CreateSnapshot();
                                subpregradeTinSurface.CreateSnapshot();

                            }
                            catch
                            {
                                // A failure in the offset or breakline step stops the whole
                                // report: the view zooms to the polyline, which is highlighted and
                                // drawn in colour 10.
                                MessageBox.Show("Error creating polyline offsets.");
                                ObjectIdCollection obj = new ObjectIdCollection();
                                obj.Add(pline_mat.ObjectId);
                                qacVisual.GetZoomToObjColl(ref obj);

                                pline_mat.Highlight();
                                pline_mat.ColorIndex = 10; // on error
                                // Committing keeps the colour change, together with the SUB
                                // surfaces and breaklines added before the failure.
                                tr.Commit();
                                frmSubsiteManager.FrmWorking.Close();
                                frmSubsiteManager.FrmWorking.Dispose();

                                return new List<List<string>>();
                            }
                        }
                    }

                    // Runs after all breaklines are in, so the clip applies to both SUB surfaces
                    // as a whole.
                    if (usePolygonBoundary && closedPolyObjId != ObjectId.Null) //Convert the polygon to a boundary
                    {
                        Polyline polyline_mat = tr.GetObject(closedPolyObjId, OpenMode.ForRead) as Polyline;
                        Point2dCollection p2dcPoly = PolyToPoints(polyline_mat);

                        // The selected polygon clips both SUB surfaces as a data-clip boundary. If
                        // the boundary pick was cancelled, closedPolyObjId stays Null and no
                        // boundary is added.
                        subpregradeTinSurface.BoundariesDefinition.AddBoundaries(twodeetothreedee(p2dcPoly, 0), cfvH, SurfaceBoundaryType.DataClip, false);
                        substripTinSurface.BoundariesDefinition.AddBoundaries(twodeetothreedee(p2dcPoly, 0), cfvH, SurfaceBoundaryType.DataClip, false);
                    }

                    // Committing here makes SUB-STRIP and SUB-PREGRADE findable by name in the
                    // next transaction.
                    tr.Commit();
                }
            }

            frmSubsiteManager.FrmWorking.lblWorikng.Text = "Creating DD-STRIP and DD-PREGRADE";
            frmSubsiteManager.FrmWorking.progBarWorking.PerformStep();
            frmSubsiteManager.FrmWorking.Refresh();

            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction vol_trans = currDD.TransactionManager.StartTransaction())
                {
                    // Looked up by name again because the transaction that created them is closed.
                    ObjectId substrip_objId = qacsSurfTools.GetObIdByNameTinSurf("SUB-STRIP");
                    ObjectId subpregrade_objId = qacsSurfTools.GetObIdByNameTinSurf("SUB-PREGRADE");
                    //Compute volume for ROUGH-GRADE QUANTITIES

                    ObjectId ddstrip_objId = qacsSurfTools.CreateVolumeTinSurf("DD-STRIP", substrip_objId, baseObjId, styleId);
                    // DD-STRIP pairs SUB-STRIP with the base surface and DD-PREGRADE pairs
                    // SUB-PREGRADE with the comparison surface.
                    ObjectId ddpregrade_objId = qacsSurfTools.CreateVolumeTinSurf("DD-PREGRADE", subpregrade_objId, compObjId, styleId);

                    vol_trans.Commit();
                }
            }

            frmSubsiteManager.FrmWorking.lblWorikng.Text = "Creating STRIP and PREGRADE";
            frmSubsiteManager.FrmWorking.progBarWorking.PerformStep();
            frmSubsiteManager.FrmWorking.Refresh();

            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction cut_trans = currDD.TransactionManager.StartTransaction())
                {
                    ObjectId ddstrip_objId = qacsSurfTools.GetObIdByNameTinSurf("DD-STRIP");
                    ObjectId ddpregrade_objId = qacsSurfTools.GetObIdByNameTinSurf("DD-PREGRADE");

                    // Creating and getting the Tin Surfaces for Stripped and Pregraded
                    // surface elevation grids

                    CivilDocument strip_cdoc = CivilApplication.ActiveDocument;
                    ObjectId styleIdNone = styleId;

                    // STRIP and PREGRADE are plain TIN surfaces filled by pasting the DD volume
                    // surfaces into them, so the final comparison works between two TIN surfaces.
                    ObjectId surfStripId = TinSurface.Create("STRIP", styleIdNone);
                    ObjectId surfPregradeId = TinSurface.Create("PREGRADE", styleIdNone);

                    TinSurface surfStrip = surfStripId.GetObject(OpenMode.ForWrite) as TinSurface;
                    TinSurface surfTrimmedPregrade = surfPregradeId.GetObject(OpenMode.ForWrite) as TinSurface;

                    //Performing the cut and fill implies making a copy of the SUB-STRIP and SUB-PREGRADE from the user
                    //First pasting it to the grid of the respective elevation sources to end up with 'STRIP'
                    surfStrip.PasteSurface(ddstrip_objId);
                    surfStrip.CreateSnapshot();
                    //Similarly 'STRIP' with its 'PREGRADE' counter-part
                    surfTrimmedPregrade.PasteSurface(ddpregrade_objId);
                    surfTrimmedPregrade.CreateSnapshot();

                    cut_trans.Commit();
                }
            }

            frmSubsiteManager.FrmWorking.lblWorikng.Text = "Creating CUTFILL";
            frmSubsiteManager.FrmWorking.progBarWorking.PerformStep();
            frmSubsiteManager.FrmWorking.Refresh();

            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction cut_trans = currDD.TransactionManager.StartTransaction())
                {
                    ObjectId stripObjId = qacsSurfTools.GetObIdByNameTinSurf("STRIP");
                    ObjectId pregradeObjId = qacsSurfTools.GetObIdByNameTinSurf("PREGRADE");

                    // The named cut/fill surface compares STRIP with PREGRADE, and the bounded
                    // volumes below are read from it.
                    ObjectId holdOverCutFill = qacsSurfTools.CreateVolumeTinSurf(roughGradeTemplateName, stripObjId, pregradeObjId, styleId);

                    cut_trans.Commit();
                }
            }

            
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr1 = currDD.TransactionManager.StartTransaction())
                {
                    ObjectId objIdNewCutFill = qacsSurfTools.GetObIdByNameTinSurf(roughGradeTemplateName);
                    Entity newCutFillGrid = tr1.GetObject(objIdNewCutFill, OpenMode.ForRead) as Entity;

                    TinVolumeSurface tinVolumeSurface = (TinVolumeSurface)newCutFillGrid;


                    //Generate snapshot of the pointcloud, otherwise tin volume surfaces are nulled out
                    tinVolumeSurface.CreateSnapshot();
                    tr1.Commit();
                }
            }

            frmSubsiteManager.FrmWorking.lblWorikng.Text = "Data Analysis";
            frmSubsiteManager.FrmWorking.progBarWorking.PerformStep();
            frmSubsiteManager.FrmWorking.Refresh();

        }
        else  
        {
            // Reusing an existing surface skips every surface step and the progress form; only the
            // polygons for the volume loop are built here.
            roughGradeTemplateName = currentExistingCutFill;
            using (Transaction tr = currDD.TransactionManager.StartTransaction())
            {
                foreach (List<string> trp_safe in q_strLsLs)
                {
                    ObjectId id_safestrProfileHandle = qacMisc.GetObjectIdByHandle(trp_safe[0]);
                    bool hasError = false;

                    // Opened ForRead here, unlike the ForWrite open in the other branch.
                    Entity pline_safestrSearch = tr.GetObject(id_safestrProfileHandle, OpenMode.ForRead) as Entity;
                    
                    if (pline_safestrSearch != null)
                    {
                        Polyline pline_mat = (Polyline)pline_safestrSearch;

                        try
                        {
                            DBObjectCollection upper = pline_mat.GetOffsetCurves(offset);
                            DBObjectCollection lower = pline_mat.GetOffsetCurves(-offset);


                            Polyline ply1 = new Polyline();

                            Polyline ply2 = new Polyline();
                            foreach (Entity ent in upper)
                            {
                                ply2 = (Polyline)ent; ;
                            }
                            ply2.ColorIndex = 5; //Blue for the Fill

                            foreach (Entity ent in lower)
                            {
                                ply1 = (Polyline)ent;
                            }
                            ply1.ColorIndex = 3; //Green for the Cut

                            Polyline fooPoly = new Polyline();

                            if (ply2.Length > ply1.Length)
                                fooPoly = ply1;
                            else
                                fooPoly = ply2; //Order doesn't matter. We only want an area

                            Point3d plineLow = ply2.GeometricExtents.MinPoint;
                            Point3d plineHi = ply2.GeometricExtents.MaxPoint;
                            cfvH = Math.Abs(plineLow.Y - plineHi.Y);
                            Point2dCollection p2dcPoly = PolyToPoints(fooPoly); 
                            BreakLinesList.Add(p2dcPoly);

                        }
                        catch
                        {
                            MessageBox.Show("Error creating polyline offsets.");
                            ObjectIdCollection obj = new ObjectIdCollection();
                            obj.Add(pline_mat.ObjectId);
                            qacVisual.GetZoomToObjColl(ref obj);

                            pline_mat.Highlight();
                            // Needed because the polyline is open ForRead in this branch and its
                            // colour is about to change.
                            pline_mat.UpgradeOpen();
                            pline_mat.ColorIndex = 10; // on error
                            // Committing keeps the error colour before the empty list is returned.
                            tr.Commit();

                            return new List<List<string>>();
                        }



                    }
                }
            }

        }

        List<List<string>> returnlist = new List<List<string>>();
        // Both lists are indexed by i, so q_strLsLs and BreakLinesList must hold the same number
        // of rows in the same order.
        for (int i = 0; i < q_strLsLs.Count; i++)
        {
            // lsMat is the row itself, so values appended below also appear in q_strLsLs, which is
            // the list returned.
            List<string> lsMat = q_strLsLs[i];
            Point2dCollection p2dcPoly = BreakLinesList[i];

            // Each row opens the cut/fill surface in its own lock and transaction.
            ObjectId objIdNewCutFill = qacsSurfTools.GetObIdByNameTinSurf(roughGradeTemplateName);
            using (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction tr1 = currDD.TransactionManager.StartTransaction())
                {
                    Surface surface = tr1.GetObject(objIdNewCutFill, OpenMode.ForRead) as Surface;
                    TinVolumeSurface tinVolumeSurface = (TinVolumeSurface)surface;
                
                    // A copy of the row is added before the volume query; on success that copy is
                    // removed and replaced by the extended row, and on failure the catch removes
                    // it.
                    returnlist.Add(new List<string>(lsMat));                  

                    try
                    {
                        // closeoffset repeats the first point at the end when needed, and the flat
                        // polygon bounds the volume query on the cut/fill surface.
                        SurfaceVolumeInfo volInfo = tinVolumeSurface.GetBoundedVolumes(twodeetothreedee(closeoffset(p2dcPoly), 0));
                        returnlist.RemoveAt(returnlist.Count - 1);
                        int b_dummy;
                        // The divisor is 1 when Measurement is 1 and 27 in every other case,
                        // including an unparsable value; for example a cut of 2700 in an imperial
                        // drawing is written as 100.
                        int units = 27;
                        //check 'Measurement' Environment Variable
                        if (int.TryParse(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("Measurement").ToString(), out b_dummy))
                        {
                            units = (b_dummy == 1) ? 1 : 27;
                        }
                        // The first appended value is column 2 times column 7 over the same
                        // divisor; for example 40 and 0.5 in a metric drawing give 20.
                        lsMat.Add((Convert.ToDouble(lsMat[2]) *
                                Convert.ToDouble(lsMat[7]) / units).ToString());
                        // Cut, fill and net follow in that order, so a successful row grows by
                        // four columns in all.
                        lsMat.Add((volInfo.Cut / units).ToString());
                        lsMat.Add((volInfo.Fill / units).ToString());
                        lsMat.Add((volInfo.Net / units).ToString());

                        returnlist.Add(new List<string>(lsMat));
                    }
                    catch (System.Exception)
                    {
                        // Before the user chooses, the failing row's polyline is highlighted,
                        // zoomed to and drawn in colour 1 with width 2.
                        ObjectId thisObjId = qacMisc.GetObjectIdByHandle(lsMat[0]);
                        qacVisual.qF_HighlightObject(thisObjId);
                        ObjectIdCollection gr = new ObjectIdCollection(new ObjectId[1] { thisObjId });
                        qacVisual.GetZoomToObjColl(ref gr);
                       
                        //handle is bad
                        qacMisc.SetPlineWidthAndColor(thisObjId, Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 1), 2.0);
                        DialogResult dr = MessageBox.Show("Corrupted pline has been detected. \n Do you want to continue?", "Alert", MessageBoxButtons.YesNo);

                        if (dr == DialogResult.Yes)
                        {
                            // Yes removes the copy and adds the row back with its columns reset to
                            // zero or "<Not Assigned>" and four zero volumes, so the row keeps its
                            // place and width.
                            returnlist.RemoveAt(returnlist.Count - 1);
                            //Use defaults
                            lsMat[2] = "0";
                            lsMat[4] = "<Not Assigned>"; // Material 
                            lsMat[5] = "0";
                            lsMat[6] = "0";
                            lsMat[7] = "0"; //Relative Elevation
                            lsMat[8] = "0"; //Relative Bottom
                            lsMat.Add("0");
                            lsMat.Add("0");
                            lsMat.Add("0");
                            lsMat.Add("0");

                            returnlist.Add(new List<string>(lsMat));
                        }
                        else if (dr == DialogResult.No)
                        {
                            //delete the generated surfaces
                            qacsSurfTools.DeleteTinSurfByName("SUB-STRIP");
                            // No deletes every surface name the run uses, including
                            // roughGradeTemplateName, which in reuse mode is the existing surface
                            // picked in the dialog, and returns an empty list.
                            qacsSurfTools.DeleteTinSurfByName("SUB-PREGRADE");
                            qacsSurfTools.DeleteTinSurfByName("DD-STRIP");
                            qacsSurfTools.DeleteTinSurfByName("DD-PREGRADE");
                            qacsSurfTools.DeleteTinSurfByName("STRIP");
                            qacsSurfTools.DeleteTinSurfByName("PREGRADE");
                            qacsSurfTools.DeleteTinSurfByName(roughGradeTemplateName);

                            tr1.Commit();

                            // The progress form exists only when surfaces were built, so it is
                            // closed only in that case here.
                            if (createTemporary)
                            {
                                frmSubsiteManager.FrmWorking.Close();
                                frmSubsiteManager.FrmWorking.Dispose();
                            }
                            return new List<List<string>>();
                        }
                    }
                    tr1.Commit();
                }
            }
        }

        frmSubsiteManager.FrmWorking.Close();
        frmSubsiteManager.FrmWorking.Dispose();
        return q_strLsLs;
    }

    /// <summary>
    /// Appends the first point when it differs from the last, and edits and returns the same
    /// collection it was given; it needs at least one point.
    /// </summary>
    public static Point2dCollection closeoffset(Point2dCollection p2dcol)
    {
        int mxind = p2dcol.Count - 1;
        if (p2dcol[0] != p2dcol[mxind])
            p2dcol.Add(p2dcol[0]);

        return p2dcol;
    }

    /// <summary>
    /// Copies each 2D point to a 3D point at one fixed elevation, giving the flat outlines used for
    /// breaklines, boundaries and volume queries.
    /// </summary>
    public static Point3dCollection twodeetothreedee(Point2dCollection p2dcol, double elevation)
    {
        Point3dCollection p3dcCollection = new Point3dCollection();
        Point2dCollectionEnumerator p2dCollEnum = p2dcol.GetEnumerator();

        while (p2dCollEnum.MoveNext())
        {
            Point2d pp2d = p2dCollEnum.Current;
            Point3d pp3d = new Point3d(pp2d.X, pp2d.Y, elevation);
            p3dcCollection.Add(pp3d);
        }

        return p3dcCollection;
    }

    /// <summary>
    /// Will close the point collection too. Thus the soil
    /// will follow the polyline exactly    
    /// </summary>
    /// <param name="pl"></param> Polyline obtained from safestlist after offseting
    /// <returns></returns>
    public static Point2dCollection PolyToPoints(Polyline pl)
    {
        // A straight segment adds its start vertex; an arc segment adds ten points starting at the
        // arc start. The end of each segment comes from the next vertex.
        Point2dCollection p2dc = new Point2dCollection();

        for (int i = 0; i < pl.NumberOfVertices; i++)
        {
            // A zero bulge marks a straight segment from vertex i to the next.
            double vertexValue = pl.GetBulgeAt(i);
            if (vertexValue == 0)
                p2dc.Add(pl.GetPoint2dAt(i));
            else
            {
                /*
                 When taking an arc into account, generate 10 segments of polylines.
                 This will help us fit the polygons, and top and bottom linestrings when using standard
                 breaklines
                 */

                Point2d start = pl.GetArcSegment2dAt(i).StartPoint;
                Point2d center = pl.GetArcSegment2dAt(i).Center;
                Point2d end = pl.GetArcSegment2dAt(i).EndPoint;
                double startAngle = pl.GetArcSegment2dAt(i).StartAngle;
                double endAngle = pl.GetArcSegment2dAt(i).EndAngle;
                double radius = pl.GetArcSegment2dAt(i).Radius;
                bool clockwise = pl.GetArcSegment2dAt(i).IsClockWise;
                double arcAngle = Math.Abs(startAngle - endAngle);
                // Example: an arc from 0 to 90 degrees gives a step of 9 degrees and points at 0,
                // 9, ..., 81 degrees; the 90 degree point comes from the next vertex.
                double segment = arcAngle / 10;

                // Clockwise arcs step down from the start angle and counter-clockwise arcs step
                // up, so the points run from the arc start toward its end.
                if (clockwise)
                {
                    double step = center.GetVectorTo(start).Angle;
                    for (int j = 0; j < 10; j++)
                    {
                        double r = step - segment * j;
                        Point2d foo = new Point2d(center.X + radius * Math.Cos(r), center.Y + radius * Math.Sin(r));
                        p2dc.Add(new Point2d(center.X + radius * Math.Cos(r), center.Y + radius * Math.Sin(r)));
                    }

                }
                else
                {
                    double step = center.GetVectorTo(start).Angle;
                    for (int j = 0; j < 10; j++)
                    {
                        double r = step + segment * j;
                        Point2d foo = new Point2d(center.X + radius * Math.Cos(r), center.Y + radius * Math.Sin(r));
                        p2dc.Add(new Point2d(center.X + radius * Math.Cos(r), center.Y + radius * Math.Sin(r)));
                    }
                }


            }



        }

        // A closed polyline repeats its first point so the outline closes; an open polyline ends
        // at its last vertex.
        if (pl.Closed)
            p2dc.Add(p2dc[0]);
        return p2dc;
    }

    /// <summary>
    /// When the drawing lacks blockName, builds it as a two-column table: a header row holding the
    /// SUBSITENAME attribute, then one row per entry of lsTextAttri with fixed text from element 0
    /// and an attribute tagged by element 1. It then inserts the block, fills attributes from
    /// element 2 and writes xdata linking the label to the sub-site handle and to itself.
    /// </summary>
    public static ObjectId insertVolumeLabel(string blockName,
                                                Point3d insertPt,
                                                string subSiteName,
                                                string handle,
                                                string layerName,
                                                List<List<string>> lsTextAttri
                                                )
    {
        //Create the Volume Label
        double textHeight = 4;
        // Layout in drawing units: header height 4, row height 2, table width 22, divider at x 10.
        // scaleFactor sets the text to half the row height and also sets the side margin. With
        // three rows the row lines fall at y -6, -8 and -10, and the verticals end at -10.
        double spaceY = 2;
        double textWidth = 22;
        double colX = 10;
        double scaleFactor = 0.5;
        ObjectId layerId = qacLayer.CheckLayer(layerName);
        // The text style is requested on every call, before the block definition is checked.
        qacText.CreateTextStyle("dd4ServiceStyle1", "romans.shx", 1, 0, .8);

        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database db = doc.Database; // Need this for the block table

        //Laying out the block
        Database thisBlockDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        using (DocumentLock l = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.LockDocument())
        {
            using (Transaction tr = thisBlockDb.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead) as BlockTable; // Also need this for the block table

                // An existing definition is reused as it is, so a later call with a different row
                // list still gets the old layout.
                if (!bt.Has(blockName))
                {
                    BlockTableRecord thisBlock = new BlockTableRecord();
                    thisBlock.Name = blockName;

                    // The block table is opened ForRead and upgraded only when a definition is
                    // added.
                    bt.UpgradeOpen();
                    ObjectId thisBlockId = bt.Add(thisBlock);
                    tr.AddNewlyCreatedDBObject(thisBlock, true);

                    //Insert the attributes to custom the file.

                    //First insert the border

                    Point3d p3dOrigin = new Point3d(0, 0, 0);
                    Line ln = new Line(new Point3d(0, 0, 0), new Point3d(textWidth, 0, 0));
                    ln.LayerId = layerId;
                    thisBlock.AppendEntity(ln);
                    tr.AddNewlyCreatedDBObject(ln, true);

                    ln = new Line(new Point3d(0, -textHeight, 0), new Point3d(textWidth, -textHeight, 0));
                    ln.LayerId = layerId;
                    thisBlock.AppendEntity(ln);
                    tr.AddNewlyCreatedDBObject(ln, true);

                    //First insert the head
                    DBText txt1 = new DBText();
                    AttributeDefinition txt2 = new AttributeDefinition();

                    txt2.SetDatabaseDefaults();

                    txt2.HorizontalMode = TextHorizontalMode.TextCenter;
                    txt2.VerticalMode = TextVerticalMode.TextVertMid;
                    // The alignment point places the text because the horizontal and vertical
                    // modes are not left and baseline.
                    txt2.AlignmentPoint = new Point3d(textWidth / 2, -textHeight / 2, 0);
                    txt2.Height = textHeight * scaleFactor;
                    txt2.LayerId = layerId;
                    txt2.TextStyleId = qacText.GetTextStyleIDbyName("dd4ServiceStyle1");
                    txt2.Tag = "SUBSITENAME";
                    txt2.Prompt = "Sub Site Name";

                    thisBlock.AppendEntity(txt2);
                    tr.AddNewlyCreatedDBObject(txt2, true);

                    //Stage 2 Volume Info
                    //Cut
                    // Material 1 to material n
                    // Fill
                    // Net

                    List<double> textPlacement = new List<double>();
                    double lastHeightOffset = 0;
                    // Row i runs from y -4-2(i-1) down to -4-2i; the line drawn is its lower edge
                    // and the text sits at mid-height.
                    for (int i = 1; i <= lsTextAttri.Count; i++)
                    {
                        //First row get adding the horizontal lines
                        lastHeightOffset = (-textHeight - (i) * spaceY);
                        ln = new Line(new Point3d(0, -textHeight - (i) * spaceY, 0), new Point3d(textWidth, -textHeight - (i) * spaceY, 0));
                        ln.LayerId = layerId;
                        thisBlock.AppendEntity(ln);
                        tr.AddNewlyCreatedDBObject(ln, true);

                        txt1 = new DBText();
                        txt1.SetDatabaseDefaults();
                        txt1.HorizontalMode = TextHorizontalMode.TextLeft;
                        txt1.VerticalMode = TextVerticalMode.TextVertMid;
                        // Row labels are plain text, left-aligned half a unit from the left edge;
                        // their values are right-aligned attributes half a unit from the right
                        // edge.
                        txt1.AlignmentPoint = new Point3d(scaleFactor, -textHeight - (i) * spaceY + spaceY / 2, 0);
                        textPlacement.Add(-textHeight - (i) * spaceY + spaceY / 2);
                        txt1.Height = spaceY * scaleFactor;
                        txt1.LayerId = layerId;
                        txt1.TextStyleId = qacText.GetTextStyleIDbyName("dd4ServiceStyle1");
                        txt1.TextString = lsTextAttri[i - 1][0];
                        thisBlock.AppendEntity(txt1);
                        tr.AddNewlyCreatedDBObject(txt1, true);

                        txt2 = new AttributeDefinition();
                        txt2.SetDatabaseDefaults();
                        txt2.HorizontalMode = TextHorizontalMode.TextRight;
                        txt2.VerticalMode = TextVerticalMode.TextVertMid;
                        // Element 1 becomes the attribute tag and has to match the dictionary key
                        // used when values are set after insertion.
                        txt2.Tag = lsTextAttri[i - 1][1];
                        txt2.Prompt = lsTextAttri[i - 1][0];
                        txt2.AlignmentPoint = new Point3d(textWidth - scaleFactor, -textHeight - (i) * spaceY + spaceY / 2, 0);
                        txt2.Height = spaceY * scaleFactor;
                        txt2.LayerId = layerId;
                        txt2.TextStyleId = qacText.GetTextStyleIDbyName("dd4ServiceStyle1");
                        // Definition values start empty; actual values are set on the inserted
                        // reference.
                        txt2.TextString = "";
                        thisBlock.AppendEntity(txt2);
                        tr.AddNewlyCreatedDBObject(txt2, true);
                    }

                    // With an empty lsTextAttri, lastHeightOffset stays 0 and these vertical lines
                    // have zero length.
                    ln = new Line(new Point3d(0, 0, 0), new Point3d(0, lastHeightOffset, 0));
                    ln.LayerId = layerId;
                    thisBlock.AppendEntity(ln);
                    tr.AddNewlyCreatedDBObject(ln, true);

                    ln = new Line(new Point3d(textWidth, 0, 0), new Point3d(textWidth, lastHeightOffset, 0));
                    ln.LayerId = layerId;
                    thisBlock.AppendEntity(ln);
                    tr.AddNewlyCreatedDBObject(ln, true);

                    ln = new Line(new Point3d(colX, -textHeight, 0), new Point3d(colX, lastHeightOffset, 0));
                    ln.LayerId = layerId;
                    thisBlock.AppendEntity(ln);
                    tr.AddNewlyCreatedDBObject(ln, true);

                }

                tr.Commit();
            }
        }


        // Inserted at unit scale with no rotation, on layerName.
        ObjectId blockRef = qacMisc.InsertBlock(blockName, "", insertPt, new qPoint(1.0, 1.0, 1.0), 0, layerName, new qPoint(0, 0, 1));

        //create a new list with Subsite Name and Handle
        lsTextAttri.Insert(0, new List<string> { "Sub Site Name", "SUBSITENAME", subSiteName });

        // The header entry was just inserted into the caller's lsTextAttri, so that list gains a
        // first row on every call.
        if (blockRef != ObjectId.Null)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (List<string> ls in lsTextAttri)
            {
                // Dictionary.Add throws on a repeated key, so each row needs a distinct element 1,
                // and none may be SUBSITENAME.
                dict.Add(ls[1], ls[2]);
            }
            qacMisc.SetBlockAtts(blockRef, dict);

        }
     


        // Same shape as the buffers CleanUpLabel and GetLabelByPlineHandle read: element 1 is the
        // sub-site handle and element 2 the label's own handle.
        ResultBuffer volLbl = new ResultBuffer(new TypedValue(1001, "SDCVL3D_SubSiteManager_VolumeLabel"));
        volLbl.Add(new TypedValue(1000, handle)); //handle of subsite to provide simplistic link
        volLbl.Add(new TypedValue(1000, blockRef.Handle.ToString())); //handle to generated volume label

        // Written after insertion because the label's own handle only exists once the reference is
        // in the drawing.
        qacXData.SetXData(blockRef, ref volLbl, true); //Can also be appened to label entity, but rather make data accesable between commands

        return blockRef;
    }
}
