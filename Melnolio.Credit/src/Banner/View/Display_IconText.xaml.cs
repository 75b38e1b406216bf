/*
 * Code-behind for a display view that only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;


namespace Melnolio.Credit.Banner.View
{
    public partial class Display_IconText : UserControl
    {
        public Display_IconText()
        {
            InitializeComponent();
        }
    }
}
