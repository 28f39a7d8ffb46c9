using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices;


namespace NorriLix.DesignConnect
{
    public class Controller
    {


        public MainView view;
        Model model;

        /// <summary>
        /// The constructor builds the view and model, fills the network list, and then blocks in a
        /// modal window until the window is closed.
        /// </summary>
        public Controller()
        {
            view = new MainView(this);
            model = new Model(this);

            //populate network name combobox
            string[] networkNames = model.GetAvailableNetworks();
            view.UpdateAvailableNetworks(networkNames);

            //show modal window
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(view);
        }

        /// <summary>
        /// Event handler for the saveMapping Button
        /// </summary>
        /// <param name="Sender"> object that calls the event handler</param>
        /// <param name="e.Routedeventaguments"> Routed events are defined with RoutedEventArgs, which defines how long an event persists and where it goes after the event raises</param>
        public void SaveMappingClickHandler(object sender, RoutedEventArgs e)
        {
            bool? isValid = view.ShowSaveDialog("Save Field Mapping", "mapping", ".map", "Mapping file|*.map", true);
            if (isValid == true)
            {
                model.SaveMappingToFile(view.GetSaveFilePath());

            }

        }


        /// <summary>
        /// Event handler for the loadMapping Button
        /// </summary>
        /// <param name="Sender"> object that calls the event handler</param>
        /// <param name="e.Routedeventaguments"> Routed events are defined with RoutedEventArgs, which defines how long an event persists and where it goes after the event raises</param>
        public void LoadMappingClickHandler(object sender, RoutedEventArgs e)
        {
            bool? isValid = view.ShowOpenDialog("Load Field Mapping", ".map", "Mapping file|*.map");
            if (isValid == true)
            {
                // clear data first
                model.Clear();

                model.LoadMappingFromFile(view.GetOpenFilePath());

                // clear view
                view.Clear();
                // Deselecting the network and detaching the items source leaves no grid rows bound
                // to the old field layout.
                view.networkNameCmbBox.SelectedIndex = -1;
                view.networkDataGrid.ItemsSource = null;
                view.RemoveAllFields();

                //add new fields to datagrid (and existing field to the dropdown selectors)
                view.AddFields(model.GetFieldNames());
                // Export and update stay disabled until data is previewed or imported again for
                // the new mapping.
                view.ToggleUpdateDrawingButton(false);
                view.ToggleExportButton(false);
            }

        }








        /// <summary>
        /// Event handler for the clear Button
        /// </summary>
        /// <param name="Sender"> object that calls the event handler</param>
        /// <param name="e.Routedeventaguments"> Routed events are defined with RoutedEventArgs, which defines how long an event persists and where it goes after the event raises</param>
        public void ClearClickHandler(object sender, RoutedEventArgs e)
        {
            model.Clear();
            view.Clear();
        }

        /// <summary>
        /// Event handler for the .addfieldButton
        /// </summary>
        /// <param name="Sender"> object that calls the event handler</param>
        /// <param name="e.Routedeventaguments"> Routed events are defined with RoutedEventArgs, which defines how long an event persists and where it goes after the event raises</param>
        public void AddFieldButtonClickHandler(object sender, RoutedEventArgs e)
        {
            // get a new column with empty values then add to model
            view.AddBlankField();
            model.AddField();
        }

        /// <summary>
        /// Event handler for the removefieldButton
        /// </summary>
        /// <param name="Sender"> object that calls the event handler</param>
        /// <param name="e.Routedeventaguments"> Routed events are defined with RoutedEventArgs, which defines how long an event persists and where it goes after the event raises</param>
        public void RemoveFieldButtonClickHandler(object sender, RoutedEventArgs e)
        {
            // get selected ComboBox column in the mapping Datagrid, identify the index, remove field in model and view
            model.RemoveField();
            view.RemoveField();
            view.UpdateDataGridItems(model.rows);

        }


        /// <summary>
        /// Event handler for the fieldCombobox that opens when we click on the column in the Mapping Datagrid
        /// </summary>
        /// <param name="Sender"> object that calls the event handler</param>
        /// <param name="e.Routedeventaguments"> Routed events are defined with RoutedEventArgs, which defines how long an event persists and where it goes after the event raises</param>
        public void FieldCmbBoxSelectionChangedHandler(object sender, SelectionChangedEventArgs e)
        {
            // getting the index of the column that was clicked and the value of the selected column
            string val = e.AddedItems[0].ToString();
            ComboBox cmb = sender as ComboBox;
            // This expects the ComboBox to sit directly inside a column header. Any other parent
            // gives null and fails on the next line.
            DataGridColumnHeader columnHeader = cmb.Parent as DataGridColumnHeader;
            DataGridColumn targetColumn = columnHeader.Column;

            // if either the start or end MH is selected, make them read only so they can't be edited
            if (val == "Start MH" || val == "End MH" || val == "Length" || val == "Area" || val == "Alignment")
            {
                targetColumn.IsReadOnly = true;
            }
            else
            {
                targetColumn.IsReadOnly = false;
            }


            // update the column in the model's mapping using the index of the column that was clicked and the value of the selected field
            model.UpdateField(targetColumn.DisplayIndex, val);


        }

        /// <summary>
        /// Event handler for the PreviewDataButton.ID2014
        /// </summary>
        /// <param name="Sender"> object that calls the event handler</param>
        /// <param name="e.Routedeventaguments"> Routed events are defined with RoutedEventArgs, which defines how long an event persists and where it goes after the event raises</param>
        public void PreviewDataButtonClickHandler(object sender, RoutedEventArgs e)
        {

            string networkName = view.GetSelectedNetworkName();
            // With no network selected, nothing is generated and the buttons keep their current
            // state.
            if (string.IsNullOrEmpty(networkName)) return;

            // request datafields through model and update datagrid with new items
            view.UpdateDataGridItems(model.GenerateNetworkData(networkName));
            view.ToggleExportButton(true);
            view.ToggleUpdateDrawingButton(true);
        }

        /// <summary>
        /// Event handler for the Export Button.ID2014
        /// </summary>
        /// <param name="Sender"> object that calls the event handler</param>
        /// <param name="e.Routedeventaguments"> Routed events are defined with RoutedEventArgs, which defines how long an event persists and where it goes after the event raises</param>
        public void ExportButtonClickHandler(object sender, RoutedEventArgs e)
        {

            bool? isValid = view.ShowSaveDialog("Export Data", "designsheet", ".xlsx", "Excel Workbook|*.xlsx|Excel 97-2003 Workbook|*.xls",false);
            if (isValid == true)
            {
                // request Model to exportData with the full file path
                model.ExportToExcel(view.GetSaveFilePath());
            }
        }

        /// <summary>
        /// Event handler for the Import Button.
        /// </summary>
        /// <param name="Sender"> object that calls the event handler</param>
        /// <param name="e.Routedeventaguments"> Routed events are defined with RoutedEventArgs, which defines how long an event persists and where it goes after the event raises</param>
        public void ImportButtonClickHandler(object sender, RoutedEventArgs e)
        {
            bool? isValid = view.ShowOpenDialog("Import Data", ".xlsx", "Excel Workbook|*.xlsx|Excel 97-2003 Workbook|*.xls");
            if (isValid == true)
            {
                // request Model to import the data from the selected excel file
                model.ImportFromExcel(view.GetOpenFilePath());
            }

        }


        /// <summary>
        /// This function is called when the excel data import is complete
        /// </summary>
        public void OnImportComplete()
        {
            // clear old fields and setup new ones
            view.RemoveAllFields();
            view.AddFields(model.GetFieldNames());


            // pass modified data:     
            DataItem[] items = model.rows;
            view.UpdateDataGridItems(items);
            UpdateGridColours();
            view.ToggleExportButton(true);
            view.ToggleUpdateDrawingButton(true);



        }




        /// <summary>
        /// Event handler for the NetworkName Combobox that appears when we select the data according to the DesignConnect design workspace structure. ID2014
        /// </summary>
        /// <param name="Sender"> object that calls the event handler</param>
        /// <param name="e.Routedeventaguments"> Routed events are defined with RoutedEventArgs, which defines how long an event persists and where it goes after the event raises</param>
        public void NetworkNameSelectionChangedHandler(object sender, RoutedEventArgs e)
        {


            // update network name in model from view
            model.networkName = view.GetSelectedNetworkName();
            // Any change of network invalidates the loaded data, so export and drawing update are
            // disabled until preview or import runs again.
            view.ToggleExportButton(false);
            view.ToggleUpdateDrawingButton(false);

            // An empty or null network name disables preview and import.
            if (!string.IsNullOrEmpty(model.networkName))
            {

                view.TogglePreviewDataButton(true);
                view.ToggleImportButton(true);
            }
            else
            {
                view.TogglePreviewDataButton(false);
                view.ToggleImportButton(false);
            }
        }


        /// <summary>
        /// Event handler for the Update Drawing button
        /// </summary>
        /// <param name="Sender"> object that calls the event handler</param>
        /// <param name="e.Routedeventaguments"> Routed events are defined with RoutedEventArgs, which defines how long an event persists and where it goes after the event raises</param>
        public void UpdateDrawingClickHandler(object sender, RoutedEventArgs e)
        {
            // call the model's update drawing method to update the AutoCAD drawing with any changes made
            model.UpdateDrawing();

            // The colours are recomputed after writing to the drawing, so values that now match
            // lose their yellow.
            UpdateGridColours();

        }


        /// <summary>
        /// Event handler for all the cells within the datagrid that changes color to yellow when the value in the cell is different from the value in autocad
        /// </summary>
        /// <param name="Sender"> object that calls the event handler</param>
        /// <param name="e.Routedeventaguments"> Routed events are defined with RoutedEventArgs, which defines how long an event persists and where it goes after the event raises</param>
        public void DataGridCellEditEndingHandler(object sender, DataGridCellEditEndingEventArgs e)
        {


            // when a field in the dataview is edited
            if (e.EditAction == DataGridEditAction.Commit)
            {
                // get data grid cell value
                string val = ((TextBox)e.EditingElement).Text;
                // get the name of the column
                string colName = model.GetFieldNames()[e.Column.DisplayIndex];
                // Only the "Start RIM", "End RIM" and "Slope" columns are rounded to 2 decimals,
                // the inverts and HGLs to 3, and "Size" to a whole number; for example, 12.3456
                // entered in Start Invert becomes "12.346". If the text doesn't parse, the handler
                // returns before recolouring, so the cell keeps its old highlight.
                double temp = 0f;
                if (colName == "Start RIM" || colName == "End RIM" || colName == "Slope")
                {
                    if (!double.TryParse(val, out temp)) return;
                    val = temp.ToString("N2");
                    ((TextBox)e.EditingElement).Text = val;
                }
                else if (colName == "Start Invert" || colName == "End Invert" || colName == "HGL Down" || colName == "HGL Up")
                {
                    if (!double.TryParse(val, out temp)) return;
                    val = temp.ToString("N3");
                    ((TextBox)e.EditingElement).Text = val;
                }
                else if (colName == "Size")
                {
                    if (!double.TryParse(val, out temp)) return;
                    val = temp.ToString("N0");
                    ((TextBox)e.EditingElement).Text = val;
                }

                // get cell value in the Autocad data (if it exists)
                // update the cell color depending on whether the overall row existed in the autocad data or the cell value is different from the autocad value
                UpdateCellColour(e.Row.GetIndex(), e.Column.DisplayIndex, val);

            }

        }


        /// <summary>
        /// Event handler for the maindialog window close button
        /// </summary>
        /// <param name="Sender"> object that calls the event handler</param>
        /// <param name="e.Routedeventaguments"> Routed events are defined with RoutedEventArgs, which defines how long an event persists and where it goes after the event raises</param>
        public void MainViewClosingHandler(object sender, CancelEventArgs e)
        {
            // User settings are saved whenever the window closes, whichever way it closes.
            Settings.Default.Save();
        }


        /// <summary>
        /// This function updates all the cell colors based on whether they are different from what exists in the autocad data and the row highlighting if that exists in the DB
        /// </summary>
        void UpdateGridColours()
        {
            string[] fields = model.GetFieldNames();
            DataItem[] rows = model.rows;


            // iterate through all values in model.data and update the view colors as necessary
            for (int i = 0; i < rows.Length; i++)
            {
                // find the current datagridrow
                if (view.networkDataGrid.ItemsSource == null) return;
                // ContainerFromIndex returns null for rows that have no generated container, and
                // that null is then passed on to ChangeCellColour and ChangeRowColour.
                DataGridRow datagridrow = view.networkDataGrid.ItemContainerGenerator.ContainerFromIndex(i) as DataGridRow;


                // clear all color highlighting on the row, and then recolor cells then the row at the end
                for (int c = 2; c < view.networkDataGrid.Columns.Count; c++)
                {
                    view.ChangeCellColour(view.networkDataGrid.Columns[c], datagridrow, Colors.Transparent, i);
                }









                // An empty handle string means this row has no matching pipe in the named network,
                // so the whole row turns red and no cell comparison is made.
                string htemp = model.GetPipeHandleString(model.networkName, i);



                // if the row exists (if the ID higlight for the row should exist)
                if (htemp != "")
                {
                    // starts at 2 since the checkbox and id column always exist
                    for (int j = 2; j < rows[i].data.Length; j++)
                    {
                        // init gridcell
                        string val = rows[i].data[j];



                        // compare to see if they are equal
                        if (!model.ComparePipeAndField(htemp, fields[j], val))
                        {
                            view.ChangeCellColour(view.networkDataGrid.Columns[j], datagridrow, Colors.Yellow, i);
                        }





                    }



                }
                else // if the pipe doesn't exist in the datagrid set the entire row to red
                {

                    view.ChangeRowColour(datagridrow, Colors.Red);
                }






            }


        }

        /// <summary>
        /// This function updates an individual cell's colour from its value and the given values.
        /// </summary>
        /// <param name="rowInd">row number </param>
        /// <param name="columnInd">column number</param>
        /// <param name="newval">new value to compare</param>
        void UpdateCellColour(int rowInd, int columnInd, string newval)
        {
            DataGridColumn dataGridColumn = view.networkDataGrid.Columns[columnInd];
            DataGridRow datagridrow = view.networkDataGrid.ItemContainerGenerator.ContainerFromIndex(rowInd) as DataGridRow;





            string id = model.GetPipeHandleString(model.networkName, rowInd);


            // A row with no pipe handle is marked red as a whole, and its individual cell is not
            // compared.
            if (id == "")
            {

                view.ChangeRowColour(datagridrow, Colors.Red);

            }
            else
            {
                // clear the red identification
                SolidColorBrush brush = (SolidColorBrush)datagridrow.Background;
                if (brush.Color == Colors.Red)
                {
                    view.ChangeRowColour(datagridrow, Colors.Transparent);
                }




                // Test to see if the values are identical
                string[] fieldnames = model.GetFieldNames();
                if (!model.ComparePipeAndField(id, fieldnames[columnInd], newval))
                {
                    // 0 is passed as the index here, whereas UpdateGridColours passes the row
                    // index.
                    view.ChangeCellColour(dataGridColumn, datagridrow, Colors.Yellow, 0);
                }
                else
                {
                    view.ChangeCellColour(dataGridColumn, datagridrow, Colors.Transparent, 0);
                }

            }








        }













    }










    /// <summary>
    /// This holds one grid row as strings, one per field, in the same order as the model's field
    /// names.
    /// </summary>
    public class DataItem
    {
        public string[] data { get; set; }
        public bool Exists { get; set; }
        public DataItem(string[] data)
        {
            this.data = data;
        }
    }

}
