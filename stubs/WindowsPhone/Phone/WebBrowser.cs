// Stand-in for the phone's WebBrowser control: records what it is sent to show, raises its navigation events on the UI thread; the host raises ScriptNotify.
using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Host;

namespace Microsoft.Phone.Controls
{
    public class NotifyEventArgs : EventArgs
    {
        public NotifyEventArgs(string value) { Value = value; }
        public string Value { get; private set; }
    }

    public class NavigatingEventArgs : EventArgs
    {
        public NavigatingEventArgs(Uri uri) { Uri = uri; }
        public Uri Uri { get; private set; }
        public bool Cancel { get; set; }
    }

    public delegate void LoadCompletedEventHandler(object sender, NavigationEventArgs e);

    public class WebBrowser : Control
    {
        public Uri Source { get; private set; }
        public string Html { get; private set; }
        public string LastScript { get; private set; }
        /// <summary>
        /// IsScriptEnabled changes nothing here; unlike the phone, ScriptNotify is raised even when
        /// it is false.
        /// </summary>
        public bool IsScriptEnabled { get; set; }

        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;
        public event LoadCompletedEventHandler LoadCompleted;
        public event EventHandler<NotifyEventArgs> ScriptNotify;

        public void Navigate(Uri uri)
        {
            PhoneHost.Print("[browser] " + uri.OriginalString);
            Go(uri, null);
        }

        public void NavigateToString(string html)
        {
            PhoneHost.Print("[browser] html " + (html.Length > 60 ? html.Substring(0, 60) : html));
            Go(null, html);
        }

        void Go(Uri uri, string html)
        {
            Dispatcher.BeginInvoke(() =>
            {
                NavigatingEventArgs e = new NavigatingEventArgs(uri);
                Navigating?.Invoke(this, e);
                if (e.Cancel) return;
                Source = uri;
                Html = html;
                Navigated?.Invoke(this, new NavigationEventArgs(null, uri));
                LoadCompleted?.Invoke(this, new NavigationEventArgs(null, uri));
            });
        }

        public object InvokeScript(string scriptName, params string[] args)
        {
            // No script runs; the call is only recorded, and null comes back whatever the page
            // would return.
            LastScript = scriptName + "(" + string.Join(", ", args) + ")";
            return null;
        }

        // The page called window.external.notify(value).
        public void RaiseScriptNotify(string value) { ScriptNotify?.Invoke(this, new NotifyEventArgs(value)); }
    }
}
