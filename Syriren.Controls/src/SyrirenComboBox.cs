/*
 * Keeps a Content value on the combo box and mirrors it into a named ContentPresenter from the
 * control template, whether Content is set before or after the template is applied.
 */
using System.Windows.Controls;
using System.Windows;
using System;

namespace Syriren.Controls
{
    public partial class SyrirenComboBox : ComboBox
    {
        public Object Content
        {
            get
            {
                return _content;
            }
            set
            {
                if (_content != value)
                {
                    _content = value;
                    // ElementCP is null until the template is applied, so the value is only
                    // stored.
                    if (ElementCP != null)
                    {
                        ElementCP.SetValue(ContentPresenter.ContentProperty, value);
                    }
                }
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            ElementCP = GetTemplateChild(ElementCPName) as ContentPresenter;

            if (ElementCP != null)
            {
                // Shows any value stored before the template was applied.
                ElementCP.Content = Content;
            }
        }

        static SyrirenComboBox()
        {
            // Template part name looked up by OnApplyTemplate.
            ElementCPName = "MyContentPresenter";
        }
    }
}
