// Stand-in for the phone shell: the app's start tile (updates print), the system tray's progress indicator, the application bar and its items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Host;

namespace Microsoft.Phone.Shell
{
    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public string BackTitle { get; set; }
        public string BackContent { get; set; }
        public Uri BackBackgroundImage { get; set; }
    }

    public sealed class ShellTile
    {
        /// <summary>
        /// There is only one tile, for the app's start tile; unlike the phone, pinned secondary
        /// tiles never follow it.
        /// </summary>
        public static IEnumerable<ShellTile> ActiveTiles { get; } = new[] { new ShellTile() };

        public void Update(ShellTileData data)
        {
            // Nothing is drawn; the update is only printed, and a data type other than
            // StandardTileData prints empty back fields.
            StandardTileData d = data as StandardTileData;
            PhoneHost.Print("[tile] title=" + data.Title + " backtitle=" + d?.BackTitle + " backcontent=" + d?.BackContent + " backimage=" + d?.BackBackgroundImage?.OriginalString);
        }
    }

    public class ProgressIndicator : DependencyObject
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register("IsVisible", typeof(bool), typeof(ProgressIndicator), null);
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(ProgressIndicator), null);
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ProgressIndicator), null);
        public bool IsVisible { get { return (bool)GetValue(IsVisibleProperty); } set { SetValue(IsVisibleProperty, value); } }
        public bool IsIndeterminate { get { return (bool)GetValue(IsIndeterminateProperty); } set { SetValue(IsIndeterminateProperty, value); } }
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
    }

    // The tray's values are kept per page; the static properties are those of the shown page.
    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), new PropertyMetadata(true));
        public static readonly DependencyProperty ProgressIndicatorProperty = DependencyProperty.RegisterAttached("ProgressIndicator", typeof(ProgressIndicator), typeof(SystemTray), null);
        sealed class NoPage : DependencyObject { }
        static readonly DependencyObject noPage = new NoPage();

        static DependencyObject Page { get { return ((Application.Current?.RootVisual as PhoneApplicationFrame)?.Content as DependencyObject) ?? noPage; } }

        public static bool GetIsVisible(DependencyObject element) { return (bool)element.GetValue(IsVisibleProperty); }
        public static void SetIsVisible(DependencyObject element, bool isVisible) { element.SetValue(IsVisibleProperty, isVisible); }
        public static ProgressIndicator GetProgressIndicator(DependencyObject element) { return (ProgressIndicator)element.GetValue(ProgressIndicatorProperty); }
        public static void SetProgressIndicator(DependencyObject element, ProgressIndicator progressIndicator) { element.SetValue(ProgressIndicatorProperty, progressIndicator); }

        public static bool IsVisible { get { return GetIsVisible(Page); } set { SetIsVisible(Page, value); } }
        public static ProgressIndicator ProgressIndicator { get { return GetProgressIndicator(Page); } set { SetProgressIndicator(Page, value); } }
    }

    public interface IApplicationBarMenuItem
    {
        string Text { get; set; }
        bool IsEnabled { get; set; }
        event EventHandler Click;
        /// <summary>
        /// The phone's interface has no RaiseClick; here it lets a host tap the item.
        /// </summary>
        void RaiseClick();
    }

    public class ApplicationBarMenuItem : IApplicationBarMenuItem
    {
        public string Text { get; set; }
        public bool IsEnabled { get; set; } = true;
        public event EventHandler Click;

        // A tap on the item.
        public void RaiseClick() { if (IsEnabled) Click?.Invoke(this, EventArgs.Empty); }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }

    public class ApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public bool IsMenuEnabled { get; set; } = true;
        /// <summary>
        /// These are plain lists with no limit, unlike the phone, which throws when a fifth button
        /// is added.
        /// </summary>
        public IList Buttons { get; } = new List<object>();
        public IList MenuItems { get; } = new List<object>();
    }
}
