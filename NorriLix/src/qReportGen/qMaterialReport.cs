/*
 * Turns tabular site data, held as lists of string rows, into lists of styled exclRow objects for
 * spreadsheet output, and writes one such report to a file. MaterialReportDataToTable fills three
 * row lists with material volumes and areas: for the whole site, per group and per subsite, using
 * MatList to compute quantities and read material layers. CutFillNetExcelReport picks the output
 * path and registers cell styles through formatXMLExcel. It then has CutFillNetExcelReportWork
 * build a summary sheet and a subsite sheet with subtotals and a grand total, trims the summary
 * rows, writes both worksheets and saves. Input rows are grouped by the string at index 3, and
 * subsites are named by the string at index 1.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using OfficeOpenXml;
using System.Linq;
using System.Windows.Forms;
using qMatrlWorks; // This is the namespace where the 'materials' are stored.

namespace qReportGen
{
    using qExcl;
    using qExcl.qEnums;

    /// <summary>
    /// Holds only static methods that append rows to lists passed in by reference, so no state is
    /// kept between calls.
    /// </summary>
    public class qMaterialReport
    {
        /// <summary>
        /// Appends three report sections: whole-site totals to excelTotal, per-group volumes
        /// followed by per-group areas to excelPhases, and a per-subsite layer breakdown to
        /// excelSubSiteSummary. Every input row needs at least five entries, since indexes 1 to 4
        /// are read. Per-group quantities are computed on filtered copies of the list.
        /// </summary>
        public static void MaterialReportDataToTable(
            ref MatList matLs,
            ref List<List<String>> q_strLsLs,
            ref List<exclRow> excelTotal,
            ref List<exclRow> excelPhases,
            ref List<exclRow> excelSubSiteSummary)
        {
            // Only excelTotal is cleared; excelPhases and excelSubSiteSummary are appended to, so
            // any rows already in them stay ahead of the new sections.
            excelTotal.Clear();

            Dictionary<String, double> matVolumes;
            Dictionary<String, double> matAreas;
            // Site-wide quantities over every input row, keyed by material name; the first two
            // tables list these keys in the dictionaries' own enumeration order, unsorted.
            matLs.CalculateVolumeAndArea(ref q_strLsLs, out matVolumes, out matAreas);
            string unitsOfLinear = "";
            int Res;
            // The AutoCAD Measurement system variable picks labels and factors. When it does not
            // parse as an integer, TryParse leaves Res at 0, so unitsOfLinear stays empty and
            // every later Res == 1 test takes the non-metric branch.
            if (int.TryParse(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("Measurement").ToString(), out Res))
            {
                // A value of 1 gives labels such as cu.m and sq.m; any other parsed value gives
                // cu.y and sq.y.
                unitsOfLinear = Res == 1 ? "m" : "y";

            }

            // One scratch row serves the whole method: each finished row is added as a new exclRow
            // built from it, and it is cleared before being refilled, so the lists never receive
            // curRow itself.
            exclRow curRow = new exclRow();
            // The site totals table is two columns wide (material name, value), so header and
            // spacer rows here carry two cells.
            curRow.Add(exclStyles.MainHeader, "Material Totals for Entire Site", "string");
            curRow.Add(exclStyles.MainHeader, "", "string");
            excelTotal.Add(new exclRow(curRow));
            curRow.Clear();

            curRow.Add(exclStyles.Default, "", "string");
            curRow.Add(exclStyles.Default, "", "string");
            excelTotal.Add(new exclRow(curRow));
            curRow.Clear();

            curRow.Add(exclStyles.FirstHeader, "Volumes Summary", "string");
            curRow.Add(exclStyles.FirstHeader, "", "string");
            excelTotal.Add(new exclRow(curRow));
            curRow.Clear();

            curRow.Add(exclStyles.SecondHeader, "Material Name", "string");
            curRow.Add(exclStyles.SecondHeader, "Volumes (cu." + unitsOfLinear + ")", "string");
            excelTotal.Add(new exclRow(curRow));
            curRow.Clear();

            // One row per material with its site-wide volume; the value goes in as a double, so
            // the CasualDouble number format applies to it.
            foreach (string curKey in matVolumes.Keys)
            {
                curRow.Clear();
                curRow.Add(exclStyles.Casual, curKey, "string");
                curRow.Add(exclStyles.CasualDouble, matVolumes[curKey], "double");
                excelTotal.Add(new exclRow(curRow));
                curRow.Clear();
            }

            // A one-cell blank row separates the volume table from the area table.
            curRow.Clear();
            curRow.Add(exclStyles.Default, "", "string");
            excelTotal.Add(new exclRow(curRow));
            curRow.Clear();

            curRow.Add(exclStyles.FirstHeader, "Area Summary", "string");
            curRow.Add(exclStyles.FirstHeader, "", "string");
            excelTotal.Add(new exclRow(curRow));
            curRow.Clear();

            curRow.Add(exclStyles.SecondHeader, "Material Name", "string");
            curRow.Add(exclStyles.SecondHeader, "Area (sq." + unitsOfLinear + ")", "string");
            excelTotal.Add(new exclRow(curRow));
            curRow.Clear();

            foreach (string curKey in matAreas.Keys)
            {
                curRow.Clear();
                curRow.Add(exclStyles.Casual, curKey, "string");
                curRow.Add(exclStyles.CasualDouble, matAreas[curKey], "double");
                excelTotal.Add(new exclRow(curRow));
                curRow.Clear();
            }


            // Distinct index-3 values, found with a Contains check and then sorted with the
            // default string comparison, become the groups of the per-group section.
            List<string> groupKeys = new List<string>();
            foreach (List<string> curLStr in q_strLsLs)
                if (!groupKeys.Contains(curLStr[3]))
                    groupKeys.Add(curLStr[3]);
            groupKeys.Sort();

            List<exclRow> excelRowListPartSummary = new List<exclRow>();
            // Area rows for each group are collected here and appended after the loop, so in
            // excelPhases every group's volume block comes before any group's area block.
            List<exclRow> excelRowListAreaSummary = new List<exclRow>();
            // The group tables are three cells wide: group name, material name, value.
            curRow.Add(exclStyles.MainHeader, "Material Totals by Group", "string");
            curRow.Add(exclStyles.MainHeader, "", "string");
            curRow.Add(exclStyles.MainHeader, "", "string");
            excelPhases.Add(new exclRow(curRow));
            curRow.Clear();

            curRow.Add(exclStyles.Default, "", "string");
            excelPhases.Add(new exclRow(curRow));
            curRow.Clear();

            curRow.Add(exclStyles.FirstHeader, "Volumes Summary", "string");
            curRow.Add(exclStyles.FirstHeader, "", "string");
            curRow.Add(exclStyles.FirstHeader, "", "string");
            excelPhases.Add(new exclRow(curRow));
            curRow.Clear();

            curRow.Add(exclStyles.SecondHeader, "Group Name", "string");
            curRow.Add(exclStyles.SecondHeader, "Material Name", "string");
            curRow.Add(exclStyles.SecondHeader, "Volume (cu." + unitsOfLinear + ")", "string");
            excelPhases.Add(new exclRow(curRow));
            curRow.Clear();

            curRow.Add(exclStyles.FirstHeader, "Area Summary", "string");
            curRow.Add(exclStyles.FirstHeader, "", "string");
            curRow.Add(exclStyles.FirstHeader, "", "string");
            excelRowListAreaSummary.Add(new exclRow(curRow));
            curRow.Clear();

            curRow.Add(exclStyles.SecondHeader, "Group Name", "string");
            curRow.Add(exclStyles.SecondHeader, "Material Name", "string");
            curRow.Add(exclStyles.SecondHeader, "Area (sq." + unitsOfLinear + ")", "string");
            excelRowListAreaSummary.Add(new exclRow(curRow));
            curRow.Clear();

            foreach (string curKey in groupKeys)
            {
                // A copy reduced to the rows whose index 3 equals this group, so the calculation
                // below returns quantities for this group alone while q_strLsLs keeps all rows for
                // later groups.
                List<List<string>> q_strLsLs_working = new List<List<string>>(q_strLsLs);
                q_strLsLs_working.RemoveAll(q => q[3] != curKey);

                Dictionary<String, double> workingMatVolumes;
                Dictionary<String, double> workingMatAreas;

                // Same calculation as for the whole site, now over this group's rows only.
                matLs.CalculateVolumeAndArea(ref q_strLsLs_working, out workingMatVolumes, out workingMatAreas);

                // Both dictionaries are rebuilt in material-name order so the loops below list
                // materials alphabetically within the group.
                workingMatVolumes = workingMatVolumes.OrderBy(d => d.Key).ToDictionary(key => key.Key, value => value.Value);
                workingMatAreas = workingMatAreas.OrderBy(d => d.Key).ToDictionary(key => key.Key, value => value.Value);

                // The group heading carries the group key in nameGroup and in its first cell; the
                // material rows under it leave the first cell blank.
                curRow.nameGroup = curKey;
                curRow.Add(exclStyles.Casual, curKey, "string");
                curRow.Add(exclStyles.Casual, "", "string");
                curRow.Add(exclStyles.Casual, "", "string");
                excelPhases.Add(new exclRow(curRow));
                curRow.Clear();

                // One row per material in this group: blank group cell, material name, volume.
                foreach (string curMatKey in workingMatVolumes.Keys)
                {
                    curRow.Clear();
                    curRow.Add(exclStyles.Casual, "", "string");
                    curRow.Add(exclStyles.Casual, curMatKey, "string");
                    curRow.Add(exclStyles.CasualDouble, workingMatVolumes[curMatKey], "double");
                    excelPhases.Add(new exclRow(curRow));
                }

                // Two blank rows close each group's volume block; the area block below gets the
                // same spacing.
                for (int qIn = 0; qIn < 2; qIn++)
                {
                    curRow.Clear();
                    curRow.Add(exclStyles.Default, "", "string");
                    excelPhases.Add(new exclRow(curRow));
                }

                // The heading is repeated in the area list so each area block is also labelled
                // with its group.
                curRow.Clear();
                curRow.nameGroup = curKey;
                curRow.Add(exclStyles.Casual, curKey, "string");
                curRow.Add(exclStyles.Casual, "", "string");
                curRow.Add(exclStyles.Casual, "", "string");
                excelRowListAreaSummary.Add(new exclRow(curRow));
                curRow.Clear();

                foreach (string curMatKey in workingMatAreas.Keys)
                {
                    curRow.Clear();
                    curRow.Add(exclStyles.Casual, "", "string");
                    curRow.Add(exclStyles.Casual, curMatKey, "string");
                    curRow.Add(exclStyles.CasualDouble, workingMatAreas[curMatKey], "double");
                    excelRowListAreaSummary.Add(new exclRow(curRow));
                }
                for (int qIn = 0; qIn < 2; qIn++)
                {
                    curRow.Clear();
                    curRow.Add(exclStyles.Default, "", "string");
                    excelRowListAreaSummary.Add(new exclRow(curRow));
                }

                curRow.Clear();
            }

            // Appends all area blocks after all volume blocks, completing excelPhases.
            excelPhases.AddRange(excelRowListAreaSummary);
            curRow.Clear();

            // Subsite table rows are seven cells wide. nameGroup tags each row with its role, such
            // as mainHeader, group, subSite or material.
            curRow.nameGroup = "mainHeader";
            curRow.Add(exclStyles.MainHeader, "Material Totals by Subsite", "string");
            curRow.Add(exclStyles.MainHeader, "", "string");
            curRow.Add(exclStyles.MainHeader, "", "string");
            curRow.Add(exclStyles.MainHeader, "", "string");
            curRow.Add(exclStyles.MainHeader, "", "string");
            curRow.Add(exclStyles.MainHeader, "", "string");
            curRow.Add(exclStyles.MainHeader, "", "string");
            excelSubSiteSummary.Add(new exclRow(curRow));
            curRow.Clear();

            curRow.nameGroup = "firstHeader";
            curRow.Add(exclStyles.Default, "", "string");
            excelSubSiteSummary.Add(new exclRow(curRow));
            curRow.Clear();

            curRow.Add(exclStyles.FirstHeader, "Volumes and Areas Summary for Each Subsite", "string");
            curRow.Add(exclStyles.FirstHeader, "", "string");
            curRow.Add(exclStyles.FirstHeader, "", "string");
            curRow.Add(exclStyles.FirstHeader, "", "string");
            curRow.Add(exclStyles.FirstHeader, "", "string");
            curRow.Add(exclStyles.FirstHeader, "", "string");
            curRow.Add(exclStyles.FirstHeader, "", "string");
            excelSubSiteSummary.Add(new exclRow(curRow));
            curRow.Clear();

            // When Res is 1 both labels are metric; otherwise the area label uses sq.y and the
            // depth label uses in.
            string sqrUnits = Res == 1 ? "sq.m" : "sq.y";
            string lnrUnits = Res == 1 ? "m" : "in";

            curRow.nameGroup = "SecondHeader";
            curRow.Add(exclStyles.SecondHeader, "Group Name", "string");
            curRow.Add(exclStyles.SecondHeader, "Subsite Name", "string");
            curRow.Add(exclStyles.SecondHeader, "Subsite Area (" + sqrUnits + ")", "string");
            curRow.Add(exclStyles.SecondHeader, "Material Name", "string");
            curRow.Add(exclStyles.SecondHeader, "Depth (" + lnrUnits + ")", "string");
            curRow.Add(exclStyles.SecondHeader, "Units", "string");
            curRow.Add(exclStyles.SecondHeader, "Total", "string");
            excelSubSiteSummary.Add(new exclRow(curRow));
            curRow.Clear();



            // Rebuilt the same way as groupKeys: distinct index-3 values, sorted.
            List<string> groupKeys2 = new List<string>();
            foreach (List<string> curLStr in q_strLsLs)
            {
                if (!groupKeys2.Contains(curLStr[3])) groupKeys2.Add(curLStr[3]);
            }

            groupKeys2.Sort();


            // For each group this writes a group row, then for each subsite a subsite row, one row
            // per material layer and a blank row.
            foreach (string groupKey in groupKeys2)
            {
                curRow.Clear();
                // Group row: the name in the first cell, padded with six empty cells to the
                // seven-column width.
                curRow.nameGroup = "group";
                curRow.Add(exclStyles.Casual, groupKey, "string");
                curRow.AddEmptyCells(exclStyles.Casual, 6);
                excelSubSiteSummary.Add(new exclRow(curRow));

                curRow.Clear();
                // Distinct subsite names (index 1) that occur within this group, in first-seen
                // order until sorted below.
                List<string> subSiteList = new List<string>();

                foreach (List<string> q in q_strLsLs)
                {
                    if (q[3] == groupKey && !subSiteList.Contains(q[1]))
                        subSiteList.Add(q[1]);
                }

                // Ordering comes from qLsFunc.compareStringWithIndex, not from the plain string
                // sort used for groups.
                subSiteList.Sort((q1, q2) => qLsFunc.compareStringWithIndex(q1, q2));

                foreach (string siteKey in subSiteList)
                {
                    List<string> workLs = q_strLsLs.Where(q => q[3] == groupKey && q[1] == siteKey).ToList()[0];
                    double workArea = Convert.ToDouble(workLs[2]);


                    curRow.Clear();
                    curRow.nameGroup = "subSite";
                    // Subsite row: blank group cell, subsite name, area, material name, then three
                    // empty cells.
                    curRow.AddEmptyCells(exclStyles.Casual, 1);
                    curRow.Add(exclStyles.Casual, siteKey, "string");
                    curRow.Add(exclStyles.CasualDouble, workArea, "double");
                    curRow.Add(exclStyles.Casual, workLs[4], "string");
                    curRow.AddEmptyCells(exclStyles.Casual, 3);
                    excelSubSiteSummary.Add(new exclRow(curRow));
                    curRow.Clear();

                    // The material named in the row supplies the layers listed under this subsite.
                    Material workMat = matLs.GetMaterial(workLs[4]);

                    foreach (MatLayer cLayer in workMat.Layers)
                    {
                        // The factors depend only on Res. cnvFctMaT turns a layer value into the
                        // thickness that multiplies the area; cnvFctLnR turns it into the figure
                        // shown in the depth column.
                        double cnvFctMaT = Res == 1 ? 0.001 : 0.027777777777777776;

                        double cnvFctLnR = Res == 1 ? 0.001 : 1;

                        curRow.Clear();
                        double cnvT = 0;
                        double workVol = 0;
                        double cnvLnR = 0;
                        // A layer value of 0 leaves the depth at 0 and reports the subsite area
                        // itself as the total. Example with Res == 1: a value of 150 on an area of
                        // 40 gives depth 0.15 and total 0.15 × 40 = 6. Example with any other Res:
                        // a value of 6 on an area of 120 gives depth 6 and total 6 × 0.0277… × 120
                        // = 20.
                        if (cLayer.Value != 0)
                        {
                            cnvLnR = cLayer.Value * cnvFctLnR;
                            cnvT = cLayer.Value * cnvFctMaT;
                            workVol = cnvT * workArea;
                        }
                        else workVol = workArea;

                        // Layer row: three empty cells under group, subsite and area, then layer
                        // name, depth, the layer's units text and the total, in italic styles.
                        curRow.nameGroup = "material";
                        curRow.AddEmptyCells(exclStyles.Casual, 3);
                        curRow.Add(exclStyles.CasualItalic, cLayer.Name, "string");
                        curRow.Add(exclStyles.CasualItalicDouble, cnvLnR, "double");
                        curRow.Add(exclStyles.CasualItalic, cLayer.Units, "string");
                        curRow.Add(exclStyles.CasualItalicDouble, workVol, "double");

                        excelSubSiteSummary.Add(new exclRow(curRow));
                        curRow.Clear();
                    }

                    // A blank row separates consecutive subsites.
                    curRow.Add(exclStyles.Default, "", "string");
                    excelSubSiteSummary.Add(new exclRow(curRow));
                    curRow.Clear();
                }
            }
        }

        /// <summary>
        /// Builds the two cut/fill sheets as row lists. Subsite rows are twelve cells wide and read
        /// indexes 1 to 12 of each ListData row, with 5 to 12 parsed as numbers. Summary rows are
        /// ten cells wide before CutFillNetExcelReport trims them.
        /// </summary>
        public static void CutFillNetExcelReportWork(
            ref List<List<String>> ListData,
            ref List<String> ColumnsName,
            ref List<exclRow> excelSummary,
            ref List<exclRow> excelSubSites)
        {

            // curRow is the scratch row for the subsite sheet and smRow for the summary sheet;
            // each is cleared after its contents are added as a new exclRow.
            exclRow curRow = new exclRow();
            exclRow smRow = new exclRow();

            // The subsite sheet header uses every column name as given.
            foreach (string curStr in ColumnsName)
            {
                curRow.Add(exclStyles.MainHeader, curStr, "string");
            }
            excelSubSites.Add(new exclRow(curRow));
            curRow.Clear();

            // The summary header drops names 3 and 1, the positions that hold the subsite name and
            // the index-4 text in subsite rows. Index 3 goes first so that index 1 still points at
            // the original second name; in the other order, the second removal would take original
            // index 4. ColumnsName needs at least four names.
            List<string> smColNames = new List<string>(ColumnsName);
            smColNames.RemoveAt(3);
            smColNames.RemoveAt(1);

            foreach (string curStr in smColNames)
            {
                smRow.Add(exclStyles.MainHeader, curStr, "string");
            }
            excelSummary.Add(new exclRow(smRow));
            smRow.Clear();
            List<string> groupKeys = new List<string>();
            foreach (List<string> q in ListData)
            {
                // Rows with an empty index 3 belong to no group and are left out of both sheets
                // and all totals.
                if (!groupKeys.Contains(q[3]) && q[3] != "") groupKeys.Add(q[3]);
            }
            groupKeys.Sort();

            // Alternates between 1 and -1 per group to switch summary rows between the Casual and
            // Custom1–4 style sets, whose fills are #FFCC99 and #99CCFF in formatXMLExcel.
            int rowStyle = 1;


            // Site-wide sums, built from each group's subtotals and written as the summary's Total
            // row.
            double JwQuantity = 0.0;
            double JwCut = 0.0;
            double JwFill = 0.0;
            double JwCutA = 0.0;
            double JwCutV = 0.0;
            double JwFillV = 0.0;
            double JwCutC = 0.0;
            double JwFillC = 0.0;
            double JwNet = 0.0;
            // Each group adds a heading row, one row per subsite, a SubTotal row and a blank row
            // to the subsite sheet, and one row to the summary sheet.
            foreach (string groupKey in groupKeys)
            {
                curRow.Clear();
                curRow.nameGroup = "group";
                curRow.Add(exclStyles.FirstHeader, groupKey, "string");
                // Eleven empty cells pad the heading to the twelve-cell width of the subsite rows.
                curRow.AddEmptyCells(exclStyles.FirstHeader, 11);
                excelSubSites.Add(new exclRow(curRow));
                curRow.Clear();

                List<string> targetSies = new List<string>();

                foreach (List<string> q in ListData)
                {
                    if (q[3] == groupKey && !targetSies.Contains(q[1]))
                        targetSies.Add(q[1]);
                }

                // Group subtotals, reset for each group. They are filled by cell position, not by
                // their names: the first sums the area, and each later one sums the next numeric
                // column, so grandNet sums index 12.
                double grandQuantity = 0.0;
                double grandCut = 0.0;
                double grandFill = 0.0;
                double grandCutA = 0.0;
                double grandCutV = 0.0;
                double grandFillV = 0.0;
                double grandCutC = 0.0;
                double grandFillC = 0.0;
                double grandNet = 0.0;


                targetSies.Sort((q1, q2) => qLsFunc.compareStringWithIndex(q1, q2));


                // Subsite rows alternate between the two style sets, and each group restarts with
                // the Casual set.
                int rowStyleInner = 1;
                int indexInner = 0;
                foreach (string siteKey in targetSies)
                {
                    if (indexInner < targetSies.Count)
                    {
                        // Only the first input row for this group and subsite pair is used; any
                        // other rows with the same pair are ignored.
                        List<List<string>> workLs = ListData.Where(q => q[3] == groupKey && q[1] == siteKey).ToList();
                        List<string> workRow = workLs[0];

                        double workArea = Convert.ToDouble(workRow[2]);

                        double preJwQuantity = Convert.ToDouble(workRow[5]);
                        double preJwCut = Convert.ToDouble(workRow[6]);
                        double preJwFill = Convert.ToDouble(workRow[7]);
                        double preJwCutA = Convert.ToDouble(workRow[8]);
                        double preJwCutV = Convert.ToDouble(workRow[9]);
                        double preJwFillV = Convert.ToDouble(workRow[10]);
                        double preJwCutC = Convert.ToDouble(workRow[11]);
                        double preJwFillC = Convert.ToDouble(workRow[12]);


                        curRow.Clear();
                        curRow.nameGroup = "subSite";
                        // Both branches write the same twelve cells and differ only in style:
                        // blank, subsite name, area, index-4 text, then indexes 5 to 12. Index 7
                        // uses four decimals, indexes 8 and 9 use three, and the rest use two.
                        if (rowStyleInner > 0)
                        {
                            curRow.AddEmptyCells(exclStyles.Default, 1);
                            curRow.Add(exclStyles.Casual, siteKey, "string");
                            curRow.Add(exclStyles.CasualDouble, workArea, "double");
                            curRow.Add(exclStyles.Casual, workRow[4], "string");
                            curRow.Add(exclStyles.CasualDouble, preJwQuantity, "double");
                            curRow.Add(exclStyles.CasualDouble, preJwCut, "double");
                            curRow.Add(exclStyles.CasualDouble4, preJwFill, "double");
                            curRow.Add(exclStyles.CasualDouble3, preJwCutA, "double");
                            curRow.Add(exclStyles.CasualDouble3, preJwCutV, "double");
                            curRow.Add(exclStyles.CasualDouble, preJwFillV, "double");
                            curRow.Add(exclStyles.CasualDouble, preJwCutC, "double");
                            // The last value is coloured by sign after rounding to five decimals.
                            // For example, 0.000004 rounds to 0 and takes Custom9, -0.2 takes
                            // Custom11 and 0.2 takes Custom10. The same rule applies to every net
                            // cell in this method.
                            if (Math.Round(preJwFillC, 5) == 0) curRow.Add(exclStyles.Custom9, preJwFillC, "double");
                            else if (preJwFillC < 0) curRow.Add(exclStyles.Custom11, preJwFillC, "double");
                            else curRow.Add(exclStyles.Custom10, preJwFillC, "double");

                        }
                        else
                        {
                            curRow.AddEmptyCells(exclStyles.Default, 1);
                            curRow.Add(exclStyles.Custom1, siteKey, "string");
                            curRow.Add(exclStyles.Custom2, workArea, "double");
                            curRow.Add(exclStyles.Custom1, workRow[4], "string");
                            curRow.Add(exclStyles.Custom2, preJwQuantity, "double");
                            curRow.Add(exclStyles.Custom2, preJwCut, "double");
                            curRow.Add(exclStyles.Custom4, preJwFill, "double");
                            curRow.Add(exclStyles.Custom3, preJwCutA, "double");
                            curRow.Add(exclStyles.Custom3, preJwCutV, "double");
                            curRow.Add(exclStyles.Custom2, preJwFillV, "double");
                            curRow.Add(exclStyles.Custom2, preJwCutC, "double");
                            if (Math.Round(preJwFillC, 5) == 0) curRow.Add(exclStyles.Custom9, preJwFillC, "double");
                            else if (preJwFillC < 0) curRow.Add(exclStyles.Custom11, preJwFillC, "double");
                            else curRow.Add(exclStyles.Custom10, preJwFillC, "double");
                        }

                        // Each subtotal takes the value from one cell position of the row just
                        // built, so the SubTotal row lines up under the subsite columns.
                        grandQuantity += workArea;
                        grandCut += preJwQuantity;
                        grandFill += preJwCut;
                        grandCutA += preJwFill;
                        grandCutV += preJwCutA;
                        grandFillV += preJwCutV;
                        grandCutC += preJwFillV;
                        grandFillC += preJwCutC;
                        grandNet += preJwFillC;

                        excelSubSites.Add(new exclRow(curRow));
                        curRow.Clear();

                        // Flipping the sign switches the style set for the next subsite.
                        rowStyleInner *= -1;
                        indexInner++;
                    }
                }


                // SubTotal row: twelve cells, with blanks under the subsite-name and text columns
                // so the sums line up. Its Custom5–8 styles have no fill colour; only the net cell
                // is coloured.
                curRow.Add(exclStyles.Custom8, "SubTotal", "string");
                curRow.Add(exclStyles.Custom8, "", "string");
                curRow.Add(exclStyles.Custom5, grandQuantity, "double");
                curRow.Add(exclStyles.Custom8, "", "string");
                curRow.Add(exclStyles.Custom5, grandCut, "double");
                curRow.Add(exclStyles.Custom5, grandFill, "double");
                curRow.Add(exclStyles.Custom7, grandCutA, "double");
                curRow.Add(exclStyles.Custom6, grandCutV, "double");
                curRow.Add(exclStyles.Custom6, grandFillV, "double");
                curRow.Add(exclStyles.Custom5, grandCutC, "double");
                curRow.Add(exclStyles.Custom5, grandFillC, "double");
                if (Math.Round(grandNet, 5) == 0) curRow.Add(exclStyles.Custom9, grandNet, "double");
                else if (grandNet < 0) curRow.Add(exclStyles.Custom11, grandNet, "double");
                else curRow.Add(exclStyles.Custom10, grandNet, "double");

                excelSubSites.Add(new exclRow(curRow));
                curRow.Clear();
                // A blank row separates this group's block from the next group heading.
                curRow.Add(exclStyles.Default, "", "string");
                excelSubSites.Add(new exclRow(curRow));
                curRow.Clear();

                // Group subtotals roll up into the site-wide sums.
                JwQuantity += grandQuantity;
                JwCut += grandCut;
                JwFill += grandFill;
                JwCutA += grandCutA;
                JwCutV += grandCutV;
                JwFillV += grandFillV;
                JwCutC += grandCutC;
                JwFillC += grandFillC;
                JwNet += grandNet;

                // Summary row: group name, the area sum and the eight column sums, ten cells in
                // all, styled by the alternating rowStyle.
                if (rowStyle > 0)
                {
                    smRow.Add(exclStyles.Casual, groupKey, "string");
                    smRow.Add(exclStyles.CasualDouble, grandQuantity, "double");
                    smRow.Add(exclStyles.CasualDouble, grandCut, "double");
                    smRow.Add(exclStyles.CasualDouble, grandFill, "double");
                    smRow.Add(exclStyles.CasualDouble4, grandCutA, "double");
                    smRow.Add(exclStyles.CasualDouble3, grandCutV, "double");
                    smRow.Add(exclStyles.CasualDouble3, grandFillV, "double");
                    smRow.Add(exclStyles.CasualDouble, grandCutC, "double");
                    smRow.Add(exclStyles.CasualDouble, grandFillC, "double");
                    if (Math.Round(grandNet, 5) == 0) smRow.Add(exclStyles.Custom9, grandNet, "double");
                    else if (grandNet < 0) smRow.Add(exclStyles.Custom11, grandNet, "double");
                    else smRow.Add(exclStyles.Custom10, grandNet, "double");
                }
                else
                {
                    smRow.Add(exclStyles.Custom1, groupKey, "string");
                    smRow.Add(exclStyles.Custom2, grandQuantity, "double");
                    smRow.Add(exclStyles.Custom2, grandCut, "double");
                    smRow.Add(exclStyles.Custom2, grandFill, "double");
                    smRow.Add(exclStyles.Custom4, grandCutA, "double");
                    smRow.Add(exclStyles.Custom3, grandCutV, "double");
                    smRow.Add(exclStyles.Custom3, grandFillV, "double");
                    smRow.Add(exclStyles.Custom2, grandCutC, "double");
                    smRow.Add(exclStyles.Custom2, grandFillC, "double");
                    if (Math.Round(grandNet, 5) == 0) smRow.Add(exclStyles.Custom9, grandNet, "double");
                    else if (grandNet < 0) smRow.Add(exclStyles.Custom11, grandNet, "double");
                    else smRow.Add(exclStyles.Custom10, grandNet, "double");
                }

                excelSummary.Add(new exclRow(smRow));
                smRow.Clear();
                rowStyle *= -1;
            }

            // Total row: ten cells like the group rows, holding the sums over every group.
            smRow.Add(exclStyles.Custom8, "Total", "string");
            smRow.Add(exclStyles.Custom5, JwQuantity, "double");
            smRow.Add(exclStyles.Custom5, JwCut, "double");
            smRow.Add(exclStyles.Custom5, JwFill, "double");
            smRow.Add(exclStyles.Custom7, JwCutA, "double");
            smRow.Add(exclStyles.Custom6, JwCutV, "double");
            smRow.Add(exclStyles.Custom6, JwFillV, "double");
            smRow.Add(exclStyles.Custom5, JwCutC, "double");
            smRow.Add(exclStyles.Custom5, JwFillC, "double");
            if (Math.Round(JwNet, 5) == 0) smRow.Add(exclStyles.Custom9, JwNet, "double");
            else if (JwNet < 0) smRow.Add(exclStyles.Custom11, JwNet, "double");
            else smRow.Add(exclStyles.Custom10, JwNet, "double");


            excelSummary.Add(new exclRow(smRow));
            smRow.Clear();
        }

        /// <summary>
        /// Writes the cut/fill report to an XML spreadsheet file. An empty fileOut opens a save
        /// dialog and later shows a completion message; if the path is still empty after that, the
        /// method returns without writing anything.
        /// </summary>
        public static void CutFillNetExcelReport(
            ref List<List<String>> q_strLsLs,
            ref List<String> ColumnsName,
            string fileOut)
        {
            bool _WaitDialog = false;
            if (fileOut == "")
            {
                fileOut = qmsIO.GetFileNameDialog("Save Report to ", "_CutFillReport", "xls", "Excel *");
                _WaitDialog = true;
            }
            // An empty path here means the dialog also produced none, and no writer is created.
            if (fileOut == "") return;

            qXML_Excel_Ouput.qXmlExclOut excell= new qXML_Excel_Ouput.qXmlExclOut(fileOut);
            try
            {
            // Styles are registered here, before FinishWriteStyles and before any worksheet is
            // started.
            formatXMLExcel(ref excell);

            List<exclRow> sheetSummary = new List<exclRow>();
            List<exclRow> sheetSubSites = new List<exclRow>();

            CutFillNetExcelReportWork(
                ref q_strLsLs,
                ref ColumnsName,
                ref sheetSummary,
                ref sheetSubSites);

            // Summary rows of exactly ten cells lose cells 2 to 5. These are the group rows, the
            // Total row, and the header when ColumnsName has twelve names. Each RemoveAt(2) shifts
            // the rest left, so [name, area, c5, c6, c7, c8, c9, c10, c11, c12] becomes [name,
            // area, c9, c10, c11, c12]. Rows of any other length are kept as they are.
            for (int i = 0; i < sheetSummary.Count; i++ )
            {
                if (sheetSummary[i].Cells.Count == 10)
                {
                    sheetSummary[i].Cells.RemoveAt(2);
                    sheetSummary[i].Cells.RemoveAt(2);
                    sheetSummary[i].Cells.RemoveAt(2);
                    sheetSummary[i].Cells.RemoveAt(2);
                }
            }

            excell.FinishWriteStyles();

            // The summary sheet is started with its row count and with a column count measured
            // after trimming.
            excell.StartWorkSheet("Summary", sheetSummary.Count, qXML_Excel_Ouput.qXmlExclOut.countColumns(sheetSummary));
            foreach (exclRow q in sheetSummary)
            {
                excell.AddRow(q);
            }
            excell.FinishWorkSheet();

            excell.StartWorkSheet("SubSites", sheetSubSites.Count, qXML_Excel_Ouput.qXmlExclOut.countColumns(sheetSubSites));
            foreach (exclRow q in sheetSubSites)
            {
                excell.AddRow(q);
            }
            excell.FinishWorkSheet();

            excell.Save();
            }
            finally
            {
                // Dispose runs after Save, and also when an exception is raised while writing.
                excell.Dispose();
            }

            // Shown only when the path came from the dialog, and not reached if writing throws.
            if (_WaitDialog) MessageBox.Show("Report is Done");
        }

        /// <summary>
        /// Registers named styles after StartWriteStyles; the caller's FinishWriteStyles comes
        /// later. Each style is keyed by its exclStyles enum name. The arguments are horizontal and
        /// vertical alignment, four border line-style and weight pairs, font name, family and size,
        /// four empty values, fill colour, fill pattern and number format.
        /// </summary>
        public static void formatXMLExcel(ref qXML_Excel_Ouput.qXmlExclOut curOut)
        {
            curOut.StartWriteStyles();

            //  0  ------------------------------------------------------------+

            curOut.AddStyle(exclStyles.MainHeader.ToString(),
                "Left", "Bottom",
                "Continuous", "2", "Continuous", "2", "Continuous", "2", "Continuous", "2",
                "Arial", "Roman", "13", "", "", "", "", "#33CCCC", "Solid", "");

            //  1  ------------------------------------------------------------+

            curOut.AddStyle(exclStyles.FirstHeader.ToString(),
                "Left", "Bottom",
                "", "", "", "", "", "", "", "",
                "Arial", "Roman", "11", "", "", "", "", "#00CCFF", "Solid", "");

            //  2  ------------------------------------------------------------+

            curOut.AddStyle(exclStyles.Casual.ToString(),
                "Left", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                "Arial", "Roman", "10", "", "", "", "", "#FFCC99", "Solid", "");

            //  3  ------------------------------------------------------------+

            curOut.AddStyle(exclStyles.Custom1.ToString(),
                "Left", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                "Arial", "Roman", "10", "", "", "", "", "#99CCFF", "Solid", "");

            //  4  ------------------------------------------------------------+

            curOut.AddStyle(exclStyles.CasualDouble.ToString(),
                "Right", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                "Arial", "Roman", "10", "", "", "", "", "#FFCC99", "Solid", "#,##0.00");

            //  5  ------------------------------------------------------------+

            curOut.AddStyle(exclStyles.Custom2.ToString(),
                "Right", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                 "Arial", "Roman", "10", "", "", "", "", "#99CCFF", "Solid", "#,##0.00");

            //  6  ------------------------------------------------------------+

            curOut.AddStyle(exclStyles.CasualDouble3.ToString(),
                "Right", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                "Arial", "Roman", "10", "", "", "", "", "#FFCC99", "Solid", "#,##0.000");

            //  7  ------------------------------------------------------------+

            curOut.AddStyle(exclStyles.Custom3.ToString(),
                "Right", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                "Arial", "Roman", "10", "", "", "", "", "#99CCFF", "Solid", "#,##0.000");

            //  8  ------------------------------------------------------------+

            curOut.AddStyle(exclStyles.CasualDouble4.ToString(),
                "Right", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                "Arial", "Roman", "10", "", "", "", "", "#FFCC99", "Solid", "#,##0.0000");

            //  9  ------------------------------------------------------------+

            curOut.AddStyle(exclStyles.Custom4.ToString(),
                "Right", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                "Arial", "Roman", "10", "", "", "", "", "#99CCFF", "Solid", "#,##0.0000");

            //  10  -----------------------------------------------------------+

            curOut.AddStyle(exclStyles.Custom5.ToString(),
                "Right", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                "Arial", "Roman", "10", "", "", "", "", "", "Solid", "#,##0.00");

            //  11  -----------------------------------------------------------+

            curOut.AddStyle(exclStyles.Custom6.ToString(),
                "Right", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                "Arial", "Roman", "10", "", "", "", "", "", "Solid", "#,##0.000");

            //  12  -----------------------------------------------------------+

            curOut.AddStyle(exclStyles.Custom7.ToString(),
                "Right", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                "Arial", "Roman", "10", "", "", "", "", "", "Solid", "#,##0.0000");

            //  13  -----------------------------------------------------------+

            curOut.AddStyle(exclStyles.Custom8.ToString(),
                "Left", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                "Arial", "Roman", "10", "", "", "", "", "", "Solid", "");

            // Custom9, Custom10 and Custom11 colour net values by sign: Custom9 for values that
            // round to zero, Custom10 for positive and Custom11 for negative, with fills #CCCCFF,
            // #CCFFCC and #FF99CC.
            curOut.AddStyle(exclStyles.Custom9.ToString(),
                "Right", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                "Arial", "Roman", "10", "", "", "", "", "#CCCCFF", "Solid", "#,##0.00");

            curOut.AddStyle(exclStyles.Custom10.ToString(),
                "Right", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                "Arial", "Roman", "10", "", "", "", "", "#CCFFCC", "Solid", "#,##0.00");

            curOut.AddStyle(exclStyles.Custom11.ToString(),
                "Right", "Bottom",
                "Continuous", "1", "Continuous", "1", "Continuous", "1", "Continuous", "1",
                "Arial", "Roman", "10", "", "", "", "", "#FF99CC", "Solid", "#,##0.00");
        }
    }
}
