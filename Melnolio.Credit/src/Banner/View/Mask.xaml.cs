/*
 * User control laid over a banner. It hides MelnolioIcon when the banner is 50 or less high, and
 * one button shows or hides a Goto button. Clicking Goto starts a redirect to the ClickEffect of
 * the FormVO bound as DataContext, so DataContext must hold a FormVO before Goto is clicked.
 */
using System.Windows;
using System.Windows.Controls;

using Melnolio.Credit.Common;
using Melnolio.Credit.Banner.Model;

namespace Melnolio.Credit.Banner.View
{
    /// <summary>
    /// Banner遮罩层显示logo,iconUrl,clickEffect，package四个要素
    /// </summary>
    public partial class Mask : UserControl
    {

        private RedirectHandler redirectHandler;

        public Mask()
        {
            InitializeComponent();
            redirectHandler = new RedirectHandler();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            //banner高度不超过50时，melnolioLogo不显示
            if (this.ActualHeight <= 50)
            {
                this.MelnolioIcon.Visibility = Visibility.Collapsed;
            }
        }
       
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips GotoBtn between visible-and-enabled and collapsed-and-disabled, so
            // its IsEnabled follows its Visibility.
            if (GotoBtn.Visibility == Visibility.Collapsed)
            {
                GotoBtn.Visibility = Visibility.Visible;
                GotoBtn.IsEnabled = true;
            }
            else
            {
                GotoBtn.Visibility = Visibility.Collapsed;
                GotoBtn.IsEnabled = false;
            }
        }

        private void GotoBtn_Click(object sender, RoutedEventArgs e)
        {
            // If DataContext is not a FormVO, as yields null and reading ClickEffect two lines
            // down throws NullReferenceException.
            FormVO vo = this.DataContext as FormVO;
            RedirectHandler handler = new RedirectHandler();
            handler.MelnolioUrl = vo.ClickEffect;
            handler.BeginRedirectAsync();
            // The redirect runs asynchronously, and the button collapses without waiting for it to
            // finish.
            GotoBtn.Visibility = Visibility.Collapsed;
        }
    }
}
