using System;

namespace Melnolio.Credit.Offers
{
    /// <summary>
    /// 获取用户积分结果事件参数
    /// </summary>
    public class QueryScoresEventArgs : EventArgs
    {
        /// <summary>
        /// 获取用户积分是否成功？
        /// </summary>
        public bool IsSuccess { get; set; }
        /// <summary>
        /// 用户积分数
        /// </summary>
        public int Scores { get; set; }
    }
}
