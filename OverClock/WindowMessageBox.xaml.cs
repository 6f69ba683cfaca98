using System.Windows;

namespace OverClock
{
    /// <summary>
    /// The dialog PageBenchmark shows when the tutorial is done. OK closes it.
    /// </summary>
    public partial class WindowMessageBox : Window
    {
        public WindowMessageBox()
        {
            InitializeComponent();
        }
    }
}
