using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using CydeVio.Common;
using CydeVio.Services;
using CydeVio.Model;
using System.Windows.Media;
using System.Windows.Data;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Runtime;

namespace CydeVio.PipeDataManager
{
    /// <summary>
    /// Interaction logic for PipeDataManager.xaml
    /// </summary>
    public partial class PipeDataManager : UserControl
    {
        /// <summary>
        /// Column table read by DataGrid_OnAutoGeneratingColumn. Each entry gives the view-model
        /// property name, the header text, whether values format as three-decimal numbers, whether
        /// the cell edits through a combo box, whether it is read-only, and which component type it
        /// belongs to. A generated property not listed for the current type is dropped from the
        /// grid. Combo-box entries use a name one character longer than the value property, because
        /// that path is built by removing the last character (Styles becomes Style, Sizes becomes
        /// Size).
        /// </summary>
        private readonly ColumnPropertyInfo[] _properties = new ColumnPropertyInfo[]
        {
            new ColumnPropertyInfo("Name", "Name", false, false, false, ComponentType.Pipe),
            new ColumnPropertyInfo("Description", "Description", false, false, false, ComponentType.Pipe),
            new ColumnPropertyInfo("Styles", "Style", false, true, false, ComponentType.Pipe),
            new ColumnPropertyInfo("Surfaces", "Surface", false, true, false, ComponentType.Pipe),
            new ColumnPropertyInfo("Alignments", "Alignment", false, true, false, ComponentType.Pipe),
            new ColumnPropertyInfo("StartMh", "Start Structure", false, false, true, ComponentType.Pipe),
            new ColumnPropertyInfo("EndMh", "End Structure", false, false, true, ComponentType.Pipe),
            new ColumnPropertyInfo("Diameters", "Width", true, true, false, ComponentType.Pipe),
            new ColumnPropertyInfo("Sizes", "Diameter/Height", true, true, false, ComponentType.Pipe),
            new ColumnPropertyInfo("AvgPipeDepth", "Avg Pipe Depth", true, false, false, ComponentType.Pipe),

            new ColumnPropertyInfo("Name", "Name", false, false, false, ComponentType.Structure),
            new ColumnPropertyInfo("Description", "Description", false, false, false, ComponentType.Structure),
            new ColumnPropertyInfo("Styles", "Style", false, true, false, ComponentType.Structure),
            new ColumnPropertyInfo("Surfaces", "Surface", false, true, false, ComponentType.Structure),
            new ColumnPropertyInfo("Alignments", "Alignment", false, true, false, ComponentType.Structure),
            new ColumnPropertyInfo("Rim", "Rim", true, false, false, ComponentType.Structure),
            new ColumnPropertyInfo("Depth", "Depth", true, false, false, ComponentType.Structure)
        };
        /// <summary>
        /// Binds the tree and grid to the view model and routes its dialog requests to
        /// MessageBoxDisplayRequestHandler.
        /// </summary>
        public PipeDataManager(MainViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
            vm.MessageBoxDisplayRequested += MessageBoxDisplayRequestHandler;


        }

        /// <summary>
        /// Maps the view model's Error code to a title and text, shows a blocking dialog, and
        /// reports a refusal by setting e.Cancel. Only ComponentNameAlreadyExists asks Yes/No, so
        /// it is the only case where the answer can cancel. The others show OK and leave Cancel
        /// untouched. An unlisted error shows an OK dialog with empty title and text.
        /// GroupNameAlreadySaved and ComponentNameAlreadyExists read e.Parameters[0], so whoever
        /// raises them must supply at least one parameter.
        /// </summary>
        private void MessageBoxDisplayRequestHandler(object sender, MessageBoxDisplayEventArgs e)
        {
            string messageBoxText = "";
            string messageBoxTitle = "";
            MessageBoxButton button = MessageBoxButton.OK;

            // Here, you can add more conditions to handle different error types and different messages
            if (e.Error == Error.GroupNameAlreadyExists)
            {
                messageBoxTitle = "Name Already Exists";
                messageBoxText = "Another group has that name. Please try again.";
            }
            else if (e.Error == Error.GroupNameAlreadySaved)
            {
                messageBoxTitle = "Save Error";
                messageBoxText = "Group " + e.Parameters[0] + " is currently saved under this name and is being edited.\nPlease save those changes first or try another name.";
            }
            else if (e.Error == Error.PipesRemainingNotConnected)
            {
                messageBoxTitle = "Error";
                messageBoxText = "Remaining pipes will not be connected. Please try again.";
            }
            else if (e.Error == Error.ComponentNameAlreadyExists)
            {
                messageBoxTitle = "Component Name Already Exists";
                messageBoxText = "Name already exists, rename to " + e.Parameters[0];
                button = MessageBoxButton.YesNo;
            }

            MessageBoxResult result = MessageBox.Show(messageBoxText, messageBoxTitle, button);
            if (result == MessageBoxResult.Cancel || result == MessageBoxResult.No)
                e.Cancel = true;
        }

        /// <summary>
        /// Only network nodes change the view model's selection; selecting any other kind of node
        /// leaves SelectedNetwork as it was.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Check if the new selected item is of type NetworkViewModel
            if (e.NewValue is NetworkViewModel selectedNetwork)
            {
                // Get the MainViewModel
                if (this.DataContext is MainViewModel mainViewModel)
                {
                    // Set the selected Network
                    mainViewModel.SelectedNetwork = selectedNetwork;
                }
            }
        }


        /// <summary>
        /// Selects the clicked item so a right-click also fires SelectedItemChanged before anything
        /// else handles the press. The preview event tunnels through every ancestor item, so the
        /// outermost item's handler runs first. Its search still starts from OriginalSource, so it
        /// finds the innermost item, the one actually clicked. Marking the event handled stops the
        /// other item handlers from reselecting.
        /// </summary>
        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);

            if (treeViewItem != null)
            {
                treeViewItem.IsSelected = true;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns the nearest TreeViewItem at or above source in the visual tree, or null when
        /// source is null or no item encloses it.
        /// </summary>
        static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }

        /// <summary>
        /// Zooms the drawing to the grid's selected component, with the domain string choosing
        /// between a pipe lookup and a structure lookup by name. Nothing happens when no row is
        /// selected, the row is not a ComponentViewModel, or no object has that name.
        /// </summary>
        private void ComponentGrids_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // instantiate zoom manager and highlight object on selection change.
            ZoomingManager zm = new ZoomingManager();

            if (componentGrids.SelectedItem is ComponentViewModel componentVM)
            {
                string domain = componentVM.Component.Domain.ToString();

                // The zoom targets the editor of the currently active drawing.
                var editor = Application.DocumentManager.MdiActiveDocument.Editor;
                if (domain == "Pipe")
                {
                    Pipe pipe = Functions.GetPipeByName(componentVM.Component.Name.ToString());
                    if (pipe != null)
                    {
                        zm.ZoomAndHighlight(pipe.ObjectId, editor);
                    }
                }

                if (domain == "Structure")
                {
                    Structure structure = Functions.GetStructureByName(componentVM.Component.Name.ToString());
                    if (structure != null)
                    {
                        zm.ZoomAndHighlight(structure.ObjectId, editor);
                    }
                }
            }
        }

        /// <summary>
        /// Runs once for each public property while the grid generates its columns. The property
        /// name and the selected group's Type pick an entry from _properties, and no match cancels
        /// the column. Each kept column gets a TextBlock style whose data trigger paints the cell
        /// light gray while the bound item's Modified flag is true.
        /// </summary>
        private void DataGrid_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Grab a hold of the view model bound to this view.
            var mainViewModel = DataContext as MainViewModel;

            // This returns the first property from the properties list where the property type matches the current component type.
            // If the causing event is concerning a structure component, the same process is completed with the overall property list.
            if (mainViewModel != null)
            {
                // The same property name, such as Name, has separate Pipe and Structure entries,
                // so the group type decides which entry applies.
                ComponentType componentType = mainViewModel.SelectedComponentGroup.Type;
                var property = _properties
                    .FirstOrDefault(property => property.Name.Equals(e.PropertyName)
                                                && componentType == property.Type);

                if (property == null)
                {
                    e.Cancel = true;
                }
                else
                {
                    // The trigger's Binding is set later in each branch, because its path depends
                    // on whether the column is a combo box or a text column.
                    var dataGridStyle = new Style(typeof(TextBlock));
                    var trigger = new DataTrigger { Value = true };
                    trigger.Setters.Add(new Setter(TextBlock.BackgroundProperty, Brushes.LightGray));
                    dataGridStyle.Triggers.Add(trigger);

                    if (property.IsComboBoxColumn)
                    {
                        // Combo columns bind two sibling properties. The longer name (e.g. Styles)
                        // supplies the list of choices through its Value. The shorter name
                        // (Style), found by dropping the last character, holds the chosen Value
                        // and the Modified flag. The cell's text and the combo's text both bind
                        // that shorter Value.
                        var valueBinding = new Binding(e.PropertyName.Remove(e.PropertyName.Length - 1) + ".Value");

                        var valueElementFactory = new FrameworkElementFactory(typeof(TextBlock));
                        var displayBinding = new Binding(e.PropertyName.Remove(e.PropertyName.Length - 1) + ".Value");
                        if (property.IsNumeric)
                            displayBinding.StringFormat = "N3";
                        valueElementFactory.SetBinding(TextBlock.TextProperty, displayBinding);
                        trigger.Binding =
                            new Binding(e.PropertyName.Remove(e.PropertyName.Length - 1) + ".Modified");
                        valueElementFactory.SetValue(TextBlock.StyleProperty, dataGridStyle);
                        valueElementFactory.SetValue(MarginProperty, new Thickness(1.0));


                        var valueEditorElementFactory = new FrameworkElementFactory(typeof(ComboBox));
                        valueEditorElementFactory.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(e.PropertyName + ".Value"));
                        valueEditorElementFactory.SetBinding(ComboBox.TextProperty, valueBinding);
                        valueEditorElementFactory.SetValue(MarginProperty, new Thickness(1.0));

                        // A template column replaces the generated one: CellTemplate shows the
                        // text view, and CellEditingTemplate swaps in the combo box while the cell
                        // is being edited.
                        var dataGridComboBoxColumn = new DataGridTemplateColumn { CellTemplate = new DataTemplate { VisualTree = valueElementFactory }, CellEditingTemplate = new DataTemplate { VisualTree = valueEditorElementFactory }, IsReadOnly = property.IsReadOnly };

                        e.Column = dataGridComboBoxColumn;
                    }

                    else
                    {
                        // Plain columns bind the Value of the wrapper property. Numeric ones use
                        // N3, so 12.5 shows as 12.500 and 1234.5 as 1,234.500 in an English
                        // culture.
                        var binding = new Binding(e.PropertyName + ".Value");

                        if (property.IsNumeric)
                            binding.StringFormat = "N3";

                        // Check if the column that is being auto generated is a text column
                        if (e.Column is DataGridTextColumn dataGridTextColumn)
                        {
                            dataGridTextColumn.Binding = binding;
                            trigger.Binding = new Binding(e.PropertyName + ".Modified");
                            dataGridStyle.Setters.Add(new Setter(MarginProperty, new Thickness(1.0)));
                            dataGridTextColumn.ElementStyle = dataGridStyle;
                            dataGridTextColumn.IsReadOnly = property.IsReadOnly;
                        }
                    }

                    // Runs for both branches, so headers show DisplayName; for example, Sizes
                    // appears as Diameter/Height.
                    e.Column.Header = property.DisplayName;
                }
            }
        }

        /// <summary>
        /// One row of the column table; its values can only be set through the constructor.
        /// </summary>
        private class ColumnPropertyInfo
        {
            public string Name { get; private set; }
            public string DisplayName { get; private set; }
            public bool IsNumeric { get; private set; }
            public bool IsComboBoxColumn { get; private set; }
            public bool IsReadOnly { get; private set; }
            public ComponentType Type { get; private set; }

            public ColumnPropertyInfo(string name, string displayName, bool isNumeric, bool isComboBoxColumn, bool isReadOnly, ComponentType type)
            {
                Name = name;
                DisplayName = displayName;
                IsNumeric = isNumeric;
                IsComboBoxColumn = isComboBoxColumn;
                IsReadOnly = isReadOnly;
                Type = type;
            }
        }
    }
}
