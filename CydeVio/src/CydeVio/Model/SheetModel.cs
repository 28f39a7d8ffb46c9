/*
 * One report sheet whose rows all share record type T, along with the sheet, surface and unit
 * names. The two-argument constructor sets surface and unit to empty strings; the parameterless
 * one leaves every property null.
 */
using System.Collections.Generic;

namespace CydeVio.Model
{
    public class SheetModel<T>
    {
        public List<ReportRowsModel<T>> Rows { get; set; }
        public string sheetName { get; set; }
        public string surfaceName { get; set; }
        public string drawingUnit { get; set; }

        /// <summary>
        /// The reportUnit argument is stored in drawingUnit.
        /// </summary>
        public SheetModel(List<ReportRowsModel<T>> Rows, string sheetName, string surfaceName, string reportUnit) 
        {
            this.Rows = Rows;
            this.sheetName = sheetName;
            this.surfaceName = surfaceName;
            this.drawingUnit = reportUnit;
        }

        public SheetModel() { }

        public SheetModel(List<ReportRowsModel<T>> Rows, string sheetName)
        {
            this.Rows = Rows;
            this.sheetName = sheetName;
            this.surfaceName = string.Empty;
            this.drawingUnit = string.Empty;
        }
    }
}
