using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using DashboardInterface;
using GoogleAnalyticsUtility;
using Microsoft.Win32;
using OverClockAMD.Pages;
using OverClockAMD.PipeClientAMD;

namespace OverClockAMD
{
    /// <summary>
    /// The module's start, which the dashboard creates: it shows the welcome page, then the tuning
    /// page once the user goes on, both on the AMD service's pipe.
    /// </summary>
    public class MainControl : UserControl, IDashboardInterface
    {
        public static GABase GAUtil = new GABase();
        private static readonly object locker = new object();
        private OCAMDPipeClient pipe;

        public MainControl()
        {
            Content = new PageWelCome(true, PageChanged);
        }

        /// <summary>
        /// Appends a timestamped line to OverClockAMD.log beside the module. A line that cannot be
        /// written goes to debug output only.
        /// </summary>
        public static void Logger(string lines)
        {
            try
            {
                string strLog = string.Format("{0}:{1}", DateTime.Now, lines);
                string path = Path.Combine(Path.GetDirectoryName(typeof(MainControl).Assembly.Location), "OverClockAMD.log");
                lock (locker)
                {
                    File.AppendAllText(path, strLog + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine(string.Format("{0}:Exception:{1}", MethodBase.GetCurrentMethod().Name, ex.Message));
            }
        }

        private void PageChanged(PageType type)
        {
            if (type == PageType.WelCome)
            {
                Content = new PageWireFram(pipe, new HARDCODEVOL());
            }
        }

        public string interfaceVersion
        {
            get { return InterfaceInfo.INTERFACE_VERSION; }
        }

        public string moduleName
        {
            get { return "Over Clock AMD"; }
        }

        /// <summary>
        /// Creates the registry key the tuning page keeps its defaults, profiles and watchdog flag
        /// in, and connects to the service.
        /// </summary>
        public void initialize()
        {
            Registry.CurrentUser.CreateSubKey(PageWireFram.AMDOCREGPATH).Close();
            pipe = new OCAMDPipeClient(@"\\.\pipe\" + OCAMDPipeClient.PipeName);
            pipe.Connect();
        }

        public void uninitialize()
        {
            if (pipe != null)
            {
                pipe.Disconnect();
            }
        }

        public int show()
        {
            return 0;
        }

        public int hide()
        {
            return 0;
        }

        public bool isPlatformSupported()
        {
            return true;
        }

        public BitmapImage getModuleLogoImage()
        {
            return null;
        }

        public BitmapImage getModuleLogoImage2()
        {
            return null;
        }

        public void ApplyProfile(string strProfileName)
        {
        }
    }
}
