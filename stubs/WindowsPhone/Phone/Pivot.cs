// Stand-in for the phone toolkit's Pivot and PivotItem: items with headers and a selected index.
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public class Pivot : ItemsControl
    {
        public object Title { get; set; }
        public int SelectedIndex { get; set; }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }
}
