using System;

namespace Melnolio.Credit.Offers
{
    /// <summary>
    /// 提交积分结果事件参数
    /// </summary>
    public class AddScoresEventArgs : EventArgs
    {
        /// <summary>
        /// 提交积分是否成功？
        /// </summary>
        public bool IsSuccess { get; set; }
        /// <summary>
        /// 增加的积分数
        /// </summary>
        public UInt16 AddNum { get; set; }
        /// <summary>
        /// 提交完成后的当前用户积分
        /// </summary>
        public int CurrentScores { get; set; }
    }
}
