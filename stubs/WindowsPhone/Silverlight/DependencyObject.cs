// Stand-in for Silverlight's dependency properties: values kept per object, change callbacks raised.
using System.Collections.Generic;
using System.Windows.Threading;
using Microsoft.Phone.Host;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        internal object DefaultValue;
        internal PropertyChangedCallback Callback;
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { Callback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) { DefaultValue = defaultValue; Callback = propertyChangedCallback; }
    }

    public class DependencyPropertyChangedEventArgs : EventArgs
    {
        public DependencyProperty Property { get; internal set; }
        public object OldValue { get; internal set; }
        public object NewValue { get; internal set; }
    }

    public class DependencyProperty
    {
        internal string Name;
        internal object DefaultValue;
        internal PropertyChangedCallback Callback;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            object def = typeMetadata?.DefaultValue;
            if (def == null && propertyType.IsValueType) def = Activator.CreateInstance(propertyType);
            return new DependencyProperty { Name = name, DefaultValue = def, Callback = typeMetadata?.Callback };
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }
    }

    public abstract class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        internal event Action<DependencyProperty, object> Changed;

        public Dispatcher Dispatcher { get { return PhoneHost.Dispatcher; } }

        public object GetValue(DependencyProperty dp)
        {
            object v;
            return values.TryGetValue(dp, out v) ? v : dp.DefaultValue;
        }

        /// <summary>
        /// There is no thread check, so a value is accepted from any thread. Silverlight throws an
        /// UnauthorizedAccessException for access from a thread other than the UI thread.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            values[dp] = value;
            if (Equals(old, value)) return;
            dp.Callback?.Invoke(this, new DependencyPropertyChangedEventArgs { Property = dp, OldValue = old, NewValue = value });
            Changed?.Invoke(dp, value);
        }
    }
}
