/*
 * Posts the base query parameters plus a GetAppConfig token as a JSON body, then turns the reply
 * into a DevUserConfig. The reply's optCode decides the outcome. Code 0 builds the config from
 * productInfo and raises OnSuccessHandler with that config as Result. Any other code, or a null
 * config from the factory, raises OnFailedHandler with a short message as Result. Transport errors
 * and exceptions during parsing raise OnFailedHandler with empty args.
 */
using System;
using System.Json;
using System.Net;
using Melnolio.Credit.Common;

namespace Melnolio.Credit.Web
{
    /// <summary>
    /// Fetches the app settings that become MelnolioConfig.DevUserConfig, including the LogWindow
    /// batch size used for reports.
    /// </summary>
    class Req_GetAppConf : BaseWebReq
    {
        public static readonly string URL_GET_APP_CONF = "http://www.adserver.example/appscore4/getappconfW.bin";
        private WebClient webClient;

        public Req_GetAppConf()
        {
            webClient = new WebClient();
            webClient.Headers["Content-Type"] = "application/json";
            webClient.UploadStringCompleted += new UploadStringCompletedEventHandler(webClient_UploadStringCompleted);
            QueryParaments = QueryParams.CreateBaseParams();
        }

        /// <summary>
        /// A reply that parses but is not a JSON object raises neither event. A missing optCode or
        /// productInfo key throws from the indexer and ends in the catch below. An exception thrown
        /// by a success subscriber is caught there too, so failure can be raised after success.
        /// </summary>
        void webClient_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                string result = e.Result;
                try
                {
                    JsonObject jsonObject = JsonValue.Parse(result) as JsonObject;
                    if (jsonObject != null)
                    {
                        OptCode opt = OptCode.Parse(jsonObject["optCode"] as JsonObject);

                        DevUserConfig devUserConfig = null;
                        MelnolioWebResponseEventArgs loadAdsReqEventArgs = new MelnolioWebResponseEventArgs
                        {
                            CodeDesc = opt
                        };
                        // Code 0 is the only code that yields a config; the code is passed along
                        // as CodeDesc in either case.
                        switch (opt.Code)
                        {
                            case 0:
                                devUserConfig = new DevUserConfigFactory().Create(jsonObject["productInfo"] as JsonObject);
                                break;
                            default:
                                break;
                        }

                        if (devUserConfig != null)
                        {
                            loadAdsReqEventArgs.Result = devUserConfig;
                            OnSuccessHandler(loadAdsReqEventArgs);
                        }
                        else
                        {
                            loadAdsReqEventArgs.Result = "get appconf failed";
                            OnFailedHandler(loadAdsReqEventArgs);
                        }
                    }
                }
                catch (Exception)
                {
                    OnFailedHandler(new MelnolioWebResponseEventArgs());
                }
            }
            else
            {
                OnFailedHandler(new MelnolioWebResponseEventArgs());
            }
        }

        /// <summary>
        /// Without QueryParaments nothing is sent and no event is raised. The token is added at
        /// send time, into the parameter set built in the constructor.
        /// </summary>
        public override void BeginAsync()
        {
            if (QueryParaments != null)
            {
                QueryParaments.Add("token", GetToken());
                // The parameters go as a JSON body to the bare address.
                webClient.UploadStringAsync(new Uri(URL_GET_APP_CONF), QueryParaments.ToJSON().ToString());
            }
        }

        /// <summary>
        /// The app-config token is requested with no extra parameters, hence null.
        /// </summary>
        private string GetToken()
        {
            return new TokenProxy().GetToken(TokenKind.GetAppConfig, null);
        }
    }
}
