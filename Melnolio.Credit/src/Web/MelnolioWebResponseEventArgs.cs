using System;

namespace Melnolio.Credit.Web
{
    /// <summary>
    /// 用于监听Miidi Server响应事件的参数
    /// </summary>
    class MelnolioWebResponseEventArgs : EventArgs
    {
        /// <summary>
        /// 结果描述代码
        /// </summary>
        public OptCode CodeDesc { get; set; }

        /// <summary>
        /// 结果描述
        /// </summary>
        public Object Result { get; set; }
    }
}
