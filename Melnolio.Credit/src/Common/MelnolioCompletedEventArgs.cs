using System;

namespace Melnolio.Credit.Common
{
    /// <summary>
    /// 提供给异步编程的处理模式，计算在执行过程完成后执行的事件参数
    /// Flg： true：正常执行完成   flase：执行出现异常
    /// </summary>
    public class MelnolioCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 任务执行后描述信息
        /// </summary>
        public string Desc { get; set; }

        /// <summary>
        /// 任务执行是否完成（不处理失败，成功状态，主要用于开发中预留特征码）
        /// true：正常执行完成   flase：执行出现异常
        /// </summary>
        public bool Flg { get; set; }

        /// <summary>
        /// 任务执行后结果数据
        /// </summary>
        public object Data { get; set; }
    }
}
