/*
 * Code-behind for the image banner. It sets the bitmap as the background and binds the mask
 * overlay to the banner's data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Melnolio.Credit.Banner.View
{
    public partial class Display_Image : UserControl
    {
        private Model.DisplayImageVO _vo;

        internal Model.DisplayImageVO Data {
            set {
                _vo = value;
                this.mask.DataContext = _vo;
                // A Height of 50 or less collapses the icon (50 hides it, 51 does not). Nothing
                // here makes it visible again on a later assignment.
                if (!(_vo.Height > 50)) {
                    this.mask.MelnolioIcon.Visibility = Visibility.Collapsed;
                }
            }
        }

        public BitmapImage PicBitmap {
            set {
                this.backImage.Source = value;
            }
        }

        public Display_Image()
        {
            InitializeComponent();
        }
    }
}
