using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using AcadApp = Autodesk.AutoCAD.ApplicationServices;
using E = Microsoft.Office.Interop.Excel;  

namespace NorriLix.DesignConnect
{
    /// <summary>
    /// Interaction logic for ExcelSheetSelectView.xaml
    /// </summary>
    public partial class ExcelSheetSelectView : Window
    {
        /// <summary>
        /// Stays false unless OK is clicked. Cancel and the close button leave it false.
        /// </summary>
        public bool OkClicked { get; set; }
        public string SelectedSheetName { get; set; }
        public List<string> SheetNames { get; set; }

        public ExcelSheetSelectView(Window parentWindow, E.Workbook workbook)
        {
            InitializeComponent();

            // With WindowStartupLocation set to Manual, this puts the dialog's top-left corner on
            // the parent's.
            Left = parentWindow.Left;
            Top = parentWindow.Top;

            SheetNames = new List<string>();
            // Sheets are listed in workbook order.
            foreach (E.Worksheet sheet in workbook.Worksheets)
            {
                SheetNames.Add(sheet.Name);
            }
            sheetSelectComboBox.ItemsSource = SheetNames;
            OkClicked = false;
        }

        private void SheetNameSelectionChangedHandler(object sender, SelectionChangedEventArgs e)
        {
            SelectedSheetName = sheetSelectComboBox.SelectedItem.ToString();
            // OK is enabled only after a selection, so SelectedSheetName is set whenever OkClicked
            // is true.
            okButton.IsEnabled = true;
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            OkClicked = true;
            // The window is hidden, not closed, so the caller can still read OkClicked and
            // SelectedSheetName.
            Visibility = Visibility.Hidden;
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Hidden;
        }
    }
}
