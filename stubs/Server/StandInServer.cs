// Stand-in for the ad service and the three air-quality sites: answers proxied requests by Host and path on 127.0.0.1.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;
using Melnolio.Credit.MelnolioCertificateTokenGen;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public record ShowLog(string BannerId, string StartTime, string EndTime);

public sealed class StandInServer : IDisposable
{
    static readonly string Dir = Path.GetDirectoryName(typeof(StandInServer).Assembly.Location);
    readonly JsonNode data = Load("data.json"), readings = Load("readings.json");
    readonly WebApplication app;

    public ConcurrentDictionary<string, int> Points { get; } = new ConcurrentDictionary<string, int>();
    public ConcurrentDictionary<string, List<List<ShowLog>>> ShowLogs { get; } = new ConcurrentDictionary<string, List<List<ShowLog>>>();
    public ConcurrentDictionary<string, int> Activations { get; } = new ConcurrentDictionary<string, int>();
    public JsonNode Readings { get { return readings; } }

    public static void Main(string[] args)
    {
        using (StandInServer server = Start(int.Parse(args[0])))
            server.app.WaitForShutdown();
    }

    public static StandInServer Start(int port)
    {
        return new StandInServer(port);
    }

    StandInServer(int port)
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = Dir });
        builder.Logging.ClearProviders();
        builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
        app = builder.Build();
        app.Run(Handle);
        app.StartAsync().GetAwaiter().GetResult();
        Print("server", "listening on 127.0.0.1:" + port);
    }

    public void Dispose()
    {
        app.StopAsync().GetAwaiter().GetResult();
        app.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }

    static JsonNode Load(string file)
    {
        return JsonNode.Parse(File.ReadAllText(Path.Combine(Dir, file)), null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });
    }

    static void Print(string tag, string text)
    {
        Console.WriteLine("[" + tag + "] " + text);
    }

    async Task Handle(HttpContext ctx)
    {
        string host = ctx.Request.Host.Host, path = ctx.Request.Path.Value, url = "http://" + host + path;
        JsonNode page = data["pages"][url];
        string image = Path.Combine(Dir, "images", Path.GetFileName(path));
        if (page != null && page["location"] != null)
        {
            Print("click", url + " -> 302 " + page["location"]);
            ctx.Response.StatusCode = 302;
            ctx.Response.Headers.Location = (string)page["location"];
        }
        else if (page != null)
        {
            Print("page", url);
            await Html(ctx, 200, (string)page["html"]);
        }
        else if (host.EndsWith(".example") && path.StartsWith("/appscore4/"))
            await AdService(ctx, path.Substring("/appscore4/".Length));
        else if (host.EndsWith(".example") && path.EndsWith(".png") && File.Exists(image))
        {
            Print("image", url + ctx.Request.QueryString);
            ctx.Response.ContentType = "image/png";
            await ctx.Response.SendFileAsync(image);
        }
        else if (url == "http://bjair.info/m/beijing/mobile")
            await Html(ctx, 200, UsPage());
        else if (url == "http://wap.mybj.gov.cn/wap/Pm25Action/pm25Show.action")
            await Html(ctx, 200, ChPage());
        else if (url == "http://datacenter.mep.gov.cn/report/air_daily/report_30days_city.jsp")
            await DailyPage(ctx);
        else
        {
            Print("404", url);
            await Html(ctx, 404, "<html><body>Not found</body></html>");
        }
    }

    async Task AdService(HttpContext ctx, string name)
    {
        JsonObject p = new JsonObject();
        if (HttpMethods.IsPost(ctx.Request.Method))
            p = JsonNode.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync()).AsObject();
        else
            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> kv in ctx.Request.Query)
                p[kv.Key] = kv.Value.ToString();
        string P(string key) => p[key] is JsonValue v ? v.ToString() : null;
        int I(string key) => int.TryParse(P(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;

        string appId = P("productId"), device = P("imei") ?? "", tag = name.Substring(0, name.IndexOf('.')).TrimEnd('W');
        JsonNode appData = appId == null ? null : data["apps"][appId];
        Func<CTokenGen, string> token = name switch
        {
            "activeW.bin" => g => g.getActiveToken(P("sysVer")),
            "getappconfW.bin" or "getscoreW.bin" => g => g.getQueryScoreCodeToken(),
            "getformW.bin" => g => g.getGetFormsToken(P("model"), I("adcount"), I("width"), I("height")),
            "addscoreW.bin" => g => g.getAwardScoreCodeToken(I("score")),
            "showlogW.bin" => g => g.getShowBannerToken(P("model")),
            "webofferviewW.bin" => g => g.getQueryAppListCodeToken(P("sysVer")),
            _ => null
        };
        string refused = appData == null ? "unknown app " + appId
            : token != null && P("token") != Expected(appId, (string)appData["secret"], device, token) ? "wrong token" : null;
        string who = "app=" + appId + " device=" + device;
        if (refused != null)
        {
            Print(tag, who + " refused: " + refused);
            if (name == "activeW.bin")
                await Json(ctx, Code(1, refused));
            else if (name == "webofferviewW.bin" || name == "feedback.jsp")
                await Html(ctx, 403, "<html><body><p>Refused: " + refused + "</p></body></html>");
            else if (name == "getformW.bin")
                await Json(ctx, new JsonObject { ["optCode"] = Code(1, refused), ["adList"] = new JsonArray() });
            else
                await Json(ctx, new JsonObject { ["optCode"] = Code(1, refused) });
            return;
        }
        switch (name)
        {
            case "activeW.bin":
                Print(tag, who + " activations=" + Activations.AddOrUpdate(device, 1, (k, n) => n + 1));
                await Json(ctx, Code(0, "ok"));
                break;
            case "getappconfW.bin":
                Print(tag, who + " settings sent");
                await Json(ctx, new JsonObject { ["optCode"] = Code(0, "ok"), ["productInfo"] = appData["settings"].DeepClone() });
                break;
            case "getformW.bin":
                JsonArray ads = new JsonArray();
                DateTimeOffset now = DateTimeOffset.UtcNow;
                foreach (JsonNode ad in data["ads"].AsArray())
                {
                    DateTimeOffset expires = DateTimeOffset.Parse((string)ad["expires"], CultureInfo.InvariantCulture);
                    if ((int)ad["width"] != I("width") || (int)ad["height"] != I("height") || expires <= now || ads.Count >= I("adcount"))
                        continue;
                    JsonObject item = ad.DeepClone().AsObject();
                    item.Remove("width");
                    item.Remove("height");
                    item.Remove("expires");
                    item["expireTime"] = (int)(expires - now).TotalSeconds;
                    ads.Add(item);
                }
                Print(tag, who + " size=" + I("width") + "x" + I("height") + " adcount=" + I("adcount")
                    + " ids=" + string.Join(",", ads.Select(a => (string)a["id"])));
                await Json(ctx, new JsonObject { ["optCode"] = Code(0, "ok"), ["adList"] = ads });
                break;
            case "getscoreW.bin":
                Print(tag, who + " score=" + Points.GetOrAdd(device, (int)data["startPoints"]));
                await Json(ctx, new JsonObject { ["optCode"] = Code(0, "ok"), ["score"] = Points[device] });
                break;
            case "addscoreW.bin":
                int balance;
                lock (Points)
                {
                    balance = Points.GetOrAdd(device, (int)data["startPoints"]) + I("score");
                    if (balance >= 0)
                        Points[device] = balance;
                }
                Print(tag, who + " change=" + I("score") + (balance >= 0 ? " score=" + balance : " refused: not enough points"));
                await Json(ctx, balance >= 0
                    ? new JsonObject { ["optCode"] = Code(0, "ok"), ["cpaAppScore"] = new JsonObject { ["score"] = balance } }
                    : new JsonObject { ["optCode"] = Code(2, "not enough points") });
                break;
            case "showlogW.bin":
                List<ShowLog> batch = p["bannerShowLogs"].AsArray()
                    .Select(l => new ShowLog((string)l["bannerId"], (string)l["stime"], (string)l["etime"])).ToList();
                List<List<ShowLog>> batches = ShowLogs.GetOrAdd(device, k => new List<List<ShowLog>>());
                lock (batches)
                    batches.Add(batch);
                Print(tag, who + " ids=" + string.Join(",", batch.Select(l => l.BannerId)));
                await Json(ctx, new JsonObject { ["optCode"] = Code(0, "ok") });
                break;
            case "cpaappconfW.bin":
                JsonNode download = data["cpa"][P("downAppidEncode") ?? ""];
                Print(tag, who + " downAppidEncode=" + P("downAppidEncode") + " -> " + ((string)download ?? "none"));
                await Json(ctx, download != null ? new JsonObject { ["appDownloadUrl"] = (string)download }
                    : new JsonObject { ["optCode"] = Code(1, "unknown downAppidEncode") });
                break;
            case "webofferviewW.bin":
            case "feedback.jsp":
                Print(tag, who);
                string links = name == "feedback.jsp" ? "<form><textarea name=\"text\"></textarea></form>"
                    : string.Concat(data["cpa"].AsObject().Select(c => "<p><a href=\"mcpa://" + c.Key + "\">" + c.Key + "</a></p>"));
                await Html(ctx, 200, "<html><body><h1>" + (name == "feedback.jsp" ? "Feedback" : "Offer wall") + "</h1><p>App "
                    + WebUtility.HtmlEncode((string)appData["name"]) + " (" + appId + "), device " + WebUtility.HtmlEncode(device) + "</p>" + links + "</body></html>");
                break;
            default:
                Print("404", name);
                await Html(ctx, 404, "<html><body>Not found</body></html>");
                break;
        }
    }

    static string Expected(string appId, string secret, string device, Func<CTokenGen, string> token)
    {
        CTokenGen gen = CTokenGen.getInstance();
        lock (gen)
        {
            gen.start(appId, secret, device);
            return token(gen);
        }
    }

    static JsonObject Code(int code, string desc)
    {
        return new JsonObject { ["code"] = code, ["desc"] = desc };
    }

    static Task Json(HttpContext ctx, JsonObject json)
    {
        ctx.Response.ContentType = "application/json; charset=utf-8";
        return ctx.Response.WriteAsync(json.ToJsonString());
    }

    static Task Html(HttpContext ctx, int status, string html)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "text/html; charset=utf-8";
        return ctx.Response.WriteAsync(html);
    }

    string UsPage()
    {
        JsonNode us = readings["us"];
        StringBuilder page = new StringBuilder("<html><head><title>Beijing air</title></head><body>\n<p>Past <b>24</b> hours</p>\n<table>\n");
        foreach (JsonNode r in us["hourly"].AsArray())
            page.Append("<tr><td>" + ((int)r["hour"]).ToString("00") + "</td><td>   " + r["aqi"] + "</td><td>Concentration:  " + r["pm25"] + "</td></tr>\n");
        page.Append("</table>\n<h1>" + us["current"] + "</h1>\n<p>Last: " + us["updated"] + "</p>\n</body></html>");
        Print("air", "US page current=" + us["current"] + " updated=" + us["updated"]);
        return page.ToString();
    }

    string ChPage()
    {
        JsonNode ch = readings["ch"];
        DateTime updated = DateTime.ParseExact((string)ch["updated"], "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        Print("air", "CH page mean24=" + ch["mean24"] + " updated=" + ch["updated"]);
        return "<html><head><meta charset=\"utf-8\"><title>北京PM2.5</title></head><body>\n<p><span>"
            + updated.ToString("yyyy年MM月dd日HH时", CultureInfo.InvariantCulture) + "</span>发布</p>\n<p>" + (ch["mean24"] == null ? "暂无数据"
            : "24小时均值：  " + ((int)ch["mean24"]).ToString("000") + "微克/立方米") + "</p>\n</body></html>";
    }

    async Task DailyPage(HttpContext ctx)
    {
        string city = HttpUtility.ParseQueryString(ctx.Request.QueryString.Value, Encoding.GetEncoding(936))["city"] ?? "";
        JsonNode days = readings["daily"][city];
        Print("air", "30-day page city=" + city + (days == null ? " unknown" : ""));
        if (days == null)
        {
            await Html(ctx, 404, "<html><body>No such city</body></html>");
            return;
        }
        StringBuilder page = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>" + city + "</title></head><body>\n<table>\n");
        foreach (KeyValuePair<string, JsonNode> day in days.AsObject())
            page.Append("<tr><td>" + day.Key + "  </td><td>  " + day.Value + "</td></tr>\n");
        await Html(ctx, 200, page.Append("</table>\n</body></html>").ToString());
    }
}
