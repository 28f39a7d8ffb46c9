/*
 * Runs a window that finds crossings among Civil 3D pipes the user selects, classifies each
 * crossing by vertical clearance or clash, and reuses the same results for drawing output and
 * export. The Analyze handler fills the shared CrossingReportInfo collection. The grid shows that
 * collection through its binding, and the table and Excel handlers read it afterward, so Analyze
 * must run before either of them can produce rows. Each result row keeps its plan crossing point,
 * so selecting a grid row can zoom the editor to it. Inserting a table first makes sure a named
 * table style exists, in its own transaction, and then builds the table from the grid's column
 * headers and the collection.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using Application = Microsoft.Office.Interop.Excel.Application;
using Table = Autodesk.AutoCAD.DatabaseServices.Table;
using System.IO;

namespace NorriLix.PipeCrossing
{
	public partial class PipeCrossingView : System.Windows.Window
	{
		public ObservableCollection<CrossingReportRowInfo> CrossingReportInfo { get; set; }
		public PipeCrossingView()
		{
			// Assigned before InitializeComponent so the collection exists when the grid's binding
			// to this property is set up; the property raises no change notice, so replacing the
			// instance later would leave the grid on the old one.
			CrossingReportInfo = new ObservableCollection<CrossingReportRowInfo>();
			InitializeComponent();
		}
		/// <summary>
		/// Tests every unordered pair of selected pipes for plan intersections. At each usable
		/// crossing it computes the outer top and bottom elevations of both pipes, a clearance or
		/// clash label, an optional leader tag and a report row. Results from the previous run are
		/// dropped before the prompt, so cancelling the selection leaves the grid empty.
		/// </summary>
		private void AnalyzeClickHandler(object sender, RoutedEventArgs e)
		{
			PipeCrossingReport.Analyze(CrossingReportInfo, CreateTagsCheckBox.IsChecked == true);
		}

		/// <summary>
		/// Reads only the in-memory results, so the table reflects the last Analyze run even if the
		/// drawing has changed since.
		/// </summary>
		private void InsertTableClickHandler(object sender, RoutedEventArgs e)
		{
			if (InfoGrid.Items.Count <= 0)
			{
				MessageBox.Show("Table does not contain any rows!");
				return;
			}

			PipeCrossingReport.InsertTable(Headers(), CrossingReportInfo);
		}

		/// <summary>
		/// Writes the results to a new workbook through Excel automation; any exception, including
		/// one from the file delete or a COM call, is shown in a message box.
		/// </summary>
		private void ExcelSaveClickHandler(object sender, RoutedEventArgs e)
		{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.FileName = "PipeCrossingData";
			saveFileDialog.Filter = "Excel 2007 document|*.xlsx";
			saveFileDialog.DefaultExt = ".xlsx";
			if (saveFileDialog.ShowDialog() != true) return;
			try
			{
				PipeCrossingReport.SaveToExcel(saveFileDialog.FileName, Headers(), CrossingReportInfo);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>The grid's column headers, which the table and the sheet copy.</summary>
		private List<string> Headers()
		{
			var headers = new List<string>();
			foreach (var column in InfoGrid.Columns) headers.Add(column.Header.ToString());
			return headers;
		}

		private void infoGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// SelectedItem is null when the selection is cleared, such as when Analyze empties the
			// collection, so nothing is zoomed then.
			if (InfoGrid.SelectedItem != null)
			{
				var selectedRowInfo = InfoGrid.SelectedItem as CrossingReportRowInfo;

				// Zooms to a 30 by 30 drawing-unit window centred on the crossing; both corners
				// use Z 0 because only the plan position is used.
				var xMin = new Point3d(selectedRowInfo.Intersect.X - 15, selectedRowInfo.Intersect.Y - 15, 0);
				var xMax = new Point3d(selectedRowInfo.Intersect.X + 15, selectedRowInfo.Intersect.Y + 15, 0);

				var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application
					.DocumentManager.MdiActiveDocument;
				var editor = doc.Editor;
				MiscUtil.ZoomWindow(editor, xMin, xMax);
			}
		}
	}

	/// <summary>
	/// The window's work (analysis, table, workbook), apart from the window so that it runs
	/// without WPF: the view's handlers call it with the grid's rows and column headers.
	/// </summary>
	public static class PipeCrossingReport
	{
		/// <summary>
		/// Tests every unordered pair of selected pipes for plan intersections. At each usable
		/// crossing it computes the outer top and bottom elevations of both pipes, a clearance or
		/// clash label, an optional leader tag and a report row. Results from the previous run are
		/// dropped before the prompt, so cancelling the selection leaves the grid empty.
		/// </summary>
		public static void Analyze(ObservableCollection<CrossingReportRowInfo> CrossingReportInfo, bool createTags)
		{
			var civilDocument = CivilApplication.ActiveDocument;

			var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application
				.DocumentManager.MdiActiveDocument;
			var editor = doc.Editor;
			var db = doc.Database;

			// Clear previous data
			CrossingReportInfo.Clear();

			// Create layer needed for labels
			MiscUtil.AddLayer(db, "C-PIPE-LABL");
			MiscUtil.AddLayer(db, "C-NODE-PIPE");

			// Filter AECC_PIPE entities only
			var pipeFilter = new[]
				{ new TypedValue(0, "AECC_PIPE") };
			// Group code 0 is the entity type, so the selection only accepts objects whose type
			// name is AECC_PIPE.
			var filter = new SelectionFilter(pipeFilter);

			var options = new PromptSelectionOptions();
			options.MessageForAdding = "Select pipes";

			// Select a set of pipes
			var selRes = editor.GetSelection(options, filter);
			if (selRes.Status != PromptStatus.OK) return;

			// Access pipes and get intersect point
			var ss = selRes.Value;
			// The transaction stays open for the whole pairing pass because tags are appended in
			// it and only persist on the single commit at the end.
			using (var tr = db.TransactionManager.StartTransaction())
			{
				var pipes = new List<Pipe>();
				foreach (SelectedObject objId in ss)
				{
					// Openned for read
					var pipe = tr.GetObject(objId.ObjectId, OpenMode.ForRead) as Pipe;
					pipes.Add(pipe);
				}
				for (var i = 0; i < pipes.Count; i++)
				{
					var pipe1 = pipes[i];
					// j starts at i + 1 so each pair is tested once, with pipe1 always the earlier
					// pipe in the selection set; with n pipes that is n(n-1)/2 tests, so 4 pipes
					// give 6.
					for (var j = i + 1; j < pipes.Count; j++)
					{
						var pipe2 = pipes[j];

						// Exclude connected pipes
						var cPts = new Point3dCollection();
						// Points lying on both pipes are gathered here; the elevation of each pipe
						// at such a point is worked out separately below from the plan X and Y.
						pipe1.IntersectWith(pipe2, Intersect.OnBothOperands, cPts, IntPtr.Zero, IntPtr.Zero);
						foreach (Point3d pt in cPts)
						{
							// Pipes whose end points coincide in plan, by exact X and Y equality
							// on any of the four end pairings, count as connected: the break
							// leaves this pair's point loop, so the pair adds no rows at all.
							if (pipe1.StartPoint.X == pipe2.EndPoint.X && pipe1.StartPoint.Y == pipe2.EndPoint.Y ||
								pipe1.EndPoint.X == pipe2.StartPoint.X && pipe1.EndPoint.Y == pipe2.StartPoint.Y ||
								pipe1.StartPoint.X == pipe2.StartPoint.X && pipe1.StartPoint.Y == pipe2.StartPoint.Y ||
								pipe1.EndPoint.X == pipe2.EndPoint.X && pipe1.EndPoint.Y == pipe2.EndPoint.Y)
							{
								break;
							}
							// Numbering follows the collection size, so indices run 1, 2, 3 across
							// all pairs in the order rows are added.
							var curIndex = CrossingReportInfo.Count + 1;
							var pipe1InnerDiameter = pipe1.InnerDiameterOrWidth;
							var pipe1Thickness = pipe1.WallThickness;
							var pipe2InnerDiameter = pipe2.InnerDiameterOrWidth;
							var pipe2Thickness = pipe2.WallThickness;

							Point3d pipe1intersectElevation = new Point3d();
							Point3d pipe2intersectElevation = new Point3d();
							// Each pipe is projected vertically at the plan crossing point to get
							// its own elevation there; if either projection fails, the point is
							// skipped with no row, no tag and no index used up.
							if (!pipe1.GetProject2dPointVertically(new Point2d(pt.X, pt.Y), ref pipe1intersectElevation))
									continue;
							if (!pipe2.GetProject2dPointVertically(new Point2d(pt.X, pt.Y), ref pipe2intersectElevation))
									continue;


							// Top and bottom are the outer extents around the projected elevation,
							// each half the inner height plus the wall away; Z 10.000, inner
							// height 0.300 and wall 0.020 give top 10.170 and bottom 9.830.
							var p1Top = pipe1intersectElevation.Z + pipe1.InnerHeight * 0.5 + pipe1.WallThickness;
							var p1Bottom = pipe1intersectElevation.Z - pipe1.InnerHeight * 0.5 - pipe1.WallThickness;

							var p2Top = pipe2intersectElevation.Z + pipe2.InnerHeight * 0.5 + pipe2.WallThickness;
							var p2Bottom = pipe2intersectElevation.Z - pipe2.InnerHeight * 0.5 - pipe2.WallThickness;

							// Stays 0 for every clash case; only the two separated cases below
							// assign a clearance.
							var gapDistance = 0.0;

							// Each case lists the upper pipe first; %%C is the AutoCAD control
							// code for the diameter symbol, placed after the inner height scaled
							// by 1000.
							var str = "CROSSING DATA\n" +
									"INDEX# = " + curIndex.ToString() + "\n";
							// Pipe 1 is entirely below pipe 2, so the clearance is pipe 2 bottom
							// minus pipe 1 top: 10.000 - 9.500 gives 0.500. These first two
							// branches are the only non-overlap cases, so every later branch is an
							// overlap.
							if (p1Top < p2Bottom)
							{
								gapDistance = Math.Abs(p2Bottom - p1Top);
								str +=
									(pipe2.InnerHeight * 1000D).ToString("N0") + "%%C TOP = " + p2Top.ToString("N3") + "\n" +
									(pipe2.InnerHeight * 1000D).ToString("N0") + "%%C BOT = " + p2Bottom.ToString("N3") + "\n" +
									(pipe1.InnerHeight * 1000D).ToString("N0") + "%%C TOP = " + p1Top.ToString("N3") + "\n" +
									(pipe1.InnerHeight * 1000D).ToString("N0") + "%%C BOT = " + p1Bottom.ToString("N3") + "\n" +
									"Delta Gap between ComponentType: " + gapDistance.ToString("N3");
							}
							else if (p1Bottom > p2Top)
							{
								gapDistance = Math.Abs(p2Top - p1Bottom);
								str +=
									(pipe1.InnerHeight * 1000D).ToString("N0") + "%%C TOP = " + p1Top.ToString("N3") + "\n" +
									(pipe1.InnerHeight * 1000D).ToString("N0") + "%%C BOT = " + p1Bottom.ToString("N3") + "\n" +
									(pipe2.InnerHeight * 1000D).ToString("N0") + "%%C TOP = " + p2Top.ToString("N3") + "\n" +
									(pipe2.InnerHeight * 1000D).ToString("N0") + "%%C BOT = " + p2Bottom.ToString("N3") + "\n" +
									"Delta Gap between ComponentType: " + gapDistance.ToString("N3");
							}
							else if (p1Top <= p2Top && p1Bottom >= p2Bottom)
							{
								// Pipe 1's outer extents lie within pipe 2's, which counts as a
								// full clash, and the next branch is the reverse containment;
								// pipes with equal extents meet this branch first.
								str +=
									(pipe2.InnerHeight * 1000D).ToString("N0") + "%%C TOP = " + p2Top.ToString("N3") + "\n" +
									(pipe2.InnerHeight * 1000D).ToString("N0") + "%%C BOT = " + p2Bottom.ToString("N3") + "\n" +
									(pipe1.InnerHeight * 1000D).ToString("N0") + "%%C TOP = " + p1Top.ToString("N3") + "\n" +
									(pipe1.InnerHeight * 1000D).ToString("N0") + "%%C BOT = " + p1Bottom.ToString("N3") + "\n" +
									"THERE IS A CLASH BETWEEN PIPES - FULL";
							}
							else if (p1Top >= p2Top && p1Bottom <= p2Bottom)
							{
								str +=
									(pipe1.InnerHeight * 1000D).ToString("N0") + "%%C TOP = " + p1Top.ToString("N3") + "\n" +
									(pipe1.InnerHeight * 1000D).ToString("N0") + "%%C BOT = " + p1Bottom.ToString("N3") + "\n" +
									(pipe2.InnerHeight * 1000D).ToString("N0") + "%%C TOP = " + p2Top.ToString("N3") + "\n" +
									(pipe2.InnerHeight * 1000D).ToString("N0") + "%%C BOT = " + p2Bottom.ToString("N3") + "\n" +
									"THERE IS A CLASH BETWEEN PIPES - FULL";
							}
							else if (p1Top >= p2Top && p1Bottom >= p2Bottom)
							{
								// The remaining overlaps are partial: here pipe 1 reaches above
								// pipe 2's top while its bottom sits above pipe 2's bottom, so
								// pipe 1 is listed first as the upper pipe.
								str +=
									(pipe1.InnerHeight * 1000D).ToString("N0") + "%%C TOP = " + p1Top.ToString("N3") + "\n" +
									(pipe1.InnerHeight * 1000D).ToString("N0") + "%%C BOT = " + p1Bottom.ToString("N3") + "\n" +
									(pipe2.InnerHeight * 1000D).ToString("N0") + "%%C TOP = " + p2Top.ToString("N3") + "\n" +
									(pipe2.InnerHeight * 1000D).ToString("N0") + "%%C BOT = " + p2Bottom.ToString("N3") + "\n" +
									"THERE IS A CLASH BETWEEN PIPES - PARTIAL";
							}
							else if (p1Top <= p2Top && p1Bottom <= p2Bottom)
							{
								// Mirror case, where pipe 2 is the higher of the two overlapping
								// pipes and is listed first.
								str +=
									(pipe2.InnerHeight * 1000D).ToString("N0") + "%%C TOP = " + p2Top.ToString("N3") + "\n" +
									(pipe2.InnerHeight * 1000D).ToString("N0") + "%%C BOT = " + p2Bottom.ToString("N3") + "\n" +
									(pipe1.InnerHeight * 1000D).ToString("N0") + "%%C TOP = " + p1Top.ToString("N3") + "\n" +
									(pipe1.InnerHeight * 1000D).ToString("N0") + "%%C BOT = " + p1Bottom.ToString("N3") + "\n" +
									"THERE IS A CLASH BETWEEN PIPES - PARTIAL";
							}


							// Write to drawing
							var space = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
							if (createTags)
							{
								// The tag is an MLeader whose MText sits 10 drawing units up and
								// right of the crossing, with one leader line ending at the
								// crossing point and a zero-size arrowhead.
								var dynText = new MText();
								dynText.Layer = "C-PIPE-LABL";
								dynText.Contents = str;
								dynText.Location = new Point3d(pt.X + 10.0, pt.Y + 10.0, pt.Z);
								dynText.Height = 1.0;
								dynText.Rotation = 0.0;

								var leader = new MLeader();
								leader.Layer = "C-PIPE-LABL";
								leader.ContentType = ContentType.MTextContent;
								leader.MText = dynText;
								leader.TextHeight = 1.0;
								// AddLeaderLine returns the new line's index, which the arrow size
								// call needs to target that line.
								var index = leader.AddLeaderLine(pt);
								leader.SetArrowSize(index, 0.0);

								space.AppendEntity(leader);
								tr.AddNewlyCreatedDBObject(leader, true);
							}

							// Sizes are stored scaled by 1000, so 0.300 becomes 300, while tops,
							// bottoms and gap stay in drawing elevation units; Intersect is kept
							// for the zoom in infoGrid_SelectionChanged.
							var newReportRow = new CrossingReportRowInfo();
							newReportRow.Index = curIndex;
							newReportRow.Intersect = pt;
							newReportRow.Pipe1Name = pipe1.Name;
							newReportRow.Pipe1Diameter = pipe1InnerDiameter * 1000;
							newReportRow.Pipe1Thickness = pipe1Thickness * 1000;
							newReportRow.Pipe1Top = p1Top;
							newReportRow.Pipe1Bottom = p1Bottom;
							newReportRow.Pipe2Name = pipe2.Name;
							newReportRow.Pipe2Diameter = pipe2InnerDiameter * 1000;
							newReportRow.Pipe2Thickness = pipe2Thickness * 1000;
							newReportRow.Pipe2Top = p2Top;
							newReportRow.Pipe2Bottom = p2Bottom;
							newReportRow.GapDistance = gapDistance;
							CrossingReportInfo.Add(newReportRow);
						}
					}
				}

				// One commit covers all tags; if an exception escapes earlier, the transaction is
				// disposed uncommitted and no tags remain, though rows already added to the
				// collection stay.
				tr.Commit();
			}

			MiscUtil.FlushGraphics();
		}

		/// <summary>
		/// Reads only the in-memory results, so the table reflects the last Analyze run even if the
		/// drawing has changed since.
		/// </summary>
		public static void InsertTable(IList<string> headers, IList<CrossingReportRowInfo> CrossingReportInfo)
		{
			var civilDocument = CivilApplication.ActiveDocument;

			var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
			var editor = doc.Editor;
			var db = doc.Database;

			// Create layer needed for labels
			MiscUtil.AddLayer(db, "C-PIPE-TABL");

			// Pick insertion point
			var insRes = editor.GetPoint("Select table insertion point");
			if (insRes.Status != PromptStatus.OK) return;

			var insPt = insRes.Value;

			// The style is found or created and committed in its own transaction before the table
			// uses its ObjectId.
			var tableStyleId = CreateTableStyle(db, "Crossing", "Pipe Crossing Table");

			// The table is built outside any transaction and only becomes part of the database
			// when it is appended to the current space below.
			var table = GenerateTable(insPt, tableStyleId, headers, CrossingReportInfo);

			// Write to drawing
			using (var tr = db.TransactionManager.StartTransaction())
			{
				var space = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
				space.AppendEntity(table);
				tr.AddNewlyCreatedDBObject(table, true);
				tr.Commit();
			}

			MiscUtil.FlushGraphics();
		}

		/// <summary>
		/// Builds a table sized to the results: row 0 holds the title, row 1 the grid headers and
		/// rows 2 onward one crossing each, so 3 crossings give 5 rows by 12 columns.
		/// </summary>
		private static Table GenerateTable(Point3d insertionPoint, ObjectId tableStyleId, IList<string> headers, IList<CrossingReportRowInfo> CrossingReportInfo)
		{
			var tbl = new Table();
			tbl.Layer = "C-PIPE-TABL";
			tbl.Position = insertionPoint;

			// Set to rows and columns
			tbl.SetSize(CrossingReportInfo.Count + 2, headers.Count);
			tbl.TableStyle = tableStyleId;
			tbl.SetRowHeight(2.5);
			tbl.SetColumnWidth(25);

			// Header and info
			tbl.Cells[0, 0].TextString = "Pipe Crossing Table\n" + "Calculation by : " + Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("LOGINNAME") + "\nDated : " + DateTime.Now.ToLongDateString();

			// Set column names
			for (var i = 0; i < tbl.Columns.Count; i++)
			{
				// Header text comes from the grid columns, so the data cell positions below must
				// follow the same column order as the XAML.
				tbl.Cells[1, i].TextString = headers[i];
			}

			// Set target table rows
			for (var i = 2; i < tbl.Rows.Count; i++)
			{
				// Table row i maps to collection item i - 2 because of the two leading rows;
				// values use the same N0 and N3 formats the grid shows.
				tbl.Cells[i, 0].TextString = CrossingReportInfo[i - 2].Index.ToString();
				tbl.Cells[i, 1].TextString = CrossingReportInfo[i - 2].Pipe1Name;
				tbl.Cells[i, 2].TextString = CrossingReportInfo[i - 2].Pipe1Diameter.ToString("N0");
				tbl.Cells[i, 3].TextString = CrossingReportInfo[i - 2].Pipe1Thickness.ToString("N0");
				tbl.Cells[i, 4].TextString = CrossingReportInfo[i - 2].Pipe1Top.ToString("N3");
				tbl.Cells[i, 5].TextString = CrossingReportInfo[i - 2].Pipe1Bottom.ToString("N3");
				tbl.Cells[i, 6].TextString = CrossingReportInfo[i - 2].Pipe2Name;
				tbl.Cells[i, 7].TextString = CrossingReportInfo[i - 2].Pipe2Diameter.ToString("N0");
				tbl.Cells[i, 8].TextString = CrossingReportInfo[i - 2].Pipe2Thickness.ToString("N0");
				tbl.Cells[i, 9].TextString = CrossingReportInfo[i - 2].Pipe2Top.ToString("N3");
				tbl.Cells[i, 10].TextString = CrossingReportInfo[i - 2].Pipe2Bottom.ToString("N3");
				tbl.Cells[i, 11].TextString = CrossingReportInfo[i - 2].GapDistance.ToString("N3");
			}
			return tbl;
		}

		/// <summary>
		/// Returns the table style stored under keyName, creating it only when absent; an existing
		/// style is returned as is, so changes to the settings below do not reach drawings that
		/// already contain it.
		/// </summary>
		private static ObjectId CreateTableStyle(Autodesk.AutoCAD.DatabaseServices.Database db, string keyName, string desc)
		{
			ObjectId tsId = ObjectId.Null;
			using (var tr = db.TransactionManager.StartTransaction())
			{
				var tsDictId = db.TableStyleDictionaryId;
				var tsDict = tr.GetObject(tsDictId, OpenMode.ForWrite)
					as DBDictionary;

				if (tsDict.Contains(keyName))
				{
					tsId = tsDict[keyName];
				}
				else
				{
					var txtId = db.TextStyleTableId;
					var textStyleTable = tr.GetObject(txtId, OpenMode.ForWrite) as TextStyleTable;

					// Check a text style
					if (!textStyleTable.Has("L80"))
					{
						var txtStyleRecord = new TextStyleTableRecord();
						txtStyleRecord.Name = "L80";
						txtStyleRecord.FileName = "simplex.shx";
						txtStyleRecord.TextSize = 1.0;
						textStyleTable.Add(txtStyleRecord);
						tr.AddNewlyCreatedDBObject(txtStyleRecord, true);
					}
					var txtStyleId = textStyleTable["L80"];

					// Add a new table style.
					var tblStyle = new TableStyle();
					// SetAt adds the new style to the dictionary and returns its ObjectId before
					// its properties are set; AddNewlyCreatedDBObject later registers it with the
					// transaction.
					tsId = tsDict.SetAt(keyName, tblStyle);

					tblStyle.Name = keyName;
					tblStyle.Description = desc;
					tblStyle.FlowDirection = Autodesk.AutoCAD.DatabaseServices.FlowDirection.TopToBottom;
					tblStyle.VerticalCellMargin = 1.0;
					tblStyle.HorizontalCellMargin = 1.0;
					tblStyle.BitFlags = 1;

					// A failure here is only written to debug output; the style is still added and
					// committed with whatever settings succeeded.
					try
					{
						// Check adding style
						tblStyle.SetTextStyle(txtStyleId, (int)RowType.TitleRow);
						tblStyle.SetTextStyle(txtStyleId, (int)RowType.HeaderRow);
						tblStyle.SetTextStyle(txtStyleId, (int)RowType.DataRow);

						tblStyle.SetAlignment(CellAlignment.TopLeft, (int)RowType.TitleRow);
						tblStyle.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.HeaderRow);
						tblStyle.SetAlignment(CellAlignment.MiddleCenter, (int)RowType.DataRow);
					}
					catch (Exception ex)
					{
						Debug.WriteLine("Error setting text style: " + ex.Message);
					}
					tr.AddNewlyCreatedDBObject(tblStyle, true);
				}
				tr.Commit();
			}
			return tsId;
		}

		/// <summary>
		/// Writes the results to a new workbook through Excel automation; any exception, including
		/// one from the file delete or a COM call, is shown in a message box.
		/// </summary>
		public static void SaveToExcel(string fileName, IList<string> headers, IList<CrossingReportRowInfo> CrossingReportInfo)
		{
			// Save file to the selected location
			var fileLoc = fileName;
			// A file already at the chosen path is deleted first, so SaveAs writes a fresh
			// file.
			if (File.Exists(fileLoc))
			{
				File.Delete(fileLoc);
			}

			// Open excel application
			var excelApp = new Application();

			Workbook excelWorkBook = null;
			try
			{
				// Create excel workbook
				excelWorkBook = excelApp.Workbooks.Add(Type.Missing);

				// Create excel worksheet
				Worksheet excelWorkSheet = excelWorkBook.Sheets["Sheet1"];

				for (var i = 0; i < headers.Count; i++)
				{
					// Excel cells are 1-based, so grid column i becomes sheet column i + 1, and
					// data starts on row 2 below the headers.
					excelWorkSheet.Cells[1, i + 1] = headers[i];
				}
				for (var i = 0; i < CrossingReportInfo.Count; i++)
				{
					excelWorkSheet.Cells[2 + i, 1] = CrossingReportInfo[i].Index;
					excelWorkSheet.Cells[2 + i, 2] = CrossingReportInfo[i].Pipe1Name;
					// Sizes and elevations are written as text preformatted in the current
					// culture, while Index and GapDistance go in as numbers.
					excelWorkSheet.Cells[2 + i, 3] = CrossingReportInfo[i].Pipe1Diameter.ToString("N0");
					excelWorkSheet.Cells[2 + i, 4] = CrossingReportInfo[i].Pipe1Thickness.ToString("N0");
					excelWorkSheet.Cells[2 + i, 5] = CrossingReportInfo[i].Pipe1Top.ToString("N3");
					excelWorkSheet.Cells[2 + i, 6] = CrossingReportInfo[i].Pipe1Bottom.ToString("N3");
					excelWorkSheet.Cells[2 + i, 7] = CrossingReportInfo[i].Pipe2Name;
					excelWorkSheet.Cells[2 + i, 8] = CrossingReportInfo[i].Pipe2Diameter.ToString("N0");
					excelWorkSheet.Cells[2 + i, 9] = CrossingReportInfo[i].Pipe2Thickness.ToString("N0");
					excelWorkSheet.Cells[2 + i, 10] = CrossingReportInfo[i].Pipe2Top.ToString("N3");
					excelWorkSheet.Cells[2 + i, 11] = CrossingReportInfo[i].Pipe2Bottom.ToString("N3");
					excelWorkSheet.Cells[2 + i, 12] = CrossingReportInfo[i].GapDistance;
				}

				// Save the excel file under the captured location from the SaveFileDialog
				excelWorkBook.SaveAs(fileLoc, Type.Missing, Type.Missing, Type.Missing,
					Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange,
					Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			}
			finally
			{
				CleanupExcel(excelApp, excelWorkBook);
			}
		}

		/// <summary>
		/// Cleanup Excel COM object from memory
		/// </summary>
		/// <param name="app"></param>
		/// <param name="workbook"></param>
		private static void CleanupExcel(Application app, Workbook workbook)
		{
			// The null checks let this run with either object absent; after Quit, the COM
			// reference to the application is released.
			if (workbook != null) workbook.Close(false, Type.Missing, Type.Missing);
			if (app != null)
			{
				app.Quit();
				// (the stand-in's Excel is no COM object)
				if (Marshal.IsComObject(app)) Marshal.ReleaseComObject(app);
			}
		}
	}


	/// <summary>
	/// Data holder for one crossing, shown by the grid and read by the table and Excel export; it
	/// raises no change notifications, so a row shows the values set before it was added.
	/// </summary>
	public class CrossingReportRowInfo
	{
		public int Index { get; set; }
		public Point3d Intersect { get; set; }
		public string Pipe1Name { get; set; }
		/// <summary>
		/// Diameter and thickness hold model values times 1000; tops, bottoms and gap hold drawing
		/// elevation units, and GapDistance is 0 for clashes.
		/// </summary>
		public double Pipe1Diameter { get; set; }
		public double Pipe1Thickness { get; set; }
		public double Pipe1Top { get; set; }
		public double Pipe1Bottom { get; set; }
		public string Pipe2Name { get; set; }
		public double Pipe2Diameter { get; set; }
		public double Pipe2Thickness { get; set; }
		public double Pipe2Top { get; set; }
		public double Pipe2Bottom { get; set; }
		public double GapDistance { get; set; }

		public CrossingReportRowInfo()
		{ }
	}
}
