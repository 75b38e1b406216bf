/*
 * Requests a download URL for the app named by DownAppIdEncode. BeginAsync sends a GET with the
 * base query parameters plus downAppidEncode. The completion handler parses the JSON reply and
 * passes the appDownloadUrl string as the Result to OnSuccessHandler.
 */
using System;
using System.Json;
using System.Net;
using System.Text;
using System.IO;

namespace Melnolio.Credit.Web
{
    internal class Req_CpaAppConf : BaseWebReq
    {
        public static readonly string URL_CPA_APP_CONF = "http://www.adservice.example/appscore4/cpaappconfW.bin";

        private WebClient webClient;
        private string downAppIdEncode;

        public string DownAppIdEncode
        {
            get { return downAppIdEncode; }
            set { downAppIdEncode = value; }
        }

        public Req_CpaAppConf()
        {
            webClient = new WebClient();
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
        }

        public override void BeginAsync()
        {
            // The parameters are rebuilt on each call, so values from an earlier request are not
            // carried over.
            this.QueryParaments = QueryParams.CreateBaseParams();
            QueryParaments.Add("downAppidEncode", DownAppIdEncode);
            webClient.DownloadStringAsync(new Uri(URL_CPA_APP_CONF + "?" + QueryParaments.ToQueryString()));
        }

        void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null) return;
            String readerString = e.Result;

            /////////////////////////JSon 解析////////////////////
            JsonObject appIdJsonObject = JsonValue.Parse(readerString) as JsonObject;
            string downloadKey = "appDownloadUrl";
            // A reply that is not a JSON object becomes null through the as cast and takes the
            // same failure branch as a reply without the key.
            if (appIdJsonObject != null && appIdJsonObject.ContainsKey(downloadKey))
            {  // 存在此key


                // The explicit cast requires the value to be a JSON string.
                string url = (string)appIdJsonObject[downloadKey];
                if (!string.IsNullOrEmpty(url))
                {  // 忽略空串 

                    MelnolioWebResponseEventArgs webArgs = new MelnolioWebResponseEventArgs()
                    {
                        Result = url
                    };
                    this.OnSuccessHandler(webArgs);
                }

            }
            else
            {
                // 不存在 下载的key
                this.OnFailedHandler(new MelnolioWebResponseEventArgs());
            }
        }
    }
}
