/*
 * Checks the ad library's parts without a page. The tests cover how FormDAO picks, updates and
 * renews stored ads, and how the factories carry each show type's fields between JSON, stored
 * items and view objects. They also cover how ShowLogDAO batches and converts logs, and how
 * QueryParams, TokenProxy, TaskSequence, DevUserConfigFactory and OptCode behave. Tests that need
 * the database start from FreshDb, which AppTests and BannerTests also call. The assembly
 * attribute turns off xUnit's parallel running for every test class in this assembly, since they
 * share the database file, PhoneHost and the static MelnolioConfig values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Json;
using System.Linq;
using System.Net;
using Melnolio.Credit.Banner;
using Melnolio.Credit.Banner.Model;
using Melnolio.Credit.Common;
using Melnolio.Credit.Task;
using Melnolio.Credit.Web;
using Microsoft.Phone.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Tests with no fixture. FreshDb, Store and Rows set up and read the database for each test.
    /// </summary>
    public class LibraryTests
    {
        // Empties the isolated store's database and creates it as the library does.
        internal static void FreshDb()
        {
            // Deletes the database file if present, so Create below makes a new, empty one.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                if (store.FileExists("Melnolio.sdf")) store.DeleteFile("Melnolio.sdf");
            MelnolioDataContext.Create();
        }

        // "id,showSequence,displayCount,hoursToExpiry,WxH;..."
        static FormDAO Store(string spec)
        {
            // Each spec starts on an empty database.
            FreshDb();
            // Rows of any size are inserted through this 460x72 DAO.
            var dao = new FormDAO(SizeModel.Size_460_X_72);
            foreach (var row in spec.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var f = row.Split(',');
                // 460x72 gives width 460 and height 72.
                var size = f[4].Split('x').Select(int.Parse).ToArray();
                // ExpireTime is now plus the given hours, so a negative value is already expired.
                // Expire is fixed at 3600.
                dao.InsertOrUpdate(new FormItem { Id = f[0], Name = f[0], ShowType = "AD_SHOW_BANNER", ShowSequence = int.Parse(f[1]), DisplayCount = int.Parse(f[2]),
                    Expire = 3600, ExpireTime = DateTime.Now.AddHours(double.Parse(f[3])), Width = size[0], Height = size[1] });
            }
            // The caller queries through a new DAO of the banner's size.
            return new FormDAO(SizeModel.Size_460_X_72);
        }

        /// <summary>
        /// Sorted by id, then widest and tallest first: for id a the order is 460x72, 460x50,
        /// 50x72.
        /// </summary>
        static List<FormItem> Rows() => MelnolioDataContext.Create().FormItems.OrderBy(r => r.Id).ThenByDescending(r => r.Width).ThenByDescending(r => r.Height).ToList();

        [Theory]
        [InlineData("L", 0, "a,2,0,1,460x72;b,1,5,1,460x72", "b")]              // lowest ShowSequence first
        [InlineData("L", 0, "a,1,3,1,460x72;b,1,1,1,460x72", "b")]              // then lowest DisplayCount
        [InlineData("L", 0, "a,1,1,2,460x72;b,1,1,1,460x72", "b")]              // then earliest expiry
        [InlineData("L", 0, "a,0,0,-1,460x72;b,5,5,1,460x72", "b")]             // expired ads are skipped
        [InlineData("L", 0, "a,0,0,1,460x50;c,0,0,1,50x72;b,5,5,1,460x72", "b")] // other sizes are skipped
        [InlineData("L", 0, "a,0,0,-1,460x72;c,0,0,1,200x200", null)]            // nothing usable
        [InlineData("M", 5, "a,5,0,1,460x72;b,1,3,1,460x72;c,2,1,1,460x72", "c")]  // fewest shows, leaving out the last shown
        [InlineData("M", 5, "a,5,0,1,460x72;b,1,3,1,460x72;c,2,1,1,460x50;d,2,1,1,50x72", "b")] // of this size only
        [InlineData("M", 5, "a,5,0,1,460x72", null)]
        public void FormDaoPicksTheNextForm(string method, int maxSequence, string spec, string expected)
        {
            var dao = Store(spec);
            // MaxFormShowSequence is global config, set before the call reads it.
            MelnolioConfig.MaxFormShowSequence = maxSequence;
            var form = method == "L" ? dao.LoadUseableForm() : dao.GetMinDisplayCountForm();
            Assert.Equal(expected, form?.Id);
        }

        [Fact]
        public void FormDaoIncreaseShowSequenceSendsTheShownFormToTheBack()
        {
            // a is stored in two sizes, and the table's highest sequence is 1.
            var dao = Store("a,0,0,1,460x50;a,0,2,1,460x72;b,1,0,1,460x72");
            Assert.Equal(1, dao.GetMaxFormShowSequence());
            MelnolioConfig.MaxFormShowSequence = 7;
            // The new sequence comes from the config, not the table: 7 plus 1 is 8. That value is
            // written back to the config and to a's 460x72 row, whose count rises from 2 to 3. The
            // 460x50 row is untouched.
            dao.IncreaseShowSequence("a");
            Assert.Equal(8, MelnolioConfig.MaxFormShowSequence);
            Assert.Equal("a:8:3:72 a:0:0:50 b:1:0:72", string.Join(" ", Rows().Select(r => $"{r.Id}:{r.ShowSequence}:{r.DisplayCount}:{r.Height}")));
            // With a at 8, b at 1 is the next usable form.
            Assert.Equal("b", new FormDAO(SizeModel.Size_460_X_72).LoadUseableForm().Id);
            new FormDAO(SizeModel.Size_460_X_72).IncreaseShowSequence("b");
            // b becomes 9, one above the config's 8, and counts its first show.
            Assert.Equal("b:9:1", Rows().Where(r => r.Id == "b").Select(r => $"{r.Id}:{r.ShowSequence}:{r.DisplayCount}").Single());
            Assert.Equal(9, new FormDAO(SizeModel.Size_460_X_72).GetMaxFormShowSequence());
            // An unknown id changes no row and leaves the config at 9.
            new FormDAO(SizeModel.Size_460_X_72).IncreaseShowSequence("zz");
            Assert.Equal(9, MelnolioConfig.MaxFormShowSequence);
        }

        [Fact]
        public void FormDaoInsertOrUpdateRenewsExpiryAndKeepsSequenceAndCount()
        {
            // The stored row has sequence 3 and count 4.
            var dao = Store("a,3,4,1,460x72");
            var expiry = DateTime.Now.AddHours(5);
            // Same id and size: the expiry fields are renewed while sequence and count stay.
            dao.InsertOrUpdate(new FormItem { Id = "a", Width = 460, Height = 72, Expire = 18000, ExpireTime = expiry, ShowType = "AD_SHOW_BANNER" });
            // Same id in other sizes: inserted as new rows starting from 0.
            foreach (var (w, h) in new[] { (460, 50), (50, 72) })
                new FormDAO(SizeModel.Size_460_X_72).InsertOrUpdate(new FormItem { Id = "a", Width = w, Height = h, Expire = 60, ExpireTime = expiry, ShowType = "AD_SHOW_BANNER" });
            var rows = Rows();
            Assert.Equal("a:3:4:18000:460x72 a:0:0:60:460x50 a:0:0:60:50x72", string.Join(" ", rows.Select(r => $"{r.Id}:{r.ShowSequence}:{r.DisplayCount}:{r.Expire}:{r.Width}x{r.Height}")));
            // ExpireTime is compared within one second.
            Assert.Equal(expiry, rows[0].ExpireTime, TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Carries every content field whatever the show type, so each case shows which fields the
        /// factories keep.
        /// </summary>
        static JsonObject Ad(string showType) => (JsonObject)JsonValue.Parse("{\"id\":\"7_1\",\"name\":\"n\",\"showType\":\"" + showType
            + "\",\"clickEffect\":\"msms://1\",\"expireTime\":600,\"title\":\"t\",\"subtitle\":\"s\",\"iconUrl\":\"i.png\",\"bannerPicUrl\":\"b.png\",\"webviewUrl\":\"w\",\"mcpaPackageName\":\"p\"}");

        /// <summary>
        /// Five fields joined by |; a missing one leaves an empty slot.
        /// </summary>
        static string Fields(FormItem i) => string.Join("|", i.Title, i.SubTitle, i.IconUrl, i.PicUrl, i.WebUrl);

        /// <summary>
        /// The same five fields, taken from whichever view type holds them.
        /// </summary>
        static string Fields(FormVO vo) => string.Join("|", (vo as DisplayIconTextVO)?.Title, (vo as DisplayIconTextVO)?.SubTitle,
            (vo as DisplayIconTextVO)?.IconUrl, (vo as DisplayImageVO)?.PicUrl, (vo as DisplayWebVO)?.WebUrl);

        [Theory]
        [InlineData("AD_SHOW_ICON_TXT", 1, "t|s|i.png||")]
        [InlineData("AD_SHOW_BANNER", 0, "|||b.png|")]
        [InlineData("AD_SHOW_WEBVIEW", 2, "||||w")]
        public void FormFactoriesKeepEachShowTypesContent(string showType, int kind, string fields)
        {
            var json = Ad(showType);
            var item = new FormItemFactory().Create(json);
            // An item from JSON starts with no shows and sequence 0. Its ExpireTime is now plus
            // expireTime seconds.
            Assert.Equal(("7_1", "n", showType, "msms://1", 600, 0, 0), (item.Id, item.Name, item.ShowType, item.ClickEffect, item.Expire, item.ShowSequence, item.DisplayCount));
            Assert.Equal(DateTime.Now.AddSeconds(600), item.ExpireTime, TimeSpan.FromSeconds(5));
            Assert.Equal(fields, Fields(item));

            // A view built from JSON computes its own ExpireTime and keeps McpaPackageName. One
            // built from the item copies the item's ExpireTime exactly.
            var fromJson = new FormVoFactory().Create(json);
            var fromItem = new FormVoFactory().Create(item);
            foreach (var vo in new[] { fromJson, fromItem })
            {
                Assert.Equal(((BannerDisplayEnum)kind, "7_1", "n", "msms://1", 600), (vo.ShowType, vo.Id, vo.Name, vo.ClickEffect, vo.Expire));
                Assert.Equal(fields, Fields(vo));
            }
            Assert.Equal("p", fromJson.McpaPackageName);
            Assert.Equal(DateTime.Now.AddSeconds(600), fromJson.ExpireTime, TimeSpan.FromSeconds(5));
            Assert.Equal(item.ExpireTime, fromItem.ExpireTime);

            // Going from the view back to an item keeps the show type name, id, name, click and
            // expiry.
            var back = new FormItemFactory().Create(fromItem);
            Assert.Equal((showType, "7_1", "n", "msms://1", item.ExpireTime), (back.ShowType, back.Id, back.Name, back.ClickEffect, back.ExpireTime));
            Assert.Equal(fields, Fields(back));
        }

        [Fact]
        public void FormFactoriesOnAnUnknownOrMismatchedShowType()
        {
            // An unknown show type still gives an item, with no content fields, but gives no view.
            var item = new FormItemFactory().Create(Ad("AD_SHOW_VIDEO"));
            Assert.Equal(("7_1", "AD_SHOW_VIDEO", "||||"), (item.Id, item.ShowType, Fields(item)));
            Assert.Null(new FormVoFactory().Create(item));
            // A web view whose ShowType says Image gives an item with no show type and no content.
            var mismatched = new FormItemFactory().Create(new DisplayWebVO { Id = "x", ShowType = BannerDisplayEnum.Image, WebUrl = "w" });
            Assert.Equal(("x", (string)null, "||||"), (mismatched.Id, mismatched.ShowType, Fields(mismatched)));
            var json = Ad("AD_SHOW_BANNER");
            // Without expireTime the item factory throws.
            json.Remove("expireTime");
            Assert.ThrowsAny<Exception>(() => new FormItemFactory().Create(json));
        }

        [Fact]
        public void ShowLogDaoBatchesTheOldestStartedLogs()
        {
            FreshDb();
            var now = DateTime.Now;
            var dao = new ShowLogDAO();
            // Start times in minutes from now: a is the oldest, and f starts an hour ahead.
            foreach (var (id, min) in new[] { ("c", -1), ("a", -30), ("f", 60), ("b", -10), ("d", 0) })
                dao.AddLog(new ShowLogItem { Id = id, StartTime = now.AddMinutes(min), EndTime = now.AddMinutes(min + 1) });
            // A null log is ignored, so five are stored.
            dao.AddLog(null);
            Assert.Equal(5, new ShowLogDAO().GetAllCount());
            // A batch takes the earliest started logs first.
            Assert.Equal("a,b", string.Join(",", new ShowLogDAO().GetShowLog(2).Select(l => l.Id)));
            var batch = new ShowLogDAO().GetShowLog(10);
            // f, which starts in the future, is left out although GetAllCount includes it.
            Assert.Equal("a,b,c,d", string.Join(",", batch.Select(l => l.Id)));

            var json = new ShowLogItemConvert().ConvertToJsonArr(batch);
            // The expected form is UTC to the second, ending in a literal .000Z.
            const string utc = "yyyy-MM-dd'T'HH:mm:ss'.000Z'";
            Assert.Equal(("a", now.AddMinutes(-30).ToUniversalTime().ToString(utc), now.AddMinutes(-29).ToUniversalTime().ToString(utc)),
                ((string)json[0]["bannerId"], (string)json[0]["stime"], (string)json[0]["etime"]));
            Assert.Equal(4, json.Count);

            // Deletes the two oldest started logs, a and b.
            new ShowLogDAO().DeleteShowLog(2);
            Assert.Equal(3, new ShowLogDAO().GetAllCount());
            Assert.Equal("c,d", string.Join(",", new ShowLogDAO().GetShowLog(10).Select(l => l.Id)));
            // Deleting the rest leaves only f.
            new ShowLogDAO().DeleteShowLog(10);
            Assert.Empty(new ShowLogDAO().GetShowLog(10));
            Assert.Equal("f", MelnolioDataContext.Create().ShowLogItems.Single().Id);
        }

        [Fact]
        public void QueryParamsQueryAndJsonForms()
        {
            var q = new QueryParams();
            // No parameters give a null query string, not an empty one.
            Assert.Null(q.ToQueryString());
            q.Add("model", "Lumia 800");
            // A null value and an empty key are dropped; a repeated key throws.
            q.Add("token", null);
            q.Add("", "x");
            q.Add("n", "a&b=c/é+?");
            Assert.Throws<ArgumentException>(() => q.Add("model", "y"));

            // Values are URL-encoded, so each pair splits on = into exactly two parts and decodes
            // back.
            var pairs = q.ToQueryString().Split('&').Select(p => p.Split('=')).ToList();
            Assert.Equal("model|n", string.Join("|", pairs.Select(p => p[0])));
            Assert.All(pairs, p => Assert.Equal(2, p.Length));
            Assert.Equal("Lumia 800|a&b=c/é+?", string.Join("|", pairs.Select(p => WebUtility.UrlDecode(p[1]))));

            var json = q.ToJSON();
            Assert.Equal(2, json.Count);
            Assert.Equal(("Lumia 800", "a&b=c/é+?"), ((string)json["model"], (string)json["n"]));
        }

        /// <summary>
        /// The base parameter keys, in ordinal order.
        /// </summary>
        const string BaseKeys = "appPackageName,channelId,imei,imsi,model,netChannel,productId,sysVer,testMode,versoft";

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void QueryParamsBaseAndActiveFormsCarryTheConfig(bool testMode)
        {
            string dir = Directory.CreateTempSubdirectory().FullName, package = PhoneHost.PackageDirectory;
            bool mode = MelnolioConfig.TestMode;
            File.WriteAllText(Path.Combine(dir, "WMAppManifest.xml"), "<Deployment><App ProductID=\"{P-1}\"/></Deployment>");
            try
            {
                PhoneHost.PackageDirectory = dir;
                MelnolioConfig.TestMode = testMode;
                // appPackageName is the manifest's ProductID without braces, productId is AppId,
                // and testMode is the text true or false.
                var q = QueryParams.CreateBaseParams();
                var json = q.ToJSON();
                Assert.Equal(BaseKeys, string.Join(",", json.Keys.OrderBy(k => k, StringComparer.Ordinal)));
                Assert.Equal((MelnolioConfig.AppId, "P-1", testMode ? "true" : "false", MelnolioConfig.Imei, MelnolioConfig.Model),
                    ((string)json["productId"], (string)json["appPackageName"], (string)json["testMode"], (string)json["imei"], (string)json["model"]));
                Assert.Contains("testMode=" + (testMode ? "true" : "false"), q.ToQueryString().Split('&'));
                // Active parameters add seven device keys to the base ones.
                var active = QueryParams.CreateActiveParams().ToJSON();
                Assert.Equal(string.Join(",", (BaseKeys + ",colorDepth,deviceManufacturer,deviceModel,deviceOS,net,screenHeight,screenWidth").Split(',').OrderBy(k => k, StringComparer.Ordinal)),
                    string.Join(",", active.Keys.OrderBy(k => k, StringComparer.Ordinal)));
                Assert.Equal((MelnolioConfig.ScreenWidth.ToString(), MelnolioConfig.ScreenHeight.ToString(), MelnolioConfig.ColorDepth.ToString()), ((string)active["screenWidth"], (string)active["screenHeight"], (string)active["colorDepth"]));
            }
            finally
            {
                // Puts the package directory and TestMode back and removes the manifest's folder.
                PhoneHost.PackageDirectory = package;
                MelnolioConfig.TestMode = mode;
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// a=1,b=x gives the int 1 under a and the string x under b. An empty spec gives no
        /// parameters.
        /// </summary>
        static Dictionary<string, object> Params(string spec) => spec.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('='))
            .ToDictionary(p => p[0], p => int.TryParse(p[1], out int n) ? (object)n : p[1]);

        [Theory]
        [InlineData(TokenKind.Active, "sysVer=7.10")]
        [InlineData(TokenKind.GetForms, "model=Lumia,adcount=10,width=460,height=72")]
        [InlineData(TokenKind.ReportShowBanner, "model=Lumia")]
        [InlineData(TokenKind.AddScore, "points=5")]
        [InlineData(TokenKind.QueryAppList, "sysVer=7.10")]
        [InlineData(TokenKind.GetQueryScore, "")]
        [InlineData(TokenKind.GetAppConfig, "")]
        public void TokenProxyTokenFollowsEachParameterItCovers(TokenKind kind, string spec)
        {
            string appId = MelnolioConfig.AppId, secret = MelnolioConfig.AppSecret;
            try
            {
                string token = new TokenProxy().GetToken(kind, Params(spec));
                Assert.False(string.IsNullOrEmpty(token));
                // Equal inputs give equal tokens.
                Assert.Equal(token, new TokenProxy().GetToken(kind, Params(spec)));
                foreach (var key in Params(spec).Keys)
                {
                    var changed = Params(spec);
                    // Ints go up by one and strings gain an x. Either change must change the
                    // token, and leaving the key out gives no token at all.
                    changed[key] = changed[key] is int n ? n + 1 : changed[key] + "x";
                    Assert.NotEqual(token, new TokenProxy().GetToken(kind, changed));
                    changed.Remove(key);
                    Assert.Null(new TokenProxy().GetToken(kind, changed));
                }
                // AppId and AppSecret also enter every token.
                MelnolioConfig.AppId = appId + "1";
                Assert.NotEqual(token, new TokenProxy().GetToken(kind, Params(spec)));
                MelnolioConfig.AppId = appId;
                MelnolioConfig.AppSecret = secret + "1";
                Assert.NotEqual(token, new TokenProxy().GetToken(kind, Params(spec)));
            }
            finally
            {
                MelnolioConfig.AppId = appId;
                MelnolioConfig.AppSecret = secret;
            }
            // After the restore, the two kinds that take no parameters give the same token.
            Assert.Equal(new TokenProxy().GetToken(TokenKind.GetQueryScore), new TokenProxy().GetToken(TokenKind.GetAppConfig));
        }

        /// <summary>
        /// Logs its name when run and completes at once unless Waits is set. Done and Fail raise
        /// its completion or failure from the test.
        /// </summary>
        class Step : TaskUnit
        {
            public List<string> Log;
            public string Name;
            public bool Waits;
            public override void Execute() { Log.Add(Name); if (!Waits) Done(); }
            public void Done() => OnCompletedHandler(new TaskCompletedEventArgs());
            public void Fail() => OnFailedHandler(new MelnolioFailedEventArgs());
        }

        [Fact]
        public void TaskSequenceStartsEachTaskAfterThePreviousCompletes()
        {
            var log = new List<string>();
            var a = new Step { Log = log, Name = "a" };
            var b = new Step { Log = log, Name = "b", Waits = true };
            var c = new Step { Log = log, Name = "c" };
            var seq = new TaskSequence { TaskQueue = new Queue<TaskUnit>(new TaskUnit[] { a, b, c }) };
            int done = 0;
            seq.Completed += (s, e) => done++;
            seq.Execute();
            // a completes at once and b starts. b waits, so c has not run.
            Assert.Equal(("a,b", 0), (string.Join(",", log), done));
            a.Done();   // a finished task's late completion moves nothing on
            Assert.Equal(("a,b", 0), (string.Join(",", log), done));
            // b's completion starts c, which completes and ends the sequence once.
            b.Done();
            Assert.Equal(("a,b,c", 1), (string.Join(",", log), done));

            var empty = new TaskSequence { TaskQueue = new Queue<TaskUnit>() };
            empty.Completed += (s, e) => done++;
            // An empty queue completes at once.
            empty.Execute();
            Assert.Equal(1, done);

            // A failed task fails the sequence, and the tasks after it do not start.
            var f = new Step { Log = log, Name = "f", Waits = true };
            var failing = new TaskSequence { TaskQueue = new Queue<TaskUnit>(new TaskUnit[] { f, new Step { Log = log, Name = "g" } }) };
            int failed = 0;
            failing.Completed += (s, e) => done++;
            failing.Failed += (s, e) => failed++;
            failing.Execute();
            f.Fail();
            Assert.Equal(("a,b,c,f", 1, 1), (string.Join(",", log), done, failed));
        }

        /// <summary>
        /// Server keys of the boolean settings, in the order of the properties checked below.
        /// </summary>
        static readonly string[] Bools = { "showScoreInAppList", "pushAdShowScore", "autoPushAd", "pushApiSwitch", "pushAdAutoDown",
            "pushAdSound", "showDetailOnClickListItem", "autoActiveScore", "eraseAdSwicth", "autoUpdate" };
        /// <summary>
        /// Integer settings, matched in order to the values 10 to 16.
        /// </summary>
        static readonly string[] Ints = { "autoPushDelayTime", "autoPushType", "minScore", "pushInterval", "logWindow", "adkViewInterval", "eraseAd" };

        [Fact]
        public void DevUserConfigFactoryMapsEachServerKey()
        {
            for (int on = 0; on < Bools.Length; on++)
            {
                var json = new JsonObject();
                // Only one boolean is true in each round, so each key must reach its own property.
                for (int i = 0; i < Bools.Length; i++) json[Bools[i]] = i == on;
                for (int i = 0; i < Ints.Length; i++) json[Ints[i]] = 10 + i;
                json["moneyName"] = "gold";
                json["appVer"] = "1.2";
                json["appDownUrl"] = "http://d";
                var c = new DevUserConfigFactory().Create(json);
                var bools = new[] { c.IsVisibleApkPoints_InAppList, c.IsVisibleApkPoints_InPushAd, c.IsAutoPush, c.IsEnableApiPushAd, c.IsAutoDown_InPushAd,
                    c.IsPushAdSound, c.IsShowDetailOnClickListItem, c.IsAutoActiveScore, c.IsEraseAdSwicth, c.IsAutoUpdate };
                Assert.Equal(Enumerable.Range(0, Bools.Length).Select(i => i == on), bools);
                Assert.Equal(new[] { 10, 11, 12, 13, 14, 15, 16 }, new[] { c.ShowPusAdDelayTime, c.AutoPushType, c.MinScore, c.PushInterval, c.LogWindow, c.AdkViewInterval, c.EraseAdCount });
                Assert.Equal(("gold", "1.2", "http://d"), (c.CreditTitle, c.AppVer, c.AppDownUrl));
                // Cycles through the integer keys: Create throws when any one of them is missing.
                json.Remove(Ints[on % Ints.Length]);
                Assert.ThrowsAny<Exception>(() => new DevUserConfigFactory().Create(json));
            }
        }

        [Theory]
        [InlineData("{\"code\":0,\"desc\":\"ok\"}", 0, "ok")]
        [InlineData("{\"desc\":\"token error\",\"code\":-3}", -3, "token error")]
        [InlineData("{\"code\":2,\"desc\":\"\"}", 2, "")]
        public void OptCodeParsesCodeAndDesc(string json, int code, string desc)
        {
            // Key order does not matter, and an empty desc is kept.
            var opt = OptCode.Parse((JsonObject)JsonValue.Parse(json));
            Assert.Equal((code, desc), (opt.Code, opt.Desc));
        }

        [Theory]
        [InlineData("{\"desc\":\"ok\"}")]
        [InlineData("{\"code\":0}")]
        [InlineData("{\"code\":\"zero\",\"desc\":\"ok\"}")]
        public void OptCodeRejectsAMissingOrNonNumericField(string json)
        {
            // A missing field or a code given as text makes Parse throw.
            Assert.ThrowsAny<Exception>(() => OptCode.Parse((JsonObject)JsonValue.Parse(json)));
        }
    }
}
