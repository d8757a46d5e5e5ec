// Silverlight stand-in: System.Windows.Ink and System.Windows.Automation(.Peers/.Provider), which the project's files
// import (the Silverlight item templates added "using System.Windows.Ink;"). Not Silverlight's code: the types are
// kept only so the namespaces exist and the few members called compile; nothing is automated.
namespace System.Windows.Ink
{
    public sealed class Stroke : DependencyObject { }
    public sealed class StrokeCollection : PresentationFrameworkCollection<Stroke> { }
}

namespace System.Windows.Automation
{
    public enum ScrollAmount { LargeDecrement = 0, SmallDecrement = 1, NoAmount = 2, LargeIncrement = 3, SmallIncrement = 4 }
}

namespace System.Windows.Automation.Provider
{
    public interface IScrollProvider
    {
        void Scroll(ScrollAmount horizontalAmount, ScrollAmount verticalAmount);
        void SetScrollPercent(double horizontalPercent, double verticalPercent);
        bool HorizontallyScrollable { get; }
        bool VerticallyScrollable { get; }
        double HorizontalScrollPercent { get; }
        double VerticalScrollPercent { get; }
        double HorizontalViewSize { get; }
        double VerticalViewSize { get; }
    }
}

namespace System.Windows.Automation.Peers
{
    public enum PatternInterface { Invoke = 0, Selection = 1, Value = 2, RangeValue = 3, Scroll = 4, ScrollItem = 5 }

    public abstract class AutomationPeer : DependencyObject
    {
        public virtual object GetPattern(PatternInterface patternInterface) { return null; }
    }

    public class FrameworkElementAutomationPeer : AutomationPeer
    {
        public FrameworkElementAutomationPeer(FrameworkElement owner) { Owner = owner; }
        public UIElement Owner { get; private set; }
        public static AutomationPeer FromElement(UIElement element) { return null; }
        public static AutomationPeer CreatePeerForElement(UIElement element) { return null; }
    }
}
