// Stand-in for the dashboard program, the part it plays for the modules and no more: it creates
// each module's MainControl, calls initialize and isPlatformSupported, shows the supported ones,
// and calls uninitialize when the window closes.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DashboardInterface;

namespace DashboardHost
{
    public partial class MainWindow : Window
    {
        private readonly List<IDashboardInterface> modules = new List<IDashboardInterface>();

        public MainWindow()
        {
            InitializeComponent();
            this.Load(new OverClock.MainControl());
            this.Load(new LorreNo.MainControl());
            this.Load(new OverClockAMD.MainControl());
            Closed += this.MainWindow_Closed;
        }

        private void Load(IDashboardInterface module)
        {
            this.modules.Add(module);
            module.initialize();
            if (module.isPlatformSupported())
            {
                this.Tabs.Items.Add(new TabItem { Header = module.moduleName, Content = module });
            }
        }

        private void MainWindow_Closed(object sender, System.EventArgs e)
        {
            foreach (IDashboardInterface module in this.modules)
            {
                module.uninitialize();
            }
        }
    }
}
