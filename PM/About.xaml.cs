/*
 * Code-behind of the About page; its constructor only loads the XAML.
 */
using Microsoft.Phone.Controls;

namespace PM
{
    public partial class About : PhoneApplicationPage
    {
        public About()
        {
            InitializeComponent();
        }
    }
}
