/*
 * Finds where selected Civil 3D pipes cross, works out each pipe's outer top and bottom elevation
 * at every crossing, and sorts the crossing into a vertical gap, a full clash or a partial clash.
 * Each crossing becomes a row in CrossingReportInfo and, if the checkbox is ticked, a multileader
 * label in the drawing. That collection is the state shared by the other handlers: the table
 * insert and the Excel export read it by position, and the grid selection handler zooms to a row's
 * point. Analyze must therefore run before either export has anything to write.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
using DataApplication = System.Windows.Forms.Application;

using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Microsoft.Win32;
using Excel = Microsoft.Office.Interop.Excel;

namespace NorriLix.PipeCrossing
{
    /// <summary>
    /// Interaction logic for PipeCrossingView.xaml
    /// </summary>
    public partial class PipeCrossingView : Window
    {
        #region Class properties
        /// <summary>
        /// Rows from the most recent analysis, in the order they were found. The analysis clears it
        /// at the start, and each row's Index is Count + 1 when it is added, so indexes run 1, 2, 3
        /// with no gaps.
        /// </summary>
        public ObservableCollection<CrossingReportRowInfo> CrossingReportInfo { get; set; }
        #endregion

        #region Class constructor
        public PipeCrossingView()
        {
            // Set before InitializeComponent, so the collection is non-null before any handler can
            // read it.
            this.CrossingReportInfo = new ObservableCollection<CrossingReportRowInfo>();

            InitializeComponent();
        }
        #endregion

        #region Class event handlers
        /// <summary>
        /// Compares each unordered pair of selected pipes exactly once (j starts at i + 1), so 4
        /// pipes give 6 pair checks. Every crossing point that survives the filters below adds one
        /// row and, optionally, one leader.
        /// </summary>
        private void AnalyzeClickHandler(object sender, RoutedEventArgs e)
        {
            CivilDocument civilDocument = CivilApplication.ActiveDocument;

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            // Clearing first restarts row numbering at 1; the clear happens even if the selection
            // prompt is later cancelled.
            this.CrossingReportInfo.Clear();

            // These layer names are assigned to the labels below, so they are passed to
            // MiscUtil.AddLayer before any entity uses them.
            MiscUtil.AddLayer(db, "C-PIPE-LABL");
            MiscUtil.AddLayer(db, "C-NODE-PIPE");

            // A DxfCode.Start filter on "AECC_PIPE" limits the selection by entity type name, so
            // each object cast below is expected to be a Pipe.
            TypedValue[] tv = new TypedValue[1] { new TypedValue((int)DxfCode.Start, "AECC_PIPE") };
            SelectionFilter selFilter = new SelectionFilter(tv);
            PromptSelectionOptions pso = new PromptSelectionOptions();

            pso.MessageForAdding = "Select pipes";
            PromptSelectionResult psr = ed.GetSelection(pso, selFilter);

            // On cancel or an empty pick nothing else runs, and the report stays empty.
            if (psr.Status != PromptStatus.OK) return;
            SelectionSet ss = psr.Value;

            using (Transaction tran = db.TransactionManager.StartTransaction())
            {
                List<Pipe> pipes = new List<Pipe>();

                foreach (SelectedObject o in ss)
                {
                    Pipe pipe = tran.GetObject(o.ObjectId, OpenMode.ForRead) as Pipe;

                    pipes.Add(pipe);
                }

                for (int i = 0; i < pipes.Count; i++)
                {
                    Pipe pipe1 = pipes[i];

                    for (int j = i + 1; j < pipes.Count; j++)
                    {
                        Pipe pipe2 = pipes[j];
                        Point3dCollection intersectPts = new Point3dCollection();

                        // Fills intersectPts with the points where the two pipes meet; a pair can
                        // yield zero, one or several points.
                        pipe1.IntersectWith(pipe2, Intersect.OnBothOperands, intersectPts, System.IntPtr.Zero, System.IntPtr.Zero);

                        foreach (Point3d p in intersectPts)
                        {
                            // Pipes that share an endpoint in X and Y are connected rather than
                            // crossing. The break leaves the point loop, so such a pair records
                            // nothing at all. The match uses exact double equality, so 100.0 and
                            // 100.0001 do not count as shared.
                            if (pipe1.StartPoint.X == pipe2.EndPoint.X && pipe1.StartPoint.Y == pipe2.EndPoint.Y) break;

                            if (pipe1.EndPoint.X == pipe2.StartPoint.X && pipe1.EndPoint.Y == pipe2.StartPoint.Y) break;

                            if (pipe1.StartPoint.X == pipe2.StartPoint.X && pipe1.StartPoint.Y == pipe2.StartPoint.Y) break;

                            if (pipe1.EndPoint.X == pipe2.EndPoint.X && pipe1.EndPoint.Y == pipe2.EndPoint.Y) break;
                            
                            // Taken from the current count, so the first recorded crossing is 1;
                            // the same number appears in the label and in the row.
                            int rowIndex = this.CrossingReportInfo.Count + 1;
                            double dia1 = pipe1.InnerDiameterOrWidth;
                            double tkn1 = pipe1.WallThickness;

                            double dia2 = pipe2.InnerDiameterOrWidth;

                            Point3d pointOnPipe1 = new Point3d();
                            Point3d pointOnPipe2 = new Point3d();

                            // Projecting the plan point vertically onto each pipe gives that
                            // pipe's centreline elevation at the crossing. If either projection
                            // fails, the point is skipped and no index number is used up.
                            if (!pipe1.GetProject2dPointVertically(new Point2d(p.X, p.Y), ref pointOnPipe1))
                            {
                                continue;
                            }
                            if (!pipe2.GetProject2dPointVertically(new Point2d(p.X, p.Y), ref pointOnPipe2))
                            {
                                continue;
                            }

                            // Outer extent is centreline Z plus or minus half the inner height
                            // plus the wall thickness. For example, Z 10.0, inner height 0.3 and
                            // wall 0.025 give top 10.175 and bottom 9.825.
                            double pipe1Top = pointOnPipe1.Z + (pipe1.InnerHeight * 0.5) + pipe1.WallThickness;
                            double pipe1Bot = pointOnPipe1.Z - (pipe1.InnerHeight * 0.5) - pipe1.WallThickness;

                            double pipe2Top = pointOnPipe2.Z + (pipe2.InnerHeight * 0.5) + pipe2.WallThickness;
                            double pipe2Bot = pointOnPipe2.Z - (pipe2.InnerHeight * 0.5) - pipe2.WallThickness;

                            // Stays 0 in every clash branch; only the two clear-separation
                            // branches set it.
                            double gapDistance = 0;
                            string labelText = string.Concat("CROSSING DATA\n", "INDEX# = ", rowIndex, '\n');

                            // Pipe1 lies wholly below pipe2: the gap is pipe2Bot − pipe1Top, e.g.
                            // 9.8 − 9.5 = 0.3. If the two values are equal, this test fails, and
                            // touching pipes fall through to the partial-clash branch.
                            if (pipe1Top < pipe2Bot)
                            {
                                gapDistance = Math.Abs(pipe2Bot - pipe1Top);
                                // The upper pipe is listed first. InnerHeight is multiplied by
                                // 1000 and rounded to a whole number, so 0.3 prints as 300. "%%C"
                                // is the AutoCAD text code for the diameter symbol.
                                labelText = string.Concat(labelText, (pipe2.InnerHeight * 1000.0).ToString("N0"), "%%C TOP = ", pipe2Top.ToString("N3"), '\n', (pipe2.InnerHeight * 1000.0).ToString("N0"), "%%C BOT = ", pipe2Bot.ToString("N3"), '\n', (pipe1.InnerHeight * 1000.0).ToString("N0"), "%%C TOP = ", pipe1Top.ToString("N3"), '\n', (pipe1.InnerHeight * 1000.0).ToString("N0"), "%%C BOT = ", pipe1Bot.ToString("N3"),'\n',"Delta Gap between ComponentType: ", gapDistance.ToString("N3"));
                            }
                            else if (pipe1Bot > pipe2Top)
                            {
                                // Mirror case with pipe1 wholly above pipe2: the gap is pipe1Bot −
                                // pipe2Top.
                                gapDistance = Math.Abs(pipe2Top - pipe1Bot);
                                labelText = string.Concat(labelText, (pipe1.InnerHeight * 1000.0).ToString("N0"), "%%C TOP = ", pipe1Top.ToString("N3"), '\n', (pipe1.InnerHeight * 1000.0).ToString("N0"), "%%C BOT = ", pipe1Bot.ToString("N3"), '\n', (pipe2.InnerHeight * 1000.0).ToString("N0"), "%%C TOP = ", pipe2Top.ToString("N3"), '\n', (pipe2.InnerHeight * 1000.0).ToString("N0"), "%%C BOT = ", pipe2Bot.ToString("N3"),'\n',"Delta Gap between ComponentType: ", gapDistance.ToString("N3"));
                            }
                            else if (pipe1Top <= pipe2Top && pipe1Bot >= pipe2Bot)
                            {
                                labelText = string.Concat(labelText, (pipe2.InnerHeight * 1000.0).ToString("N0"), "%%C TOP = ", pipe2Top.ToString("N3"), '\n', (pipe2.InnerHeight * 1000.0).ToString("N0"), "%%C BOT = ", pipe2Bot.ToString("N3"), '\n', (pipe1.InnerHeight * 1000.0).ToString("N0"), "%%C TOP = ", pipe1Top.ToString("N3"), '\n', (pipe1.InnerHeight * 1000.0).ToString("N0"), "%%C BOT = ", pipe1Bot.ToString("N3"), '\n', "THERE IS A CLASH BETWEEN PIPES - FULL");
                            }
                            else if (pipe1Top >= pipe2Top && pipe1Bot <= pipe2Bot)
                            {
                                labelText = string.Concat(labelText, (pipe1.InnerHeight * 1000.0).ToString("N0"), "%%C TOP = ", pipe1Top.ToString("N3"), '\n', (pipe1.InnerHeight * 1000.0).ToString("N0"), "%%C BOT = ", pipe1Bot.ToString("N3"), '\n', (pipe2.InnerHeight * 1000.0).ToString("N0"), "%%C TOP = ", pipe2Top.ToString("N3"), '\n', (pipe2.InnerHeight * 1000.0).ToString("N0"), "%%C BOT = ", pipe2Bot.ToString("N3"), '\n', "THERE IS A CLASH BETWEEN PIPES - FULL");
                            }
                            else if (pipe1Top >= pipe2Top && pipe1Bot >= pipe2Bot)
                            {
                                labelText = string.Concat(labelText, (pipe1.InnerHeight * 1000.0).ToString("N0"), "%%C TOP = ", pipe1Top.ToString("N3"), '\n', (pipe1.InnerHeight * 1000.0).ToString("N0"), "%%C BOT = ", pipe1Bot.ToString("N3"), '\n', (pipe2.InnerHeight * 1000.0).ToString("N0"), "%%C TOP = ", pipe2Top.ToString("N3"), '\n', (pipe2.InnerHeight * 1000.0).ToString("N0"), "%%C BOT = ", pipe2Bot.ToString("N3"), '\n', "THERE IS A CLASH BETWEEN PIPES - PARTIAL");
                            }
                            else if (pipe1Top <= pipe2Top && pipe1Bot <= pipe2Bot)
                            {
                                labelText = string.Concat(labelText, (pipe2.InnerHeight * 1000.0).ToString("N0"), "%%C TOP = ", pipe2Top.ToString("N3"), '\n', (pipe2.InnerHeight * 1000.0).ToString("N0"), "%%C BOT = ", pipe2Bot.ToString("N3"), '\n', (pipe1.InnerHeight * 1000.0).ToString("N0"), "%%C TOP = ", pipe1Top.ToString("N3"), '\n', (pipe1.InnerHeight * 1000.0).ToString("N0"), "%%C BOT = ", pipe1Bot.ToString("N3"), '\n', "THERE IS A CLASH BETWEEN PIPES - PARTIAL");

                            }

                            // Opened for write at every crossing, whether or not a label is
                            // created.
                            BlockTableRecord currentSpace = tran.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

                            // IsChecked is a nullable bool, so an unchecked or indeterminate box
                            // both skip label creation.
                            if (this.CreateTagsCheckBox.IsChecked == true)
                            {
                                MText mText = new MText();

                                mText.Layer = "C-PIPE-LABL";
                                mText.Contents = labelText;
                                // The text sits 10 drawing units right of and above the crossing,
                                // while the leader line points back to p itself.
                                mText.Location = new Point3d(p.X + 10, p.Y + 10, p.Z);
                                mText.Height = 1;
                                mText.Rotation = 0;

                                MLeader mLeader = new MLeader();

                                mLeader.Layer = "C-PIPE-LABL";
                                mLeader.ContentType = ContentType.MTextContent;
                                mLeader.MText = mText;
                                mLeader.TextHeight = 1;

                                int leaderIndex = mLeader.AddLeaderLine(p);

                                // An arrow size of 0 draws the leader line with no visible
                                // arrowhead.
                                mLeader.SetArrowSize(leaderIndex, 0);

                                currentSpace.AppendEntity(mLeader);
                                tran.AddNewlyCreatedDBObject(mLeader, true);
                            }

                            // Diameter and thickness are stored multiplied by 1000. Top, bottom
                            // and gap stay in drawing units, which the table and Excel exports
                            // then format.
                            CrossingReportRowInfo rowInfo = new CrossingReportRowInfo();

                            rowInfo.Index = rowIndex;
                            rowInfo.Intersect = p;
                            rowInfo.Pipe1Name = pipe1.Name;
                            rowInfo.Pipe1Diameter = dia1 * 1000.0;
                            rowInfo.Pipe1Thickness = tkn1 * 1000.0;
                            rowInfo.Pipe1Top = pipe1Top;
                            rowInfo.Pipe1Bottom = pipe1Bot;

                            rowInfo.Pipe2Name = pipe2.Name;
                            rowInfo.Pipe2Diameter = dia2 * 1000.0;
                            rowInfo.Pipe2Thickness = pipe2.WallThickness * 1000.0;
                            rowInfo.Pipe2Top = pipe2Top;
                            rowInfo.Pipe2Bottom = pipe2Bot;

                            rowInfo.GapDistance = gapDistance;

                            this.CrossingReportInfo.Add(rowInfo);
                        }
                    }
                }

                // Commits all leaders at once. If an exception occurs earlier, disposing the
                // uncommitted transaction discards the leaders, but any rows already added stay in
                // the collection.
                tran.Commit();
            }

            MiscUtil.FlushGraphics();
        }

        /// <summary>
        /// Builds an AutoCAD table from the report rows and places it at a point the user picks.
        /// </summary>
        private void InsertTableClickHandler(object sender, RoutedEventArgs e)
        {
            CivilDocument civilDocument = CivilApplication.ActiveDocument;

            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            Database db = Application.DocumentManager.MdiActiveDocument.Database;

            // The guard uses the grid's item count. GenerateTable sizes the table from the same
            // count but reads values from CrossingReportInfo, so the two must hold the same number
            // of rows.
            if (this.InfoGrid.Items.Count <= 0)
            {
                MessageBox.Show("Table does not contain any rows!");

                return;
            }

            MiscUtil.AddLayer(db, "C-PIPE-TABL");

            // Cancelling here returns after the table layer has already been set up.
            PromptPointResult ptPointRes = ed.GetPoint("Select table insertion point");

            if (ptPointRes.Status != PromptStatus.OK) return;

            Point3d insertionPoint = ptPointRes.Value;
            
            // The style is found or created, and committed, in its own transaction before the
            // table is built, so its id is valid when assigned.
            ObjectId tableStyleId = CreateTableStyle(db, "Crossing", "Pipe Crossing Table");
            // The table is built outside any transaction and only appended to the current space in
            // the transaction that follows.
            Table table = this.GenerateTable(insertionPoint, tableStyleId);

            using (Transaction tran = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord currentSpace = tran.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;

                currentSpace.AppendEntity(table);
                tran.AddNewlyCreatedDBObject(table, true);
                tran.Commit();
            }

            MiscUtil.FlushGraphics();
        }

        /// <summary>
        /// Row 0 holds the title, row 1 the column headers, and rows 2 onward the data, so 3
        /// crossings produce 5 rows. Data row r reads CrossingReportInfo[r − 2]. Twelve columns
        /// (0–11) are written, so the grid must have at least 12 columns.
        /// </summary>
        private Table GenerateTable(Point3d insertionPoint, ObjectId tableStyleId)
        {
            Table table = new Table();

            table.Layer = "C-PIPE-TABL";
            table.Position = insertionPoint;

            table.SetSize((this.InfoGrid.Items.Count + 2), this.InfoGrid.Columns.Count);
            table.TableStyle = tableStyleId;
            table.SetRowHeight(2.5);
            table.SetColumnWidth(25);

            // The title cell shows the LOGINNAME system variable and today's date in the current
            // culture's long date format.
            table.Cells[0, 0].TextString = string.Concat("Pipe Crossing Table", '\n', "Calculation by : ", Application.GetSystemVariable("LOGINNAME"), '\n', "Dated : ", DateTime.Now.ToLongDateString());

            for (int colIndex = 0; colIndex < table.Columns.Count; colIndex++)
            {
                // Header text is copied from each grid column's Header object through ToString, in
                // grid column order.
                table.Cells[1, colIndex].TextString = this.InfoGrid.Columns[colIndex].Header.ToString();
            }

            for (int rowIndex = 2; rowIndex < table.Rows.Count; rowIndex++)
            {
                table.Cells[rowIndex, 0].TextString = this.CrossingReportInfo[rowIndex - 2].Index.ToString();
                table.Cells[rowIndex, 1].TextString = this.CrossingReportInfo[rowIndex - 2].Pipe1Name;
                // Diameters and thicknesses print as whole numbers; elevations and gap print with
                // three decimals.
                table.Cells[rowIndex, 2].TextString = this.CrossingReportInfo[rowIndex - 2].Pipe1Diameter.ToString("N0");
                table.Cells[rowIndex, 3].TextString = this.CrossingReportInfo[rowIndex - 2].Pipe1Thickness.ToString("N0");
                table.Cells[rowIndex, 4].TextString = this.CrossingReportInfo[rowIndex - 2].Pipe1Top.ToString("N3");
                table.Cells[rowIndex, 5].TextString = this.CrossingReportInfo[rowIndex - 2].Pipe1Bottom.ToString("N3");

                table.Cells[rowIndex, 6].TextString = this.CrossingReportInfo[rowIndex - 2].Pipe2Name;
                table.Cells[rowIndex, 7].TextString = this.CrossingReportInfo[rowIndex - 2].Pipe2Diameter.ToString("N0");
                table.Cells[rowIndex, 8].TextString = this.CrossingReportInfo[rowIndex - 2].Pipe2Thickness.ToString("N0");
                table.Cells[rowIndex, 9].TextString = this.CrossingReportInfo[rowIndex - 2].Pipe2Top.ToString("N3");
                table.Cells[rowIndex, 10].TextString = this.CrossingReportInfo[rowIndex - 2].Pipe2Bottom.ToString("N3");
                table.Cells[rowIndex, 11].TextString = this.CrossingReportInfo[rowIndex - 2].GapDistance.ToString("N3");
            }

            return table;
        }

        /// <summary>
        /// Returns the id of the table style stored under keyName. An existing style is returned
        /// unchanged, and desc is then ignored. Otherwise the "L80" text style is ensured and a new
        /// style is added, and both are committed before returning.
        /// </summary>
        private ObjectId CreateTableStyle(Database db, string keyName, string desc)
        {
            ObjectId tableStyleId = ObjectId.Null;

            using (Transaction tran = db.TransactionManager.StartTransaction())
            {
                ObjectId dictId = db.TableStyleDictionaryId;
                DBDictionary tableStyleDict = tran.GetObject(dictId, OpenMode.ForWrite) as DBDictionary;

                if (tableStyleDict.Contains(keyName))
                {
                    tableStyleId = tableStyleDict.GetAt(keyName);
                }
                else
                {
                    ObjectId textStyleDictId = db.TextStyleTableId;
                    TextStyleTable textStyleTable = tran.GetObject(textStyleDictId, OpenMode.ForWrite) as TextStyleTable;

                    // Created only when absent, so an existing "L80" keeps its own font and size.
                    if (!textStyleTable.Has("L80"))
                    {
                        TextStyleTableRecord textStyleTableRecord = new TextStyleTableRecord();

                        textStyleTableRecord.Name = "L80";
                        textStyleTableRecord.FileName = "simplex.shx";
                        textStyleTableRecord.TextSize = 1;

                        textStyleTable.Add(textStyleTableRecord);
                        tran.AddNewlyCreatedDBObject(textStyleTableRecord, true);
                    }

                    ObjectId textStyleId = textStyleTable["L80"];
                    TableStyle ts = new TableStyle();

                    // SetAt adds the new style to the dictionary and returns its id. The
                    // properties are set afterwards, and the object is then registered with the
                    // transaction.
                    tableStyleId = tableStyleDict.SetAt(keyName, ts);
                    ts.Name = keyName;
                    ts.Description = desc;
                    ts.FlowDirection = Autodesk.AutoCAD.DatabaseServices.FlowDirection.TopToBottom;

                    ts.VerticalCellMargin = 1;
                    ts.HorizontalCellMargin = 1;

                    ts.BitFlags = 1;

                    // Title, data and header rows all share the same "L80" text style.
                    ts.SetTextStyle(textStyleId, (int)RowType.TitleRow);
                    ts.SetTextStyle(textStyleId, (int)RowType.DataRow);
                    ts.SetTextStyle(textStyleId, (int)RowType.HeaderRow);

                    // The title is aligned top-left; headers and data are centred in their cells.
                    ts.SetAlignment(CellAlignment.TopLeft, (int)RowType.TitleRow);
                    ts.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.DataRow);
                    ts.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.HeaderRow);

                    tran.AddNewlyCreatedDBObject(ts, true);
                }

                tran.Commit();
            }

            return tableStyleId;
        }

        /// <summary>
        /// Writes the report to a new .xlsx workbook through Excel automation, with headers in row
        /// 1 and one data row per crossing.
        /// </summary>
        private void ExcelSaveClickHandler(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            saveFileDialog.FileName = "PipeCrossingData";
            saveFileDialog.Filter = "Excel 2007 document|*.xlsx";
            saveFileDialog.DefaultExt = ".xlsx";

            bool? dialogVal = saveFileDialog.ShowDialog();

            // Anything other than a confirmed save, including closing the dialog, exits without
            // starting Excel.
            if (dialogVal != true) return;

            Excel.Application excelApp = null;
            Excel.Workbook excelWorkBook = null;

            try
            {
                string fileName = saveFileDialog.FileName;

                // An existing file at the chosen path is deleted first. If it is locked, the
                // exception reaches the catch below and nothing is written.
                if (System.IO.File.Exists(fileName))
                {
                    System.IO.File.Delete(fileName);
                }

                excelApp = new Excel.Application();
                excelWorkBook = excelApp.Workbooks.Add(Type.Missing);

                // Looks up the first sheet by the name "Sheet1" in the freshly created workbook.
                Excel.Worksheet excelWorkSheet  = excelWorkBook.Sheets["Sheet1"];

                // Excel cells are 1-based, so grid column 0 goes to column 1. Data starts at row
                // 2, so report index 0 lands in row 2.
                for (int cellIndex = 0; cellIndex < this.InfoGrid.Columns.Count; cellIndex++)
                {
                    excelWorkSheet.Cells[1, cellIndex + 1] = this.InfoGrid.Columns[cellIndex].Header.ToString();
                }

                for (int index = 0; index < this.CrossingReportInfo.Count; index++)
                {
                    excelWorkSheet.Cells[2 + index, 1] = this.CrossingReportInfo[index].Index;
                    excelWorkSheet.Cells[2 + index, 2] = this.CrossingReportInfo[index].Pipe1Name;
                    // Formatted values are written as strings; Index and GapDistance are the only
                    // values written as raw numbers.
                    excelWorkSheet.Cells[2 + index, 3] = this.CrossingReportInfo[index].Pipe1Diameter.ToString("N0");
                    excelWorkSheet.Cells[2 + index, 4] = this.CrossingReportInfo[index].Pipe1Thickness.ToString("N0");
                    excelWorkSheet.Cells[2 + index, 5] = this.CrossingReportInfo[index].Pipe1Top.ToString("N3");
                    excelWorkSheet.Cells[2 + index, 6] = this.CrossingReportInfo[index].Pipe1Bottom.ToString("N3");

                    excelWorkSheet.Cells[2 + index, 7] = this.CrossingReportInfo[index].Pipe2Name;
                    excelWorkSheet.Cells[2 + index, 8] = this.CrossingReportInfo[index].Pipe2Diameter.ToString("N0");
                    excelWorkSheet.Cells[2 + index, 9] = this.CrossingReportInfo[index].Pipe2Thickness.ToString("N0");
                    excelWorkSheet.Cells[2 + index, 10] = this.CrossingReportInfo[index].Pipe2Top.ToString("N3");
                    excelWorkSheet.Cells[2 + index, 11] = this.CrossingReportInfo[index].Pipe2Bottom.ToString("N3");

                    excelWorkSheet.Cells[2 + index, 12] = this.CrossingReportInfo[index].GapDistance;
                }

                excelWorkBook.SaveAs(fileName, Type.Missing,
              Type.Missing, Type.Missing, Type.Missing, Type.Missing,
              Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing,
              Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch (Exception ex)
            {
                // Any failure, from the file delete through SaveAs, is shown to the user. The
                // finally block then still closes Excel.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                CleanupExcel(excelApp, excelWorkBook);
            }
        }

        /// <summary>
        /// The nulls cover a failure before Excel or the workbook was created. The workbook closes
        /// with false, discarding unsaved changes, but a file already written by SaveAs stays on
        /// disk. The application object is then quit and its COM reference released.
        /// </summary>
        private void CleanupExcel(Excel.Application app, Excel.Workbook workbook)
        {
            if (workbook != null) workbook.Close(false, Type.Missing, Type.Missing);

            if (app != null)
            {
                app.Quit();
                Marshal.ReleaseComObject(app);
            }
        }
        #endregion

        /// <summary>
        /// Zooms to a 30 × 30 unit window centred on the selected row's crossing point, using Z 0
        /// for both corners.
        /// </summary>
        private void infoGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (this.InfoGrid.SelectedItem != null)
            {
                CrossingReportRowInfo selRow = this.InfoGrid.SelectedItem as CrossingReportRowInfo;

                Point3d ptMin = new Point3d(selRow.Intersect.X - 15, selRow.Intersect.Y - 15, 0);
                Point3d ptMax = new Point3d(selRow.Intersect.X + 15, selRow.Intersect.Y + 15, 0);

                MiscUtil.ZoomWindow(Application.DocumentManager.MdiActiveDocument.Editor, ptMin, ptMax);
            }
        }
    }

    /// <summary>
    /// Basic class to store crossings report related info
    /// </summary>
    public class CrossingReportRowInfo
    {
        /// <summary>
        /// 1-based position of the crossing, matching the INDEX# printed in its label.
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// The crossing point returned by IntersectWith, used as the leader anchor and as the zoom
        /// centre.
        /// </summary>
        public Point3d Intersect { get; set; }
        public string Pipe1Name { get; set; }
        /// <summary>
        /// Inner diameter or width multiplied by 1000; the thickness values below are scaled the
        /// same way.
        /// </summary>
        public double Pipe1Diameter { get; set; }
        public double Pipe1Thickness { get; set; }
        /// <summary>
        /// Outer top elevation in drawing units: centreline Z plus half the inner height plus the
        /// wall thickness.
        /// </summary>
        public double Pipe1Top { get; set; }
        public double Pipe1Bottom { get; set; }
        public string Pipe2Name { get; set; }
        public double Pipe2Diameter { get; set; }
        public double Pipe2Thickness { get; set; }
        public double Pipe2Top { get; set; }
        public double Pipe2Bottom { get; set; }
        /// <summary>
        /// Vertical clearance between the pipes' outer surfaces; 0 when they clash.
        /// </summary>
        public double GapDistance { get; set; }
    }
}
