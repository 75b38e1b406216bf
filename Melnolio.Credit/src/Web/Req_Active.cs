/*
 * Activation request. The constructor prepares a WebClient and the activation parameters.
 * BeginAsync adds a token made from the system version and downloads the activation URL with the
 * parameters as its query. The completion handler turns the reply into Succeed or Failed. Only a
 * reply whose code is 0 counts as success; network errors, replies that cannot be parsed and every
 * other code raise Failed.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Net;

using Melnolio.Credit.Common;

namespace Melnolio.Credit.Web
{
    /// <summary>
    /// 激活请求，用于统计App安装情况
    /// </summary>
    class Req_Active : BaseWebReq
    {
        private static readonly string URL_ACTIVE = "http://www.adoffers.example/appscore4/activeW.bin";

        private WebClient client = null;

        public Req_Active()
            : base()
        {
            client = new WebClient();
            // The completion handler is attached once, before any download starts, so it sees
            // every reply of this client.
            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler(client_DownloadStringCompleted);
            //填充请求参数
            QueryParaments = QueryParams.CreateActiveParams();
        }



        #region 重写方法

        void client_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // A network error, or a reply that is not a JSON object with code and desc, is reported
            // as failure.
            if (e.Error == null)
            {
                OptCode optCode;
                try
                {
                    JsonObject json = JsonValue.Parse(e.Result) as JsonObject;
                    optCode = OptCode.Parse(json);
                }
                catch (Exception)
                {
                    OnFailedHandler(new MelnolioWebResponseEventArgs());
                    return;
                }
                MelnolioWebResponseEventArgs eventArgs = new MelnolioWebResponseEventArgs();
                eventArgs.CodeDesc = optCode;

                // Example: {"code":0,"desc":"ok"} raises Succeed with Result "active success!",
                // and {"code":1,...} raises Failed with CodeDesc still set.
                switch(optCode.Code)
	            {
                    case 0:
                        eventArgs.Result = "active success!";
                        OnSuccessHandler(eventArgs);//回调OnSuccessHander方法
                        break;
                    default:
                        eventArgs.Result = "active failed";
                        OnFailedHandler(eventArgs); //回调OnFailedHander方法
                        break;
	            }

                
            }
            else
            {
                // A network error raises Failed with neither CodeDesc nor Result set.
                OnFailedHandler(new MelnolioWebResponseEventArgs());
            }
        }

        /// <summary>
        /// 开启异步请求
        /// </summary>
        public  override void BeginAsync()
        {
            // When QueryParaments was set to null, nothing is sent and no event is raised. The
            // token is added to the parameters made in the constructor, so a second BeginAsync on
            // the same instance would hit Dictionary.Add's duplicate-key exception.
            if (QueryParaments != null)
            {
                //获取令牌
                QueryParaments.Add("token", GetToken());
                //请求URL
                Uri url = new Uri(URL_ACTIVE + "?" + QueryParaments.ToQueryString());
                client.DownloadStringAsync(url);
            }
        }

        /// <summary>
        /// 获取Token
        /// </summary>
        /// <returns>Token字符串</returns>
        public string GetToken()
        {
            Dictionary<string,object> paramDict = new Dictionary<string,object>();
            // sysVer is the key GetToken_Active requires. Without it the token is null, and
            // QueryParams.Add drops it.
            paramDict.Add("sysVer", MelnolioConfig.SysVer);
            return new TokenProxy().GetToken(TokenKind.Active, paramDict);
        }
        #endregion

    }
}
