/*
 * Code-behind for the web banner view; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Melnolio.Credit.Banner.View
{
    public partial class Display_Web : UserControl
    {
        public Display_Web()
        {
            // Required to initialize variables
            InitializeComponent();
        }
    }
}
