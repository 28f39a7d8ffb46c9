/*
 * A WPF window showing a pipe-network table whose columns beyond the first two each take a field
 * name from a header combo box. Every button, selection and edit event goes to the Controller,
 * which calls back into the public methods to change the grid, the buttons and the file dialogs.
 * Each added column binds to data[n], where n is the column's position, so column order and each
 * item's data array stay aligned. Row and cell colouring fetch row containers and search the
 * visual tree, which only works for rows that have containers.
 */
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using System;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Win32;

namespace NorriLix.DesignConnect
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : Window
    {
        /// <summary>
        /// Choices offered in every header combo box; the format rules in AddFields match several
        /// of these names exactly.
        /// </summary>
        private string[] fieldList;
        private Controller controller;

        private SaveFileDialog saveDialog;
        private OpenFileDialog openDialog;

        public MainView(Controller controller)
        {
            this.InitializeComponent();

            fieldList = new string[] {"Start MH", "Start RIM", "Start Invert", "End MH", "End RIM", "End Invert",
							          "Length", "Slope", "Size", "HGL Down", "HGL Up", "Area", "RunOff CoEff", "Units",
									  "Population", "Alignment"};

            // With row virtualization off, a container exists for each row. ContainerFromIndex and
            // ContainerFromItem in the colouring methods can then return rows scrolled out of view
            // instead of null.
            networkDataGrid.EnableRowVirtualization = false;

            this.controller = controller;
            // Handlers are wired only after controller is assigned, because each subscription, and
            // every header combo box made later, reads that field.
            SetEventHandlers();
        }

        public void AddBlankField()
        {
            DataGridTextColumn tempCol = new DataGridTextColumn();
            // The path uses the column count before the add, so with two columns present the new
            // column binds data[2], the position it takes.
            tempCol.Binding = new Binding("data[" + networkDataGrid.Columns.Count + "]");
            tempCol.Header = CreateHeaderComboBox();
            networkDataGrid.Columns.Add(tempCol);
        }

        public void AddFields(string[] fieldNames)
        {
            // Names at indexes 0 and 1 are skipped, matching the two columns that RemoveAllFields
            // keeps. For names {"A","B","Length"} with two columns present, one column is added,
            // bound to data[2] and formatted N2.
            for (int i = 2; i < fieldNames.Length; i++)
            {
                DataGridTextColumn tempCol = new DataGridTextColumn();
                Binding tempBinding = new Binding("data[" + networkDataGrid.Columns.Count + "]");

                // Rim elevations, length and slope show two decimals, while inverts and HGL values
                // show three. Any other name gets no format.
                if (fieldNames[i] == "Start RIM" || fieldNames[i] == "End RIM" || fieldNames[i] == "Length" || fieldNames[i] == "Slope")
                    tempBinding.StringFormat = "N2";
                else if (fieldNames[i] == "Start Invert" || fieldNames[i] == "End Invert" || fieldNames[i] == "HGL Down" || fieldNames[i] == "HGL Up")
                    tempBinding.StringFormat = "N3";

                tempCol.Binding = tempBinding;
                networkDataGrid.Columns.Add(tempCol);
                ComboBox cmbBox = CreateHeaderComboBox();
                tempCol.Header = cmbBox;

                // The layout pass runs before SelectedValue is set. Setting it raises the
                // controller's selection handler attached in CreateHeaderComboBox, with the column
                // already in the grid.
                networkDataGrid.UpdateLayout();

                cmbBox.SelectedValue = fieldNames[i];
            }
        }

        public void RemoveAllFields()
        {
            // Deletes from the end until only the first two columns remain; with two or fewer
            // columns nothing happens.
            while (networkDataGrid.Columns.Count > 2)
            {
                networkDataGrid.Columns.RemoveAt(networkDataGrid.Columns.Count - 1);
            }
        }

        public void RemoveField()
        {
            if (networkDataGrid.Columns.Count > 2)
            {
                networkDataGrid.Columns.RemoveAt(networkDataGrid.Columns.Count - 1);
            }
        }

        public void Clear()
        {
            // Setting SelectedIndex to -1 clears the network choice, which raises SelectionChanged
            // to the controller when an item was selected.
            networkNameCmbBox.SelectedIndex = -1;
            networkDataGrid.ItemsSource = null;
            RemoveAllFields();

            this.ToggleUpdateDrawingButton(false);
            this.ToggleExportButton(false);
            this.ToggleImportButton(false);
            this.TogglePreviewDataButton(false);
        }

        public bool? ShowSaveDialog(string title, string defaultFileName, string defaultExt, string filter, bool overwritePrompt)
        {
            // A new dialog is made on each call and kept in the field so GetSaveFilePath can read
            // the chosen name afterwards. GetSaveFilePath therefore needs a prior call of this
            // method.
            saveDialog = new SaveFileDialog();
            saveDialog.Title = title;
            saveDialog.FileName = defaultFileName;
            saveDialog.DefaultExt = defaultExt;
            saveDialog.Filter = filter;
            saveDialog.OverwritePrompt = overwritePrompt;

            return saveDialog.ShowDialog();
        }

        public string GetSaveFilePath()
        {
            return saveDialog.FileName;
        }

        public bool? ShowOpenDialog(string title, string defaultExt, string filter)
        {
            // Kept in the field for GetOpenFilePath, which needs a prior call of this method.
            openDialog = new OpenFileDialog();
            openDialog.Title = title;
            openDialog.DefaultExt = defaultExt;
            openDialog.Filter = filter;

            return openDialog.ShowDialog();
        }

        public string GetOpenFilePath()
        {
            return openDialog.FileName;
        }

        // changes row colour
        public void ChangeRowColour(int index, Color color)
        {
            // An index at or past the item count is ignored. The layout pass and ScrollIntoView
            // bring the row forward before its container is fetched.
            if (index < networkDataGrid.Items.Count)
            {
                networkDataGrid.UpdateLayout();
                networkDataGrid.ScrollIntoView(networkDataGrid.Items[index]);
                DataGridRow row = (DataGridRow)networkDataGrid.ItemContainerGenerator.ContainerFromIndex(index);
                ChangeRowColour(row, color);
            }
        }

        public void ChangeRowColour(DataGridRow row, Color color)
        {
            row.Background = new SolidColorBrush(color);
        }

        public void ChangeCellColour(DataGridColumn column, DataGridRow row, Color color, int temp)
        {
            // The row's index selects the bound DataItem, which with the column identifies the
            // cell. If no cell container is found, the colours stay unchanged.
            int rowIndex = row.GetIndex();

            DataItem cells = this.networkDataGrid.Items[rowIndex] as DataItem;
            DataGridCell cell = TryToFindGridCell(this.networkDataGrid, new DataGridCellInfo(cells, column));

            if (cell != null)
            {
                cell.Background = new SolidColorBrush(color);
                cell.Foreground = new SolidColorBrush(Colors.Black);
            }
        }

        /// <summary>
        /// Returns null when the item has no row container or the column is not in the grid.
        /// Otherwise the cells presenter inside the row yields the cell at the column's index.
        /// </summary>
        private static DataGridCell TryToFindGridCell(DataGrid grid, DataGridCellInfo cellInfo)
        {
            DataGridCell result = null;
            var row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(cellInfo.Item);
            if (row != null)
            {
                int columnIndex = grid.Columns.IndexOf(cellInfo.Column);
                if (columnIndex > -1)
                {
                    DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
                    result = presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex) as DataGridCell;
                }
            }
            return result;
        }

        /// <summary>
        /// Depth-first search: each child is tested, then its own subtree is searched before the
        /// next sibling, and the first match is returned. With no match the result is null.
        /// </summary>
        private static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);
            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        public void UpdateAvailableNetworks(string[] networkNames)
        {
            this.networkNameCmbBox.ItemsSource = networkNames;
            // A new network list disables preview until the controller enables it again.
            previewDataButton.IsEnabled = false;
        }

        public void UpdateDataGridItems(DataItem[] data)
        {
            networkDataGrid.ItemsSource = data;
            networkDataGrid.UpdateLayout();
        }

        public void TogglePreviewDataButton(bool enabled)
        {
            previewDataButton.IsEnabled = enabled;
        }

        public void ToggleExportButton(bool enabled)
        {
            exportButton.IsEnabled = enabled;
        }

        public void ToggleImportButton(bool enabled)
        {
            importButton.IsEnabled = enabled;
        }

        public void ToggleUpdateDrawingButton(bool enabled)
        {
            updateDrawingButton.IsEnabled = enabled;
        }

        public string GetSelectedNetworkName()
        {
            // Null when nothing is selected, as after Clear.
            return (string)networkNameCmbBox.SelectedItem;
        }

        private void SetEventHandlers()
        {
            this.addNewFieldButton.Click += controller.AddFieldButtonClickHandler;
            this.removeFieldButton.Click += controller.RemoveFieldButtonClickHandler;
            this.previewDataButton.Click += controller.PreviewDataButtonClickHandler;
            this.exportButton.Click += controller.ExportButtonClickHandler;
            this.importButton.Click += controller.ImportButtonClickHandler;
            this.updateDrawingButton.Click += controller.UpdateDrawingClickHandler;
            this.clearButton.Click += controller.ClearClickHandler;
            this.saveMappingButton.Click += controller.SaveMappingClickHandler;
            this.loadMappingButton.Click += controller.LoadMappingClickHandler;
            this.networkNameCmbBox.SelectionChanged += controller.NetworkNameSelectionChangedHandler;
            this.networkDataGrid.CellEditEnding += controller.DataGridCellEditEndingHandler;
            this.Closing += controller.MainViewClosingHandler;
        }

        private ComboBox CreateHeaderComboBox()
        {
            ComboBox cmbBox = new ComboBox();
            // Every header offers the same fieldList and reports its changes to the controller,
            // which receives the combo box as sender.
            cmbBox.ItemsSource = fieldList;
            cmbBox.SelectionChanged += controller.FieldCmbBoxSelectionChangedHandler;
            
            return cmbBox;
        }
    }
}
