/*
 * Fetches the current score from the server. BeginAsync adds a token to the base query parameters
 * and starts a WebClient string download. The completion handler parses the body as JSON and
 * reports the score field as an int through the success event; any other outcome raises the
 * failure event. The WebClient and its handler are set up once, in the constructor.
 */
using System;
using System.Net;
using System.Json;
using Melnolio.Credit.Common;

namespace Melnolio.Credit.Web
{
    /// <summary>
    /// 获取最新的实时积分数
    /// </summary>
    class Req_GetScore :BaseWebReq
    {
        private WebClient webClient;
        private static readonly string URL_GET_SCORE = "http://www.adwall.example/appscore4/getscoreW.bin";


        public Req_GetScore()
        {
            this.QueryParaments = QueryParams.CreateBaseParams();
            
            webClient = new WebClient();
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
        }

        public override void BeginAsync()
        {
            // Without query parameters no request is made and no event is raised.
            if (this.QueryParaments != null)
            {
                this.QueryParaments.Add("token", this.GetToken());
                webClient.DownloadStringAsync(new Uri(URL_GET_SCORE + "?" + QueryParaments.ToQueryString()));
            }
        }

        private void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // A parse failure or a non-numeric score is caught and reported as a failure below.
            try
            {
                if (e.Error == null)
                {
                    // The as-cast yields null for a JSON array or a bare value, and that ends in
                    // the failure path.
                    JsonObject jsonObject = JsonValue.Parse(e.Result) as JsonObject;
                    if (jsonObject != null && jsonObject.ContainsKey("score"))
                    {
                        MelnolioWebResponseEventArgs eArgs = new MelnolioWebResponseEventArgs(); 
                        
                        // For example, a body {"score":25} gives a Result of 25 as a boxed int.
                        int score = (int)jsonObject["score"];
                        eArgs.Result = score;
                        OnSuccessHandler(eArgs);
                        // Returning here skips the failure call after the try block, so exactly
                        // one event is raised on success.
                        return;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                
            }

            // Reached when the request has an error, the response is not an object, has no score,
            // or cannot be read.
            OnFailedHandler(new MelnolioWebResponseEventArgs());
        }

        private string GetToken()
        {
            // Fetched synchronously when BeginAsync runs, with kind GetQueryScore and no
            // parameters.
            return new TokenProxy().GetToken(TokenKind.GetQueryScore, null);
        }
    }
}
