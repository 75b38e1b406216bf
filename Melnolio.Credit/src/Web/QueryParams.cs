/*
 * Holds request parameters as string-keyed JsonValues and renders them as a URL query string or as
 * a JsonObject. CreateBaseParams fills ten fields common to requests from MelnolioConfig.
 * CreateActiveParams repeats those ten and adds seven device, network and screen fields. Callers
 * then append extras such as token or score through Add.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Json;
using System.Net;

using Melnolio.Credit.Common;

namespace Melnolio.Credit.Web
{
    /// <summary>
    /// 公用请求参数类
    /// </summary>
    class QueryParams
    {
        /// <summary>
        /// 向Query中添加一个新的参数对
        /// </summary>
        /// <param name="key">参数名</param>
        /// <param name="value">参数值</param>
        public void Add(string key, JsonValue value)
        {
            // Add ignores an empty key or a null value, so a null token is dropped instead of
            // sent. Dictionary.Add still throws ArgumentException for a key that is already
            // present, such as a second token.
            if (string.IsNullOrEmpty(key) || value == null)
            {
                return;
            }
            dict.Add(key, value);
        }

        public static QueryParams CreateBaseParams()
        {
            QueryParams query = new QueryParams();
            query.dict.Add("productId", MelnolioConfig.AppId);
            query.dict.Add("model", MelnolioConfig.Model);
            query.dict.Add("imei", MelnolioConfig.Imei);
            query.dict.Add("imsi", MelnolioConfig.Imsi);
            query.dict.Add("versoft", MelnolioConfig.Versoft);
            query.dict.Add("sysVer", MelnolioConfig.SysVer);
            query.dict.Add("appPackageName", MelnolioConfig.AppPackageName);
            query.dict.Add("channelId", MelnolioConfig.ChannelId);
            query.dict.Add("netChannel", MelnolioConfig.NetChannel);
            // The boolean is sent as lowercase text, e.g. True becomes "true".
            query.dict.Add("testMode", MelnolioConfig.TestMode.ToString().ToLower());
            return query;
        }

        public static QueryParams CreateActiveParams()
        {
            QueryParams query = new QueryParams();
            query.dict.Add("productId", MelnolioConfig.AppId);
            query.dict.Add("model", MelnolioConfig.Model);
            query.dict.Add("imei", MelnolioConfig.Imei);
            query.dict.Add("imsi", MelnolioConfig.Imsi);
            query.dict.Add("versoft", MelnolioConfig.Versoft);
            query.dict.Add("sysVer", MelnolioConfig.SysVer);

            query.dict.Add("appPackageName", MelnolioConfig.AppPackageName);
            query.dict.Add("channelId", MelnolioConfig.ChannelId);
            query.dict.Add("netChannel", MelnolioConfig.NetChannel);
            query.dict.Add("deviceManufacturer", MelnolioConfig.DeviceManufacturer);
            query.dict.Add("deviceOS", MelnolioConfig.DeviceOS);
            query.dict.Add("deviceModel", MelnolioConfig.DeviceModel);
            query.dict.Add("net", MelnolioConfig.Net);
            // Numbers are stored as text because ToQueryString reads every value as a string.
            query.dict.Add("screenWidth", MelnolioConfig.ScreenWidth.ToString());
            query.dict.Add("screenHeight", MelnolioConfig.ScreenHeight.ToString());
            query.dict.Add("colorDepth", MelnolioConfig.ColorDepth.ToString());
            query.dict.Add("testMode", MelnolioConfig.TestMode.ToString().ToLower());
            return query;

        }


        /// <summary>
        /// 转换为URL查询字符串
        /// </summary>
        /// <returns></returns>
        public string ToQueryString()
        {
            string queryStr = null;
            foreach (var pair in dict)
            {
                // Entries with a null value are skipped, and an empty dictionary returns null
                // rather than an empty string. Example: productId "abc" then testMode "false" give
                // "productId=abc&testMode=false", and a value "a&b" is encoded as "a%26b".
                if(pair.Value!=null)
                {
                    if (queryStr == null)
                    {
                        queryStr = pair.Key + "=" + HttpUtility.UrlEncode((string)pair.Value);
                    }
                    else
                    {
                        queryStr = queryStr + "&" + pair.Key + "=" + HttpUtility.UrlEncode((string)pair.Value);
                    }
                }
            }
            return queryStr;
        }
        /// <summary>
        /// 转换为JSON对象
        /// </summary>
        /// <returns></returns>
        public JsonObject ToJSON()
        {
            // The JsonObject is built from the current pairs, and its text is written to the debug
            // output.
            JsonObject json = new JsonObject(dict);
            Debug.WriteLine(json.ToString());
            return json;
        }

        private Dictionary<string, JsonValue> dict = new Dictionary<string, JsonValue>();

        public void test() {
            
        }
    }
}
