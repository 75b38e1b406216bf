/*
 * Uploads banner show logs as a JSON POST body and reports the server's optCode through the
 * success or failure handlers. Before sending, BannerShowLogs and a token are added to
 * QueryParaments, and the whole collection becomes the body. Callers must therefore set both
 * before calling BeginAsync.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Json;
using Melnolio.Credit.Common;

namespace Melnolio.Credit.Web
{
    /// <summary>
    /// 上报插屏和文字链展示数据
    /// </summary>
    class Req_ReportShowLog : BaseWebReq
    {
        public static readonly string URL_SHOW_LOG = "http://www.adservice.example/appscore4/showlogW.bin";

        private WebClient webClient;

        public JsonArray BannerShowLogs
        {
            get;
            set;
        }

        public Req_ReportShowLog()
        {
            webClient = new WebClient();
            // Set once in the constructor, so it applies to every upload made through this client.
            webClient.Headers["Content-Type"] = "application/json";
            webClient.UploadStringCompleted += new UploadStringCompletedEventHandler(webClient_UploadStringCompleted);
        }

        /// <summary>
        /// The reply's optCode 0 raises Succeed; any other code or a transport error raises Failed.
        /// </summary>
        void webClient_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            MelnolioWebResponseEventArgs eventArgs = new MelnolioWebResponseEventArgs();
            if (e.Error == null)
            {
                try
                {
                    JsonObject jsonObject = JsonValue.Parse(e.Result) as JsonObject;
                    eventArgs.CodeDesc = OptCode.Parse(jsonObject["optCode"] as JsonObject);
                    if (eventArgs.CodeDesc.Code == 0)
                    {
                        OnSuccessHandler(eventArgs);
                        return;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            OnFailedHandler(eventArgs);
        }

        public override void BeginAsync()
        {
            // If either value is null, nothing is sent and neither handler is raised.
            if (QueryParaments != null && BannerShowLogs != null)
            {
                QueryParaments.Add("bannerShowLogs", BannerShowLogs);
                // The token is computed at send time, so it reflects MelnolioConfig.Model as it is
                // when BeginAsync runs.
                QueryParaments.Add("token", GetToken());

                string jsonString = QueryParaments.ToJSON().ToString();

                webClient.UploadStringAsync(new Uri(URL_SHOW_LOG), jsonString);
            }
        }

        /// <summary>
        /// The only input supplied for the token is MelnolioConfig.Model under the key "model",
        /// together with the ReportShowBanner kind.
        /// </summary>
        public string GetToken()
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("model", MelnolioConfig.Model);
            return new TokenProxy().GetToken(TokenKind.ReportShowBanner, dict);
        }
    }
}
