/*
 * Tests AdBanner alone on a bare page and frame built in the constructor, with no app, getting
 * ads, pictures and reports from StandIn.Web. The constructor empties the database and the cached
 * images and points PhoneHost at a temporary package with its own manifest. It also copies both
 * Console lines and PhoneHost output into lines, so all of them can be searched together. Load
 * puts a banner up until its first ad is in; Show then fetches each later ad and checks the turn,
 * the stored counts and ShowSequence. Dispose puts back every global the tests change and fails if
 * the phone exited.
 */
extern alias server;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Melnolio.Credit.Banner;
using Melnolio.Credit.Banner.Model;
using Melnolio.Credit.Banner.View;
using Melnolio.Credit.Common;
using Melnolio.Credit.Task;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Host;
using Xunit;

namespace Tests
{
    // The banner on a page of the stand-in phone, talking to the stand-in server.
    public class BannerTests : IDisposable
    {
        readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();   // the phone's and the server's lines
        /// <summary>
        /// Kept so Dispose can put Console.Out back after the Tee.
        /// </summary>
        readonly TextWriter console = Console.Out;
        /// <summary>
        /// The package directory and app secret are saved for Dispose. dir is a fresh temporary
        /// directory that becomes the package directory.
        /// </summary>
        readonly string package = PhoneHost.PackageDirectory, dir = Directory.CreateTempSubdirectory().FullName, secret = MelnolioConfig.AppSecret;
        /// <summary>
        /// Saved before the constructor clears it.
        /// </summary>
        readonly DevUserConfig config = MelnolioConfig.DevUserConfig;
        readonly List<UserControl> shown = new List<UserControl>();   // the current banner's ads, as each finished coming in
        /// <summary>
        /// The grid that banners are added to and removed from.
        /// </summary>
        readonly Grid panel;
        /// <summary>
        /// ShowSequence of the last ad shown; starting at the minimum lets the first check pass.
        /// </summary>
        int lastSequence = int.MinValue;

        /// <summary>
        /// Queues the text of each WriteLine(string) call as one line and passes every write on to
        /// the wrapped writer.
        /// </summary>
        sealed class Tee : TextWriter
        {
            readonly TextWriter to;
            readonly ConcurrentQueue<string> lines;
            public Tee(TextWriter to, ConcurrentQueue<string> lines) { this.to = to; this.lines = lines; }
            public override Encoding Encoding => to.Encoding;
            public override void Write(char value) => to.Write(value);
            public override void WriteLine(string value) { lines.Enqueue(value); to.WriteLine(value); }
        }

        public BannerTests()
        {
            LibraryTests.FreshDb();
            _ = StandIn.Web;
            MelnolioConfig.DevUserConfig = null;
            // A manifest with a ProductID, from which the requests' package name is read.
            File.WriteAllText(Path.Combine(dir, "WMAppManifest.xml"), "<Deployment><App ProductID=\"{P-1}\"/></Deployment>");
            PhoneHost.PackageDirectory = dir;
            Console.SetOut(new Tee(console, lines));
            PhoneHost.Output += lines.Enqueue;
            // Deletes cached pictures so each ad's first showing fetches its picture from the
            // server, which the picture counts rely on.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                foreach (string f in store.DirectoryExists("Images") ? store.GetFileNames("Images/*") : new string[0]) store.DeleteFile("Images/" + f);
            PhoneHost.Reset();
            // Builds a page in a frame and makes that frame the root visual of a new Application,
            // so code that looks up Application.Current finds it. The grid is the page's content.
            panel = PhoneHost.Invoke(() =>
            {
                var page = new PhoneApplicationPage { Content = new Grid() };
                new Application { RootVisual = new PhoneApplicationFrame { Content = page } };
                return (Grid)page.Content;
            });
        }

        public void Dispose()
        {
            // Read first, while the assertion comes last, so every global is put back even when it
            // fails. Its message lists all lines.
            bool exited = PhoneHost.HasExited;
            PhoneHost.Reset();
            PhoneHost.Output -= lines.Enqueue;
            Console.SetOut(console);
            PhoneHost.PackageDirectory = package;
            MelnolioConfig.DevUserConfig = config;
            MelnolioConfig.AppSecret = secret;
            Directory.Delete(dir, true);
            Assert.False(exited, string.Join("\n", lines));
        }

        // Puts the banner on the page: Loaded starts its timer, whose first tick shows an ad. Once that one is in, the banner
        // leaves the page, which stops the timer, and TestGetContent takes the tick's place (the same GetDisplayAsync) without its 5 s wait.
        AdBanner Load(Func<AdBanner> create, bool stay = false)
        {
            AdBanner banner = PhoneHost.Invoke(() =>
            {
                AdBanner b = create();
                // Cleared for each banner, so Show's n counts from this banner's first ad.
                shown.Clear();
                // The newest child of LayoutRoot is the ad that just turned in.
                b.SwitchAd += (s, e) => shown.Add((UserControl)b.LayoutRoot.Children.Last());
                panel.Children.Add(b);
                return b;
            });
            StandIn.WaitFor(() => PhoneHost.Invoke(() => shown.Count) == 1);
            // stay keeps the banner and its timer running, for the interval test.
            if (!stay) PhoneHost.Invoke(() => panel.Children.Remove(banner));
            return banner;
        }

        /// <summary>
        /// Each ad's DataContext is its FormVO.
        /// </summary>
        static string Id(UserControl ad) => ((FormVO)ad.DataContext).Id;

        /// <summary>
        /// One row per ad and width: the same id may be stored for several sizes.
        /// </summary>
        static FormItem Row(string id, int width) => MelnolioDataContext.Create().FormItems.Single(r => r.Id == id && r.Width == width);

        int Count(string start) => lines.Count(l => l.StartsWith(start));

        // Fetches the banner's n-th ad (the first comes from the timer) and checks it came with the cube turn and raised the ad's show count.
        UserControl Show(AdBanner banner, int n)
        {
            // Later ads come from TestGetContent; the first came from the timer in Load.
            if (n > 1) PhoneHost.Invoke(banner.TestGetContent);
            StandIn.WaitFor(() => PhoneHost.Invoke(() => shown.Count) >= n);
            UserControl ad = PhoneHost.Invoke(() =>
            {
                // Exactly n, so no extra ad came in.
                Assert.Equal(n, shown.Count);
                UserControl cur = shown[n - 1];
                // The banner holds only the current ad, and the previous one is detached.
                Assert.Same(cur, banner.LayoutRoot.Children.Single());
                if (n > 1)
                {
                    PlaneProjection from = (PlaneProjection)shown[n - 2].Projection, to = (PlaneProjection)cur.Projection;
                    Assert.Null(shown[n - 2].Parent);
                    // The outgoing ad ends a quarter turn round one axis, X or Y, and the incoming
                    // one ends flat.
                    Assert.Equal(90, Math.Abs(from.RotationX) + Math.Abs(from.RotationY));
                    Assert.Equal((0.0, 0.0), (to.RotationX, to.RotationY));
                }
                return cur;
            });
            // times counts this ad's appearances so far in this banner. Its stored DisplayCount
            // must reach that number, which holds from the empty database the constructor sets up.
            int width = new SizeModelUtil(banner.AdSizeModel).AdWidth, times = PhoneHost.Invoke(() => shown.Count(c => Id(c) == Id(ad)));
            StandIn.WaitFor(() => Row(Id(ad), width).DisplayCount == times);
            // Each showing raises ShowSequence above that of the ad shown before it.
            Assert.True(Row(Id(ad), width).ShowSequence > lastSequence);
            lastSequence = Row(Id(ad), width).ShowSequence;
            return ad;
        }

        /// <summary>
        /// The decoded width, which tells which size of picture was loaded.
        /// </summary>
        static int Pixels(ImageSource source) => ((BitmapImage)source).PixelWidth;

        [Fact]
        public void BannerShowsAdsOfItsSizeInTurnWithCachedPictures()
        {
            const string img = "[image] http://img.adwall.example/images/";
            MelnolioConfig.DevUserConfig = new DevUserConfig { LogWindow = 10 };   // the ads' show logs stay stored: no report outlives the test
            AdBanner square = Load(() => new AdBanner(SizeModel.Size_200_X_200));
            var ads = new[] { 1, 2, 3 }.Select(n => (Display_Image)Show(square, n)).ToList();
            // The two square ads alternate, with b1 coming back third.
            Assert.Equal("b1 b2 b1", string.Join(" ", ads.Select(Id)));
            Assert.All(ads, a => Assert.Equal(200, Pixels(a.backImage.Source)));
            Assert.Equal((1, 1, 2), (Count(img + "200x200.png?ad=b1"), Count(img + "200x200.png?ad=b2"), Count(img)));   // b1's second showing: from the cache
            // One form request serves all three square showings.
            Assert.Single(lines, l => l.StartsWith("[getform]"));
            Assert.Contains("size=200x200 adcount=10 ids=b1,b2", lines.Single(l => l.StartsWith("[getform]")));
            // The stored show counts agree: b1 twice and b2 once.
            Assert.Equal("b1:2 b2:1", string.Join(" ", MelnolioDataContext.Create().FormItems.OrderBy(r => r.Id).Select(r => $"{r.Id}:{r.DisplayCount}")));

            // The default AdBanner asks for the 460x72 size, as its form request below shows.
            AdBanner wide = Load(() => new AdBanner());
            var image = (Display_Image)Show(wide, 1);
            var icon = (Display_IconText)Show(wide, 2);
            var web = (Display_Web)Show(wide, 3);
            Assert.Equal(("a1", "a2", "a3"), (Id(image), Id(icon), Id(web)));
            Assert.Equal((460, 48, "Phone Cleaner", "Free up space in one tap"), (Pixels(image.backImage.Source), Pixels(icon.IconImage.Source), icon.TitleTextBox.Text, icon.SubTitleTextBox.Text));
            // The web ad's browser loads its page after the ad turns in, so this waits for it.
            StandIn.WaitFor(() => PhoneHost.Invoke(() => web.WebBrowser.Source)?.OriginalString == "http://www.adwall.example/web/a3.html");
            Assert.Contains("[browser] http://www.adwall.example/web/a3.html", lines);
            // One new picture each for a1 and a2 and none for the web ad, bringing the total to
            // four.
            Assert.Equal((1, 1, 4), (Count(img + "460x72.png?ad=a1"), Count(img + "48x48.png?ad=a2"), Count(img)));
            // The second form request, the one for this size.
            Assert.Contains("size=460x72 adcount=10 ids=a1,a2,a3,a4,a5,a6,a7,a8,a9", lines.Last(l => l.StartsWith("[getform]")));
        }

        // A click takes two taps on the ad's mask: its full-size button shows GotoBtn, which follows the ad's click URL.
        [Fact]
        public void BannerAdClickOpensItsLandingPage()
        {
            var ad = (Display_Image)Show(Load(() => new AdBanner()), 1);
            PhoneHost.Invoke(() =>
            {
                ad.mask.LayoutRoot.Children.OfType<Button>().First().RaiseClick();
                ad.mask.GotoBtn.RaiseClick();
            });
            // The browser line comes only after the click redirect is followed, so this waits for
            // it.
            StandIn.WaitFor(() => lines.Contains("[browser] http://www.adwall.example/landing/weather.html"));
            Assert.Contains("[click] http://click.adwall.example/c/a1 -> 302 http://www.adwall.example/landing/weather.html", lines);
            // The frame now shows the library's InnerBrowser page.
            Assert.IsType<InnerBrowser>(PhoneHost.Invoke(() => ((PhoneApplicationFrame)Application.Current.RootVisual).Content));
        }

        [Fact]
        public void BannerReportsShowLogsInBatchesOfLogWindow()
        {
            // Fetches the config from StandIn.Web, which sets a log window of three.
            PhoneHost.Invoke(() => new InitAppConfTask().Execute());
            StandIn.WaitFor(() => MelnolioConfig.DevUserConfig != null);
            int window = MelnolioConfig.DevUserConfig.LogWindow;
            Assert.Equal(3, window);
            // Batches received per Imei, created here if none came yet. Earlier tests may have
            // reported under the same Imei, so before marks where this test's batches begin.
            var batches = StandIn.Web.ShowLogs.GetOrAdd(MelnolioConfig.Imei, k => new List<List<server::ShowLog>>());
            int before = batches.Count;
            // Logs stored and not yet reported.
            Func<int> count = () => new ShowLogDAO().GetAllCount();
            // The test's start time in the library's own format, to compare with the logs' times.
            string begin = new DateTimeUtil().GetFormatDateTimeString(DateTime.Now);

            // Each ad is logged once the next one has turned in.
            AdBanner banner = Load(() => new AdBanner());
            var ids = new List<string> { Id(Show(banner, 1)) };
            // With a window of 3: after ad 2 one log is stored, after ad 3 two, and ad 4 adds the
            // third, which sends a batch. So the count wait is skipped on the last step.
            for (int n = 2; n <= 1 + window; n++)
            {
                ids.Add(Id(Show(banner, n)));
                if (n == 1 + window) break;
                StandIn.WaitFor(() => count() == n - 1);
                // No batch is sent until the window is full.
                Assert.Equal(before, batches.Count);
            }
            // The batch takes every stored log, leaving none.
            StandIn.WaitFor(() => batches.Count == before + 1 && count() == 0);
            var sent = batches[before];
            // The first three ads, in the order shown.
            Assert.Equal(ids.Take(window), sent.Select(l => l.BannerId));
            string end = new DateTimeUtil().GetFormatDateTimeString(DateTime.Now);
            var starts = new[] { begin }.Concat(sent.Select(l => l.StartTime)).ToList();
            // begin and the logs' start times must already be in ordinal order.
            Assert.Equal(starts.OrderBy(t => t, StringComparer.Ordinal), starts);
            // Each log ends no earlier than it starts and no later than now.
            Assert.All(sent, l => Assert.True(string.CompareOrdinal(l.StartTime, l.EndTime) <= 0 && string.CompareOrdinal(l.EndTime, end) <= 0));

            // Refused for a wrong token: the logs stay and go in the next batch.
            MelnolioConfig.AppSecret = secret + "x";
            // Three more ads give three more logs, and their report is refused.
            for (int n = 2 + window; n <= 1 + 2 * window; n++) ids.Add(Id(Show(banner, n)));
            StandIn.WaitFor(() => lines.Any(l => l.StartsWith("[showlog]") && l.EndsWith("refused: wrong token")));
            // The refused logs stay stored, and no batch was added.
            Assert.Equal((window, before + 1), (count(), batches.Count));
            // Reads the kept logs through the library's JSON converter into ShowLog records, so
            // they compare with the batches the server holds.
            var kept = new ShowLogItemConvert().ConvertToJsonArr(new ShowLogDAO().GetShowLog(10)).Select(j => new server::ShowLog((string)j["bannerId"], (string)j["stime"], (string)j["etime"])).ToList();
            Assert.Equal(ids.Skip(window).Take(window), kept.Select(l => l.BannerId));
            MelnolioConfig.AppSecret = secret;
            // One more ad with the right secret: the next report sends the kept three and leaves
            // one log stored.
            ids.Add(Id(Show(banner, 2 + 2 * window)));
            StandIn.WaitFor(() => batches.Count == before + 2 && count() == 1);
            Assert.Equal(kept, batches[before + 1]);
            // The log left is that of the ad before last, since an ad is logged once the next one
            // turns in.
            Assert.Equal(ids[ids.Count - 2], new ShowLogDAO().GetShowLog(10).Single().Id);
        }

        // Logs that come in together once the window is reached go in one batch, each log once.
        [Fact]
        public void ShowLogsAddedTogetherAreReportedOnce()
        {
            MelnolioConfig.DevUserConfig = new DevUserConfig { LogWindow = 2 };
            var batches = StandIn.Web.ShowLogs.GetOrAdd(MelnolioConfig.Imei, k => new List<List<server::ShowLog>>());
            int before = batches.Count;
            // Adds logs straight through ReportProxy, with no banner.
            var proxy = new ReportProxy();
            DateTime now = DateTime.Now;
            foreach (string id in new[] { "a", "b", "c" })
                proxy.AddShowLog(new ShowLogItem { Id = id, StartTime = now, EndTime = now });
            // With a window of two, three logs give one batch and leave one stored.
            StandIn.WaitFor(() => batches.Count > before && new ShowLogDAO().GetAllCount() == 1);
            // Leaves half a second for any second batch to arrive before the count is checked.
            System.Threading.Thread.Sleep(500);
            Assert.Equal(before + 1, batches.Count);
            // The sent and kept ids together are a, b and c, each once.
            Assert.Equal("a,b,c", string.Join(",", batches[before].Select(l => l.BannerId).Append(new ShowLogDAO().GetShowLog(10).Single().Id).OrderBy(i => i)));
        }

        [Fact]
        public void BannerTurnsToTheNextAdAfterTheConfiguredInterval()
        {
            // An interval of 3 lets the timer alone bring the second ad, since nothing here calls
            // TestGetContent.
            MelnolioConfig.DevUserConfig = new DevUserConfig { AdkViewInterval = 3 };
            AdBanner banner = Load(() => new AdBanner(), stay: true);
            // The second ad takes the banner off the page, which stops its timer well before a third tick.
            PhoneHost.Invoke(() => banner.SwitchAd += (s, e) => { if (shown.Count == 2) panel.Children.Remove(banner); });
            StandIn.WaitFor(() => PhoneHost.Invoke(() => shown.Count) == 2, 8);
            StandIn.WaitFor(() => new ShowLogDAO().GetAllCount() == 0);   // no LogWindow: the first ad's log goes alone; let it finish
        }
    }
}
