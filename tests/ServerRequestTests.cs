/*
 * Tests the library's activation, app settings, scores, offer wall, feedback, click redirects,
 * form requests and image download through its public calls, checking each result against the
 * server's recorded state and data.json. Each test instance saves the global config and package
 * directory in its field initializers, points the host at a temporary package directory, builds
 * the root frame and routes the three score events into one queue. Dispose puts all of that back
 * and fails the test if any host output line starts with "[crash]". Results are read through Next
 * for score events, Shown for InnerBrowser pages and Opened for launcher output lines.
 */
extern alias server;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Windows;
using Melnolio.Credit.Banner;
using Melnolio.Credit.Banner.Model;
using Melnolio.Credit.Common;
using Melnolio.Credit.Offers;
using Melnolio.Credit.Task;
using Melnolio.Credit.Web;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Host;
using Xunit;

namespace Tests
{
    // The library's server requests through its public entry points, on the stand-in phone against the stand-in web.
    public class ServerRequestTests : IDisposable
    {
        /// <summary>
        /// Loaded once for the class from the data.json that sits beside the server assembly, with
        /// JSON comments skipped; tests compare replies with its apps, pages and cpa sections.
        /// </summary>
        static readonly JsonNode Data = JsonNode.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(server::StandInServer).Assembly.Location), "data.json")),
            null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
        /// <summary>
        /// Field initializers run before the constructor and before any test changes the config, so
        /// these fields hold the values Dispose writes back.
        /// </summary>
        readonly server::StandInServer web = StandIn.Web;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own temporary directory.
        /// </summary>
        readonly string package = PhoneHost.PackageDirectory, dir = Directory.CreateTempSubdirectory().FullName, appId = MelnolioConfig.AppId, secret = MelnolioConfig.AppSecret;
        readonly int sequence = MelnolioConfig.MaxFormShowSequence;
        readonly DevUserConfig config = MelnolioConfig.DevUserConfig;
        /// <summary>
        /// Concurrent because host output can arrive on threads other than the test's; Opened and
        /// Dispose read it.
        /// </summary>
        readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        /// <summary>
        /// Completion args arrive here in order; Next takes them one at a time.
        /// </summary>
        readonly BlockingCollection<EventArgs> events = new BlockingCollection<EventArgs>();
        readonly MelnolioOffers offers = new MelnolioOffers();
        readonly PhoneApplicationFrame frame;
        /// <summary>
        /// Last page found by Shown; the next Shown waits for a different page, so an earlier page
        /// is never mistaken for a new one.
        /// </summary>
        InnerBrowser page;

        public ServerRequestTests()
        {
            // The manifest gives the app a ProductID, and it is written before the host is pointed
            // at this directory.
            File.WriteAllText(Path.Combine(dir, "WMAppManifest.xml"), "<Deployment><App ProductID=\"{server-test}\"/></Deployment>");
            PhoneHost.PackageDirectory = dir;
            PhoneHost.Output += lines.Enqueue;
            // The Application and its frame must be made on the host's UI thread; RootVisual is
            // cast back to reach the frame.
            frame = PhoneHost.Invoke(() => (PhoneApplicationFrame)new Application { RootVisual = new PhoneApplicationFrame() }.RootVisual);
            // All three handlers feed the same queue, so Next's type check fails a test if an
            // event of the wrong kind comes first.
            offers.QueryScoresCompleted += (s, e) => events.Add(e);
            offers.AddScoresCompleted += (s, e) => events.Add(e);
            offers.SubScoresCompleted += (s, e) => events.Add(e);
        }

        public void Dispose()
        {
            PhoneHost.Output -= lines.Enqueue;
            PhoneHost.PackageDirectory = package;
            (MelnolioConfig.AppId, MelnolioConfig.AppSecret, MelnolioConfig.MaxFormShowSequence, MelnolioConfig.DevUserConfig) = (appId, secret, sequence, config);
            Directory.Delete(dir, true);
            // Runs after the directory is deleted, so a crash line still fails the test once
            // cleanup is done.
            Assert.DoesNotContain(lines, l => l.StartsWith("[crash]"));
        }

        static IsolatedStorageSettings Settings => IsolatedStorageSettings.ApplicationSettings;
        /// <summary>
        /// Reads 0 when the server has recorded no activation for this IMEI.
        /// </summary>
        int Activations => web.Activations.TryGetValue(MelnolioConfig.Imei, out int n) ? n : 0;
        int Points => web.Points[MelnolioConfig.Imei];

        /// <summary>
        /// Clears the stored flag and the loaded settings so that the next Init takes the
        /// activation path; Save persists the flag.
        /// </summary>
        static void NotActivated()
        {
            Settings["isActived"] = false;
            Settings.Save();
            MelnolioConfig.DevUserConfig = null;
        }

        T Next<T>() where T : EventArgs
        {
            // Waits up to 10 seconds for the next event, and the failure message names the
            // expected type.
            Assert.True(events.TryTake(out EventArgs e, 10000), "no " + typeof(T).Name);
            return Assert.IsType<T>(e);
        }

        // Waits for a new InnerBrowser in the root frame, checks its kind and that its WebBrowser shows its Dict entry; returns the entry.
        string Shown(string kind)
        {
            InnerBrowser before = page;
            // Polls frame.Content on the UI thread and stores each read in page, until it finds an
            // InnerBrowser that differs from the one saved in before.
            StandIn.WaitFor(() => (page = PhoneHost.Invoke(() => frame.Content as InnerBrowser)) != null && page != before);
            var query = page.NavigationContext.QueryString;
            Assert.Equal(kind, query["kind"]);
            // The page's dateTime query value is its key in Dict.
            string entry = PhoneHost.Invoke(() => InnerBrowser.Dict[query["dateTime"]]);
            // Web-URL pages are compared through the browser's Source and HTML pages through Html,
            // and the test waits because the browser is filled after navigation.
            StandIn.WaitFor(() => PhoneHost.Invoke(() => kind == InnerBrowser.KIND_WEB_URL ? page.WebBrowser.Source?.OriginalString : page.WebBrowser.Html) == entry);
            return entry;
        }

        /// <summary>
        /// Matches lines by their bracketed prefix; for example, Opened("sms") returns "[sms]
        /// to=10658000 body=1234".
        /// </summary>
        string[] Opened(params string[] kinds) => lines.Where(l => kinds.Any(k => l.StartsWith("[" + k + "]"))).ToArray();

        [Fact]
        public void InitRegistersPrefixesCreatesTheDatabaseActivatesOnceAndLoadsTheAppSettings()
        {
            (MelnolioConfig.AppId, MelnolioConfig.AppSecret) = ("8", (string)Data["apps"]["8"]["secret"]);
            // The database file is removed so that Init has to create it.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                if (store.FileExists("Melnolio.sdf")) store.DeleteFile("Melnolio.sdf");
            NotActivated();
            // The server's count is taken before Init, so the test can check that exactly one
            // activation is added.
            int activations = Activations;
            PhoneHost.Invoke(() => new MelnolioManager().Init());
            // Init completes asynchronously; loaded settings are the sign that it has finished.
            StandIn.WaitFor(() => MelnolioConfig.DevUserConfig != null);

            // Each prefix must resolve to the library's request type, which shows that Init
            // registered it.
            foreach (string prefix in new[] { "mcpa", "mms", "mopen", "mssms", "msms", "mtel" })
                Assert.IsType<MelnolioProtocolRequest>(WebRequest.Create(new Uri(prefix + "://x")));
            using (var db = new MelnolioDataContext(MelnolioConfig.DB_CONNECTION))
                Assert.True(db.DatabaseExists());
            Assert.Equal((true, activations + 1), ((bool)Settings["isActived"], Activations));
            JsonNode s = Data["apps"]["8"]["settings"];
            DevUserConfig c = MelnolioConfig.DevUserConfig;
            // Compares each data.json setting with its DevUserConfig property, position by
            // position in the two tuples.
            Assert.Equal(((string)s["moneyName"], (string)s["appVer"], (string)s["appDownUrl"], (int)s["logWindow"], (int)s["adkViewInterval"], (int)s["minScore"], (bool)s["autoPushAd"], (bool)s["eraseAdSwicth"]),
                (c.CreditTitle, c.AppVer, c.AppDownUrl, c.LogWindow, c.AdkViewInterval, c.MinScore, c.IsAutoPush, c.IsEraseAdSwicth));

            // A second start keeps the stored forms, takes the show sequence from them and sends no activation.
            new FormDAO(SizeModel.Size_460_X_72).InsertOrUpdate(new FormItem { Id = "kept", ShowType = "AD_SHOW_BANNER", ShowSequence = 4, Expire = 60, ExpireTime = DateTime.Now.AddHours(1), Width = 460, Height = 72 });
            // Only the settings are cleared while the flag stays true, so the wait below still has
            // a signal and the second Init should not activate again.
            MelnolioConfig.DevUserConfig = null;
            PhoneHost.Invoke(() => new MelnolioManager().Init());
            StandIn.WaitFor(() => MelnolioConfig.DevUserConfig != null);
            // The show sequence becomes 4, taken from the stored form, and Single also checks that
            // exactly one form row remains.
            Assert.Equal((activations + 1, 4, "kept"), (Activations, MelnolioConfig.MaxFormShowSequence, MelnolioDataContext.Create().FormItems.Single().Id));
        }

        [Fact]
        public void RefusedActivationLeavesTheAppUnactivatedAndIsRetriedOnTheNextInit()
        {
            NotActivated();
            int activations = Activations;
            // A wrong secret makes the server refuse the request.
            MelnolioConfig.AppSecret = secret + "x";
            PhoneHost.Invoke(() => new MelnolioManager().Init());
            // A refusal gives no event to wait for, so the test sleeps and then checks that
            // nothing changed.
            Thread.Sleep(1500);
            Assert.Equal((false, activations), ((bool)Settings["isActived"], Activations));

            MelnolioConfig.AppSecret = secret;
            PhoneHost.Invoke(() => new MelnolioManager().Init());
            StandIn.WaitFor(() => MelnolioConfig.DevUserConfig != null);
            Assert.Equal((true, activations + 1), ((bool)Settings["isActived"], Activations));
        }

        // Init's tasks on a refused request, a lost network and a reply that is not JSON: each fails, so its sequence stops.
        [Theory]
        [InlineData(true, "refused")]
        [InlineData(true, null)]
        [InlineData(true, "<html>busy</html>")]
        [InlineData(false, "refused")]
        [InlineData(false, null)]
        public void InitTasksFailOnAFailedRequest(bool activation, string body)
        {
            NotActivated();
            // The activation flag chooses which of the two Init tasks is run.
            TaskUnit task = activation ? new ActiveTask() : new InitAppConfTask();
            int failed = 0, completed = 0;
            task.Failed += (s, e) => failed++;
            task.Completed += (s, e) => completed++;
            // The "refused" case uses a wrong secret; in the other cases StandIn.Odd supplies the
            // body, where null stands for a lost network.
            if (body == "refused") MelnolioConfig.AppSecret = secret + "x";
            // A using statement over null is allowed in C# and disposes nothing.
            using (body == "refused" ? null : new StandIn.Odd(body))
            {
                PhoneHost.Invoke(task.Execute);
                StandIn.WaitFor(() => failed == 1);
            }
            // No completion, still unactivated and no settings loaded.
            Assert.Equal((0, false, null), (completed, (bool)Settings["isActived"], MelnolioConfig.DevUserConfig));
        }

        [Fact]
        public void ScoresQueryAddAndSubtractCarryTheServersBalance()
        {
            PhoneHost.Invoke(offers.QueryScoresAsync);
            var query = Next<QueryScoresEventArgs>();
            // The queried score must equal the server's balance.
            Assert.Equal((true, Points), (query.IsSuccess, query.Scores));

            PhoneHost.Invoke(() => offers.AddScoresAsync(25));
            var add = Next<AddScoresEventArgs>();
            // CurrentScores is checked against both the expected sum and the server; for example,
            // 100 becomes 125.
            Assert.Equal((true, query.Scores + 25, Points), (add.IsSuccess, add.CurrentScores, add.CurrentScores));

            PhoneHost.Invoke(() => offers.SubScoresAsync(10));
            var sub = Next<SubScoresEventArgs>();
            // Continuing the example, 125 minus 10 gives 115, which is query.Scores + 15.
            Assert.Equal((true, query.Scores + 15, Points), (sub.IsSuccess, sub.CurrentScores, sub.CurrentScores));

            // Asks for one more than the balance; this must fail and leave the server's balance
            // unchanged.
            PhoneHost.Invoke(() => offers.SubScoresAsync((ushort)(sub.CurrentScores + 1)));
            Assert.False(Next<SubScoresEventArgs>().IsSuccess);
            Assert.Equal(sub.CurrentScores, Points);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<html>busy</html>")]
        [InlineData("{\"score\":\"many\"}")]
        public void QueryScoresFailsWhenTheServerRefusesTheTokenOrItsReplyIsUnreadable(string body)
        {
            // Here null means a refused token, not a lost network, so no StandIn.Odd body is set.
            if (body == null) MelnolioConfig.AppSecret = secret + "x";
            using (body == null ? null : new StandIn.Odd(body))
            {
                PhoneHost.Invoke(offers.QueryScoresAsync);
                Assert.False(Next<QueryScoresEventArgs>().IsSuccess);
            }
        }

        [Fact]
        public void ShowOffersOpensTheOfferWallWithATokenTheServerAccepts()
        {
            PhoneHost.Invoke(offers.ShowOffers);
            string url = Shown(InnerBrowser.KIND_WEB_URL);
            // The URL is the offer-view constant followed by a query string.
            Assert.StartsWith(ShowWebOfferViewTask.URL_WEB_OFFER_VIEW + "?", url);
            Assert.Contains("token=", url);
            // The page is fetched with the token, so the server must accept it and answer with the
            // wall for this IMEI.
            string html = new WebClient().DownloadString(url);
            Assert.Contains("Offer wall", html);
            Assert.Contains(MelnolioConfig.Imei, html);
        }

        [Fact]
        public void ShowFeedbackOpensTheFeedbackPage()
        {
            PhoneHost.Invoke(offers.ShowFeedback);
            string url = Shown(InnerBrowser.KIND_WEB_URL);
            Assert.StartsWith(ShowFeedbackTask.URL_FEEDBACK + "?", url);
            Assert.Contains("<h1>Feedback</h1>", new WebClient().DownloadString(url));
        }

        // As Mask.GotoBtn_Click does with the tapped ad's ClickEffect (those of data.json's ads, and a click URL the server does not know).
        [Theory]
        [InlineData("http://click.adwall.example/c/a1", "webUrl", "http://www.adwall.example/landing/weather.html")]
        [InlineData("http://click.adwall.example/c/a2", "htmlContent", null)]
        [InlineData("http://click.adwall.example/c/a3", "launcher", "[sms] to=10658000 body=1234")]
        [InlineData("http://click.adwall.example/c/a4", "launcher", "[call] number=4008005555")]
        [InlineData("http://click.adwall.example/c/a5", "webUrl", "http://download.adwall.example/apps/weather.xap")]
        [InlineData("msms://10658000:JOKE", "launcher", "[sms] to=10658000 body=JOKE")]
        [InlineData("mtel://01065550123", "launcher", "[call] number=01065550123")]
        [InlineData("mcpa://news2024", "webUrl", "http://download.adwall.example/apps/news.xap")]
        [InlineData("mcpa://gone0001", null, null)]
        [InlineData("http://click.adwall.example/c/none", null, null)]
        public void BannerClickFollowsTheClickEffect(string clickEffect, string kind, string expected)
        {
            PhoneHost.Invoke(() => new RedirectHandler { MelnolioUrl = clickEffect }.BeginRedirectAsync());
            // An htmlContent case with a null expected value is checked against data.json's page
            // HTML for that click URL.
            if (kind == "launcher")
            {
                // Waits for an sms or call line, then gives 200 ms for any extra output, so that
                // exactly one launcher action is allowed.
                StandIn.WaitFor(() => Opened("sms", "call").Length > 0);
                Thread.Sleep(200);
                Assert.Equal(new[] { expected }, Opened("sms", "call", "navigate"));
            }
            else if (kind != null)
                Assert.Equal(expected ?? (string)Data["pages"][clickEffect]["html"], Shown(kind));
            else
            {
                // An unknown click gives no event to wait for, so the test sleeps and then checks
                // that nothing was opened.
                Thread.Sleep(1500);
                Assert.Empty(Opened("sms", "call", "navigate"));
            }
        }

        // Two clicks within one second on a page of many multi-byte characters: each shows the whole page under its own entry.
        [Fact]
        public void ClicksWithinOneSecondEachShowTheWholePage()
        {
            // The phrase is repeated 300 times, so the page is large and multi-byte.
            string html = "<html><body>" + string.Concat(Enumerable.Repeat("空气质量很好。", 300)) + "</body></html>";
            int before = PhoneHost.Invoke(() => InnerBrowser.Dict.Count);
            using (new StandIn.Odd(html))
            {
                // Both redirects start in one UI callback, so they fall within the same second.
                PhoneHost.Invoke(() => { for (int i = 0; i < 2; i++) new RedirectHandler { MelnolioUrl = "http://click.adwall.example/c/a2" }.BeginRedirectAsync(); });
                // The test waits until both new entries exist.
                StandIn.WaitFor(() => PhoneHost.Invoke(() => InnerBrowser.Dict.Count) == before + 2);
            }
            // Only the entries added after the saved count are compared, and each must hold the
            // full HTML.
            Assert.Equal(new[] { html, html }, PhoneHost.Invoke(() => InnerBrowser.Dict.Values.Skip(before).ToArray()));
        }

        // Back to InnerBrowser after the app was tombstoned: its entry is gone, and the page shows nothing.
        [Fact]
        public void InnerBrowserWithoutItsEntryShowsNothing()
        {
            foreach (string kind in new[] { InnerBrowser.KIND_WEB_URL, InnerBrowser.KIND_HTML_CONTENT })
            {
                // dateTime=0 has no Dict entry, which matches the state after the app is
                // tombstoned.
                PhoneHost.Invoke(() => frame.Navigate(new Uri("/Melnolio.Credit;component/Common/InnerBrowser.xaml?dateTime=0&kind=" + kind, UriKind.Relative)));
                // A null Source falls back to Html, so both must be null.
                Assert.Null(PhoneHost.Invoke(() => (object)((InnerBrowser)frame.Content).WebBrowser.Source ?? ((InnerBrowser)frame.Content).WebBrowser.Html));
            }
        }

        // A getform reply with no ad list, with one of another type, or with only an ad that has already expired: one request, one answer.
        [Theory]
        [InlineData("")]
        [InlineData(",\"adList\":{}")]
        [InlineData(",\"adList\":[{\"id\":\"x\",\"name\":\"n\",\"showType\":\"AD_SHOW_BANNER\",\"clickEffect\":\"msms://1\",\"expireTime\":0,\"bannerPicUrl\":\"b.png\"}]")]
        public void BannerFormRequestEndsOnAReplyWithoutAUsableAd(string adList)
        {
            // Starts from an empty database, so there are no stored forms.
            LibraryTests.FreshDb();
            var proxy = new FormProxy2 { AdSizeModel = SizeModel.Size_460_X_72, AdCount = 10 };
            int answers = 0;
            proxy.Completed += (s, e) => answers++;
            // A success code with the given adList fragment, where an empty string means the reply
            // has no adList key.
            using (var odd = new StandIn.Odd("{\"optCode\":{\"code\":0,\"desc\":\"ok\"}" + adList + "}"))
            {
                PhoneHost.Invoke(proxy.GetFormVoAsync);
                StandIn.WaitFor(() => answers == 1);
                // After the first answer, the test waits to catch any retry; there must be exactly
                // one request and one answer.
                Thread.Sleep(500);
                Assert.Equal((1, 1), (odd.Requests, answers));
            }
        }

        [Fact]
        public void ImageDownloadThatFailsLeavesTheAppRunning()
        {
            // A null body makes the image request fail as a lost network does.
            using (var odd = new StandIn.Odd(null))
            {
                PhoneHost.Invoke(() => new ImageUtil().DownloadImage("http://img.adwall.example/images/460x72.png"));
                StandIn.WaitFor(() => odd.Requests > 0);
                Thread.Sleep(500);
            }
            // The host must still be running after the failure.
            Assert.False(PhoneHost.HasExited);
        }

        [Fact]
        public void InnerBrowserHandsMcpaNotificationsToTheDownloadPage()
        {
            PhoneHost.Invoke(() => new RedirectHandler { MelnolioUrl = "http://click.adwall.example/c/a2" }.BeginRedirectAsync());
            Assert.Contains("href=\"mcpa://news2024\"", Shown(InnerBrowser.KIND_HTML_CONTENT));
            // Waits until the page has run the script that calls window.external.notify.
            StandIn.WaitFor(() => PhoneHost.Invoke(() => page.WebBrowser.LastScript ?? "").Contains("window.external.notify"));

            // A notification carrying the mcpa URL must open a new web-URL page at data.json's cpa
            // address.
            PhoneHost.Invoke(() => page.WebBrowser.RaiseScriptNotify("mcpa://news2024"));
            Assert.Equal((string)Data["cpa"]["news2024"], Shown(InnerBrowser.KIND_WEB_URL));
        }
    }
}
