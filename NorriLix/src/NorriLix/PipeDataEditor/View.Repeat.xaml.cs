/*
 * Sets up the pipe data editor view: the constructor binds a MainViewModel and subscribes to its
 * message-box requests, whose answer flows back through the event args' Cancel flag. While the
 * DataGrid auto-generates columns, each property is looked up in _properties by name and by the
 * selected group's component type. Unknown properties are dropped, combo-box properties become
 * template columns with a TextBlock for display and a ComboBox for editing, and the rest keep
 * their text column with a Value binding. A right-click inside the tree selects the item under the
 * pointer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace NorriLix.PipeDataEditor
{
    public partial class View
    {
        // This class classifies properties into necessary information
        private class ColumnPropertyInfo
        {
            /// <summary>
            /// Must equal the generated property name exactly, since the lookup uses string.Equals,
            /// which is case-sensitive. For combo-box entries it is a plural whose last character
            /// is dropped to reach the single-value property, so Surfaces leads to Surface.
            /// </summary>
            public string Name
            {
                get;

                private set;
            }

            /// <summary>
            /// Written to the column header for every column that is kept.
            /// </summary>
            public string DisplayName
            {
                get;

                private set;
            }

            /// <summary>
            /// Adds the N3 format only on the text-column path; a numeric combo-box entry such as
            /// Sizes gets no format here.
            /// </summary>
            public bool IsNumeric
            {
                get;

                private set;
            }

            /// <summary>
            /// Chooses the template-column path, which replaces the generated column instead of
            /// adjusting it.
            /// </summary>
            public bool IsComboBoxColumn
            {
                get;

                private set;
            }

            /// <summary>
            /// Copied to the column's IsReadOnly, so StartMh and EndMh cells cannot be edited in
            /// the grid.
            /// </summary>
            public bool IsReadOnly
            {
                get;

                private set;
            }


            /// <summary>
            /// Lets one Name appear once per component type, because only entries whose Type equals
            /// the selected group's type are considered.
            /// </summary>
            public ComponentType Type
            {
                get;

                private set;
            }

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

        // Properties for creating table.
        private readonly ColumnPropertyInfo[] _properties =
        {
            new ColumnPropertyInfo("Name", "Name", false, false, false, ComponentType.Pipe),
            new ColumnPropertyInfo("Description", "Description", false, false, false, ComponentType.Pipe),
            new ColumnPropertyInfo("Styles", "Style", false, true, false, ComponentType.Pipe),
            new ColumnPropertyInfo("Surfaces", "Surface", false, true, false, ComponentType.Pipe),
            new ColumnPropertyInfo("Alignments", "Alignment", false, true, false, ComponentType.Pipe),
            new ColumnPropertyInfo("StartMh", "Start Structure", false, false, true, ComponentType.Pipe),
            new ColumnPropertyInfo("EndMh", "End Structure", false, false, true, ComponentType.Pipe),
            new ColumnPropertyInfo("Sizes", "Size", true, true, false, ComponentType.Pipe),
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
            // MessageBox.Show blocks until the user answers, so the result is already in the args
            // when the raise returns to the view model.
            vm.MessageBoxDisplayRequested += MessageBoxDisplayRequestHandler;
        }

        private void MessageBoxDisplayRequestHandler(object sender, MessageBoxDisplayEventArgs e)
        {
            // An Error not matched below leaves both strings empty and shows a bare box with OK.
            string caption = "";
            string text = "";

            MessageBoxButton button = MessageBoxButton.OK;

            if (e.Error == Error.GroupNameAlreadyExists)
            {
                caption = "Name Already Exists";
                text = "Another group has that name. Please try again.";
            }
            else if (e.Error == Error.GroupNameAlreadySaved)
            {
                caption = "Save Error";
                // The first parameter is inserted as the group's name.
                text = "Group " + e.Parameters[0] + " is currently saved under this name and is being edited.\nPlease save those changes first or try another name.";

            }
            else if (e.Error == Error.PipesRemainingNotConnected)
            {
                caption = "Error";
                text = "Remaining pipes will not be connected. Please try again.";
            }
            else if (e.Error == Error.ComponentNameAlreadyExists)
            {
                caption = "Component Name Already Exists";
                text = "Name already exists, rename to " + e.Parameters[0];
                // Only this case asks a question; the proposed name comes from e.Parameters[0].
                button = MessageBoxButton.YesNo;
            }

            MessageBoxResult result = MessageBox.Show(text, caption, button);

            // With the button sets used here, only No from the rename prompt can set e.Cancel.
            if (result == MessageBoxResult.Cancel || result == MessageBoxResult.No)
                e.Cancel = true;
        }

        // Builds the column for a known property and uses a <see cref="DataTrigger"/> that gives
        // the cell a gray background when its data item is modified.
        private void DataGrid_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            // Without a MainViewModel the event is left alone, so the column stays as WPF
            // generated it.
            var vm = DataContext as MainViewModel;
            if (vm == null)
                return;

            var componentType = vm.SelectedComponentGroup.Type;
            // For example, PropertyName "Rim" with a Pipe group finds no entry, and the column is
            // cancelled.
            var property = _properties.FirstOrDefault(info => info.Name.Equals(e.PropertyName) && componentType == info.Type);

            if (property == null)
            {
                e.Cancel = true;
                return;
            }

            var style = new Style(typeof(TextBlock));

            // The trigger's Binding is filled in below, once the path to the item's Modified
            // member is known; while that member is true, the TextBlock background turns light
            // gray.
            var trigger = new DataTrigger { Value = true };
            trigger.Setters.Add(new Setter(TextBlock.BackgroundProperty, Brushes.LightGray));
            style.Triggers.Add(trigger);

            const string valueBinding = ".Value";

            if (property.IsComboBoxColumn)
            {
                // Drops the last character of the plural, so "Alignments" gives the path
                // "Alignment.Value".
                var viewBinding = new Binding(e.PropertyName.Remove(e.PropertyName.Length - 1) + valueBinding);

                // view template for combobox
                var viewModelTemplatePairName = new FrameworkElementFactory(typeof(TextBlock));
                // The display TextBlock and the editing ComboBox share this binding, so both read
                // the singular property's Value.
                viewModelTemplatePairName.SetBinding(TextBlock.TextProperty, viewBinding);

                trigger.Binding = new Binding(e.PropertyName.Remove(e.PropertyName.Length - 1) + ".Modified");

                // The gray-trigger style goes on the TextBlock only, not on the ComboBox shown
                // while editing.
                viewModelTemplatePairName.SetValue(StyleProperty, style);
                viewModelTemplatePairName.SetValue(FrameworkElement.MarginProperty, new Thickness(1));

                var cellTemplateCombo = new FrameworkElementFactory(typeof(ComboBox));
                // Items come from the plural's Value, such as Sizes.Value, while the chosen text
                // goes through the shared binding to Size.Value.
                cellTemplateCombo.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(e.PropertyName + valueBinding));
                cellTemplateCombo.SetBinding(ComboBox.TextProperty, viewBinding);
                cellTemplateCombo.SetValue(FrameworkElement.MarginProperty, new Thickness(1));

                // Replacing e.Column discards the column WPF generated; the ComboBox template is
                // used only while the cell is in edit mode.
                var templateColumn = new DataGridTemplateColumn
                {
                    CellTemplate = new DataTemplate { VisualTree = viewModelTemplatePairName },
                    CellEditingTemplate = new DataTemplate { VisualTree = cellTemplateCombo },
                    IsReadOnly = property.IsReadOnly
                };

                e.Column = templateColumn;
            }
            else
            {
                var binding = new Binding(e.PropertyName + valueBinding);

                // N3 gives three decimals with group separators, so 12.5 shows as 12.500.
                if (property.IsNumeric)
                    binding.StringFormat = "N3";

                // Only a generated DataGridTextColumn gets the binding, trigger and style; any
                // other generated column keeps its own binding but still gets the header below.
                var dataGridTextBoxColumn = e.Column as DataGridTextColumn;

                if (dataGridTextBoxColumn != null)
                {
                    dataGridTextBoxColumn.Binding = binding;

                    trigger.Binding = new Binding(e.PropertyName + ".Modified");

                    // Here the margin goes into the style, while the template path sets it on the
                    // TextBlock factory.
                    style.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(1)));
                    dataGridTextBoxColumn.ElementStyle = style;
                    dataGridTextBoxColumn.IsReadOnly = property.IsReadOnly;
                }
            }

            // Runs for both paths, so every kept column shows the table's DisplayName; Sizes, for
            // example, shows as Size.
            e.Column.Header = property.DisplayName;
        }

        private static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            // Climbs parent links until it reaches a TreeViewItem or runs out of parents; a null
            // start returns null at once.
            while (source != null && !(source is TreeViewItem))
                source = VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }

        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The preview event tunnels before the item itself handles the click, and
            // OriginalSource is the innermost element hit, such as a TextBlock inside the item.
            var treeViewItem = VisualUpwardSearch(e.OriginalSource as DependencyObject);

            if (treeViewItem != null)
            {
                // Selects the item under the pointer and marks the event handled, so later
                // handlers on the route skip this right-button press; clicks outside any item pass
                // through untouched.
                treeViewItem.IsSelected = true;
                e.Handled = true;
            }
        }
    }
}
