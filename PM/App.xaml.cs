/*
 * Sets up the application: it loads the XAML, makes a phone frame the root visual, and starts the
 * credit manager's Init when Startup fires. It also holds two app-wide token strings and a quit
 * helper.
 */
using System.Windows;
using Microsoft.Phone.Controls;
using Melnolio.Credit.Common;

namespace PM
{
    public partial class App : Application
    {
        public static string AccessToken { get; set; }
        public static string RefleshToken { get; set; }

        public App()
        {
            InitializeComponent();
            RootVisual = new PhoneApplicationFrame();
            // Init waits for Startup, which comes after the constructor has already set the root
            // frame.
            Startup += (sender, e) => new MelnolioManager().Init();
        }

        public static void Quit()
        {
            new Microsoft.Xna.Framework.Game().Exit();
        }
    }
}
