/*
 * Base for every view model. It raises PropertyChanged by name, turns CloseCommand into the
 * RequestClose event, records a cancel request, and can save and reload its [DataMember]
 * properties as XML. As a DependencyObject, an instance belongs to the thread that creates it.
 * Derived classes can override CancelAction, ClearEvent, IsWindowClosureAllowed and
 * RefreshDataContent; the base versions set the cancel flag, do nothing, return AllowWindowClosure
 * and do nothing, respectively.
 */
namespace STUIMvvmCommon.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Base of every view model: property-change notification, close request, cancel and help context.
    /// </summary>
    public class ViewModelBase : DependencyObject, INotifyPropertyChanged
    {
        public ViewModelBase()
        {
            // Captures the creating thread's dispatcher, so that work running elsewhere can
            // marshal back through MainDispatcher.
            this.MainDispatcher = this.Dispatcher;
            // Closing the window is allowed until a derived class clears this flag.
            this.AllowWindowClosure = true;
            this.CloseCommand = new DelegateCommand<object>(this.OnRequestClose);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler RequestClose;

        /// <summary>
        /// The help context of the view shown last (ViewBase sets it on each navigation).
        /// </summary>
        public static HelpContext CurrentHelpContext { get; set; }

        public bool AllowWindowClosure { get; set; }

        public ICommand CloseCommand { get; private set; }

        /// <summary>
        /// Only CancelAction sets this and nothing here clears it, so once a view model is
        /// cancelled it stays cancelled.
        /// </summary>
        public bool IsCancelAction { get; private set; }

        public Dispatcher MainDispatcher { get; set; }

        public virtual void CancelAction()
        {
            this.IsCancelAction = true;
        }

        public virtual void ClearEvent()
        {
        }

        public virtual bool IsWindowClosureAllowed()
        {
            return this.AllowWindowClosure;
        }

        public virtual void RefreshDataContent()
        {
        }

        public void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The parameter is ignored. It lets the method serve directly as the CloseCommand
        /// delegate.
        /// </summary>
        public void OnRequestClose(object parameter)
        {
            var handler = this.RequestClose;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Its signature fits an EventHandler, such as a DispatcherTimer's Tick. It makes WPF
        /// re-run CanExecute on every command, DelegateCommand included.
        /// </summary>
        public void DispatcherTimerTick(object sender, EventArgs e)
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Saves the [DataMember] properties of this view model in an XML file.
        /// </summary>
        public void SerializeToFile(string fileName)
        {
            // The root element is named after the runtime type, so a derived instance writes its
            // own type name. DeserializeFromFile does not check that name.
            var root = new XElement(this.GetType().Name);
            foreach (var member in DataMembers(this.GetType()))
            {
                // Each property gets its own writer on the root and adds one child element with an
                // empty namespace. For example, a property marked [DataMember(Name = "S")] becomes
                // element S.
                using (XmlWriter writer = root.CreateWriter())
                {
                    new DataContractSerializer(member.Value.PropertyType, member.Key, string.Empty).WriteObject(writer, member.Value.GetValue(this, null));
                }
            }

            // Save overwrites any existing file of that name.
            root.Save(fileName);
        }

        /// <summary>
        /// Reads a view model saved by SerializeToFile (its constructor is not run).
        /// </summary>
        public TM DeserializeFromFile<TM>(string fileName)
        {
            // GetUninitializedObject skips every constructor, ViewModelBase's included.
            // MainDispatcher, CloseCommand and AllowWindowClosure therefore keep null, null and
            // false unless a data member restores them. The method never uses this.
            var result = (TM)FormatterServices.GetUninitializedObject(typeof(TM));
            var root = XElement.Load(fileName);
            foreach (var member in DataMembers(typeof(TM)))
            {
                var element = root.Element(member.Key);
                // A property with no element in the file keeps its zero value instead of causing a
                // failure.
                if (element != null)
                {
                    using (XmlReader reader = element.CreateReader())
                    {
                        member.Value.SetValue(result, new DataContractSerializer(member.Value.PropertyType, member.Key, string.Empty).ReadObject(reader), null);
                    }
                }
            }

            return result;
        }

        private static IEnumerable<KeyValuePair<string, PropertyInfo>> DataMembers(Type type)
        {
            // Non-public properties count too. A property qualifies only with a DataMember
            // attribute, inherited ones included, plus both a getter and a setter.
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var attribute = property.GetCustomAttributes(typeof(DataMemberAttribute), true).Cast<DataMemberAttribute>().FirstOrDefault();
                if (attribute != null && property.CanRead && property.CanWrite)
                {
                    // The element name is the attribute's Name when one is given, otherwise the
                    // property name.
                    yield return new KeyValuePair<string, PropertyInfo>(attribute.Name ?? property.Name, property);
                }
            }
        }
    }
}
