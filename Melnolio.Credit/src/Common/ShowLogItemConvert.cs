/*
 * Turns stored show-log rows into the JSON shape used for reporting, writing both times as strings
 * formatted by DateTimeUtil.
 */
using System.Collections.Generic;
using System.Json;
using Melnolio.Credit.Common;

namespace Melnolio.Credit.Common
{
    class ShowLogItemConvert
    {
        public JsonObject ConvertToJsonObj(ShowLogItem showLogItem )
        {
            DateTimeUtil dateTimeUtil = new DateTimeUtil();
            JsonObject jsonObj = new JsonObject();
            jsonObj["bannerId"] = showLogItem.Id;
            jsonObj["stime"] = dateTimeUtil.GetFormatDateTimeString(showLogItem.StartTime);
            jsonObj["etime"] = dateTimeUtil.GetFormatDateTimeString(showLogItem.EndTime);
            return jsonObj;
        }

        /// <summary>
        /// Keeps the list order. An empty list yields an empty array, and a null list throws when
        /// the loop starts.
        /// </summary>
        public JsonArray ConvertToJsonArr(List<ShowLogItem> list)
        {
            JsonArray jsonArr = new JsonArray();
            foreach (ShowLogItem showLogItem in list)
                jsonArr.Add(ConvertToJsonObj(showLogItem));
            return jsonArr;
        }
    }
}
