/*
 * A plain enum of three size options, where the sizes appear only in the member names and the
 * values are just 0 to 2.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Melnolio.Credit.Banner
{
    public enum SizeModel
    {
        Size_460_X_72,
        Size_50_X_50,
        Size_200_X_200
    }
}
