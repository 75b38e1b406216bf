/*
 * Builds the picture banner view. BuildAsync keeps the form object and loads its PicUrl through
 * ImageProxy. The load callback puts the bitmap in a Display_Image, binds the view and its mask to
 * the form object, and reports the view through the base Completed event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Melnolio.Credit.Common;
using Melnolio.Credit.Banner.Model;
using System.Windows.Media.Imaging;

namespace Melnolio.Credit.Banner.View
{
    /// <summary>
    /// 活动展示
    /// </summary>
    class DisplayImageBuilder : DisplayBuilder<DisplayImageVO>
    {

        /// <summary>
        /// When PicUrl is null, nothing is loaded and Completed reports that no view was built.
        /// </summary>
        public override void BuildAsync(DisplayImageVO vo)
        {
            // Kept so the load callback, which gets only the image, can bind the view to it.
            data = vo;

            if (vo.PicUrl != null)
            {
                ImageProxy proxy = new ImageProxy(new Uri(vo.PicUrl));
                proxy.LoadImageCompleted += new EventHandler<LoadImageCompletedEventArgs>(proxy_LoadImageCompleted);
                proxy.BeginLoadAsync();
            }
            else
            {
                // Raised synchronously, before BuildAsync returns. A subscriber must therefore
                // attach before calling, as BannerController does.
                OnCompletedhandler(new BuildDisplayCompletedEventArgs() { IsDone = false });
            }
        }

        void proxy_LoadImageCompleted(object sender, LoadImageCompletedEventArgs e)
        {
            // A failed load yields IsDone false, with no view.
            if (e.IsSucceed)
            {
                BitmapImage bitImage = e.BitmapImage;
                if (bitImage != null)
                {
                    Display_Image display = new Display_Image();
                    display.DataContext = data;
                    // The loaded bitmap becomes the view's back image.
                    display.backImage.Source = bitImage;
                    display.mask.DataContext = data;

                    OnCompletedhandler(new BuildDisplayCompletedEventArgs() { IsDone = true, Display = display });
                }
            }
            else
            {
                OnCompletedhandler(new BuildDisplayCompletedEventArgs() { IsDone = false });
            }
        }
    }

}
