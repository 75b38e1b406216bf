/*
 * Manual checks that each start a web request and return without waiting for a response or
 * checking the result.
 */
using System;
using System.Collections.Generic;
using Melnolio.Credit.Web;
using Melnolio.Credit.Common;
using Melnolio.Credit.Banner.Model;
using System.Json;

namespace Melnolio.Credit._Test
{
    public class WebReqTest
    {
        
        public void Test_Req_ReportShowLog()
        {
           Req_ReportShowLog req = new Req_ReportShowLog()
         
            ;

            // StartTime is set 30 seconds before EndTime, giving one interval with distinct ends.
            // The one-item list becomes a JSON array holding one object.
            ShowLogItem item = new ShowLogItem()
            {
                Id= "2_520",
                StartTime = DateTime.Now.AddSeconds(-30),
                EndTime = DateTime.Now
            };
            
            req.QueryParaments = QueryParams.CreateBaseParams();
            req.BannerShowLogs = new ShowLogItemConvert().ConvertToJsonArr(new List<ShowLogItem>() { item });
            
            // Returns as soon as the request has started. The method checks nothing about the
            // outcome.
            req.BeginAsync();
        }

        public void Test_Req_GetAppConfig() {
            Req_GetAppConf req = new Req_GetAppConf();
            req.BeginAsync();
        }

        public void Test_Req_GetScore()
        {

            Req_GetScore req = new Req_GetScore();
            req.BeginAsync();
        }
    }
}
