// Stand-in for Syncfusion's SfGridSplitter (not served by any registry): WPF's own GridSplitter does the work.
namespace Syncfusion.Windows.Controls.Input
{
    public class SfGridSplitter : System.Windows.Controls.GridSplitter
    {
    }
}
