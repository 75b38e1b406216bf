using System;
using System.Json;
using System.IO.IsolatedStorage;
using System.Windows;

namespace Melnolio.Credit.Common
{
    /// <summary>
    /// 开发者用户配置说明如下：
    /// 1、IsVisibleApkPoints_InAppList (true/false)  打开独立页面的广告积分列表是否显示‘积分数值’。
    /// 2、IsAutoPush  (true/false) 是否开启App推荐式广告。
    /// 3、ShowPusAdDelayTime (10,20,30,40,50,60)3代表 3÷10秒之后.
    /// 4、IsEnableApiPushAd   (true/false) 是否支持通过API 主动推栽广告。
    /// 5、IsAutoDown_InPushAd 推荐式广告是否自动下载安装.
    /// 6、IsPushAdSound  推荐式广告是否支持伴随出现的音乐.
    /// 7、AutoPushType = 1 2 3 4 表示 Default/Random/Rank/App 1、系统默认(pushiper) 2、随机（random） 3、推荐（recommend）4、指定App （app）
    /// 8、IsShowDetailOnClickListItem  点击广告item之后是否直接跳转详细页面.
    /// 9、MinScore  最低分数阙值 超过才能看广告.
    /// 10、PushInterval 推荐式广告失败 重试次数.
    /// 11、LogWindow 下载广告的prog值ui 更新间隔.
    /// 12、AdkViewInterval 广告墙中的自动滚动广告间隔时间 . 
    /// 13、IsAutoActiveScore true = 自动激活广告完成后加积分,false = 自动激活广告完成后不加积分;
    /// 14、EraseAdSwicth 去广告开关。
    /// 15、是否启动自动更新
    /// 16、EraseAdCount 需要看去广告的数量
    /// </summary>
    
    class DevUserConfig
    {

        /// <summary>
        /// Property names here differ from the JSON keys; DevUserConfigFactory holds the mapping.
        /// </summary>
        public bool IsVisibleApkPoints_InAppList { get; set; }
        public bool IsVisibleApkPoints_InPushAd { get; set; }
        public bool IsAutoPush { get; set; }
        public bool IsEnableApiPushAd { get; set; }
        public bool IsAutoDown_InPushAd { get; set; }
        public bool IsPushAdSound { get; set; }
        public bool IsShowDetailOnClickListItem { get; set; }
        public bool IsAutoActiveScore { get; set; }
        public bool IsEraseAdSwicth { get; set; }
        public bool IsAutoUpdate { get; set; }
        /// <summary>
        /// Per the summary above, this is in tenths of a second, so 30 means 3 seconds.
        /// </summary>
        public int ShowPusAdDelayTime { get; set; }
        /// <summary>
        /// 1 Default, 2 Random, 3 Rank/recommend, 4 specific App; other values are not checked
        /// here.
        /// </summary>
        public int AutoPushType { get; set; }
        public int MinScore { get; set; }
        /// <summary>
        /// Despite the name, the summary describes this as a retry count for failed push ads.
        /// </summary>
        public int PushInterval { get; set; }
        public int LogWindow { get; set; }
        public int AdkViewInterval { get; set; }
        public int EraseAdCount { get; set; }
        public string CreditTitle { get; set; }
        public string AppVer { get; set; } //  自己的app 版本号.（不是sdk版本号）
        public string AppDownUrl { get; set; } // 当前app的下载地址.

     

    }
}
