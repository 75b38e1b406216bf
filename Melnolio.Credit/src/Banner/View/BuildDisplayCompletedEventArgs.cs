/*
 * Result a view builder hands to its subscriber: whether building succeeded and, if so, the built
 * view.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Melnolio.Credit.Banner.View
{
    class BuildDisplayCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// 成功或失败
        /// </summary>
        public bool IsDone { get; set; }
        /// <summary>
        /// 生成的视图
        /// </summary>
        public UserControl Display { get; set; }
    }
}
