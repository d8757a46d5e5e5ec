/*
 * A ComboBox subclass that also shows a separate Content value through a ContentPresenter in its
 * template, next to a ContentTemplate dependency property. Content lives in a plain field.
 * OnApplyTemplate copies the stored value into the presenter, and later sets forward the value
 * straight to it and raise PropertyChanged. Before the template is applied, sets only store the
 * value and raise no event.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.ComponentModel;

namespace Syriren.Controls
{
    public class SyrirenComboBox : ComboBox, INotifyPropertyChanged
    {

        public static readonly DependencyProperty ContentTemplateProperty;
        /// <summary>
        /// Null until OnApplyTemplate finds the template part.
        /// </summary>
        private ContentPresenter ElementCP;
        private static readonly string ElementCPName;
        private object _content;
        static SyrirenComboBox()
        {
            ElementCPName = "MyContentPresenter";
            // With null metadata there is no default value and no change callback.
            ContentTemplateProperty =
                DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(Syriren.Controls.SyrirenComboBox), null);
        }

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        public object Content
        {
            get { return _content; }
            set
            {
                // This is a reference comparison, so setting the same instance again does nothing.
                if (_content != value)
                {
                    _content = value;
                    if (ElementCP != null)
                    {
                        ElementCP.SetValue(ContentPresenter.ContentProperty, value);
                        if (PropertyChanged != null)
                            PropertyChanged(this, new PropertyChangedEventArgs("Content"));
                    }
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The `as` cast yields null if the part is missing or is not a ContentPresenter.
            // Content then stays only in the field.
            ElementCP = GetTemplateChild(ElementCPName) as ContentPresenter;
            if (ElementCP != null)
            {
                ElementCP.Content = Content;
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public SyrirenComboBox()
        {
            // its own default style (themes/generic.xaml) holds MyContentPresenter, which ComboBox's does not
            DefaultStyleKey = typeof(SyrirenComboBox);
        }
    }
}
