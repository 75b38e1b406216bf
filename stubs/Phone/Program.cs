// Stand-in for the phone itself: starts the app on the stand-in platform and runs typed commands on its UI thread.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Host;
using Microsoft.Phone.Shell;
using WeiboSdk;

static class Program
{
    static void Main()
    {
        PhoneHost.Output += Console.WriteLine;
        PhoneHost.Exited += () => Environment.Exit(0);
        PhoneHost.Launch(() => new PM.App());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(new[] { ' ' }, 2);
            string arg = w.Length > 1 ? w[1] : "";
            if (w[0] == "quit") break;
            try
            {
                if (w[0] == "wait") Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arg, CultureInfo.InvariantCulture)));
                else PhoneHost.Invoke(() => Run(w[0], arg));
            }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
    }

    static void Run(string cmd, string arg)
    {
        PhoneApplicationPage page = (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content;
        switch (cmd)
        {
            case "": break;
            case "tap": case "menu": object o = OnScreen(page, arg); if (o is UIElement u && !(o is ButtonBase)) o = Shown<ButtonBase>(u); (o as ButtonBase)?.RaiseClick(); (o as IApplicationBarMenuItem)?.RaiseClick(); break;
            case "check": if (OnScreen(page, arg) is ToggleButton t) t.IsChecked = true; break;
            case "back": PhoneHost.PressBack(); break;
            case "answer": PhoneHost.Answers.Enqueue(arg == "cancel" ? MessageBoxResult.Cancel : MessageBoxResult.OK); break;
            case "show": Show(page); break;
            case "login": Shown<OAuth2_0Control>(page)?.CompleteLogin(arg); break;
            case "loginfail": Shown<OAuth2_0Control>(page)?.FailLogin(); break;
            case "post": if (SdkSend.Current == null) Console.WriteLine("not on screen: post"); else SdkSend.Current.Complete(arg == "ok", arg == "ok" ? null : "post failed"); break;
            case "notify": Shown<WebBrowser>(page)?.RaiseScriptNotify(arg); break;
            default: Console.WriteLine("unknown command: " + cmd); break;
        }
    }

    // The named element if a person can reach it now: shown on the page (a name the page does not know is looked for in its tree,
    // such as one inside a control's own XAML), or an item of the shown application bar.
    static object OnScreen(PhoneApplicationPage page, string name)
    {
        object target = page.FindName(name) ?? Tree(page).OfType<FrameworkElement>().FirstOrDefault(e => e.Name == name && e.Visibility == Visibility.Visible);
        if (target is UIElement u ? Tree(page).Contains(u) && u.Visibility == Visibility.Visible : target is IApplicationBarMenuItem && page.ApplicationBar.IsVisible) return target;
        Console.WriteLine("not on screen: " + name);
        return null;
    }

    static T Shown<T>(UIElement root) where T : UIElement
    {
        T found = Tree(root).OfType<T>().FirstOrDefault(e => e.Visibility == Visibility.Visible);
        if (found == null) Console.WriteLine("not on screen: " + typeof(T).Name);
        return found;
    }

    // The elements on the page; a collapsed one is listed but not what it holds.
    static IEnumerable<UIElement> Tree(UIElement e)
    {
        yield return e;
        if (e.Visibility == Visibility.Collapsed) yield break;
        IEnumerable children = e is Panel p ? p.Children : e is ItemsControl ic ? ic.Items : new[] { (e as ContentControl)?.Content ?? (e as UserControl)?.Content };
        foreach (UIElement c in children.OfType<UIElement>())
            foreach (UIElement d in Tree(c)) yield return d;
    }

    static void Show(PhoneApplicationPage page)
    {
        Console.WriteLine("page: " + page.GetType().FullName);
        foreach (UIElement e in Tree(page))
        {
            string name = (e as FrameworkElement)?.Name, what =
                e.Visibility == Visibility.Collapsed ? (string.IsNullOrEmpty(name) ? null : "hidden") :
                e is TextBlock t ? (string.IsNullOrEmpty(t.Text) ? null : "text " + t.Text.Replace("\r", "").Replace("\n", "\\n")) :
                e is Image i ? "image " + ((i.Source as BitmapImage)?.UriSource?.OriginalString ?? (i.Source is BitmapSource s ? s.PixelWidth + "x" + s.PixelHeight : "none")) :
                e is Pivot pv ? "pivot " + pv.Title + ", item " + pv.SelectedIndex :
                e is PivotItem pi ? "item " + pi.Header :
                e is ToggleButton tb ? "choice " + tb.Content + (tb.IsChecked == true ? " [x]" : " [ ]") :
                e is Button b ? "button " + b.Content :
                e is Canvas c ? "chart " + c.Children.Count + " shapes" :
                e is WebBrowser w ? "browser " + (w.Source?.OriginalString ?? "html") : null;
            if (what != null) Console.WriteLine("  " + (string.IsNullOrEmpty(name) ? "" : name + ": ") + what);
        }
        if (page.ApplicationBar != null && page.ApplicationBar.IsVisible)
            Console.WriteLine("  appbar: " + string.Join(", ", page.ApplicationBar.Buttons.OfType<ApplicationBarIconButton>().Select(x => x.Text)));
    }
}
