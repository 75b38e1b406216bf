/*
 * Builds a DevUserConfig from a server JSON object. Each field is read by its JSON key and
 * converted with an explicit cast to bool, int or string.
 */
using System.Json;

namespace Melnolio.Credit.Common
{
    class DevUserConfigFactory
    {

        /// <summary>
        /// 车间方法 
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public DevUserConfig Create(JsonObject json)
        {

            // JSON keys do not always match the property names. For example, moneyName fills
            // CreditTitle, eraseAd fills EraseAdCount and autoPushDelayTime fills
            // ShowPusAdDelayTime. A missing key, or a value that cannot be cast, throws. Create
            // then returns no object at all.
            return new DevUserConfig()
            {
                IsVisibleApkPoints_InAppList = (bool)json["showScoreInAppList"],
                IsVisibleApkPoints_InPushAd = (bool)json["pushAdShowScore"],
                IsAutoPush = (bool)json["autoPushAd"],
                IsEnableApiPushAd = (bool)json["pushApiSwitch"],
                IsAutoDown_InPushAd = (bool)json["pushAdAutoDown"],
                IsPushAdSound = (bool)json["pushAdSound"],

                IsShowDetailOnClickListItem = (bool)json["showDetailOnClickListItem"],
                IsAutoActiveScore = (bool)json["autoActiveScore"],

                IsEraseAdSwicth = (bool)json["eraseAdSwicth"],
                IsAutoUpdate = (bool)json["autoUpdate"],


                
                ShowPusAdDelayTime = (int)json["autoPushDelayTime"],
                AutoPushType = (int)json["autoPushType"],
                MinScore = (int)json["minScore"],
                PushInterval = (int)json["pushInterval"],
                LogWindow = (int)json["logWindow"],
                AdkViewInterval = (int)json["adkViewInterval"],
                EraseAdCount = (int)json["eraseAd"],

                CreditTitle = (string)json["moneyName"],
                AppVer = (string)json["appVer"],
                AppDownUrl = (string)json["appDownUrl"],

            };
        }
    }
}
