// Stand-in for the dashboard program. See MainWindow.xaml.cs.
using System.Windows;

namespace DashboardHost
{
    public partial class App : Application
    {
    }
}
