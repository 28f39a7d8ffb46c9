/*
 * Hosts the pipe data editor's WPF view, binds it to a MainViewModel and turns the view model's
 * error requests into message boxes. As the grid auto-generates columns, each one is matched
 * against the _properties table for the selected component type: unmatched columns are dropped,
 * combo-box columns are rebuilt as template columns, and text columns get value bindings, number
 * formatting and a gray background on modified cells. Double-clicking a pipe row's Diameter/Height
 * cell opens the PipeSizes dialog, writes the new size back into the row and saves the pipe's
 * whole group again. Tree and list handlers keep the IsSelected flag of the clicked item in step
 * with the UI.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil.DatabaseServices;
using CydeVio.PipeDataManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace NorriLix.PipeDataEditor
{
    /// <summary>
    /// Interaction logic for View.xaml
    /// </summary>
    public partial class View : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Column table keyed by bound property name and component type, so a name can appear once
        /// per type, as Description does for both pipes and structures. For combo-box entries the
        /// last character of Name is cut off to find the single-value property, so each such Name
        /// must end in one extra character. The grid's column order comes from auto-generation, not
        /// from this array.
        /// </summary>
        private readonly ColumnPropertyInfo[] _properties = new ColumnPropertyInfo[]
        {
            new ColumnPropertyInfo("Description", "Description", false, false, false, ComponentType.Pipe),
            new ColumnPropertyInfo("Styles", "Style", false, true, false, ComponentType.Pipe),
            new ColumnPropertyInfo("Surfaces", "Surface", false, true, false, ComponentType.Pipe),
            new ColumnPropertyInfo("Alignments", "Alignment", false, true, false, ComponentType.Pipe),

            new ColumnPropertyInfo("Diameters", "Width", true, true, false, ComponentType.Pipe),
            new ColumnPropertyInfo("Sizes", "Diameter/Height", true, true, false, ComponentType.Pipe),
            new ColumnPropertyInfo("AvgPipeDepth", "Avg Pipe Depth", true, false, false, ComponentType.Pipe),

            new ColumnPropertyInfo("Name", "Name", false, false, false, ComponentType.Structure),
            new ColumnPropertyInfo("Description", "Description", false, false, false, ComponentType.Structure),
            new ColumnPropertyInfo("Styles", "Style", false, true, false, ComponentType.Structure),
            new ColumnPropertyInfo("Surfaces", "Surface", false, true, false, ComponentType.Structure),
            new ColumnPropertyInfo("Alignments", "Alignment", false, true, false, ComponentType.Structure),
            new ColumnPropertyInfo("Rim", "Rim", true, false, false, ComponentType.Structure),
            new ColumnPropertyInfo("SumpDepth", "Sump Depth", true, false, false, ComponentType.Structure),
            new ColumnPropertyInfo("Depth", "Depth", true, false, false, ComponentType.Structure)
        };
        public View(MainViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
            // The handler writes the user's answer back into the event args, so the view model can
            // read it after raising the event.
            vm.MessageBoxDisplayRequested += MessageBoxDisplayRequestHandler;
        }

        /// <summary>
        /// Maps the Error code to a caption, text and button set, then shows the box. Only
        /// ComponentNameAlreadyExists asks Yes/No, and answering No sets e.Cancel so the raiser can
        /// see the rename was declined. The OK-only cases never set Cancel, and an unrecognized
        /// code shows an empty box with OK.
        /// </summary>
        private void MessageBoxDisplayRequestHandler(Object sender, MessageBoxDisplayEventArgs e)
        {
            String msgCaption = "";
            String msg = "";
            MessageBoxButton btn = MessageBoxButton.OK;

            if (e.Error == Error.GroupNameAlreadyExists)
            {
                msgCaption = "Name Already Exists";
                msg = "Another group has that name. Please try again.";
            }
            else if (e.Error == Error.GroupNameAlreadySaved)
            {
                msgCaption = "Save Error";
                // This case and ComponentNameAlreadyExists read e.Parameters[0], so the raiser
                // must pass at least one parameter for them.
                msg = "Group " + e.Parameters[0] + " is currently saved under this name and is being edited.\nPlease save those changes first or try another name.";
            }
            else if (e.Error == Error.PipesRemainingNotConnected)
            {
                msgCaption = "Error";
                msg = "Remaining pipes will not be connected. Please try again.";
            } else if (e.Error == Error.ComponentNameAlreadyExists)
            {
                msgCaption = "Component Name Already Exists";
                msg = $"Name already exists, rename to {e.Parameters[0]}";
                btn = MessageBoxButton.YesNo;
            }

            MessageBoxResult res = MessageBox.Show(msg, msgCaption, btn);
            if (res == MessageBoxResult.Cancel || res == MessageBoxResult.No)
                e.Cancel = true;
        }

        /// <summary>
        /// Right-clicking anywhere inside a tree item selects that item first, so a context menu
        /// opened by the click acts on the item under the pointer. The event is marked handled only
        /// when a TreeViewItem was found.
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
        /// Only the first newly added item is used: it is flagged selected, and
        /// MainViewModel.NotifyPropertyChanged is called with an IsSelected change for it. Items
        /// that are not TreeViewModelBase, and changes that only remove items, are ignored.
        /// </summary>
        private void GroupListBox_SelectionChanged(object sender,
                                                   SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                TreeViewModelBase vm = e.AddedItems[0] as TreeViewModelBase;
                if (vm != null)
                {
                    vm.IsSelected = true;
                    (DataContext as MainViewModel)?.NotifyPropertyChanged(vm,
                        new System.ComponentModel.PropertyChangedEventArgs("IsSelected"));
                }
            }
        }
        /// <summary>
        /// Acts on the grid's current cell rather than the clicked point, and only for pipe rows in
        /// the Diameter/Height column. The pipe is found by the row's saved name, so an unsaved
        /// rename in the grid does not change which pipe is opened. After the dialog reports
        /// success, the row is updated from the pipe read again by name, and the pipe's group is
        /// saved under its existing name through a new Model.
        /// </summary>
        private async void DataGrid_CellMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid == null) return;

            var cell = dataGrid.CurrentCell;
            var rowItem = cell.Item;

            // Guard clause: no selection → do nothing
            if (rowItem == null) return;

            var rowObj = rowItem as ComponentViewModel;
            if (rowObj == null) return;

            var pipeName = rowObj.Name.SavedValue;
            if (pipeName == null) return;
            var pipe = Common.Functions.GetPipeByName(pipeName);



            if (pipe != null)
            {
                // Matches the header text set from _properties in DataGrid_OnAutoGeneratingColumn,
                // so renaming that display name there stops this branch from running.
                if (cell.Column.Header.ToString() == "Diameter/Height")
                {
                    PipeSizes myNewWindow = new PipeSizes();
                    myNewWindow.SelectedPipe = pipe;

                    // Awaiting holds the remaining steps until the dialog closes.
                    bool isSuccess = await myNewWindow.ShowDialogAsync();

                    if (isSuccess)
                    {
                        var sizes = PipeTools.GetPipeSizes(pipe);
                        // Each size tuple's Item2 becomes one entry in the row's size list.
                        var heights = sizes.Select(size => size.Item2).ToArray();

                        // Looked up again by name after the dialog, so the dimensions read below
                        // come from a fresh lookup and not the object fetched before it opened.
                        var newPipe = Common.Functions.GetPipeByName(pipeName);


                        // When height equals width, the row's size becomes InnerHeight times 1000
                        // (0.3 becomes 300), and the size list is replaced with the heights above.
                        if (newPipe.InnerHeight == newPipe.InnerDiameterOrWidth)
                        {
                            rowObj.Size.SavedValue = newPipe.InnerHeight * 1000;
                            rowObj.Sizes.Value = new ObservableCollection<double>(heights);
                        } else
                        {
                            rowObj.Size.SavedValue = newPipe.InnerHeight * 1000;
                            rowObj.Diameter.SavedValue = newPipe.InnerDiameterOrWidth * 1000;
                        }
                            
                        // Refresh re-reads all rows so the changed size cell is redrawn.
                        dataGrid.Items.Refresh();

                        Model mod = new Model();
                        MainViewModel viewmod = new MainViewModel(mod);


                        var nt = Common.Functions.GetNetworkByName(newPipe.NetworkName);

                        // The group holding the pipe is found through its network and its objects
                        // are gathered. SaveGroup then gets the same name as both arguments, so
                        // the group keeps its name.
                        var groupname = Common.Functions.GetGroupNameOfPipe(nt, newPipe);
                        var obj = mod.GetGroupObjects(nt, groupname);

                        mod.SaveGroup(nt, groupname, groupname, obj);

                        MessageBox.Show("reopen the pipe data editor to see the results");

                    } else
                    {
                        MessageBox.Show("Something went wrong.");
                    }

                }
            }

        }

        /// <summary>
        /// Walks parent links in the visual tree until a TreeViewItem is reached. Returns null if
        /// none is found or if the source was null, as when OriginalSource is not a
        /// DependencyObject.
        /// </summary>
        private static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }

        private void DataGrid_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            MainViewModel vm = DataContext as MainViewModel;
            if (vm != null)
            {
                ComponentType type = vm.SelectedComponentGroup.Type;
                ColumnPropertyInfo property =
                    _properties.FirstOrDefault(
                        info => info.Name.Equals(e.PropertyName) && type == info.Type);
                if (property == null)
                {
                    e.Cancel = true;
                    return;
                }

                Style style = new Style(typeof(TextBlock));
                DataTrigger trigger = new DataTrigger() {Value = true};
                trigger.Setters.Add(new Setter(TextBlock.BackgroundProperty, Brushes.LightGray));
                style.Triggers.Add(trigger);

                if (property.IsComboBoxColumn)
                    {
                        // Cutting the last character maps the collection property to its value
                        // property: Styles gives Style.Value and Sizes gives Size.Value. The shown
                        // text (N3 for numeric columns) and the combo box's text bind this path,
                        // while the combo box items come from the plural's Value.
                        Binding textBinding = new Binding(e.PropertyName.Remove(e.PropertyName.Length - 1) + ".Value");

                        var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
                        var displayBinding = new Binding(e.PropertyName.Remove(e.PropertyName.Length - 1) + ".Value");
                        if (property.IsNumeric)
                            displayBinding.StringFormat = "N3";
                        textBlockFactory.SetBinding(TextBlock.TextProperty, displayBinding);
                        trigger.Binding = new Binding(e.PropertyName.Remove(e.PropertyName.Length - 1) + ".Modified");
                        textBlockFactory.SetValue(TextBlock.StyleProperty, style);
                        textBlockFactory.SetValue(TextBlock.MarginProperty, new Thickness(1));

                        var comboBoxFactory = new FrameworkElementFactory(typeof(ComboBox));
                        comboBoxFactory.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(e.PropertyName + ".Value"));
                        comboBoxFactory.SetBinding(ComboBox.TextProperty, textBinding);
                        comboBoxFactory.SetValue(TextBlock.MarginProperty, new Thickness(1));

                        // The generated column is replaced: a TextBlock shows the value, and a
                        // ComboBox appears only while the cell is being edited.
                        e.Column = new DataGridTemplateColumn
                        {
                            CellTemplate = new DataTemplate
                            {
                                VisualTree = textBlockFactory
                            },
                            CellEditingTemplate = new DataTemplate
                            {
                                VisualTree = comboBoxFactory
                            },
                            IsReadOnly = property.IsReadOnly
                        };
                    }
                    else
                    {
                        // Each bound property is an object with Value and Modified members, and
                        // the column shows Value.
                        var binding = new Binding(e.PropertyName + ".Value");

                        // N3 shows three decimals with group separators for the current culture,
                        // so 1234.5 shows as 1,234.500 under an English culture.
                        if (property.IsNumeric)
                            binding.StringFormat = "N3";

                        DataGridTextColumn column = e.Column as DataGridTextColumn;
                        if (column != null)
                        {
                            column.Binding = binding;

                            trigger.Binding = new Binding(e.PropertyName + ".Modified");
                            style.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(1)));
                            column.ElementStyle = style;

                            column.IsReadOnly = property.IsReadOnly;
                        }
                    }

                    // Every kept column shows its display name, so Sizes becomes Diameter/Height.
                    e.Column.Header = property.DisplayName;

                }
            }

        /// <summary>
        /// Immutable description of one grid column. Name must match the bound property exactly and
        /// case-sensitively, and Type limits the entry to pipe or structure rows.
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
