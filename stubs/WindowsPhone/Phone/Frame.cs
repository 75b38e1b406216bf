// Stand-in for the phone's PhoneApplicationFrame and PhoneApplicationPage: navigation by component URI, query string, back stack and back key.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Host;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait, Landscape, PortraitOrLandscape }
    public enum PageOrientation { None, Portrait, Landscape, PortraitUp, PortraitDown, LandscapeLeft, LandscapeRight }

    public class PhoneApplicationPage : UserControl
    {
        internal PhoneApplicationFrame Frame;

        public NavigationService NavigationService { get { return Frame == null ? null : new NavigationService(Frame); } }
        public NavigationContext NavigationContext { get; } = new NavigationContext();
        public ApplicationBar ApplicationBar { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; } = SupportedPageOrientation.Portrait;
        public PageOrientation Orientation { get; set; } = PageOrientation.Portrait;
        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected internal virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void RaiseBackKeyPress(CancelEventArgs e)
        {
            BackKeyPress?.Invoke(this, e);
            OnBackKeyPress(e);
        }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        readonly Stack<KeyValuePair<Uri, PhoneApplicationPage>> backStack = new Stack<KeyValuePair<Uri, PhoneApplicationPage>>();
        Uri source;

        public PhoneApplicationFrame() { Width = 480; Height = 800; }

        public bool CanGoBack { get { return backStack.Count > 0; } }

        public Uri Source
        {
            get { return source; }
            set { Navigate(value); }
        }

        // "/Asm;component/Path.xaml?query" or "/Path.xaml?query" (the app's assembly): the page whose XAML has that path.
        public bool Navigate(Uri source)
        {
            // Navigation here happens at once, on the calling thread, and Navigate returns only
            // after the new page's OnNavigatedTo has run; on the phone, navigation is asynchronous
            // and the page changes later.
            PhoneHost.Print("[navigate] " + source.OriginalString);
            string[] parts = source.OriginalString.Split(new[] { '?' }, 2);
            string path = parts[0].TrimStart('/');
            Assembly asm = Application.Current?.GetType().Assembly ?? Assembly.GetEntryAssembly();
            int c = path.IndexOf(";component/", StringComparison.Ordinal);
            if (c >= 0)
            {
                asm = XamlLoader.FindAssembly(path.Substring(0, c));
                path = path.Substring(c + 11);
            }
            XElement root = XamlLoader.ReadXaml(asm, path);
            PhoneApplicationPage page = (PhoneApplicationPage)Activator.CreateInstance(asm.GetType((string)root.Attribute(XamlLoader.X + "Class"), true));
            foreach (string pair in parts.Length > 1 ? parts[1].Split('&') : new string[0])
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                page.NavigationContext.QueryString[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
            // The page being left gets no OnNavigatingFrom or OnNavigatedFrom call here, unlike
            // the phone; it is only pushed onto the back stack with its URI.
            if (Content is PhoneApplicationPage old) backStack.Push(new KeyValuePair<Uri, PhoneApplicationPage>(this.source, old));
            Show(page, source);
            return true;
        }

        public void GoBack()
        {
            KeyValuePair<Uri, PhoneApplicationPage> back = backStack.Pop();
            PhoneHost.Print("[navigate] back " + back.Key.OriginalString);
            Show(back.Value, back.Key);
        }

        void Show(PhoneApplicationPage page, Uri uri)
        {
            source = uri;
            page.Frame = this;
            page.OnNavigatedTo(new NavigationEventArgs(page, uri));
            Content = page;
        }

        // The hardware back key: the page may cancel it; else back, or out of the app from the first page.
        internal void PressBack()
        {
            CancelEventArgs e = new CancelEventArgs();
            (Content as PhoneApplicationPage)?.RaiseBackKeyPress(e);
            if (e.Cancel) return;
            if (CanGoBack) GoBack();
            else PhoneHost.Exit("back");
        }

        internal void Clear()
        {
            backStack.Clear();
            Content = null;
            source = null;
        }
    }
}
