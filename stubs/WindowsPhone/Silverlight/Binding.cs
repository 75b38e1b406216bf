// Stand-in for Silverlight's data binding: one way, from a source object's property to a target dependency property, kept up to date.

namespace System.Windows.Data
{
    public abstract class BindingBase { }

    public class Binding : BindingBase
    {
        public Binding() { }
        public Binding(string path) { Path = new PropertyPath(path); }
        public PropertyPath Path { get; set; }
        public object Source { get; set; }
    }

    public static class BindingOperations
    {
        public static void SetBinding(DependencyObject target, DependencyProperty dp, BindingBase binding)
        {
            Binding b = (Binding)binding;
            string path = b.Path.Path;
            target.SetValue(dp, b.Source.GetType().GetProperty(path).GetValue(b.Source));
            if (b.Source is DependencyObject source)
                source.Changed += (p, v) => { if (p.Name == path) target.SetValue(dp, v); };
        }
    }
}
