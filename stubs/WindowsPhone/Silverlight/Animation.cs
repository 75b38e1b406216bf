// Stand-in for Silverlight's storyboards: after the duration the animated properties take their end values on the UI thread, then Completed is raised there.
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Phone.Host;

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        internal DependencyObject Target;
        internal PropertyPath TargetProperty;
        public Duration Duration { get; set; }
        public event EventHandler Completed;
        internal void RaiseCompleted() { Completed?.Invoke(this, EventArgs.Empty); }
        internal virtual void Finish() { }
    }

    public sealed class TimelineCollection : Collection<Timeline> { }

    public sealed class DoubleAnimation : Timeline
    {
        public double? To { get; set; }

        internal override void Finish()
        {
            // Only a plain property name on the target works here; the phone also takes
            // parenthesized and nested paths.
            if (Target != null && TargetProperty != null && To.HasValue)
                Target.GetType().GetProperty(TargetProperty.Path).SetValue(Target, To.Value);
        }
    }

    public sealed class Storyboard : Timeline
    {
        public TimelineCollection Children { get; } = new TimelineCollection();

        public static void SetTarget(Timeline timeline, DependencyObject target) { timeline.Target = target; }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.TargetProperty = path; }

        public void Begin()
        {
            TimeSpan length = Duration.HasTimeSpan ? Duration.TimeSpan
                : Children.Select(c => c.Duration.HasTimeSpan ? c.Duration.TimeSpan : TimeSpan.FromSeconds(1)).DefaultIfEmpty(TimeSpan.Zero).Max();
            // A second Begin adds a second run instead of restarting, unlike Silverlight.
            Task.Delay(length).ContinueWith(t => PhoneHost.Dispatcher.BeginInvoke(() =>
            {
                foreach (Timeline c in Children) { c.Finish(); c.RaiseCompleted(); }
                RaiseCompleted();
            }));
        }
    }
}
