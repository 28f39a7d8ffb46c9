/*
 * Builds an Excel workbook in memory with EPPlus and writes it to disk. The constructor prepares
 * the package, and AddSheet then adds one formatted sheet per call. Each sheet has a title,
 * optional surface and unit lines, a header taken from the record's properties plus the
 * depth-result keys, a range label above the depth columns, and one row per record. ExportExcel
 * must come last, since it replaces any existing file with everything added so far.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using CydeVio.Model;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace CydeVio.Services
{
    public class ExportToExcel
    {
        private ExcelPackage excelFile { get; set; }

        public ExportToExcel()
        {
            excelFile = new ExcelPackage();
        }

        /// <summary>
        /// The header comes from the first row's record type and depth keys, so Rows must not be
        /// empty, since First throws otherwise. Every row must also hold every depth key of the
        /// first row.
        /// </summary>
        public void AddSheet<T>(SheetModel<T> sheet)
        {
            int currentRow = 1;
            double lastColumnWidth = 15;

     

            var sheetT = sheet;
            var worksheet = excelFile.Workbook.Worksheets.Add(sheetT.sheetName);

            worksheet.Cells[currentRow, 1].Value = sheetT.sheetName + " Report";
            currentRow++;

            if (!string.IsNullOrEmpty(sheetT.surfaceName))
            {
                worksheet.Cells[currentRow, 1].Value = "Surface Name:";
                worksheet.Cells[currentRow, 2].Value = sheetT.surfaceName;
                worksheet.Cells[currentRow, 1].Style.Font.Bold = true;
                currentRow++;
            }

            if (!string.IsNullOrEmpty(sheetT.drawingUnit))
            {
                worksheet.Cells[currentRow, 1].Value = "Drawing Unit:";
                worksheet.Cells[currentRow, 2].Value = sheetT.drawingUnit;
                worksheet.Cells[currentRow, 1].Style.Font.Bold = true;
                currentRow++;
            }

            // This leaves two blank rows, and the row just above the header later receives the
            // range label.
            currentRow += 2;

            var properties = sheetT.Rows.First().record.GetType().GetProperties();

            int i = 0;
            int j = 1;

            // add header
            for (i = 0; i < properties.Length; i++)
            {
                if (properties[i].Name.Equals("id", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var title = Common.Functions.ConvertCamelCaseToTitleCase(properties[i].Name);

                if (title == "Grade")
                {
                    title = "Grade %";
                }

                worksheet.Cells[currentRow, j].Value = title;
                worksheet.Cells[currentRow, j].Style.Font.Bold = true;
                worksheet.Cells[currentRow, j].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                j++;

            }

           

            var depthHeaders = sheetT.Rows.First().depthResults.Keys;

            // The depth keys fill the columns directly after the property columns, in the
            // dictionary's key order.
            for (; i - properties.Length < sheetT.Rows.First().depthResults.Keys.Count; i++)
            {

                worksheet.Cells[currentRow, j].Value = sheetT.Rows.First().depthResults.Keys.ToList()[i - properties.Length];
                worksheet.Cells[currentRow, j].Style.Font.Bold = true;
                worksheet.Cells[currentRow, j].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                j++;
            }

            

            // This width is read before AutoFitColumns runs and is reapplied afterwards to the
            // range-label column.
            var lastColumnWidthRecord = worksheet.Column(j).Width;
            
            if (sheetT.Rows.First().depthResults.Keys.Count != 0)
            {
                // The label sits above the middle of the depth columns by integer division. For
                // example, four keys in columns 5–8 leave j at 9, so the label goes in column 9 −
                // 2 = 7.
                worksheet.Cells[currentRow - 1, j - depthHeaders.Count/2].Value = sheetT.sheetName + " Range";
                worksheet.Cells[currentRow - 1, j - depthHeaders.Count/2].Style.Font.Bold = true;
                worksheet.Cells[currentRow - 1, j - depthHeaders.Count / 2].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
            }
            else
            {
                worksheet.Cells[currentRow - 1, j - depthHeaders.Count / 2].Value = "";
            }

            int lastColumn = j - depthHeaders.Count / 2;

            using (ExcelRange rng = worksheet.Cells[currentRow, 1, currentRow, j - 1])
            {
                rng.Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
            }

            i = 0;
            j = 1;

            // Data rows start directly below the header row, and k is offset by currentRow + 1.
            for (int k = 0; k < sheetT.Rows.Count; k++)
            {
                var props = sheetT.Rows[k].record.GetType().GetProperties();
                var pipi = sheetT.Rows[k].record;

                foreach (var prop in props)
                {
                    if (prop.Name.Equals("id", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }
                    try
                    {
                        // Values are written as strings. A null property value makes ToString
                        // throw, which the catch turns into "-".
                        worksheet.Cells[k + currentRow + 1, j].Value = prop.GetValue(pipi, null).ToString();
                        worksheet.Cells[k + currentRow + 1, j].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    }
                    catch (Exception e)
                    {
                        // if the value cannot be read, write a placeholder
                        worksheet.Cells[k + currentRow + 1, j].Value = "-";
                        worksheet.Cells[k + currentRow + 1, j].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;
                    }
                    j++;
                }

                foreach (var key in depthHeaders)
                {
                    
                    // Depth values keep their original type. A key missing from this row throws
                    // and is not caught here.
                    worksheet.Cells[k + currentRow + 1, j].Value = sheetT.Rows[k].depthResults[key];
                    worksheet.Cells[k + currentRow + 1, j].Style.HorizontalAlignment = ExcelHorizontalAlignment.Center;

                    j++;
                }
                j = 1;
            }
            

            // This bolds the title row across as many columns as the record has properties.
            worksheet.Cells[1, 1, 1, properties.Length].Style.Font.Bold = true;

           

            // Autofit the worksheet columns
            worksheet.Cells.AutoFitColumns();

            // Restores a fixed width on the range-label column so that autofit of its long label
            // does not widen it.
            worksheet.Column(lastColumn).Width = lastColumnWidthRecord;

        }

        /// <summary>
        /// Returns false and shows a message box on any failure, including a locked existing file
        /// or an invalid path.
        /// </summary>
        public bool ExportExcel(string filePath)
        {
            try
            {
                // Check if the file exists and delete it
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                int j = 1;
                // Save the Excel file
                var out_file = new FileInfo(filePath);
                // The target folder is created if absent, so a nested output path does not fail on
                // save.
                Directory.CreateDirectory(out_file.DirectoryName);
                excelFile.SaveAs(out_file);
                Console.WriteLine($"Excel file created successfully at {filePath}");
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show($"Error creating Excel file: {ex.Message}");
                return false;
            }
        }
    }
}
