/*
 * Opens the offer wall inside the app's browser page. Execute builds the wall address from the
 * base query parameters plus a freshly fetched token. It stores the address in InnerBrowser.Dict
 * under a key, then has the UI dispatcher point the root frame at InnerBrowser.xaml, passing that
 * key and the web-URL kind. The address is stored before navigation is queued, so the page finds
 * it when it loads.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Melnolio.Credit.Common;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Melnolio.Credit.Web;

namespace Melnolio.Credit.Task
{
    /// <summary>
    /// 以Web方式呈现积分墙页面
    /// </summary>
    internal class ShowWebOfferViewTask : TaskUnit
    {
        public static readonly string URL_WEB_OFFER_VIEW = "http://www.adwall.example/appscore4/webofferviewW.bin";
        private string TEST_URL = "http://test.adwall.example:80/appscore4/webofferview.bin?model=C8800&imei=a000002ecbfede&imsi=123456789&token=YOUR_TEST_TOKEN&productId=8&sysVer=10&versoft=android_v2.1.5&testMode=true&channelId=0&netChannel=0&appPackageName=net.melnolio.credit.sample";
        
        /// <summary>
        /// 开始执行
        /// </summary>
        public override void Execute()
        {
            //拼接地址query
            QueryParams queryParams = QueryParams.CreateBaseParams();
            // The token is fetched synchronously, before the address is built.
            queryParams.Add("token", GetToken());
            string url = URL_WEB_OFFER_VIEW + "?" + queryParams.ToQueryString();

            //显示webOffer
            string key = DateTime.Now.Ticks.ToString();
            // The key is the current time in ticks, which InnerBrowser uses to look up the URL, so
            // two calls within the same second get keys of their own.
            InnerBrowser.Dict.Add(key, url);
            Uri innerBrowserUri = new Uri("/Melnolio.Credit;component/Common/InnerBrowser.xaml?kind=" + InnerBrowser.KIND_WEB_URL
                                              + "&dateTime=" + key,
                                              UriKind.RelativeOrAbsolute);
            // Posted to the dispatcher so that setting the frame source happens on the UI thread,
            // whatever thread Execute runs on.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
                frame.Source = innerBrowserUri;
            });
        }

        /// <summary>
        /// Requests a token of kind QueryAppList, passing the system version as its one parameter.
        /// </summary>
        private string GetToken()
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("sysVer", MelnolioConfig.SysVer);

            TokenProxy tokenService = new TokenProxy();
            return tokenService.GetToken(TokenKind.QueryAppList, parameters);
        }



    }//end class
}//end namespace
