// Stand-in for Silverlight's Application, Deployment and MessageBox: the app object and its root visual; a message box prints and takes the host's answer.
using Microsoft.Phone.Host;

namespace System.Windows
{
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel, Yes, No }

    public class StartupEventArgs : EventArgs { }
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        UIElement rootVisual;

        public Application() { Current = this; }

        public static Application Current { get; private set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();
        public event StartupEventHandler Startup;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        // The root visual is the top of the shown tree, so it is loaded.
        public UIElement RootVisual
        {
            get { return rootVisual; }
            set { rootVisual = value; (value as FrameworkElement)?.SetLoaded(true); }
        }

        public static void LoadComponent(object component, Uri resourceLocator) { XamlLoader.Load(component, resourceLocator); }

        internal void RaiseStartup() { Startup?.Invoke(this, new StartupEventArgs()); }

        internal bool RaiseUnhandled(Exception e)
        {
            ApplicationUnhandledExceptionEventArgs a = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = e };
            UnhandledException?.Invoke(this, a);
            return a.Handled;
        }
    }

    public class Deployment : DependencyObject
    {
        public static Deployment Current { get; } = new Deployment();
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) { return Show(messageBoxText, null, MessageBoxButton.OK); }

        // An OK-only box is answered OK; an OK/Cancel box takes the host's next answer (OK when none).
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            MessageBoxResult r;
            if (button == MessageBoxButton.OK || !PhoneHost.Answers.TryDequeue(out r)) r = MessageBoxResult.OK;
            PhoneHost.Print("[messagebox] " + (string.IsNullOrEmpty(caption) ? "" : caption + ": ") + messageBoxText + " -> " + r);
            return r;
        }
    }
}

namespace System.Windows.Ink
{
    public class DrawingAttributes { }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo { }
}
