namespace Melnolio.Credit.Web
{
        /// <summary>
        /// 协议支持的哪些协议？
        /// 
        ///     短信 &#38;body=  发送内容.
        /// scheme:“msms:”
        /// 
        /// 
        ///     保存短信?
        ///  scheme:"mssms:"
        ///    
        /// 
        /// 电话号码 contacts 里边有 ActionTask.call
        /// scheme:"mtel:"
        /// 
        /// 邮件.主题和内容, mms
        /// scheme:"mms:"
        /// 
        /// 地图查询即可。    
        /// scheme："mopen:"
        /// </summary>
        public struct MelnolioProtocol
        {
            /// <summary>
            /// Scheme names without a trailing colon, unlike the examples in the summary above;
            /// compare against a URI's scheme as a plain string.
            /// </summary>
            public const string SCHEME_HTTP = "http";
            public const string SCHEME_SMS = "msms";
            public const string SCHEME_SAVE_SMS = "mssms";
            public const string SCHEME_TEL = "mtel";
            public const string SCHEME_MMS = "mms";
            public const string SCHEME_CPA = "mcpa";
            public const string SCHEME_OPEN = "mopen";
        }

}
