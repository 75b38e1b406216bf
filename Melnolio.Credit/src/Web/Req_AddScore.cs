/*
 * Request that adds ChangeValue points to the user's score. BeginAsync builds fresh base
 * parameters plus score and a token made from the same value, then downloads the add-score URL.
 * The completion handler raises Succeed with the new score as Result, or raises Failed. Set
 * ChangeValue before BeginAsync, because both the score parameter and the token read it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Json;

using Melnolio.Credit.Common;

namespace Melnolio.Credit.Web
{
    class Req_AddScore : BaseWebReq
    {
        public static readonly string URL_ADD_SCORE = "http://www.adoffers.example/appscore4/addscoreW.bin";

        private WebClient webClient;
        
        private int changeValue;
        public int ChangeValue
        {
            get { return this.changeValue; }
            set { this.changeValue = value; }
        }

        public Req_AddScore(): base()
        {
            webClient = new System.Net.WebClient();
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
        }
        public override void BeginAsync()
        {
            // The parameters are rebuilt on each call, so token and score keys from an earlier
            // call are never duplicated.
            QueryParaments = QueryParams.CreateBaseParams();
            QueryParaments.Add("score", this.ChangeValue.ToString());
            QueryParaments.Add("token", this.GetToken());
            webClient.DownloadStringAsync(new Uri(URL_ADD_SCORE + "?" + QueryParaments.ToQueryString()));
        }

        private void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {

            try
            {
                if (e.Error == null)
                {
                    // JsonObject.Parse returns a JsonValue, and as yields null for a reply that is
                    // not a JSON object, which leads to Failed.
                    JsonObject json = JsonObject.Parse(e.Result) as JsonObject;
                    if(json!=null)
                    {
                        // Success needs optCode.code 0 and an integer cpaAppScore.score. For
                        // example, {"optCode":{"code":0,"desc":"ok"},"cpaAppScore":{"score":120}}
                        // raises Succeed with Result 120.
                        OptCode optCode = OptCode.Parse(json["optCode"] as JsonObject);
                        MelnolioWebResponseEventArgs eventArgs = new MelnolioWebResponseEventArgs();
                        eventArgs.CodeDesc = optCode;

                        switch (optCode.Code)
                        {
                            case 0:
                                if (json.ContainsKey("cpaAppScore"))
                                {
                                    JsonObject cpaAppScoreJson = json["cpaAppScore"] as JsonObject;
                                    if (cpaAppScoreJson.ContainsKey("score"))
                                    {
                                        int score = (int)cpaAppScoreJson["score"];
                                        eventArgs.Result = score;
                                        OnSuccessHandler(eventArgs);      //触发Success事件
                                        return;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }

            }
            finally
            {
            }
            // Every path that does not return above ends here with Failed and no CodeDesc: a
            // network error, a reply that is not an object, a nonzero code or a missing score.
            OnFailedHandler(new MelnolioWebResponseEventArgs());   //触发Failed事件
        }

        private string GetToken()
        {
            Dictionary<string, object> paramDict = new Dictionary<string, object>();
            // ChangeValue is boxed as int, which is the type GetToken_AddScore's cast expects.
            paramDict.Add("points", this.ChangeValue);
            return new TokenProxy().GetToken(TokenKind.AddScore, paramDict);
        }
    }
}
