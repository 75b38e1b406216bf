/*
 * Builds the icon-and-text banner view. BuildAsync keeps the form object and starts loading its
 * icon through ImageProxy. The load callback fills a Display_IconText with the bitmap, title and
 * subtitle, then reports it through the base Completed event.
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
    /// 图文展示
    /// </summary>
    class DisplayIconTextBuilder : DisplayBuilder<DisplayIconTextVO>
    {
        public override void BuildAsync(DisplayIconTextVO vo)
        {
            // Kept in a field because the load callback receives only the image, yet it must bind
            // the view to this object.
            data = vo;

            ImageProxy proxy = new ImageProxy(new Uri(vo.IconUrl));
            proxy.LoadImageCompleted += new EventHandler<LoadImageCompletedEventArgs>(proxy_LoadImageCompleted);
            proxy.BeginLoadAsync();
        }

        void proxy_LoadImageCompleted(object sender, LoadImageCompletedEventArgs e)
        {
            // A failed load is reported as IsDone false, which BannerController passes on as
            // IsSucceed false.
            if (e.IsSucceed)
            {
                BitmapImage bitImage = e.BitmapImage;
                if (bitImage != null)
                {
                    Display_IconText display = new Display_IconText();
                    // The whole view and its mask are both bound to the form object; the text
                    // fields are then set directly from it.
                    display.DataContext = data;
                    display.IconImage.Source = bitImage;
                    display.mask.DataContext = data;

                    display.TitleTextBox.Text = data.Title;
                    display.SubTitleTextBox.Text = data.SubTitle;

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
