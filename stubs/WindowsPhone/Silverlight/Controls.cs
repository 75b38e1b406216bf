// Stand-in for Silverlight's controls and panels: they hold their values and children and raise their events; nothing is drawn.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class PresentationFrameworkCollection<T> : Collection<T>
    {
        internal FrameworkElement Owner;
        /// <summary>
        /// Adding an element that already has a parent only moves its Parent here, and the element
        /// stays listed in its old collection. Silverlight instead throws an
        /// InvalidOperationException when an element is already the child of another.
        /// </summary>
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); Owner?.Adopt(item, true); }
        protected override void RemoveItem(int index) { T item = this[index]; base.RemoveItem(index); Owner?.Adopt(item, false); }
        protected override void SetItem(int index, T item) { RemoveItem(index); InsertItem(index, item); }
        protected override void ClearItems() { T[] items = this.ToArray(); base.ClearItems(); foreach (T i in items) Owner?.Adopt(i, false); }
    }

    public sealed class UIElementCollection : PresentationFrameworkCollection<UIElement> { }
    public sealed class ItemCollection : PresentationFrameworkCollection<object> { }

    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
        public Brush Background { get; set; }
        public Thickness BorderThickness { get; set; }
        public HorizontalAlignment HorizontalContentAlignment { get; set; }
        public VerticalAlignment VerticalContentAlignment { get; set; }
    }

    public class ContentControl : Control
    {
        object content;
        public object Content
        {
            get { return content; }
            set { Adopt(content, false); content = value; Adopt(value, true); }
        }
        internal override IEnumerable<UIElement> VisualChildren { get { return new[] { content as UIElement }.Where(c => c != null); } }
    }

    public class UserControl : Control
    {
        UIElement content;
        public UIElement Content
        {
            get { return content; }
            set { Adopt(content, false); content = value; Adopt(value, true); }
        }
        internal override IEnumerable<UIElement> VisualChildren { get { return new[] { content }.Where(c => c != null); } }
    }

    public class ItemsControl : Control
    {
        public ItemCollection Items { get; private set; }
        public ItemsControl() { Items = new ItemCollection { Owner = this }; }
        /// <summary>
        /// Items that are not UIElements get no generated container here, unlike Silverlight's
        /// ItemsControl, so they never join the tree or get loaded.
        /// </summary>
        internal override IEnumerable<UIElement> VisualChildren { get { return Items.OfType<UIElement>(); } }
    }

    public abstract class Panel : FrameworkElement
    {
        public Brush Background { get; set; }
        public UIElementCollection Children { get; private set; }
        protected Panel() { Children = new UIElementCollection { Owner = this }; }
        internal override IEnumerable<UIElement> VisualChildren { get { return Children; } }
    }

    public class Grid : Panel { }
    public class StackPanel : Panel { }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), null);
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), null);
        public static void SetLeft(UIElement element, double length) { element.SetValue(LeftProperty, length); }
        public static void SetTop(UIElement element, double length) { element.SetValue(TopProperty, length); }
    }

    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
    }

    public sealed class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        public double FontSize { get; set; } = 20;
        public TextAlignment TextAlignment { get; set; }
    }

    public class Button : ButtonBase { }

    public class CheckBox : ToggleButton { }

    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }

        protected override void OnClick() { IsChecked = true; RaiseClickEvent(); }

        // A checked button unchecks the others of its group (by name in the whole tree, else its siblings).
        protected override void OnChecked()
        {
            FrameworkElement scope = this;
            if (GroupName == null) scope = Parent as FrameworkElement;
            else while (scope.Parent is FrameworkElement p) scope = p;
            foreach (RadioButton r in Descendants(scope).OfType<RadioButton>())
                if (r != this && r.GroupName == GroupName && (GroupName != null || r.Parent == Parent)) r.IsChecked = false;
        }

        static IEnumerable<UIElement> Descendants(FrameworkElement e)
        {
            if (e == null) yield break;
            foreach (UIElement c in e.VisualChildren)
            {
                yield return c;
                foreach (UIElement d in Descendants(c as FrameworkElement)) yield return d;
            }
        }
    }

    public class ProgressBar : Control
    {
        public bool IsIndeterminate { get; set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        // A tap on the button.
        public void RaiseClick() { if (IsEnabled) OnClick(); }

        protected virtual void OnClick() { RaiseClickEvent(); }

        protected void RaiseClickEvent() { Click?.Invoke(this, new RoutedEventArgs()); }
    }

    public class ToggleButton : ButtonBase
    {
        bool? isChecked = false;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                // Only a change to true runs code here. This stub has no Checked or Unchecked
                // events, which Silverlight's ToggleButton raises.
                if (value == true) OnChecked();
            }
        }

        protected virtual void OnChecked() { }

        protected override void OnClick() { IsChecked = IsChecked != true; RaiseClickEvent(); }
    }
}
