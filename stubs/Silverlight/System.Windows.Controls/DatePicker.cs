// Silverlight stand-in: System.Windows.Controls.DatePicker (Silverlight SDK, System.Windows.Controls.dll). Not
// Silverlight's code: no calendar is drawn; SelectedDate is stored and read back.
namespace System.Windows.Controls
{
    public class DatePicker : Control
    {
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime?), typeof(DatePicker), null);

        public DateTime? SelectedDate { get { return (DateTime?)GetValue(SelectedDateProperty); } set { SetValue(SelectedDateProperty, value); } }
    }
}
