// Silverlight stand-in: System.Windows.Media.Animation (Storyboard, animations, key frames, easing) and
// VisualStateManager. Not Silverlight's code: a Storyboard ends at once: Begin sets each animation's final value on
// its target and raises Completed on the dispatcher. VisualStateManager only records the state it was asked for.
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Media.Animation
{
    public enum ClockState { Active = 0, Filling = 1, Stopped = 2 }
    public enum FillBehavior { HoldEnd = 0, Stop = 1 }
    public enum EasingMode { EaseOut = 0, EaseIn = 1, EaseInOut = 2 }

    public struct RepeatBehavior
    {
        private readonly double _count;
        private readonly TimeSpan _duration;
        private readonly int _kind; // 0 count, 1 duration, 2 forever
        public RepeatBehavior(double count) { _count = count; _duration = TimeSpan.Zero; _kind = 0; }
        public RepeatBehavior(TimeSpan duration) { _count = 0; _duration = duration; _kind = 1; }
        private RepeatBehavior(int kind) { _count = 0; _duration = TimeSpan.Zero; _kind = kind; }
        public static RepeatBehavior Forever { get { return new RepeatBehavior(2); } }
        public double Count { get { return _count; } }
        public TimeSpan Duration { get { return _duration; } }
        public bool HasCount { get { return _kind == 0; } }
        public bool HasDuration { get { return _kind == 1; } }
        internal bool IsForever { get { return _kind == 2; } }
    }

    public struct KeyTime
    {
        private readonly TimeSpan _ts;
        private KeyTime(TimeSpan ts) { _ts = ts; }
        public static KeyTime FromTimeSpan(TimeSpan timeSpan) { return new KeyTime(timeSpan); }
        public TimeSpan TimeSpan { get { return _ts; } }
        public static implicit operator KeyTime(TimeSpan timeSpan) { return new KeyTime(timeSpan); }
    }

    public abstract class Timeline : DependencyObject
    {
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(Duration), typeof(Timeline), new PropertyMetadata(Duration.Automatic));
        public Duration Duration { get { return (Duration)GetValue(DurationProperty); } set { SetValue(DurationProperty, value); } }
        public TimeSpan? BeginTime { get; set; }
        public bool AutoReverse { get; set; }
        /// <summary>
        /// An unset RepeatBehavior here is the struct default, a count of 0, and an unset
        /// SpeedRatio is 0. In Silverlight a timeline defaults to a count of 1 and a SpeedRatio of
        /// 1.
        /// </summary>
        public RepeatBehavior RepeatBehavior { get; set; }
        public double SpeedRatio { get; set; }
        /// <summary>
        /// BeginTime, SpeedRatio and FillBehavior are only stored. Nothing delays or scales Begin,
        /// and FillBehavior.Stop does not undo the final values. In Silverlight, FillBehavior.Stop
        /// releases the animated values when the timeline ends.
        /// </summary>
        public FillBehavior FillBehavior { get; set; }
        public event EventHandler Completed;
        internal void RaiseCompleted() { if (Completed != null) Completed(this, EventArgs.Empty); }

        /// <summary>Sets the final value of this timeline on its target; targetName/element are the nearest given.</summary>
        internal virtual void Finish(DependencyObject target, string property) { }
    }

    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), null);
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), null);
        private static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached("Target", typeof(DependencyObject), typeof(Storyboard), null);
        private readonly TimelineCollection _children = new TimelineCollection();
        private ClockState _state = ClockState.Stopped;
        private int _run;

        /// <summary>The element whose namescope TargetName is looked up in (set by the XAML loader).</summary>
        internal FrameworkElement NameScopeOwner;

        public TimelineCollection Children { get { return _children; } }

        public static void SetTarget(Timeline timeline, DependencyObject target) { timeline.SetValue(TargetProperty, target); }
        public static void SetTargetName(Timeline element, string name) { element.SetValue(TargetNameProperty, name); }
        public static string GetTargetName(Timeline element) { return (string)element.GetValue(TargetNameProperty); }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.SetValue(TargetPropertyProperty, path); }
        public static PropertyPath GetTargetProperty(Timeline element) { return (PropertyPath)element.GetValue(TargetPropertyProperty); }

        public void Begin()
        {
            int run = ++_run;
            _state = ClockState.Active;
            Apply(this, null, null);
            bool forever = RepeatBehavior.IsForever;
            Dispatcher.BeginInvoke(() =>
            {
                if (run != _run || _state != ClockState.Active) return;
                if (forever) return; // a looping storyboard stays active until stopped
                _state = ClockState.Filling;
                foreach (Timeline t in _children.Items.ToArray()) t.RaiseCompleted();
                RaiseCompleted();
            });
        }

        private void Apply(Timeline t, DependencyObject target, string property)
        {
            DependencyObject tgt = (DependencyObject)t.GetValue(TargetProperty);
            string name = (string)t.GetValue(TargetNameProperty);
            // A TargetName that cannot be found leaves the timeline with no target, so it is
            // skipped without an error. Silverlight's Begin throws when it cannot resolve a
            // TargetName.
            if (tgt == null && !string.IsNullOrEmpty(name)) tgt = Resolve(name);
            if (tgt != null) target = tgt;
            PropertyPath pp = (PropertyPath)t.GetValue(TargetPropertyProperty);
            if (pp != null) property = pp.Path;
            Storyboard sb = t as Storyboard;
            if (sb != null && sb != this) { sb.NameScopeOwner = sb.NameScopeOwner ?? NameScopeOwner; }
            if (sb != null) { foreach (Timeline c in sb._children.Items.ToArray()) Apply(c, target, property); return; }
            if (target != null && property != null)
            {
                try { t.Finish(target, property); } catch (Exception) { }
            }
        }

        private DependencyObject Resolve(string name)
        {
            if (NameScopeOwner != null) return NameScopeOwner.FindName(name) as DependencyObject;
            return null;
        }

        /// <summary>
        /// Stop here only cancels the pending Completed and marks the clock as stopped, and the
        /// final values that Begin wrote stay in place. Silverlight's Stop returns animated
        /// properties to their base values.
        /// </summary>
        public void Stop() { _run++; _state = ClockState.Stopped; }
        /// <summary>
        /// Pause, Resume, Seek, SeekAlignedToLastTick and SkipToFill do nothing in this stub, and
        /// GetCurrentTime is always zero. In Silverlight these move or hold the running clock.
        /// </summary>
        public void Pause() { }
        public void Resume() { }
        public void Seek(TimeSpan offset) { }
        public void SeekAlignedToLastTick(TimeSpan offset) { }
        public void SkipToFill() { }
        public ClockState GetCurrentState() { return _state; }
        public TimeSpan GetCurrentTime() { return TimeSpan.Zero; }

        /// <summary>Sets a value at a property path like "Opacity", "(UIElement.Opacity)" or
        /// "(UIElement.RenderTransform).(ScaleTransform.ScaleX)".</summary>
        internal static void SetPath(DependencyObject target, string path, object value)
        {
            string[] parts = path.Split(new[] { ")." , "." }, StringSplitOptions.RemoveEmptyEntries);
            List<string> names = new List<string>();
            foreach (string raw in path.Replace("(", "").Replace(")", "").Split('.')) names.Add(raw);
            // "(A.B).(C.D)" -> B, D ; "A.B" where A is a type name is folded by taking every second part when it came in parentheses
            List<string> props = new List<string>();
            if (path.Contains("("))
            {
                foreach (string seg in path.Split(new[] { ")." }, StringSplitOptions.None))
                {
                    string s = seg.Trim('(', ')');
                    int dot = s.LastIndexOf('.');
                    props.Add(dot >= 0 ? s.Substring(dot + 1) : s);
                }
            }
            else props.AddRange(names);
            object cur = target;
            for (int i = 0; i < props.Count - 1 && cur != null; i++)
            {
                string p = props[i];
                int idx = -1;
                int br = p.IndexOf('[');
                if (br >= 0) { idx = int.Parse(p.Substring(br + 1, p.IndexOf(']') - br - 1)); p = p.Substring(0, br); }
                PropertyInfo pi = cur.GetType().GetProperty(p);
                cur = pi == null ? null : pi.GetValue(cur, null);
                if (idx >= 0 && cur is Collections.IList) cur = ((Collections.IList)cur)[idx];
            }
            if (cur == null) return;
            string last = props[props.Count - 1];
            DependencyObject d = cur as DependencyObject;
            DependencyProperty dp = d == null ? null : DependencyProperty.Find(d.GetType(), last);
            // The end value is written with SetValue as a local value, so it replaces the target's
            // own value. Silverlight keeps the animated value above the local value and leaves the
            // local value unchanged.
            if (dp != null) { d.SetValue(dp, value); return; }
            PropertyInfo lp = cur.GetType().GetProperty(last);
            if (lp != null && lp.CanWrite) lp.SetValue(cur, XamlConvert.Coerce(value, lp.PropertyType), null);
        }
    }

    public sealed class TimelineCollection : PresentationFrameworkCollection<Timeline> { }

    public sealed class BeginStoryboard : DependencyObject
    {
        public Storyboard Storyboard { get; set; }
    }

    public abstract class EasingFunctionBase : DependencyObject, IEasingFunction
    {
        public EasingMode EasingMode { get; set; }
        /// <summary>
        /// Every easing function here returns its input unchanged, whatever its subclass, settings
        /// or EasingMode. Silverlight's CubicEase, BounceEase and the other easing functions
        /// reshape the time by their curve and mode.
        /// </summary>
        public double Ease(double normalizedTime) { return normalizedTime; }
    }
    public interface IEasingFunction { double Ease(double normalizedTime); }
    public sealed class CubicEase : EasingFunctionBase { }
    public sealed class QuadraticEase : EasingFunctionBase { }
    public sealed class SineEase : EasingFunctionBase { }
    public sealed class ExponentialEase : EasingFunctionBase { public double Exponent { get; set; } }
    public sealed class BackEase : EasingFunctionBase { public double Amplitude { get; set; } }
    public sealed class ElasticEase : EasingFunctionBase { public int Oscillations { get; set; } public double Springiness { get; set; } }
    public sealed class BounceEase : EasingFunctionBase { public int Bounces { get; set; } public double Bounciness { get; set; } }
    public sealed class PowerEase : EasingFunctionBase { public double Power { get; set; } }
    public sealed class CircleEase : EasingFunctionBase { }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public double? By { get; set; }
        public IEasingFunction EasingFunction { get; set; }
        internal override void Finish(DependencyObject target, string property)
        {
            if (AutoReverse) { if (From.HasValue) Storyboard.SetPath(target, property, From.Value); return; }
            // By is never applied, so an animation with only By set writes nothing. In Silverlight
            // such an animation ends at its starting value plus By.
            if (To.HasValue) Storyboard.SetPath(target, property, To.Value);
        }
    }

    public sealed class ColorAnimation : Timeline
    {
        public Color? From { get; set; }
        public Color? To { get; set; }
        public Color? By { get; set; }
        public IEasingFunction EasingFunction { get; set; }
        internal override void Finish(DependencyObject target, string property) { if (To.HasValue && !AutoReverse) Storyboard.SetPath(target, property, To.Value); }
    }

    public sealed class PointAnimation : Timeline
    {
        public Point? From { get; set; }
        public Point? To { get; set; }
        public Point? By { get; set; }
        internal override void Finish(DependencyObject target, string property) { if (To.HasValue && !AutoReverse) Storyboard.SetPath(target, property, To.Value); }
    }

    public abstract class KeyFrameBase<T> : DependencyObject
    {
        public KeyTime KeyTime { get; set; }
        public T Value { get; set; }
    }
    public abstract class DoubleKeyFrame : KeyFrameBase<double> { }
    public sealed class LinearDoubleKeyFrame : DoubleKeyFrame { }
    public sealed class DiscreteDoubleKeyFrame : DoubleKeyFrame { }
    public sealed class EasingDoubleKeyFrame : DoubleKeyFrame { public IEasingFunction EasingFunction { get; set; } }
    public sealed class SplineDoubleKeyFrame : DoubleKeyFrame { }
    public abstract class ObjectKeyFrame : KeyFrameBase<object> { }
    public sealed class DiscreteObjectKeyFrame : ObjectKeyFrame { }
    public abstract class ColorKeyFrame : KeyFrameBase<Color> { }
    public sealed class LinearColorKeyFrame : ColorKeyFrame { }
    public sealed class DiscreteColorKeyFrame : ColorKeyFrame { }
    public sealed class EasingColorKeyFrame : ColorKeyFrame { }
    public sealed class DoubleKeyFrameCollection : PresentationFrameworkCollection<DoubleKeyFrame> { }
    public sealed class ObjectKeyFrameCollection : PresentationFrameworkCollection<ObjectKeyFrame> { }
    public sealed class ColorKeyFrameCollection : PresentationFrameworkCollection<ColorKeyFrame> { }

    [ContentProperty("KeyFrames")]
    public sealed class DoubleAnimationUsingKeyFrames : Timeline
    {
        private readonly DoubleKeyFrameCollection _frames = new DoubleKeyFrameCollection();
        public DoubleKeyFrameCollection KeyFrames { get { return _frames; } }
        /// <summary>
        /// The last frame in the collection gives the end value, whatever its KeyTime. Silverlight
        /// ends on the frame with the latest KeyTime.
        /// </summary>
        internal override void Finish(DependencyObject target, string property) { if (_frames.Count > 0 && !AutoReverse) Storyboard.SetPath(target, property, _frames[_frames.Count - 1].Value); }
    }

    [ContentProperty("KeyFrames")]
    public sealed class ObjectAnimationUsingKeyFrames : Timeline
    {
        private readonly ObjectKeyFrameCollection _frames = new ObjectKeyFrameCollection();
        public ObjectKeyFrameCollection KeyFrames { get { return _frames; } }
        internal override void Finish(DependencyObject target, string property) { if (_frames.Count > 0 && !AutoReverse) Storyboard.SetPath(target, property, _frames[_frames.Count - 1].Value); }
    }

    [ContentProperty("KeyFrames")]
    public sealed class ColorAnimationUsingKeyFrames : Timeline
    {
        private readonly ColorKeyFrameCollection _frames = new ColorKeyFrameCollection();
        public ColorKeyFrameCollection KeyFrames { get { return _frames; } }
        internal override void Finish(DependencyObject target, string property) { if (_frames.Count > 0 && !AutoReverse) Storyboard.SetPath(target, property, _frames[_frames.Count - 1].Value); }
    }
}

namespace System.Windows
{
    public sealed class PropertyPath : DependencyObject
    {
        public PropertyPath(string path, params object[] pathParameters) { Path = path; }
        public PropertyPath(object parameter) { DependencyProperty dp = parameter as DependencyProperty; Path = dp != null ? dp.Name : Convert.ToString(parameter); }
        public string Path { get; private set; }
    }

    public class VisualStateManager : DependencyObject
    {
        public static readonly DependencyProperty VisualStateGroupsProperty = DependencyProperty.RegisterAttached("VisualStateGroups", typeof(Collections.IList), typeof(VisualStateManager), null);
        private static readonly DependencyProperty CurrentStatesProperty = DependencyProperty.RegisterAttached("CurrentStates", typeof(List<string>), typeof(VisualStateManager), null);

        public static Collections.IList GetVisualStateGroups(FrameworkElement obj)
        {
            Collections.IList l = (Collections.IList)obj.GetValue(VisualStateGroupsProperty);
            if (l == null) { l = new List<VisualStateGroup>(); obj.SetValue(VisualStateGroupsProperty, l); }
            return l;
        }

        /// <summary>Records the state (the stand-in's "last state" list per control); always succeeds.</summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            List<string> states = (List<string>)control.GetValue(CurrentStatesProperty);
            if (states == null) { states = new List<string>(); control.SetValue(CurrentStatesProperty, states); }
            states.Add(stateName);
            return true;
        }

        /// <summary>The states a control was put in, in order (for the host stand-in and tests).</summary>
        internal static IList<string> GetRecordedStates(Control control)
        {
            return (List<string>)control.GetValue(CurrentStatesProperty) ?? new List<string>();
        }
    }

    [ContentProperty("States")]
    public sealed class VisualStateGroup : DependencyObject
    {
        private readonly List<VisualState> _states = new List<VisualState>();
        public string Name { get; set; }
        public Collections.IList States { get { return _states; } }
        /// <summary>
        /// GoToState in this stub never sets CurrentState. Silverlight updates a group's
        /// CurrentState on each state change.
        /// </summary>
        public VisualState CurrentState { get; internal set; }
    }

    [ContentProperty("Storyboard")]
    public sealed class VisualState : DependencyObject
    {
        public string Name { get; set; }
        public Media.Animation.Storyboard Storyboard { get; set; }
    }
}
