/*
 * Carries the outcome of one image load; ImageUri and BitmapImage can be set only within the
 * assembly and stay null after a failed download.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Melnolio.Credit.Common
{
    public class LoadImageCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// False by default, so the failure event args rely on this default when nothing else is
        /// set.
        /// </summary>
        private bool isSucceed; //是否已经加载正确，

        private Uri imageUri;

        private BitmapImage bitMap;

        public bool IsSucceed
        {
            get { return isSucceed; }
            set { isSucceed = value; }
        }

        public Uri ImageUri
        {
            get { return imageUri; }
            internal set { imageUri = value; }
        }

        public BitmapImage BitmapImage
        {
            get { return bitMap; }
            internal set { bitMap = value; }
        }

    }
}
