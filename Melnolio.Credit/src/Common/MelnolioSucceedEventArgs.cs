using System;

namespace Melnolio.Credit.Common
{
    /// <summary>
    /// Miidi成功操作时执行的事件参数
    /// </summary>
    public class MelnolioSucceedEventArgs : EventArgs
    {
        /// <summary>
        /// 任务执行后描述信息
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// 任务执行后结果数据
        /// </summary>
        public object Data { get; set; }
    }
}
