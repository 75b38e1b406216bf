/*
 * Runs the weather app PM.App on PhoneHost and checks each feature through the main page's named
 * controls and the lines PhoneHost writes to Output. The constructor launches a fresh app on an
 * empty database. It then waits for the app's startup config and first banner ads. Every helper
 * touches the page only inside PhoneHost.Invoke, and Check followed by Tap is how a test picks a
 * city and presses a button. Expected values are worked out from readings.json beside the server
 * assembly. Serve changes what StandIn.Web serves and queues the undo for Dispose, which also
 * fails the test if any crash line was written.
 */
extern alias server;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using Ellipse = System.Windows.Shapes.Ellipse;
using Melnolio.Credit.Banner;
using Melnolio.Credit.Common;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Host;
using Microsoft.Phone.Shell;
using WeiboSdk;
using Xunit;

namespace Tests
{
    // The app's features through App and MainPage on the stand-in phone, driven as the phone runner drives them.
    public class AppTests : IDisposable
    {
        /// <summary>
        /// Parsed once per test run with comments skipped. The tests only read this copy, so it
        /// keeps the file's values even after Serve changes StandIn.Web.Readings.
        /// </summary>
        static readonly JsonNode Readings = JsonNode.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(server::StandInServer).Assembly.Location), "readings.json")),
            null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
        /// <summary>
        /// Indexed by Band's result, 0 to 5. The newline splits each advice over two lines on the
        /// page; the tile and mail tests rewrite or drop it.
        /// </summary>
        static readonly string[] Advice = { "空气质量\n很好", "空气质量\n良好", "空气质量\n一般", "不适宜在外\n时间过长", "建议不要\n外出活动", "请带上\n口罩" };
        /// <summary>
        /// Every line PhoneHost outputs during this test, in order. Saw and the assertions search
        /// it, and Dispose scans it for crashes.
        /// </summary>
        readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        /// <summary>
        /// Restorations queued by Serve, run in Dispose in the order they were added.
        /// </summary>
        readonly List<Action> undo = new List<Action>();

        public AppTests()
        {
            // Read only for its side effect, before the app is launched.
            _ = StandIn.Web;
            // Subscribed before Reset and Launch, so the launch's own lines are captured, such as
            // the first navigation that StartLoadsThePageWithTheBanner checks.
            PhoneHost.Output += lines.Enqueue;
            PhoneHost.Reset();
            // The library's database starts empty, so ad counts and logs from earlier tests don't
            // carry over.
            LibraryTests.FreshDb();
            // Cleared so the wait below can tell when the launched app has set the config again.
            MelnolioConfig.DevUserConfig = null;
            PhoneHost.Launch(() => new PM.App());
            StandIn.WaitFor(() => MelnolioConfig.DevUserConfig != null);
            Settle();
        }

        public void Dispose()
        {
            // Lets the banners finish before the served data is restored and the host reset.
            Settle();
            undo.ForEach(a => a());
            PhoneHost.Reset();
            PhoneHost.Output -= lines.Enqueue;
            // Checked last, after Reset, so crash lines written during teardown also fail the
            // test.
            Assert.DoesNotContain(lines, l => l.StartsWith("[crash]"));
        }

        // Waits until the shown main page's banners have their first ad in, so none of the library's work outlives the test.
        static void Settle()
        {
            // The inner expression is null when the page has no GMiDi grid, as on the About page,
            // and the comparison with false counts that as settled. All over no banners is also
            // true, so only a banner with an empty LayoutRoot keeps the wait going.
            StandIn.WaitFor(() => Get(p => (p.FindName("GMiDi") as Grid)?.Children.OfType<AdBanner>().All(b => b.LayoutRoot.Children.Count > 0) != false));
        }

        /// <summary>
        /// Maps a reading to an Advice index, with each limit (50, 100, 150, 200 and 300)
        /// inclusive: 50 gives 0, 120 gives 2, 300 gives 4 and 301 gives 5.
        /// </summary>
        static int Band(int v) { return v <= 50 ? 0 : v <= 100 ? 1 : v <= 150 ? 2 : v <= 200 ? 3 : v <= 300 ? 4 : 5; }
        /// <summary>
        /// The frame's current page; read only inside PhoneHost.Invoke, as Get does.
        /// </summary>
        static PhoneApplicationPage Page { get { return (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content; } }
        static T Get<T>(Func<PhoneApplicationPage, T> f) { return PhoneHost.Invoke(() => f(Page)); }
        static string Text(string name) { return Get(p => ((TextBlock)p.FindName(name)).Text); }
        static bool Shown(string name) { return Get(p => ((UIElement)p.FindName(name)).Visibility == Visibility.Visible); }
        /// <summary>
        /// The image's source URI as written, for example /DgreeImg/img3.jpg. It assumes the source
        /// is a BitmapImage.
        /// </summary>
        static string Picture(string name) { return Get(p => ((BitmapImage)((Image)p.FindName(name)).Source).UriSource.OriginalString); }
        /// <summary>
        /// Counts only the Ellipse children of the canvas, which the tests take as the chart's
        /// points.
        /// </summary>
        static int Dots(string canvas) { return Get(p => ((Canvas)p.FindName(canvas)).Children.OfType<Ellipse>().Count()); }
        /// <summary>
        /// Works for both buttons and application bar menu items; a name that is neither raises
        /// nothing.
        /// </summary>
        static void Tap(string name) { PhoneHost.Invoke(() => { object o = Page.FindName(name); (o as ButtonBase)?.RaiseClick(); (o as IApplicationBarMenuItem)?.RaiseClick(); }); }
        /// <summary>
        /// Only sets IsChecked and raises no click.
        /// </summary>
        static void Check(string name) { PhoneHost.Invoke(() => ((ToggleButton)Page.FindName(name)).IsChecked = true); }
        /// <summary>
        /// Blocks until the line has been output, for results that arrive after the triggering call
        /// returns.
        /// </summary>
        void Saw(string line) { StandIn.WaitFor(() => lines.Contains(line)); }

        // The stand-in pages serve value under key for this test only.
        void Serve(JsonNode parent, string key, JsonNode value)
        {
            // The old value is null when the key was absent, and the undo then writes null back
            // rather than removing the key.
            JsonNode old = parent[key];
            parent[key] = value;
            undo.Add(() => parent[key] = old);
        }

        // The city chosen and every page it reads shown.
        void Go(string choice)
        {
            Check(choice);
            Tap("GoBtn");
            // Waits on CHNumber, the thirty-day labels in chtime30 and the application bar, so it
            // suits every city. It never looks at USNumber.
            StandIn.WaitFor(() => Text("CHNumber") != "" && Text("chtime30") != "" && Get(p => p.ApplicationBar.IsVisible));
        }

        // Beijing chosen and all three pages read.
        void Beijing()
        {
            Check("BJChoice");
            Tap("GoBtn");
            // Waits on USNumber as well as CHNumber, and on points in the thirty-day chart.
            StandIn.WaitFor(() => Text("USNumber") != "" && Text("CHNumber") != "" && Dots("CanvasCH30") > 0);
        }

        [Fact]
        public void StartLoadsThePageWithTheBanner()
        {
            Assert.Contains("[navigate] /MainPage.xaml", lines);
            Assert.IsType<PM.MainPage>(Get(p => p));
            // GMiDi holds exactly one child, and it is the banner.
            Assert.IsType<AdBanner>(Get(p => ((Grid)p.FindName("GMiDi")).Children.Single()));
            // No city has been picked yet, so ChoiceG is still shown.
            Assert.True(Shown("ChoiceG"));
            Assert.False(PhoneHost.HasExited);
        }

        [Fact]
        public void StartWithoutNetworkShowsTheMessageAndQuits()
        {
            // Uses the running dotnet executable's path when the tests run under it, and otherwise
            // the dotnet found on the path.
            string host = Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet" ? Environment.ProcessPath : "dotnet";
            // unshare -n starts Phone.dll in a new network namespace with no usable connection. It
            // runs as its own process, so this test process keeps its network.
            ProcessStartInfo start = new ProcessStartInfo("unshare", new[] { "-n", host, Path.Combine(AppContext.BaseDirectory, "Phone.dll") })
            { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
            using (Process phone = Process.Start(start))
            {
                // quit followed by end of input, so the process has nothing more to wait for on
                // stdin.
                phone.StandardInput.WriteLine("quit");
                phone.StandardInput.Close();
                // Output is read to the end before waiting for exit, so a full pipe can't stall
                // the child.
                string output = phone.StandardOutput.ReadToEnd();
                Assert.True(phone.WaitForExit(30000));
                // Carriage returns are dropped so the two lines match as one string whatever line
                // endings the child writes. The exit must follow the OK directly.
                Assert.Contains("[messagebox] 请打开可用的网络连接，再次登录。 -> OK\n[exit] game", output.Replace("\r", ""));
            }
        }

        [Fact]
        public void GoWithNoCityPrompts()
        {
            // With no city checked, Go only prompts and the choice screen stays.
            Tap("GoBtn");
            Assert.Contains("[messagebox] 请选择一个您感兴趣的城市 -> OK", lines);
            Assert.True(Shown("ChoiceG"));
        }

        [Fact]
        public void GoWithBeijingShowsTheThreePagesReadings()
        {
            Beijing();
            JsonNode us = Readings["us"], ch = Readings["ch"];
            // The US page shows the current reading and the government page the 24-hour mean, each
            // banded on its own.
            int usValue = (int)us["current"], chValue = (int)ch["mean24"], usBand = Band(usValue), chBand = Band(chValue);
            Assert.Equal(usValue.ToString(), Text("USNumber"));
            Assert.Equal("更新时间： " + (string)us["updated"], Text("USUpdateT"));
            Assert.Equal(Advice[usBand], Text("USAdviseT"));
            // Pictures are numbered from one: band 2 shows img3.jpg.
            Assert.Equal("/DgreeImg/img" + (usBand + 1) + ".jpg", Picture("flashTwo"));
            // mouth1 for bands 0 and 1, that is readings up to 100, and mouth2 above that.
            Assert.Equal(usBand < 2 ? "/DgreeImg/mouth1.png" : "/DgreeImg/mouth2.png", Picture("MouthTwo"));
            // The tile line writes newlines as a literal backslash and n, so the advice's own
            // newline is rewritten the same way.
            Assert.Contains("[tile] title=城市空气质量 backtitle= " + (string)us["updated"] + " backcontent=" + usValue + "\\n" + Advice[usBand].Replace("\n", "\\n")
                + " backimage=/DgreeImg/img" + (usBand + 1) + ".jpg", lines);
            Assert.Equal(chValue.ToString(), Text("CHNumber"));
            // Only characters 8 to 12 of the updated string, followed by :00, are checked at the
            // end of the label.
            Assert.EndsWith(((string)ch["updated"]).Substring(8, 5) + ":00", Text("CHUpdateT"));
            Assert.Equal(Advice[chBand], Text("CHAdviseT"));
            Assert.Equal("/DgreeImg/img" + (chBand + 1) + ".jpg", Picture("flashThree"));
            // The hourly charts show at most 17 points, fewer when fewer hours are served.
            Assert.Equal(Math.Min(17, us["hourly"].AsArray().Count), Dots("CanvasUS"));
            Assert.Equal(Math.Min(17, us["hourly"].AsArray().Count), Dots("CanvasUS30"));
            // The yearly chart always has thirteen points.
            Assert.Equal(13, Dots("CanvasCH"));
            // The thirty-day chart holds at most 29 points.
            Assert.Equal(Math.Min(29, Readings["daily"]["北京"].AsObject().Count), Dots("CanvasCH30"));
            Assert.False(Shown("ChoiceG"));
            Assert.True(Get(p => p.ApplicationBar.IsVisible));
        }

        [Theory]
        [InlineData("SHChoice", "上海")]
        [InlineData("GZChoice", "广州")]
        public void GoWithAnotherCityShowsTheThirtyDayPage(string choice, string city)
        {
            Check(choice);
            Tap("GoBtn");
            StandIn.WaitFor(() => Text("CHNumber") != "");
            // These cities have no 24-hour mean: the number shown is the first daily value in the
            // order served.
            int first = (int)Readings["daily"][city].AsObject().First().Value, band = Band(first);
            Assert.Equal(first.ToString(), Text("CHNumber"));
            Assert.Equal(Advice[band], Text("CHAdviseT"));
            Assert.Equal("/DgreeImg/img" + (band + 1) + ".jpg", Picture("flashThree"));
            Assert.Equal(Math.Min(29, Readings["daily"][city].AsObject().Count), Dots("CanvasCH30"));
            // No US reading is shown for these cities, and CityPivot is disabled.
            Assert.Equal("", Text("USNumber"));
            Assert.False(Get(p => ((Control)p.FindName("CityPivot")).IsEnabled));
            Assert.True(Get(p => p.ApplicationBar.IsVisible));
        }

        [Fact]
        public void GoWithBeijingShowsAOneDigitUsReading()
        {
            // 7 falls in band 0 and is shown as the single digit.
            Serve(StandIn.Web.Readings["us"], "current", 7);
            Go("BJChoice");
            Assert.Equal("7", Text("USNumber"));
            Assert.Equal(Advice[0], Text("USAdviseT"));
        }

        [Fact]
        public void GoWithBeijingAndNoGovernmentReadingLeavesItsNumberEmpty()
        {
            // With mean24 null, Go would wait forever on CHNumber, so the wait below looks at
            // USNumber instead.
            Serve(StandIn.Web.Readings["ch"], "mean24", null);
            Check("BJChoice");
            Tap("GoBtn");
            StandIn.WaitFor(() => Text("USNumber") != "" && Text("chtime30") != "" && Get(p => p.ApplicationBar.IsVisible));
            // Gives a late write to CHNumber time to appear before the check.
            System.Threading.Thread.Sleep(500);
            Assert.Equal("", Text("CHNumber"));
            Assert.False(PhoneHost.HasExited);
        }

        // One date more than the page's 30 slots; the labels stay those of the first 30.
        [Theory]
        [InlineData("BJChoice", "北京")]
        [InlineData("SHChoice", "上海")]
        [InlineData("GZChoice", "广州")]
        public void ThirtyDayPageWithThirtyOneDatesShowsItsLabels(string choice, string city)
        {
            // Cloned so the served object is replaced rather than edited, and Serve can restore
            // the original. The added date goes last.
            JsonObject days = StandIn.Web.Readings["daily"][city].DeepClone().AsObject();
            days["2024-04-01"] = 70;
            Serve(StandIn.Web.Readings["daily"], city, days);
            Go(choice);
            string[] dates = days.Select(d => d.Key).ToArray();
            // Labels are the day numbers of the dates at indexes 28, 25, 20, 15, 10, 5 and 0,
            // joined by nine spaces. int.Parse drops a leading zero, so 05 becomes 5. Index 30,
            // the added date, is never used.
            Assert.Equal(string.Join("         ", new[] { 28, 25, 20, 15, 10, 5, 0 }.Select(i => int.Parse(dates[i].Substring(8, 2)))), Text("chtime30"));
            Assert.Equal(29, Dots("CanvasCH30"));
        }

        // Thirteen yearly points, 2000 to 2012, each city's first value first and its last value last.
        [Theory]
        [InlineData("BJChoice", 14, 16)]
        [InlineData("SHChoice", 33, 29)]
        [InlineData("GZChoice", 47, 28)]
        public void YearlyChartRunsFromTheFirstToTheLastYear(string choice, int first, int last)
        {
            Go(choice);
            // Each point's Canvas.Top, in the order the points were added.
            double[] tops = Get(p => ((Canvas)p.FindName("CanvasCH")).Children.OfType<Ellipse>().Select(e => (double)e.GetValue(Canvas.TopProperty)).ToArray());
            Assert.Equal(13, tops.Length);
            // Integer arithmetic: for 14, 168 times 14 is 2352, divided by 150 is 15, so the top
            // is 155.
            Assert.Equal(170 - 168 * first / 150, tops[0]);
            Assert.Equal(170 - 168 * last / 150, tops[12]);
        }

        [Fact]
        public void MailAndSmsCarryTheReadingAndItsBand()
        {
            Beijing();
            int value = (int)Readings["us"]["current"];
            // The advice without its newline, between the value and a closing full stop.
            string body = "今天的可吸入颗粒物浓度为：" + value + "。" + Advice[Band(value)].Replace("\n", "") + "。";
            Tap("mailB");
            Tap("msgB");
            // Both messages have no recipient, so to= is empty.
            Assert.Contains("[email] to= subject=PM2.5 body=" + body, lines);
            Assert.Contains("[sms] to= body=" + body, lines);
        }

        [Fact]
        public void ScreenshotSavesAPicture()
        {
            Beijing();
            Tap("screen");
            // Exactly one picture line. Its second word is the file name and its third a positive
            // number.
            string[] saved = lines.Single(l => l.StartsWith("[picture] ")).Split(' ');
            Assert.StartsWith("北京空气质量-", saved[1]);
            Assert.True(int.Parse(saved[2]) > 0);
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                Assert.True(store.FileExists("Pictures/" + saved[1] + ".jpg"));
                // Deleted so the picture doesn't stay in the store for later tests.
                store.DeleteFile("Pictures/" + saved[1] + ".jpg");
            }
            Assert.Contains("[messagebox] 截图成功，已为您保存到手机中！ -> OK", lines);
        }

        [Fact]
        public void WeiboShowsAndClosesTheLogin()
        {
            Beijing();
            Tap("weibobtn");
            Assert.True(Shown("oauthControl") && Shown("closeweibo"));
            Tap("closeweibo");
            Assert.False(Shown("oauthControl") || Shown("closeweibo"));
        }

        [Theory]
        [InlineData(true, "[messagebox] 发送成功 -> OK")]
        [InlineData(false, "[messagebox] NetError: post failed -> OK")]
        public void WeiboLoginGivesTheTokensAndOpensThePost(bool sent, string result)
        {
            Beijing();
            Tap("weibobtn");
            // Completes the login with a JSON answer carrying both tokens. sent's text, True or
            // False, makes them differ between cases.
            PhoneHost.Invoke(() => ((OAuth2_0Control)Page.FindName("oauthControl")).CompleteLogin("{\"access_token\":\"at-" + sent + "\",\"refresh_token\":\"rt-" + sent + "\"}"));
            Assert.Equal("at-" + sent, PM.App.AccessToken);
            Assert.Equal("rt-" + sent, PM.App.RefleshToken);
            // The post opens after the login returns, so this waits for its line.
            Saw("[weibo] post opened token=at-" + sent);
            // Ends the post, with an error text only when it fails. The failure message includes
            // that text.
            PhoneHost.Invoke(() => SdkSend.Current.Complete(sent, sent ? null : "post failed"));
            Assert.Contains(result, lines);
        }

        [Fact]
        public void WeiboFailedLoginShowsTheMessage()
        {
            Beijing();
            Tap("weibobtn");
            PhoneHost.Invoke(() => ((OAuth2_0Control)Page.FindName("oauthControl")).FailLogin());
            Saw("[messagebox] 检查一下网络！ -> OK");
            // The login overlay stays up after a failed login.
            Assert.True(Shown("oauthControl"));
        }

        [Fact]
        public void AboutOpensTheAboutPage()
        {
            Beijing();
            Tap("aboutitem");
            Assert.Contains("[navigate] /About.xaml", lines);
            Assert.IsType<PM.About>(Get(p => p));
        }

        // Back on the main page loads it again; it keeps its one banner.
        [Fact]
        public void BackFromAboutKeepsOneBanner()
        {
            Beijing();
            Tap("aboutitem");
            // Going back loads the main page again, and that must not add a second banner.
            PhoneHost.PressBack();
            Assert.IsType<PM.MainPage>(Get(p => p));
            Assert.IsType<AdBanner>(Get(p => ((Grid)p.FindName("GMiDi")).Children.Single()));
        }

        [Fact]
        public void BackOnTheChoiceScreenAsksStaysOnCancelAndExitsOnOk()
        {
            // Answers holds the reply for the next message box, so it is queued before the press
            // that shows the box.
            PhoneHost.Answers.Enqueue(MessageBoxResult.Cancel);
            PhoneHost.PressBack();
            Assert.Contains("[messagebox] 还没有选择要关注的城市: 确定要退出吗 -> Cancel", lines);
            Assert.False(PhoneHost.HasExited);
            Assert.True(Shown("ChoiceG"));
            PhoneHost.Answers.Enqueue(MessageBoxResult.OK);
            PhoneHost.PressBack();
            Assert.True(PhoneHost.HasExited);
            Assert.Contains("[exit] back", lines);
        }

        [Fact]
        public void BackOnTheLoginOverlayAsksAndHidesIt()
        {
            Beijing();
            Tap("weibobtn");
            PhoneHost.Answers.Enqueue(MessageBoxResult.Cancel);
            PhoneHost.PressBack();
            Assert.True(Shown("oauthControl"));
            PhoneHost.Answers.Enqueue(MessageBoxResult.OK);
            PhoneHost.PressBack();
            // Each press shows the same prompt. Cancel keeps the overlay; OK hides it without
            // leaving the app.
            Assert.Equal(2, lines.Count(l => l.StartsWith("[messagebox] 还没有登录新浪微博: 确定要返回主界面吗 -> ")));
            Assert.False(Shown("oauthControl") || Shown("closeweibo"));
            Assert.False(PhoneHost.HasExited);
            Assert.IsType<PM.MainPage>(Get(p => p));
        }
    }
}
