using System;

namespace Melnolio.Credit.Task
{
    /// <summary>
    /// Completion arguments for tasks; both fields are optional.
    /// </summary>
    class TaskCompletedEventArgs : EventArgs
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
