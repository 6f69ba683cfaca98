using DashboardInterface;
using System;
using System.Linq;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.ComponentModel;
using PipeClient;
using Microsoft.Win32;
using System.Security.Principal;


namespace OverClock
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : UserControl, IDashboardInterface
    {
        private bool isGetStarted;
        private OCPipeClient pipeClient;

        /// <summary>
        /// Stores the started flag under the current user so later loads skip the welcome page,
        /// then switches to the content page.
        /// </summary>
        private void GetStarted()
        {
            // Workaround for running on different Windows account from overclocking service account
            // WOA will create the same registry under the current user
            RegistryKey hpRegistryKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXVEVO\OMEN Ally\Over Clock");
            if (hpRegistryKey != null)
            {
                // Stored as a DWORD, so true is written as 1, which Convert.ToBoolean reads back
                // as true.
                hpRegistryKey.SetValue("Welcome", true, RegistryValueKind.DWord);
                hpRegistryKey.Close();
            }

            IsGetStarted = true;
        }


        /// <summary>
        /// Set by the pipe callback when the service reports that it is running. Auto-reset means
        /// each wait consumes one signal.
        /// </summary>
        private AutoResetEvent xtuStatusEvent = new AutoResetEvent(false);

        public MainControl()
        {
            InitializeComponent();
            Loaded += MainControl_Loaded;
        }

        private void MainControl_Loaded(object sender, RoutedEventArgs e)
        {

            using (RegistryKey k = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\IXVEVO\OMEN Ally\Over Clock"))
            {
                // A missing Welcome value defaults to false, which shows the welcome page.
                IsGetStarted = System.Convert.ToBoolean(k.GetValue("Welcome", false));
            }
        }

        /// <summary>
        /// Every set creates a new page. True shows the content page; false shows the welcome page
        /// with GetStarted as its callback.
        /// </summary>
        public bool IsGetStarted
        {
            get { return isGetStarted; }
            set
            {
                isGetStarted = value;
                if (isGetStarted)
                {
                    PageFrame.Content = new PageContent();
                }
                else
                {
                    PageFrame.Content = new PageWelcome(GetStarted);
                }
            }
        }

        //Callback from dashboard at module selection
        public string interfaceVersion
        {
            get
            {
                return DashboardInterface.InterfaceInfo.INTERFACE_VERSION;
            }
        }

        //Callback from dashboard right after user control creation
        public void initialize()
        {
        }

        //Callback from dashboard at exit
        public void uninitialize()
        {
        }

        //Callback from dashboard column 3 (show)
        public int show()
        {
            return 0;
        }

        //Callback from dashboard column 3 (hide)
        public int hide()
        {
            return 0;
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {

        }


        //Callback which allows the module to evaluate support
        public bool isPlatformSupported()
        {
            bool isSupported = false;
            using (RegistryKey ally = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\IXVEVO\OMEN Ally"))
            using (RegistryKey k = ally.CreateSubKey(@"Over Clock"))
            { 
                // Only a value of 1 marks the platform as supported; any other number, or none,
                // leaves it unsupported.
                if((int)k.GetValue("Supported", 0) == 1)
                {
                    isSupported = true;
                }
                else
                {
                    isSupported = false;
                }
            }

            //If overclocking is supported, check to see if Intel Performance Tuning
            //Protection Service is also running before registering as wedget on display
            if (isSupported)
            {
                // The pipe is opened on a worker thread, so this call can give up after the
                // timeout instead of waiting on the connection. The worker keeps its own reference,
                // since a check that gives up clears the field while the worker may still use it.
                Thread thread = new Thread(() =>
                {
                    OCPipeClient client = pipeClient = new OCPipeClient(@"\\.\pipe\HPCruiserPipeOC");
                    client.DataReceived += PipeClient_DataReceived;
                    client.Connect();
                    client.GetXtuServiceStatus();
                });

                // A report that came after an earlier check gave up must not count for this one.
                xtuStatusEvent.Reset();
                thread.Start();

                //Arbitrarily set a maximum timeout of 10 seconds to wait
                if (!xtuStatusEvent.WaitOne(10000))
                {
                    isSupported = false;
                }
                else
                {
                    //also check to see if watchdog has failed
                    pipeClient.GetWatchdogFailed();
                }
            }
            //clean up pipe client
            if (pipeClient != null)
            {
                // The handler is detached before disconnecting and the field is cleared, so the
                // next check starts with a new client.
                pipeClient.DataReceived -= PipeClient_DataReceived;
                pipeClient.Disconnect();
                pipeClient = null;
            }

            return isSupported;
        }

        private void PipeClient_DataReceived(object sender, PipeClient.PipeData rc)
        {
            // Only the service status report is handled; its first data byte is read as the
            // running flag.
            if(rc.commandId == (UInt16)OverClockCommandID.COMMAND_XTU_SERVICE_STATUS_REPORT)
            {
                if(BitConverter.ToBoolean(rc.Data,0))
                { 
                    xtuStatusEvent.Set();
                }
            }
        }

        public System.Windows.Media.Imaging.BitmapImage getModuleLogoImage()
        {
            // Loads the logo from the OverClock assembly's resources through a pack URI.
            return new BitmapImage(new Uri(@"pack://application:,,,/OverClock;component/OVERCLOCKING.png"));
        }

        public System.Windows.Media.Imaging.BitmapImage getModuleLogoImage2()
        {
            return null;
        }

        public void ApplyProfile(string strProfileName)
        {
            return;
        }



        // provide access to module full name
        public string moduleName
        {
            get { return "Over Clock"; }
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {

            string executable = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            this.ApplyProfile("a");
        }
    }
}
