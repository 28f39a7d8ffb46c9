using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.IO;
using System.Security;
using System.Text;

namespace qExcl
{
    namespace qEnums
    {
        /// <summary>The names of the styles a report registers (AddStyle) and its cells use.</summary>
        public enum exclStyles
        {
            MainHeader, FirstHeader, SecondHeader, Default, Casual, CasualDouble, CasualDouble1, CasualDouble2, CasualDouble3,
            CasualDouble4, CasualItalic, CasualItalicDouble, Custom1, Custom2, Custom3, Custom4, Custom5, Custom6, Custom7,
            Custom8, Custom9, Custom10, Custom11
        }
    }

    /// <summary>One cell: its style, value and type ("string" or "double").</summary>
    public class exclCell
    {
        public qEnums.exclStyles Style;
        public object Value;
        public string Type;
    }

    /// <summary>
    /// One spreadsheet row (written for the build: missing from the first commit). Merge is the
    /// number of extra columns the first cell spans.
    /// </summary>
    public class exclRow
    {
        public List<exclCell> Cells = new List<exclCell>();
        public string nameGroup = "";
        public int Merge;

        public exclRow() { }
        public exclRow(exclRow other)
        {
            Cells = new List<exclCell>(other.Cells);
            nameGroup = other.nameGroup;
            Merge = other.Merge;
        }

        public void Add(qEnums.exclStyles style, object value, string type) => Cells.Add(new exclCell { Style = style, Value = value, Type = type });

        public void AddEmptyCells(qEnums.exclStyles style, int count)
        {
            for (int i = 0; i < count; i++) Add(style, "", "string");
        }

        public void Clear()
        {
            Cells = new List<exclCell>();
            nameGroup = "";
            Merge = 0;
        }
    }
}

namespace qXML_Excel_Ouput
{
    /// <summary>
    /// Writes an Excel 2003 XML (SpreadsheetML) workbook (written for the build: missing from the
    /// first commit): styles first, then worksheets row by row. A "Default" style is always there.
    /// </summary>
    public class qXmlExclOut : IDisposable
    {
        private readonly StreamWriter w;

        public qXmlExclOut(string path)
        {
            w = new StreamWriter(path, false, new UTF8Encoding(false));
            w.WriteLine("<?xml version=\"1.0\"?>");
            w.WriteLine("<?mso-application progid=\"Excel.Sheet\"?>");
            w.WriteLine("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">");
        }

        private static string A(string name, string value) => string.IsNullOrEmpty(value) ? "" : " " + name + "=\"" + SecurityElement.Escape(value) + "\"";

        public void StartWriteStyles()
        {
            w.WriteLine(" <Styles>");
            w.WriteLine("  <Style ss:ID=\"Default\" ss:Name=\"Normal\"/>");
        }

        /// <summary>
        /// A named style: alignment, the bottom, left, right and top borders (line style and weight),
        /// font (name, family, size, bold, italic, underline, colour), interior colour and pattern,
        /// number format. Empty values are left out.
        /// </summary>
        public void AddStyle(string name, string hAlign, string vAlign,
            string bottomLine, string bottomWeight, string leftLine, string leftWeight,
            string rightLine, string rightWeight, string topLine, string topWeight,
            string fontName, string fontFamily, string fontSize, string bold, string italic, string underline, string fontColor,
            string interiorColor, string pattern, string numberFormat)
        {
            if (name == "Default") return;
            w.WriteLine("  <Style" + A("ss:ID", name) + ">");
            w.WriteLine("   <Alignment" + A("ss:Horizontal", hAlign) + A("ss:Vertical", vAlign) + "/>");
            var borders = new[] { ("Bottom", bottomLine, bottomWeight), ("Left", leftLine, leftWeight), ("Right", rightLine, rightWeight), ("Top", topLine, topWeight) };
            if (borders.Any(b => b.Item2 != ""))
            {
                w.WriteLine("   <Borders>");
                foreach (var b in borders.Where(b => b.Item2 != ""))
                    w.WriteLine("    <Border" + A("ss:Position", b.Item1) + A("ss:LineStyle", b.Item2) + A("ss:Weight", b.Item3) + "/>");
                w.WriteLine("   </Borders>");
            }
            w.WriteLine("   <Font" + A("ss:FontName", fontName) + A("x:Family", fontFamily) + A("ss:Size", fontSize) + A("ss:Bold", bold)
                + A("ss:Italic", italic) + A("ss:Underline", underline) + A("ss:Color", fontColor) + "/>");
            if (interiorColor != "")
                w.WriteLine("   <Interior" + A("ss:Color", interiorColor) + A("ss:Pattern", pattern) + "/>");
            if (numberFormat != "")
                w.WriteLine("   <NumberFormat" + A("ss:Format", numberFormat) + "/>");
            w.WriteLine("  </Style>");
        }

        public void FinishWriteStyles() => w.WriteLine(" </Styles>");

        public void StartWorkSheet(string name, int rowCount, int colCount)
        {
            w.WriteLine(" <Worksheet" + A("ss:Name", name) + ">");
            w.WriteLine("  <Table ss:ExpandedColumnCount=\"" + colCount + "\" ss:ExpandedRowCount=\"" + rowCount + "\">");
        }

        public void AddRow(qExcl.exclRow row)
        {
            w.WriteLine("   <Row>");
            for (int i = 0; i < row.Cells.Count; i++)
            {
                var c = row.Cells[i];
                bool number = c.Type == "double";
                string value = number ? Convert.ToDouble(c.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(c.Value);
                w.WriteLine("    <Cell" + A("ss:StyleID", c.Style.ToString()) + (i == 0 && row.Merge > 0 ? A("ss:MergeAcross", row.Merge.ToString()) : "")
                    + "><Data ss:Type=\"" + (number ? "Number" : "String") + "\">" + SecurityElement.Escape(value) + "</Data></Cell>");
            }
            w.WriteLine("   </Row>");
        }

        public void FinishWorkSheet()
        {
            w.WriteLine("  </Table>");
            w.WriteLine(" </Worksheet>");
        }

        public void Save()
        {
            w.WriteLine("</Workbook>");
            w.Flush();
        }

        public void Dispose() => w.Dispose();

        /// <summary>The widest row's column count, merged columns included.</summary>
        public static int countColumns(List<qExcl.exclRow> rows) => rows.Count == 0 ? 0 : rows.Max(r => r.Cells.Count + r.Merge);
    }
}
