// Silverlight stand-in: System.Windows.Controls.DataForm (Silverlight Toolkit, System.Windows.Controls.Data.DataForm.Toolkit.dll).
// Not the toolkit's code: nothing is drawn and nothing is edited. With AutoGenerateFields, each time CurrentItem changes
// one DataField per public property of the item is made (label: the property name; content: a read-only TextBox with
// the value's text); AutoGeneratingField may relabel or cancel it. The fields are the form's content (a StackPanel).
using System.Collections;
using System.ComponentModel;
using System.Reflection;

namespace System.Windows.Controls
{
    [Flags]
    public enum DataFormCommandButtonsVisibility { None = 0, Add = 1, Delete = 2, Edit = 4, Navigation = 8, Commit = 16, Cancel = 32, All = 63 }

    public class DataField : ContentControl
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(object), typeof(DataField), null);
        public object Label { get { return GetValue(LabelProperty); } set { SetValue(LabelProperty, value); } }
    }

    public class DataFormAutoGeneratingFieldEventArgs : CancelEventArgs
    {
        public DataFormAutoGeneratingFieldEventArgs(string propertyName, Type propertyType, DataField field)
        {
            PropertyName = propertyName;
            PropertyType = propertyType;
            Field = field;
        }
        public string PropertyName { get; private set; }
        public Type PropertyType { get; private set; }
        public DataField Field { get; set; }
    }

    public class DataForm : ContentControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(DataForm), null);
        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register("CurrentItem", typeof(object), typeof(DataForm), new PropertyMetadata(OnCurrentItemChanged));
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(DataForm), null);
        public static readonly DependencyProperty AutoGenerateFieldsProperty = DependencyProperty.Register("AutoGenerateFields", typeof(bool), typeof(DataForm), new PropertyMetadata(true));
        public static readonly DependencyProperty CommandButtonsVisibilityProperty = DependencyProperty.Register("CommandButtonsVisibility", typeof(DataFormCommandButtonsVisibility), typeof(DataForm), null);

        /// <summary>
        /// Setting ItemsSource here only stores it and leaves CurrentItem alone, so no fields
        /// appear until CurrentItem is set. The toolkit's DataForm takes its CurrentItem from the
        /// source's current position, which is the first item at the start.
        /// </summary>
        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public object CurrentItem { get { return GetValue(CurrentItemProperty); } set { SetValue(CurrentItemProperty, value); } }
        public bool IsReadOnly { get { return (bool)GetValue(IsReadOnlyProperty); } set { SetValue(IsReadOnlyProperty, value); } }
        public bool AutoGenerateFields { get { return (bool)GetValue(AutoGenerateFieldsProperty); } set { SetValue(AutoGenerateFieldsProperty, value); } }
        public DataFormCommandButtonsVisibility CommandButtonsVisibility { get { return (DataFormCommandButtonsVisibility)GetValue(CommandButtonsVisibilityProperty); } set { SetValue(CommandButtonsVisibilityProperty, value); } }

        public event EventHandler<DataFormAutoGeneratingFieldEventArgs> AutoGeneratingField;

        private static void OnCurrentItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataForm form = (DataForm)d;
            if (form.AutoGenerateFields) form.GenerateFields(e.NewValue);
        }

        private void GenerateFields(object item)
        {
            StackPanel panel = new StackPanel();
            if (item != null)
                foreach (PropertyInfo p in item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (p.GetIndexParameters().Length > 0) continue;
                    object value = p.GetValue(item, null);
                    // The TextBox gets a copy of the value's text with no binding, so later
                    // changes to the property are not shown. The toolkit's generated fields bind
                    // to the property.
                    DataField field = new DataField { Label = p.Name, Content = new TextBox { Text = value == null ? "" : value.ToString(), IsReadOnly = true } };
                    DataFormAutoGeneratingFieldEventArgs args = new DataFormAutoGeneratingFieldEventArgs(p.Name, p.PropertyType, field);
                    if (AutoGeneratingField != null) AutoGeneratingField(this, args);
                    if (!args.Cancel) panel.Children.Add(args.Field);
                }
            Content = panel;
        }
    }
}
