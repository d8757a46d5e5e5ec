using System;
using System.Windows;
using System.Windows.Controls;
namespace Syriren.Manage.MemberList
{
    public class MyToolTip : ToolTip
    {
        /// <summary>
        /// One MemberInfo view is shared by all tooltips, so the previously opened tooltip must let
        /// go of it before another can show it.
        /// </summary>
        private static MemberInfo _memberInfo;
        private static MyToolTip _last;
        private static DateTime _lastClosed;
        public MyToolTip(object tag)
        {
            this.Tag = tag;
            this.Opened += new RoutedEventHandler(MyToolTip_Opened);
            this.Closed += new RoutedEventHandler(MyToolTip_Closed);
        }

        void MyToolTip_Closed(object sender, RoutedEventArgs e)
        {
            _lastClosed = DateTime.Now;
            this.Content = null;
        }

        void MyToolTip_Opened(object sender, RoutedEventArgs e)
        {
            if (this.Content == null)
            {
                if (this.Tag is Member)
                {
                    if (_last != null)
                        _last.Content = null;

                    MemberInfo.DataContext = this.Tag;
                    //如果距离上一次关闭100ms也不到就不display，这样可以解决重影的问题
                    if (DateTime.Now - _lastClosed > TimeSpan.FromMilliseconds(100))
                    {
                        var height = MemberInfo.SetAutoHeight();
                        MemberInfo.SetFakeInOnLoaded(height);
                    }

                    this.Content = MemberInfo;
                    this.Padding = new Thickness(0);
                    _last = this;
                }
                else
                {
                    // Only Member tags are supported; any other tag throws when the tooltip opens.
                    throw new Exception("bad ToolTip tag");
                }
            }
        }

        private static MemberInfo MemberInfo
        {
            get
            {
                if (_memberInfo == null)
                {
                    _memberInfo = new MemberInfo();
                }
                return _memberInfo;
            }
        }
    }
}
