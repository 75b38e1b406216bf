/*
 * Result of a banner request as passed to BannerController's subscribers: a success flag and, when
 * it succeeds, the built view.
 */
using System;
using System.Windows.Controls;


namespace Melnolio.Credit.Banner.Control
{
    class GetBannerDiplayCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 成功或失败
        /// </summary>
        public bool IsSucceed { get; set; }
        /// <summary>
        /// 生成的视图
        /// </summary>
        public UserControl DisplayContent { get; set; }
    }
}
