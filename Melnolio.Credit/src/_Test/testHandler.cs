/*
 * Declares a callback type that takes a BitmapImage and returns nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Melnolio.Credit.Common;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;


namespace Melnolio.Credit._Test
{
    public delegate void testHandler(BitmapImage bitmap);


}
