// Stand-in for Microsoft.Office.Interop.Excel: an in-process "Excel" whose workbooks are EPPlus
// packages, so that SaveAs writes and Open reads real .xlsx files. Only the members the code calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OfficeOpenXml;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSaveAsAccessMode { xlNoChange = 1, xlShared = 2, xlExclusive = 3 }
    public enum XlSaveConflictResolution { xlUserResolution = 1, xlLocalSessionChanges = 2, xlOtherSessionChanges = 3 }
    public enum XlCellType { xlCellTypeLastCell = 11 }
    public enum XlFileFormat { xlOpenXMLWorkbook = 51, xlWorkbookDefault = 51 }

    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();
        public bool DisplayAlerts { get; set; } = true;
        public void Quit() { foreach (var b in Workbooks.Open_.ToList()) b.Close(false); }
    }

    public class Workbooks : IEnumerable<Workbook>
    {
        internal readonly List<Workbook> Open_ = new List<Workbook>();
        /// <summary>A new workbook holds one sheet, "Sheet1", as Excel's does.</summary>
        public Workbook Add(object template = null)
        {
            var book = new Workbook(this, new ExcelPackage());
            book.Package.Workbook.Worksheets.Add("Sheet1");
            Open_.Add(book);
            return book;
        }
        public Workbook Open(string filename)
        {
            if (!File.Exists(filename)) throw new FileNotFoundException("'" + filename + "' could not be found.", filename);
            var book = new Workbook(this, new ExcelPackage(new FileInfo(filename)));
            Open_.Add(book);
            return book;
        }
        public int Count => Open_.Count;
        public IEnumerator<Workbook> GetEnumerator() => Open_.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Workbook
    {
        private readonly Workbooks owner;
        internal ExcelPackage Package;
        internal Workbook(Workbooks owner, ExcelPackage package) { this.owner = owner; Package = package; Sheets = new Sheets(this); }
        public Sheets Sheets { get; }
        /// <summary>The workbook's worksheets: here the same collection as Sheets.</summary>
        public Sheets Worksheets => Sheets;
        public XlFileFormat FileFormat => XlFileFormat.xlOpenXMLWorkbook;
        /// <summary>Writes the workbook as .xlsx to the path (the other arguments change nothing here).</summary>
        public void SaveAs(object Filename, object FileFormat = null, object Password = null, object WriteResPassword = null,
            object ReadOnlyRecommended = null, object CreateBackup = null, XlSaveAsAccessMode AccessMode = XlSaveAsAccessMode.xlNoChange,
            object ConflictResolution = null, object AddToMru = null, object TextCodepage = null, object TextVisualLayout = null, object Local = null)
        {
            Package.SaveAs(new FileInfo(Filename.ToString()));
        }
        /// <summary>Closes without saving (the code always saves with SaveAs first).</summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            Package.Dispose();
            owner.Open_.Remove(this);
        }
    }

    public class Sheets : IEnumerable
    {
        private readonly Workbook book;
        internal Sheets(Workbook book) { this.book = book; }
        private ExcelWorksheets All => book.Package.Workbook.Worksheets;
        public int Count => All.Count;
        /// <summary>By name or by 1-based position; an unknown one throws, as Excel's does.</summary>
        public Worksheet this[object index]
        {
            get
            {
                var ws = index is string name ? All[name] : All[Convert.ToInt32(index)];
                if (ws == null) throw new System.Runtime.InteropServices.COMException("Invalid index.");
                return new Worksheet(ws);
            }
        }
        /// <summary>Adds a sheet named "SheetN" (one past the highest N in use).</summary>
        public Worksheet Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            int n = All.Count + 1;
            while (All[$"Sheet{n}"] != null) n++;
            return new Worksheet(All.Add($"Sheet{n}"));
        }
        public IEnumerator GetEnumerator() => All.Select(ws => new Worksheet(ws)).GetEnumerator();
    }

    public class Worksheet
    {
        internal readonly ExcelWorksheet Sheet;
        internal Worksheet(ExcelWorksheet sheet) { Sheet = sheet; }
        public string Name { get => Sheet.Name; set => Sheet.Name = value; }
        public Range Cells => new Range(Sheet, 1, 1);
    }

    /// <summary>One cell (Cells is the sheet's first cell, from which the indexer and SpecialCells reach).</summary>
    public class Range
    {
        private readonly ExcelWorksheet sheet;
        internal Range(ExcelWorksheet sheet, int row, int column) { this.sheet = sheet; Row = row; Column = column; }
        public int Row { get; }
        public int Column { get; }
        private ExcelRange Cell => sheet.Cells[Row, Column];
        /// <summary>The cell at (row, column); assigning a value to it sets its value.</summary>
        public dynamic this[object row, object column]
        {
            get => new Range(sheet, Convert.ToInt32(row), Convert.ToInt32(column));
            set => new Range(sheet, Convert.ToInt32(row), Convert.ToInt32(column)).Value2 = value;
        }
        /// <summary>Numbers come back as double, text as string, an empty cell as null.</summary>
        public object Value2
        {
            get
            {
                var v = Cell.Value;
                if (v == null || v is string) return v;
                if (v is bool) return v;
                return Convert.ToDouble(v);
            }
            set => Cell.Value = value;
        }
        public object NumberFormat { get => Cell.Style.Numberformat.Format; set => Cell.Style.Numberformat.Format = value.ToString(); }
        /// <summary>xlCellTypeLastCell: the lower right corner of the used range.</summary>
        public Range SpecialCells(XlCellType type, object value = null)
        {
            var end = sheet.Dimension?.End;
            return new Range(sheet, end?.Row ?? 1, end?.Column ?? 1);
        }
    }
}
