// Stand-in for the dashboard program, the part it plays for the modules and no more: it creates
// each module's MainControl, calls initialize and isPlatformSupported, shows each supported one in
// a window of its own, so that it is loaded once for as long as the host runs, and calls
// uninitialize when the host's window closes.
using System.Collections.Generic;
using System.Windows;
using DashboardInterface;

namespace DashboardHost
{
    public partial class MainWindow : Window
    {
        private readonly List<IDashboardInterface> modules = new List<IDashboardInterface>();
        private readonly List<IDashboardInterface> supported = new List<IDashboardInterface>();

        public MainWindow()
        {
            InitializeComponent();
            this.Load(new OverClock.MainControl());
            this.Load(new LorreNo.MainControl());
            this.Load(new OverClockAMD.MainControl());
            Loaded += this.MainWindow_Loaded;
            Closed += this.MainWindow_Closed;
        }

        private void Load(IDashboardInterface module)
        {
            this.modules.Add(module);
            module.initialize();
            if (module.isPlatformSupported())
            {
                this.supported.Add(module);
                this.ModuleList.Items.Add(module.moduleName);
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // An owner must have a window handle, so the module windows open once this one has.
            foreach (IDashboardInterface module in this.supported)
            {
                new Window { Title = module.moduleName, Content = module, Owner = this, Width = 1100, Height = 900 }.Show();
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
