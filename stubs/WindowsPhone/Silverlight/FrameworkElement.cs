// Stand-in for Silverlight's UIElement and FrameworkElement: size, layout values, parent, names and Loaded/Unloaded.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextAlignment { Center, Left, Right, Justify }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;
        public Thickness(double uniformLength) { Left = Top = Right = Bottom = uniformLength; }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public class RoutedEventArgs : EventArgs { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
    }

    public class PropertyPath
    {
        public string Path { get; private set; }
        /// <summary>
        /// The path parameters are ignored here. Silverlight substitutes them for numbered
        /// placeholders such as (0) in the path.
        /// </summary>
        public PropertyPath(string path, params object[] pathParameters) { Path = path; }
    }

    public struct Duration
    {
        readonly TimeSpan? span;
        public Duration(TimeSpan timeSpan) { span = timeSpan; }
        public bool HasTimeSpan { get { return span.HasValue; } }
        public TimeSpan TimeSpan { get { return span.Value; } }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
    }

    public abstract class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public Projection Projection { get; set; }
    }

    public abstract class FrameworkElement : UIElement
    {
        internal Dictionary<string, object> NameScope;
        internal bool IsLoaded, templateApplied;
        object dataContext;

        public string Name { get; set; }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        /// <summary>
        /// There is no layout pass. Silverlight measures ActualWidth and ActualHeight in layout,
        /// but here each is the set Width or Height, else the parent's, else 0, and margins and
        /// alignment are ignored.
        /// </summary>
        public double ActualWidth { get { return !double.IsNaN(Width) ? Width : (Parent as FrameworkElement)?.ActualWidth ?? 0; } }
        public double ActualHeight { get { return !double.IsNaN(Height) ? Height : (Parent as FrameworkElement)?.ActualHeight ?? 0; } }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
        public DependencyObject Parent { get; private set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public object DataContext
        {
            get { return dataContext ?? (Parent as FrameworkElement)?.DataContext; }
            set { dataContext = value; }
        }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;

        public virtual void OnApplyTemplate() { }

        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = e.Parent as FrameworkElement)
            {
                object o;
                if (e.NameScope != null) return e.NameScope.TryGetValue(name, out o) ? o : null;
            }
            return null;
        }

        internal virtual IEnumerable<UIElement> VisualChildren { get { return Enumerable.Empty<UIElement>(); } }

        internal void SetLoaded(bool loaded)
        {
            if (IsLoaded == loaded) return;
            IsLoaded = loaded;
            if (loaded && !templateApplied) { templateApplied = true; OnApplyTemplate(); }
            foreach (FrameworkElement c in VisualChildren.OfType<FrameworkElement>().ToArray())
                if (c.IsLoaded != loaded && c.Parent == this) c.SetLoaded(loaded);
            if (IsLoaded == loaded) (loaded ? Loaded : Unloaded)?.Invoke(this, new RoutedEventArgs());
        }

        // Puts a child under this element, or takes it out; it is loaded while this element is.
        internal void Adopt(object child, bool add)
        {
            FrameworkElement c = child as FrameworkElement;
            if (c == null) return;
            c.Parent = add ? this : null;
            c.SetLoaded(add && IsLoaded);
        }
    }
}
