namespace STUIMvvmCommon.View
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using STUIMvvmCommon.ViewModel;

    /// <summary>
    /// The plain form of a view (ViewBase, ViewWindow): its view model's public properties in declaration order, each
    /// labelled with its name, then the view's own controls (its fields), each labelled with its name, then what follows.
    /// </summary>
    public static class ViewLayout
    {
        /// <summary>
        /// DeclaredOnly makes each class in Build's walk list only its own fields, so none is added
        /// twice. NonPublic reaches the views' private fields.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

        /// <summary>
        /// commandParameter (a value, or a binding) goes to every button; when null, a content-selection view model (one with DoDefaultSelectionCommand,
        /// whose handlers take the IItemViewModel) gets the file-selection tree, else the buttons pass the first list's selected item.
        /// </summary>
        public static FrameworkElement Build(FrameworkElement view, object viewModel, object commandParameter, bool commandsOnly, params UIElement[] after)
        {
            // Command-only layouts flow their buttons in a wrap panel. Full layouts stack one row
            // per member.
            var panel = commandsOnly ? (Panel)new WrapPanel() : new StackPanel { Margin = new Thickness(8) };
            var buttons = new List<Button>();
            // Recognised by the property name alone. The tree's root then becomes the parameter of
            // every button.
            if (!commandsOnly && commandParameter == null && viewModel.GetType().GetProperty("DoDefaultSelectionCommand") != null)
            {
                commandParameter = FileTree(viewModel);
                // The tree binds to a one-element array so that the root itself shows as the top
                // item.
                panel.Children.Add(Row("Content", Items(typeof(ItemViewModel), new Binding { Source = new[] { commandParameter } }, null, null)));
            }

            // Skips ViewModelBase's own members, members declared in WPF's base assembly, and
            // indexers.
            foreach (var property in viewModel.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.DeclaringType != typeof(ViewModelBase) && p.DeclaringType.Assembly != typeof(DependencyObject).Assembly && p.GetIndexParameters().Length == 0)
                .OrderBy(p => Depth(p.DeclaringType)).ThenBy(p => p.MetadataToken))
            {
                var type = property.PropertyType;
                bool settable = property.GetSetMethod() != null;
                if (typeof(ICommand).IsAssignableFrom(type))
                {
                    // "SaveCommand" shows as "Save", since 7 is the length of "Command".
                    var button = new Button { Content = property.Name.EndsWith("Command", StringComparison.Ordinal) ? property.Name.Substring(0, property.Name.Length - 7) : property.Name, HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 2, 4, 2), Padding = new Thickness(8, 2, 8, 2) };
                    button.SetBinding(ButtonBase.CommandProperty, property.Name);
                    string premiumFlag;
                    // A gated button's IsEnabled follows the flag path on the view model. A view
                    // that is not a ViewBase has no gates.
                    if (view is ViewBase && ((ViewBase)view).PremiumGates.TryGetValue(property.Name, out premiumFlag))
                    {
                        button.SetBinding(UIElement.IsEnabledProperty, premiumFlag);
                    }

                    buttons.Add(button);
                    panel.Children.Add(button);
                }
                else if (!commandsOnly && !IsWpf(type))
                {
                    // Order matters here. A string is IEnumerable too, so IsText must catch it
                    // before the list case. A read-only bool shows as a disabled check box, and
                    // read-only text as a TextBlock.
                    var control = IsBool(type) ? Bound(new CheckBox { IsEnabled = settable }, ToggleButton.IsCheckedProperty, property.Name, settable)
                        : IsText(type) ? (settable ? Bound(new TextBox(), TextBox.TextProperty, property.Name, true) : Bound(new TextBlock(), TextBlock.TextProperty, property.Name, false))
                        : type == typeof(bool[]) ? Flags(property.Name, ((bool[])property.GetValue(viewModel) ?? new bool[0]).Length)
                        : typeof(IEnumerable).IsAssignableFrom(type) ? Items(ItemType(type), new Binding(property.Name), viewModel, Selected(viewModel, ItemType(type))) : null;
                    // A type of no handled kind gets no row.
                    if (control != null)
                    {
                        panel.Children.Add(Row(property.Name, control));
                    }
                }
            }

            // Each row's control is its second child (see Row). Only the view model's rows exist
            // at this point, so a list among the view's own fields is never picked. The flags grid
            // is not an ItemsControl.
            var firstList = panel.Children.OfType<DockPanel>().Select(row => row.Children[1]).OfType<ItemsControl>().FirstOrDefault();
            foreach (var button in buttons)
            {
                // A given parameter wins, with a binding taking precedence over a plain value.
                // Otherwise the first list's selection is used, and with none of these the buttons
                // pass null.
                if (commandParameter is BindingBase)
                {
                    button.SetBinding(ButtonBase.CommandParameterProperty, (BindingBase)commandParameter);
                }
                else if (commandParameter != null)
                {
                    button.CommandParameter = commandParameter;
                }
                else if (firstList != null)
                {
                    button.SetBinding(ButtonBase.CommandParameterProperty, new Binding("SelectedItem") { Source = firstList });
                }
            }

            // The view's own classes, most derived first, up to ViewBase or the first class from
            // another assembly.
            for (var type = view.GetType(); type != typeof(ViewBase) && type.Assembly == typeof(ViewLayout).Assembly; type = type.BaseType)
            {
                // Names that start with "<" are auto-property backing fields, not controls.
                foreach (var field in type.GetFields(Members).Where(f => !f.Name.StartsWith("<", StringComparison.Ordinal) && typeof(UIElement).IsAssignableFrom(f.FieldType)))
                {
                    var element = (UIElement)field.GetValue(view);
                    if (element != null)
                    {
                        // The field holds the same control across rebuilds, so it is taken out of
                        // the previous layout first.
                        panel.Children.Add(Row(field.Name, Detach(element)));
                    }
                }
            }

            var content = new DockPanel();
            // In a command-only layout, the wrap panel docks on top and the after elements fill
            // the space below.
            if (commandsOnly)
            {
                DockPanel.SetDock(panel, Dock.Top);
                content.Children.Add(panel);
                panel = content;
            }

            foreach (var element in after)
            {
                // The sub-view host also moves from the previous layout to this one.
                panel.Children.Add(Detach(element));
            }

            var frameSource = viewModel.GetType().GetProperty("FrameSource");
            // Without FrameSource the rows scroll. Command-only layouts are returned without
            // scrolling.
            if (commandsOnly || frameSource == null)
            {
                return commandsOnly ? content : new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            }

            // The page the view model names (purchase, EULA, what's new), in a browser that the view model may read back as FrameContent.
            var browser = new WebBrowser();
            var frameContent = viewModel.GetType().GetProperty("FrameContent");
            if (frameContent != null && frameContent.CanWrite)
            {
                frameContent.SetValue(viewModel, browser);
            }

            // A null FrameSource leaves the browser where it is.
            Action navigate = () => { var uri = frameSource.GetValue(viewModel) as Uri; if (uri != null) browser.Navigate(uri); };
            // Navigates once the browser is loaded and again on each FrameSource change.
            // BeginInvoke moves a change raised on another thread onto the browser's thread.
            browser.Loaded += (sender, e) => navigate();
            ((INotifyPropertyChanged)viewModel).PropertyChanged += (sender, e) => { if (e.PropertyName == "FrameSource") browser.Dispatcher.BeginInvoke(navigate); };
            // The rows are capped at 300 high so the browser keeps the rest of the space.
            var rows = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, MaxHeight = 300 };
            DockPanel.SetDock(rows, Dock.Top);
            content.Children.Add(rows);
            content.Children.Add(browser);
            return content;
        }

        /// <summary>
        /// A list of items, each shown by its text and number properties, a CheckBox for its settable IsChecked (and a tree item's IsSelected) and a button for
        /// each command (ProtectionIndexItem.Action, NotifDescription.BtnCommand); a TreeView when the items hold a
        /// collection of their own kind. selected: the view model's Selected… property of the items' type.
        /// </summary>
        public static ItemsControl Items(Type itemType, BindingBase source, object viewModel, PropertyInfo selected)
        {
            // The first non-string collection property whose items are related to the item type,
            // in either direction, makes the list a tree. A collection of object never does. For
            // example, an item holding a list of its own type.
            var children = itemType.GetProperties().FirstOrDefault(p => p.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(p.PropertyType)
                && ItemType(p.PropertyType) != typeof(object) && (ItemType(p.PropertyType).IsAssignableFrom(itemType) || itemType.IsAssignableFrom(ItemType(p.PropertyType))));
            var list = children != null ? (ItemsControl)new TreeView() : new ListBox();
            list.MaxHeight = 300;
            list.SetBinding(ItemsControl.ItemsSourceProperty, source);
            // Text items and plain objects keep the default display, which is their ToString.
            if (!IsText(itemType) && itemType != typeof(object))
            {
                var row = new FrameworkElementFactory(typeof(StackPanel));
                row.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
                foreach (var property in itemType.GetProperties().Where(p => p.GetIndexParameters().Length == 0 && !IsWpf(p.PropertyType)))
                {
                    // For each item property, a command gets a button, a settable IsChecked (and
                    // IsSelected, in a tree) gets a check box, and text gets a TextBlock. The rest
                    // is skipped.
                    var part = typeof(ICommand).IsAssignableFrom(property.PropertyType) ? new FrameworkElementFactory(typeof(Button))
                        : (property.Name == "IsChecked" || (property.Name == "IsSelected" && children != null)) && IsBool(property.PropertyType) && property.GetSetMethod() != null ? new FrameworkElementFactory(typeof(CheckBox))
                        : IsText(property.PropertyType) ? new FrameworkElementFactory(typeof(TextBlock)) : null;
                    if (part != null)
                    {
                        part.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 0, 8, 0));
                        part.SetBinding(
                            part.Type == typeof(Button) ? ButtonBase.CommandProperty : part.Type == typeof(CheckBox) ? ToggleButton.IsCheckedProperty : TextBlock.TextProperty,
                            new Binding(property.Name) { Mode = part.Type == typeof(CheckBox) ? BindingMode.TwoWay : BindingMode.OneWay });
                        if (part.Type == typeof(Button))
                        {
                            part.SetValue(ContentControl.ContentProperty, property.Name);
                            // An empty Binding passes the item itself to the command.
                            part.SetBinding(ButtonBase.CommandParameterProperty, new Binding());
                        }

                        row.AppendChild(part);
                    }
                }

                list.ItemTemplate = children != null ? new HierarchicalDataTemplate(itemType) { ItemsSource = new Binding(children.Name), VisualTree = row } : new DataTemplate(itemType) { VisualTree = row };
            }

            // In a list (not a tree), the items' settable IsSelected is the list's selection: one item at a time.
            var isSelected = children == null ? itemType.GetProperty("IsSelected") : null;
            if (isSelected != null && IsBool(isSelected.PropertyType) && isSelected.GetSetMethod() != null)
            {
                list.ItemContainerStyle = new Style(typeof(ListBoxItem));
                // Two-way, so selecting a row sets the item's IsSelected, and an item that sets it
                // selects its row.
                list.ItemContainerStyle.Setters.Add(new Setter(ListBoxItem.IsSelectedProperty, new Binding("IsSelected") { Mode = BindingMode.TwoWay }));
            }

            // A list binds its selection two-way. A TreeView's SelectedItem cannot be set, so its
            // changes go one way to the view model, and only when the new item fits the property's
            // type.
            if (selected != null && list is ListBox)
            {
                list.SetBinding(Selector.SelectedItemProperty, new Binding(selected.Name) { Mode = BindingMode.TwoWay });
            }
            else if (selected != null)
            {
                ((TreeView)list).SelectedItemChanged += (sender, e) => { if (selected.PropertyType.IsInstanceOfType(e.NewValue)) selected.SetValue(viewModel, e.NewValue); };
            }

            return list;
        }

        /// <summary>
        /// A text box bound two-way to path, for a view's own field (a job's step that the layout of its view model does not offer).
        /// </summary>
        public static TextBox TextField(string path)
        {
            return (TextBox)Bound(new TextBox(), TextBox.TextProperty, path, true);
        }

        /// <summary>
        /// A check box bound two-way to path, for a view's own field (as TextField).
        /// </summary>
        public static CheckBox CheckField(string path)
        {
            return (CheckBox)Bound(new CheckBox(), ToggleButton.IsCheckedProperty, path, true);
        }

        /// <summary>
        /// The list of extensions at path, for a view's own field: the extension commands replace that list, which
        /// does not notify, so it is read again after each click in the view.
        /// </summary>
        public static ItemsControl ExtensionList(UIElement view, string path)
        {
            var list = Items(typeof(string), new Binding(path), null, null);
            // The handler sits on the whole view, so a click of any button that bubbles up
            // triggers it. BeginInvoke rereads the list after the command has run and replaced it.
            view.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) => list.Dispatcher.BeginInvoke((Action)(() =>
                list.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateTarget()))));
            return list;
        }

        /// <summary>
        /// The file-selection tree of a content-selection view model: the computer, its current selection checked (its handlers
        /// replace the selection with what is checked), less the drives it excludes.
        /// </summary>
        private static ItemViewModel FileTree(object viewModel)
        {
            var root = new ItemViewModel();
            // Empty exclusions are dropped and trailing backslashes trimmed on both sides, so
            // "D:\" matches a drive named "D:". Case does not matter.
            var exclusions = (Value(viewModel, "AdditionalExclusions") as IEnumerable<string> ?? new string[0]).Where(x => !string.IsNullOrEmpty(x)).Select(x => x.TrimEnd('\\'));
            // Copied with ToList before removing, since a collection cannot change while it is
            // being enumerated.
            foreach (var drive in root.Children.Where(x => exclusions.Contains(x.FileInfo.FullName.TrimEnd('\\'), StringComparer.OrdinalIgnoreCase)).ToList())
            {
                root.Children.Remove(drive);
            }

            var files = Value(Value(viewModel, "ProfileInfo"), "ListFiles") as IEnumerable<FileSystemInfo>;
            // Uses CurrentSelection when the view model has one, else the full names of the
            // profile's ListFiles. With neither, nothing is checked. Paths the tree cannot find
            // are skipped.
            foreach (var path in Value(viewModel, "CurrentSelection") as IEnumerable<string> ?? (files ?? new FileSystemInfo[0]).Select(x => x.FullName))
            {
                var node = root.Find(path);
                if (node != null)
                {
                    node.IsChecked = true;
                }
            }

            return root;
        }

        // A bool array (the 7×24 block-out hours), a check box bound two-way to each element, a day of 24 to a row.
        private static FrameworkElement Flags(string path, int count)
        {
            // With 24 columns, 168 hours make 7 rows. Element 30 falls in row 1, column 6.
            var grid = new UniformGrid { Columns = 24, HorizontalAlignment = HorizontalAlignment.Left };
            for (int i = 0; i < count; i++)
            {
                grid.Children.Add(Bound(new CheckBox(), ToggleButton.IsCheckedProperty, path + "[" + i + "]", true));
            }

            return grid;
        }

        private static object Value(object target, string name)
        {
            // A null target or a missing property gives null, so chained lookups such as
            // ProfileInfo then ListFiles fall through to null.
            var property = target == null ? null : target.GetType().GetProperty(name);
            return property == null ? null : property.GetValue(target);
        }

        private static PropertyInfo Selected(object viewModel, Type itemType)
        {
            // A Selected… property of type object would accept any item, so it is skipped. The
            // first property that fits is used.
            return viewModel.GetType().GetProperties().FirstOrDefault(p => p.Name.StartsWith("Selected", StringComparison.Ordinal) && p.GetSetMethod() != null && p.PropertyType != typeof(object) && p.PropertyType.IsAssignableFrom(itemType));
        }

        private static FrameworkElement Row(string label, UIElement control)
        {
            var row = new DockPanel { Margin = new Thickness(0, 2, 0, 2) };
            // The label docks left at a fixed width of 220. The control, added second, fills the
            // rest, and Build finds it as Children[1].
            var text = new TextBlock { Text = label, Width = 220, VerticalAlignment = VerticalAlignment.Center };
            DockPanel.SetDock(text, Dock.Left);
            row.Children.Add(text);
            row.Children.Add(control);
            return row;
        }

        private static FrameworkElement Bound(FrameworkElement control, DependencyProperty target, string path, bool twoWay)
        {
            // PropertyChanged makes text boxes write on each keystroke rather than when they lose
            // focus.
            control.SetBinding(target, new Binding(path) { Mode = twoWay ? BindingMode.TwoWay : BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            return control;
        }

        private static UIElement Detach(UIElement element)
        {
            // An element has one logical parent. It is removed from a panel or content control
            // that holds it, so that it can be added elsewhere. Other kinds of parent are left as
            // they are.
            var parent = LogicalTreeHelper.GetParent(element);
            if (parent is Panel)
            {
                ((Panel)parent).Children.Remove(element);
            }
            else if (parent is ContentControl)
            {
                ((ContentControl)parent).Content = null;
            }

            return element;
        }

        private static int Depth(Type type)
        {
            // object is 0, its direct subclasses are 1, and so on.
            return type.BaseType == null ? 0 : Depth(type.BaseType) + 1;
        }

        private static Type ItemType(Type type)
        {
            // The type itself when it is IEnumerable<T>, else its first IEnumerable<T> interface.
            // List<string> gives string, and a non-generic collection gives object.
            var enumerable = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(IEnumerable<>) ? type
                : type.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return enumerable == null ? typeof(object) : enumerable.GetGenericArguments()[0];
        }

        private static bool IsBool(Type type)
        {
            return type == typeof(bool) || type == typeof(bool?);
        }

        private static bool IsText(Type type)
        {
            // Nullable types are judged by their underlying type, so int? counts as text.
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type == typeof(string) || type.IsPrimitive || type.IsEnum || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan);
        }

        // Visibility, Brush, FlowDirection, views, nested view models and all else of the WPF assemblies are not shown.
        private static bool IsWpf(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return typeof(DependencyObject).IsAssignableFrom(type) || type.Assembly == typeof(DependencyObject).Assembly
                || type.Assembly == typeof(UIElement).Assembly || type.Assembly == typeof(FrameworkElement).Assembly;
        }
    }
}
