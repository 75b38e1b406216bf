/*
 * Downloads recommended ads for one ad size and hands them on as a list of FormItem. Setting
 * AdSizeModel derives the width and height that BeginAsync sends in the query string, together
 * with the ad count and a token computed over the same numbers. The reply's adList entries are
 * built into FormItems stamped with that width and height, then filtered by size. Success carries
 * the kept list with the reply's optCode. A transport error, a null OptCode or an empty kept list
 * raises failure instead.
 */
using System;
using System.Collections.Generic;
using System.Json;
using System.Net;
using Melnolio.Credit.Common;
using System.Text;
using Melnolio.Credit.Banner;
using System.IO;

namespace Melnolio.Credit.Web
{
    /// <summary>
    /// 获取广告推荐
    /// </summary>
    class Req_GetForm : BaseWebReq
    {
        private WebClient webClient;
        /// <summary>
        /// 请求下载广告数
        /// </summary>
        public int AdCount
        {
            get { return _adcount; }
            set
            {
                _adcount = value;
            }
        }
        /// <summary>
        /// Sent as adcount and included in the token; it is 10 unless set.
        /// </summary>
        private int _adcount = 10;

        /// <summary>
        /// 广告尺寸，返回的广告数据与这个尺寸对应，不存在返回所有的
        /// </summary>
        public SizeModel AdSizeModel
        {
            get
            {
                return _sizeModel;
            }
            // Width and height change only through this setter. Until it is used, the 460 by 72
            // defaults are sent, whatever AdSizeModel holds.
            set
            {
                _sizeModel = value;
                SizeModelUtil sizeModelUtil = new SizeModelUtil(_sizeModel);
                adWidth = sizeModelUtil.AdWidth;
                adHeight = sizeModelUtil.AdHeight;
            }
        }
        private SizeModel _sizeModel;
        // 三个尺寸下的默认值
        private int adWidth = 460;
        private int adHeight = 72;
        private static readonly string URL_GET_FORM = "http://www.adserver.example/appscore4/getformW.bin";

        public Req_GetForm()
        {
            webClient = new WebClient();
            webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
        }

        /// <summary>
        /// On error the request reports failure.
        /// </summary>
        void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                OnFailedHandler(new MelnolioWebResponseEventArgs());
                return;
            }
            string str = e.Result;
            // A reply that is not a JSON object, or that lacks optCode, throws here instead of
            // raising an event.
            JsonObject jsonObject = JsonValue.Parse(str) as JsonObject;
            //  解析JsonOptCode
            OptCode opt = OptCode.Parse(jsonObject["optCode"] as JsonObject);
            List<FormItem> adList = new List<FormItem>();
            
            // A reply without an ad list array keeps no ad.
            JsonArray adArray = (jsonObject.ContainsKey("adList") ? jsonObject["adList"] as JsonArray : null) ?? new JsonArray();
            foreach (JsonObject item in adArray)
            {
                FormItem formItem = new FormItemFactory().Create(item);
                // Every item gets the requested size, not a size taken from the reply.
                formItem.Height = adHeight;
                formItem.Width = adWidth;
                // Size filter: 50x50 and 200x200 keep only items whose ShowType is AD_SHOW_BANNER,
                // 460x72 keeps all items, and any other size keeps none. For example, with three
                // items of which two are banners, 200x200 keeps two and 460x72 keeps three.
                switch (AdSizeModel)
                {
                    case SizeModel.Size_50_X_50:
                    case SizeModel.Size_200_X_200:
                        if (formItem.ShowType.Equals("AD_SHOW_BANNER"))
                        {
                            adList.Add(formItem);
                        }
                        break;
                    case SizeModel.Size_460_X_72:
                        adList.Add(formItem);
                        break;
                }
            }

            // An empty kept list counts as failure even when the code is fine, for example a 50x50
            // request whose reply contains no banner items.
            if (opt != null && adList.Count > 0)
            {
                MelnolioWebResponseEventArgs loadAdsReqEventArgs = new MelnolioWebResponseEventArgs
                {
                    CodeDesc = opt,
                    Result = adList
                };
                OnSuccessHandler(loadAdsReqEventArgs);
            }
            else
            {
                OnFailedHandler(new MelnolioWebResponseEventArgs { CodeDesc = opt });
            }

            System.Console.WriteLine("ssss");
        }


        /// <summary>
        /// Rebuilds the parameters on each call. If the WebClient is still busy with an earlier
        /// download, the method returns without sending anything or raising an event.
        /// </summary>
        public override void BeginAsync()
        {
            QueryParaments = QueryParams.CreateActiveParams();
            QueryParaments.Add("adcount", AdCount.ToString());
            QueryParaments.Add("width", adWidth.ToString());
            QueryParaments.Add("height", adHeight.ToString());
            QueryParaments.Add("token", GetToken());
            string url = URL_GET_FORM + "?" + QueryParaments.ToQueryString();
            Uri uri = new Uri(url);
            if (!webClient.IsBusy)
            {
                webClient.DownloadStringAsync(uri, UriKind.Absolute);
            }
        }

        /// <summary>
        /// The token inputs mirror the query values: model, adcount, width and height, so the token
        /// matches the numbers actually sent.
        /// </summary>
        private string GetToken()
        {
            Dictionary<string, object> paraDic = new Dictionary<string, object>(3);
            paraDic.Add("model", MelnolioConfig.Model);
            paraDic.Add("adcount", AdCount);
            paraDic.Add("width", adWidth);
            paraDic.Add("height", adHeight);
            return new Common.TokenProxy().GetToken(TokenKind.GetForms, paraDic);
        }
    }
}
