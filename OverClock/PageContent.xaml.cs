/*
 * Hosts the overclocking screen. On load it opens the named-pipe connection, starts a three-second
 * polling timer for monitoring values, and builds the tuning and benchmark child pages, passing
 * itself as their layout and tutorial controller. The child pages call back to switch layouts or
 * disable tuning, and those changes are relayed through LayoutChanged. Tutorial progress is a
 * registry counter under the current user: each finished stage stores its number and raises
 * TutorialChanged with the next stage, and on load a stored 1 or 2 resumes the matching stage.
 * Replies from the pipe update the bound monitoring strings.
 */
using CruiserUtility;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace OverClock
{
    /// <summary>
    /// PageContent.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PageContent : Page, ILayoutMode, INotifyPropertyChanged, ITutorial
    {
        /// <summary>
        /// Created in Loaded and passed to both child pages, so all three send and receive on one
        /// connection.
        /// </summary>
        OCPipeClient pipeClient;
        /// <summary>
        /// Backing strings for the bound monitoring values. They stay null until the first matching
        /// reply or timer tick.
        /// </summary>
        string cpuUtilization;
        string maxCoreFrequency;
        string packageTemperature;
        string activeCoreCount;

        /// <summary>
        /// Polls monitoring values every three seconds once it is started in Loaded.
        /// </summary>
        DispatcherTimer dispatcherTimer;

        static GoogleAnalyticsUtility.GABase GAUtil = new GoogleAnalyticsUtility.GABase();

        /// <summary>
        /// Raised with the new layout mode. The benchmark page listens to enable or disable its
        /// button.
        /// </summary>
        public event LayoutChangedEventHandler LayoutChanged;

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised with the next tutorial stage. The benchmark page subscribes and reacts to each
        /// stage.
        /// </summary>
        public event TutorialChangedEventHandler TutorialChanged;

        public string ActiveCoreCount
        {
            get
            {
                return activeCoreCount;
            }

            set
            {
                activeCoreCount = value;
                OnPropertyChanged("ActiveCoreCount");
            }
        }

        public string PackageTemperature
        {
            get
            {
                return packageTemperature;
            }

            set
            {
                packageTemperature = value;
                OnPropertyChanged("PackageTemperature");
            }
        }

        public string MaxCoreFrequency
        {
            get
            {
                return maxCoreFrequency;
            }

            set
            {
                maxCoreFrequency = value;
                OnPropertyChanged("MaxCoreFrequency");
            }
        }

        public string CpuUtilization
        {
            get
            {
                return cpuUtilization;
            }

            set
            {
                cpuUtilization = value;
                OnPropertyChanged("CpuUtilization");
            }
        }

        /// <summary>
        /// Announces the first benchmark stage, which makes the benchmark page click its own
        /// button.
        /// </summary>
        public void FirstRunBenchmarkStart()
        {
            if (TutorialChanged != null)
            {
                TutorialChangedEventArgs e = new TutorialChangedEventArgs(TUTORIAL_MODE.JOYRIDE_BENCHMARK_FIRST);
                TutorialChanged(this, e);
            }
        }

        /// <summary>
        /// Stores 1 so a later load resumes at tuning, then announces the tuning stage. A stored 1
        /// replays this call on load.
        /// </summary>
        public void FirstRunBenchmarkFinished()
        {

            RegistryKey registryKeyResult = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
                @"SOFTWARE\IXVEVO\OMEN Ally\Over Clock");

            registryKeyResult.SetValue("Tutorial", 1);

            registryKeyResult.Close();
            
            if (TutorialChanged != null)
            {
                TutorialChangedEventArgs e = new TutorialChangedEventArgs(TUTORIAL_MODE.JOYRIDE_TUNNING);
                TutorialChanged(this, e);
            }
        }

        /// <summary>
        /// Stores 2 and announces the second benchmark stage. A stored 2 replays this call on load.
        /// </summary>
        public void TuningFinished()
        {
            RegistryKey registryKeyResult = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
                @"SOFTWARE\IXVEVO\OMEN Ally\Over Clock");

            registryKeyResult.SetValue("Tutorial", 2);

            registryKeyResult.Close();
            
            if (TutorialChanged != null)
            {
                TutorialChangedEventArgs e = new TutorialChangedEventArgs(TUTORIAL_MODE.JOYRIDE_BENCHMARK_SECOND);
                TutorialChanged(this, e);
            }
        }

        /// <summary>
        /// Stores 3, the same value used to skip the tutorial, then announces the final stage. On
        /// load, 3 hides the intro and resumes nothing.
        /// </summary>
        public void SecondRunBenchmarkFinished()
        {

            RegistryKey registryKeyResult = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
                @"SOFTWARE\IXVEVO\OMEN Ally\Over Clock");

            registryKeyResult.SetValue("Tutorial", 3);

            registryKeyResult.Close();

            if (TutorialChanged != null)
            {
                TutorialChangedEventArgs e = new TutorialChangedEventArgs(TUTORIAL_MODE.JOYRIDE_DONE);
                TutorialChanged(this, e);
            }
        }

        /// <summary>
        /// Advanced layout enlarges the tuning row to 640 pixels and notifies listeners, which
        /// disables the benchmark button.
        /// </summary>
        public void LayoutAdvanceMode()
        {
            RowTunning.Height = new GridLength(640, GridUnitType.Pixel);

            if (LayoutChanged != null)
                LayoutChanged(this, new LayoutChangedEventArgs(LAYOUT_MODE.ADVANCED));
        }

        /// <summary>
        /// Normal layout shrinks the tuning row back to 367 pixels and re-enables the benchmark
        /// button through LayoutChanged.
        /// </summary>
        public void LayoutNormalMode()
        {
            RowTunning.Height = new GridLength(367, GridUnitType.Pixel);

            if (LayoutChanged != null)
                LayoutChanged(this, new LayoutChangedEventArgs(LAYOUT_MODE.NORMAL));
        }

        /// <summary>
        /// Only shows the confirmation overlay. The restore mode is raised later by the OK handler.
        /// </summary>
        public void LayoutRestoreToDefaultMode()
        {
            GridRestore.Visibility = Visibility.Visible;
            
            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("Message", "Popup", "RestoreDefaults", 1L);
        }

        /// <summary>
        /// Called by the benchmark page while a run is in progress, so tuning controls cannot
        /// change mid-run.
        /// </summary>
        public void LayoutDisableTunningPage()
        {
            this.PageTunning.IsEnabled = false;
        }

        public void LayoutEnableTunningPage()
        {
            this.PageTunning.IsEnabled = true;
        }

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Event wiring happens here, but the pipe, timer and child pages wait for Loaded.
        /// </summary>
        public PageContent()
        {
            Resources.MergedDictionaries.Add(CruiserLocalization.CruiserLocalization.Loadlanguage("OverClock"));
            InitializeComponent();
            DataContext = this;
            Loaded += PageContent_Loaded;

            ButtonBenchmark.Click += ButtonBenchmark_Click;
            this.LabelSkipTutorial.MouseLeftButtonUp += LabelSkipTutorial_MouseLeftButtonUp;
            ButtonRestoreCancel.Click += ButtonRestoreCancel_Click;
            ButtonRestoreOk.Click += ButtonRestoreOk_Click;
        }

        /// <summary>
        /// The intro overlay's button starts the first tutorial stage and then hides the overlay.
        /// </summary>
        private void ButtonBenchmark_Click(object sender, RoutedEventArgs e)
        {
            FirstRunBenchmarkStart();
            GridTutorial.Visibility = Visibility.Hidden;

            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("Overclocking", "RunBenchmark", "/Tutorial");
            GAUtil.SendView("/Benchmark");
        }
        /// <summary>
        /// Skipping stores 3, the same value as finishing, so the intro overlay is not shown again.
        /// </summary>
        private void LabelSkipTutorial_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            GridTutorial.Visibility = Visibility.Hidden;

            RegistryKey registryKeyResult = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
                @"SOFTWARE\IXVEVO\OMEN Ally\Over Clock");

            registryKeyResult.SetValue("Tutorial", 3);

            registryKeyResult.Close();

            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("Overclocking", "SkipTutorial", "/Tutorial");
            GAUtil.SendView("/Benchmark");
        }

        /// <summary>
        /// The pipe is connected before the child pages are built, so they receive an open client.
        /// A missing Tutorial value is set to 0, and any positive value hides the intro overlay.
        /// Stored values 1 and 2 replay the matching finished call, and the benchmark page has
        /// already subscribed to TutorialChanged because it is constructed above.
        /// </summary>
        private void PageContent_Loaded(object sender, RoutedEventArgs e)
        {
            pipeClient = new OCPipeClient("\\\\.\\pipe\\HPCruiserPipeOC");
            pipeClient.DataReceived += new PipeClient.DataReceivedEventHandler(PipeClient_DataReceived);
            pipeClient.Connect();
            
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer.Tick += new EventHandler(DispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 3);
            dispatcherTimer.Start();

            PageTunning.Content = new PageTunning(pipeClient, this, this);
            PageBenchmark.Content = new PageBenchmark(pipeClient, this, this);

            RegistryKey registryKeyResult = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
                @"SOFTWARE\IXVEVO\OMEN Ally\Over Clock");

            if (registryKeyResult.GetValue("Tutorial") == null)
            {
                registryKeyResult.SetValue("Tutorial", 0);
            }
            int iTutorial = Convert.ToInt16(registryKeyResult.GetValue("Tutorial"));
            GridTutorial.Visibility = (iTutorial > 0) ? Visibility.Hidden : Visibility.Visible;

            if (GridTutorial.Visibility == Visibility.Visible)
                GAUtil.SendView("/Tutorial");


            if ( iTutorial == 1)
            {
                FirstRunBenchmarkFinished();
            }
            else if(iTutorial == 2)
            {
                TuningFinished();
            }

            registryKeyResult.Close();
        }

        /// <summary>
        /// The first NextValue on a new counter returns 0, so the counter is sampled twice one
        /// second apart. The second reading is returned as a boxed float, and the counter is
        /// disposed afterwards.
        /// </summary>
        public object GetCPUCounter()
        {
            using (PerformanceCounter cpuCounter = new PerformanceCounter
            {
                CategoryName = "Processor",
                CounterName = "% Processor Time",
                InstanceName = "_Total"
            })
            {
                cpuCounter.NextValue();
                Thread.Sleep(1000);
                return cpuCounter.NextValue();
            }
        }

        private async void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Convert.ToInt32 rounds half to even, so 12.5 becomes 12 and 13.5 becomes 14. The
            // counter's one-second read runs off the UI thread.
            CpuUtilization
                = Convert.ToInt32(await Task.Run(() => GetCPUCounter())).ToString();
            // Monitoring requests are sent only after the CPU sample completes. Their replies
            // arrive later through PipeClient_DataReceived.
            pipeClient.GetMonitoringValue((ulong)MONITOR_ID.CurrentProcessorFrequency);
            pipeClient.GetMonitoringValue((ulong)MONITOR_ID.MaxProcessorFrequency);
            pipeClient.GetMonitoringValue((ulong)MONITOR_ID.PackageTemperature);
        }

        /// <summary>
        /// Dispatches replies by command id. CPU usage arrives as an int, monitoring data as a
        /// MonitorData record whose Id selects the property, and the physical core count as a uint
        /// that also fills ActiveCoreCount.
        /// </summary>
        private void PipeClient_DataReceived(object sender, PipeClient.PipeData rc)
        {
            if (rc.commandId == (UInt16)OverClockCommandID.COMMAND_GET_CPU_USAGE)
            {
                int cpuUtil = (int)CruiserUtility.Utility.RawDeserialize(rc.Data, 0, 
                    typeof(int));
                CpuUtilization = cpuUtil.ToString();
            }
            // Get Monitoring value
            else if (rc.commandId == (UInt16)OverClockCommandID.COMMAND_GET_MONITORING_DATA)
            {
                MonitorData frequency = (MonitorData)CruiserUtility.Utility.RawDeserialize(rc.Data, 0,
                    typeof(MonitorData));

                // CPU Utilization
                if (frequency.Id == MONITOR_ID.CpuUtilization)
                {
                    CpuUtilization = frequency.Value.ToString();
                }
                // Max Processor Frequency
                else if (frequency.Id == MONITOR_ID.MaxProcessorFrequency)
                {
                    // Shown with two decimals; for example, 4.5 becomes "4.50".
                    MaxCoreFrequency = frequency.Value.ToString("F2");
                }
                // Package Temperature
                else if (frequency.Id == MONITOR_ID.PackageTemperature)
                {
                    PackageTemperature = frequency.Value.ToString();
                }
                // Active core count
                else if (frequency.Id == MONITOR_ID.ActiveCoreCount)
                {
                    ActiveCoreCount = frequency.Value.ToString();
                }
            }
            // Get core count
            else if (rc.commandId == (UInt16)OverClockCommandID.COMMAND_GET_PHYSICAL_CORES)
            {
                uint coreCount = (uint)CruiserUtility.Utility.RawDeserialize(rc.Data, 0,
                    typeof(uint));
                ActiveCoreCount = coreCount.ToString();
            }
        }

        /// <summary>
        /// Confirming raises the restore-to-default mode for listeners before the overlay is
        /// hidden.
        /// </summary>
        private void ButtonRestoreOk_Click(object sender, RoutedEventArgs e)
        {
            if (LayoutChanged != null)
                LayoutChanged(this, new LayoutChangedEventArgs(LAYOUT_MODE.RESTORE_TO_DEFAULT_OK));

            GridRestore.Visibility = Visibility.Hidden;

            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("Message", "Restore", "RestoreDefaults");

        }

        /// <summary>
        /// Cancelling only hides the overlay, and no layout change is raised.
        /// </summary>
        private void ButtonRestoreCancel_Click(object sender, RoutedEventArgs e)
        {
            GridRestore.Visibility = Visibility.Hidden;

            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("Message", "Cancel", "RestoreDefaults");
        }
    }
}
