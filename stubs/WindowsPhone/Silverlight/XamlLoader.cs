// Stand-in for Silverlight's XAML reader behind Application.LoadComponent: builds the element tree of a component's embedded XAML.
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    internal class XamlLoader
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly string[] PresentationNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging" };
        // The property that takes an element's child elements, first found wins.
        static readonly string[] ContentProperties = { "Children", "Items", "Buttons", "Content" };

        readonly object component;
        readonly Dictionary<string, object> names = new Dictionary<string, object>();

        XamlLoader(object component) { this.component = component; }

        internal static void Load(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString.TrimStart('/');
            int c = path.IndexOf(";component/", StringComparison.Ordinal);
            XElement root = ReadXaml(FindAssembly(path.Substring(0, c)), path.Substring(c + 11));
            XamlLoader loader = new XamlLoader(component);
            if (component is FrameworkElement fe) fe.NameScope = loader.names;
            loader.Apply(component, root);
        }

        internal static Assembly FindAssembly(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name) ?? Assembly.Load(name);
        }

        internal static XElement ReadXaml(Assembly asm, string path)
        {
            string name = asm.GetManifestResourceNames().First(n => string.Equals(n, path, StringComparison.OrdinalIgnoreCase));
            using (Stream s = asm.GetManifestResourceStream(name)) return XDocument.Load(s).Root;
        }

        void Apply(object obj, XElement el)
        {
            Type type = obj.GetType();
            foreach (XAttribute a in el.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string local = a.Name.LocalName;
                if (a.Name.Namespace == X)
                {
                    if (local == "Name") Name(obj, a.Value);
                }
                else if (local.Contains('.'))
                    SetAttached(a.Name.Namespace == XNamespace.None ? Presentation : a.Name.Namespace, local, obj, a.Value);
                else if (local == "Name" && type.GetProperty("Name") != null)
                    Name(obj, a.Value);
                else if (type.GetEvent(local) is EventInfo ev)
                {
                    MethodInfo m = component.GetType().GetMethod(a.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, component, m));
                }
                else
                {
                    PropertyInfo p = type.GetProperty(local);
                    object v = p == null || !p.CanWrite ? null : Convert(a.Value, p.PropertyType);
                    // An unknown or read-only attribute only goes to the debug output and is
                    // dropped. Silverlight's parser raises a XamlParseException for it.
                    if (v != null) p.SetValue(obj, v);
                    else Debug.WriteLine("XAML: skipped " + type.Name + "." + local + "=" + a.Value);
                }
            }
            foreach (XElement child in el.Elements())
            {
                string local = child.Name.LocalName;
                int dot = local.IndexOf('.');
                if (dot < 0) { AddContent(obj, Create(child)); continue; }
                string prop = local.Substring(dot + 1);
                PropertyInfo p = type.GetProperty(prop);
                XElement[] items = child.Elements().ToArray();
                object[] values = items.Select(Create).ToArray();
                object current = p?.GetValue(obj);
                for (int i = 0; i < values.Length; i++)
                    if (p == null) SetAttached(child.Name.Namespace, local, obj, values[i]);
                    else if (current is IDictionary dict) dict[(string)items[i].Attribute(X + "Key") ?? (string)items[i].Attribute(X + "Name")] = values[i];
                    else if (current is IList list && !(p.CanWrite && p.PropertyType.IsInstanceOfType(values[i]))) list.Add(values[i]);
                    else p.SetValue(obj, values[i]);
            }
        }

        void Name(object obj, string name)
        {
            // A repeated name silently replaces the earlier entry. Silverlight rejects a name
            // already used in the same namescope.
            names[name] = obj;
            if (obj is FrameworkElement fe) fe.Name = name;
        }

        object Create(XElement el)
        {
            object obj = Activator.CreateInstance(FindType(el.Name.Namespace, el.Name.LocalName));
            Apply(obj, el);
            return obj;
        }

        static void AddContent(object parent, object child)
        {
            // Silverlight uses the property named by the type's ContentProperty attribute. Here
            // the first of the fixed names the type has wins, and a type with none of them throws
            // from First.
            PropertyInfo p = ContentProperties.Select(n => parent.GetType().GetProperty(n)).First(x => x != null);
            if (p.GetValue(parent) is IList list) list.Add(child);
            else p.SetValue(parent, child);
        }

        // "Owner.Property": the owner's static SetProperty(element, value).
        void SetAttached(XNamespace ns, string name, object obj, object value)
        {
            string[] parts = name.Split('.');
            MethodInfo set = FindType(ns, parts[0]).GetMethod("Set" + parts[1], BindingFlags.Public | BindingFlags.Static);
            object v = value is string s ? Convert(s, set.GetParameters()[1].ParameterType) : value;
            if (v != null) set.Invoke(null, new[] { obj, v });
        }

        Type FindType(XNamespace ns, string name)
        {
            string[] spaces = PresentationNamespaces;
            string assembly = null;
            if (ns != Presentation)
            {
                string[] parts = ns.NamespaceName.Substring("clr-namespace:".Length).Split(new[] { ";assembly=" }, StringSplitOptions.None);
                spaces = new[] { parts[0] };
                assembly = parts.Length > 1 ? parts[1] : null;
            }
            IEnumerable<Assembly> assemblies = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name == assembly ? 0 : 1)
                .Concat(component.GetType().Assembly.GetReferencedAssemblies().Select(Assembly.Load));
            Type t = assemblies.SelectMany(a => spaces.Select(s => a.GetType(s + "." + name))).FirstOrDefault(x => x != null);
            if (t == null) throw new InvalidOperationException("XAML: no type " + ns + " " + name);
            return t;
        }

        // Plain attribute values; anything else (markup extensions, geometry) gives null and is skipped.
        static object Convert(string s, Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            try
            {
                if (s.StartsWith("{")) return null;
                if (t == typeof(string) || t == typeof(object)) return s;
                if (t.IsEnum) return Enum.Parse(t, s, true);
                if (t.IsPrimitive) return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
                if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
                if (t.IsAssignableFrom(typeof(BitmapImage))) return new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
                if (t == typeof(Thickness))
                {
                    double[] n = s.Split(',', ' ').Where(x => x != "").Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                    return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
                }
                if (t.IsAssignableFrom(typeof(SolidColorBrush)))
                {
                    Drawing.Color c = s.StartsWith("#") ? Drawing.Color.FromArgb((int)uint.Parse((s.Length == 7 ? "FF" : "") + s.Substring(1), NumberStyles.HexNumber)) : Drawing.Color.FromName(s);
                    return new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));
                }
            }
            catch (Exception e) { Debug.WriteLine("XAML: " + e.Message); }
            return null;
        }
    }
}
