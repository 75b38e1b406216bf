// Stand-in for the phone itself, as its host sees it: the UI thread, the printed side effects, message-box answers, launching the app, the back key and exit.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;

namespace Microsoft.Phone.Host
{
    public static class PhoneHost
    {
        static readonly Lazy<Dispatcher> dispatcher = new Lazy<Dispatcher>(() => new Dispatcher());

        public static Dispatcher Dispatcher { get { return dispatcher.Value; } }
        public static readonly ConcurrentQueue<MessageBoxResult> Answers = new ConcurrentQueue<MessageBoxResult>();
        public static string PackageDirectory { get; set; } = AppContext.BaseDirectory;
        public static bool HasExited { get; private set; }
        public static event Action<string> Output;
        public static event Action Exited;

        public static void Invoke(Action a) { Invoke<object>(() => { a(); return null; }); }

        public static T Invoke<T>(Func<T> f)
        {
            if (Dispatcher.CheckAccess()) return f();
            TaskCompletionSource<T> done = new TaskCompletionSource<T>();
            Dispatcher.BeginInvoke(() =>
            {
                try { done.SetResult(f()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        // One line per side effect, "[kind] text"; printed to the console when nobody listens.
        public static void Print(string line)
        {
            line = line.Replace("\r", "").Replace("\n", "\\n");
            Action<string> output = Output;
            if (output != null) output(line);
            else Console.WriteLine(line);
        }

        // Creates the app, raises its Startup and shows the manifest's start page in its root frame.
        public static void Launch(Func<Application> createApp)
        {
            Invoke(() =>
            {
                HasExited = false;
                Application app = createApp();
                app.RaiseStartup();
                if (app.RootVisual == null) app.RootVisual = new PhoneApplicationFrame();
                string manifest = new System.Xml.XmlXapResolver().ResolveUri(null, "WMAppManifest.xml").LocalPath;
                XElement task = XDocument.Load(manifest).Descendants().First(e => e.Name.LocalName == "DefaultTask");
                ((PhoneApplicationFrame)app.RootVisual).Navigate(new Uri("/" + (string)task.Attribute("NavigationPage"), UriKind.Relative));
            });
        }

        public static void PressBack() { Invoke(() => Frame?.PressBack()); }

        public static void Reset()
        {
            Invoke(() =>
            {
                Frame?.Clear();
                Answers.Clear();
                HasExited = false;
            });
        }

        static PhoneApplicationFrame Frame { get { return Application.Current?.RootVisual as PhoneApplicationFrame; } }

        internal static void Exit(string reason)
        {
            if (HasExited) return;
            HasExited = true;
            Print("[exit] " + reason);
            Exited?.Invoke();
        }

        // An exception that reached the UI thread's loop: the app's handler may keep it alive, else the app ends.
        internal static void Unhandled(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            if (Application.Current != null && Application.Current.RaiseUnhandled(e)) return;
            Print("[crash] " + e);
            Exit("crash");
        }
    }
}
