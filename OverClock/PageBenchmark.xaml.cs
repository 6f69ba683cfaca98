/*
 * Runs the benchmark page: one button toggles between starting a run through the shared pipe
 * client and cancelling it. Progress and completion messages arriving on the pipe update a
 * progress bar, the last score and a history of up to five results. The history is mirrored under
 * the current user's registry key: it is written after each completed run and read back on load,
 * on cancel and after each write. The owning page supplies layout and tutorial callbacks. Tutorial
 * stage changes make this page auto-click, highlight the button or show a closing dialog, and run
 * completion reports back to the tutorial.
 */
using CruiserUtility;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace OverClock
{
    /// <summary>
    /// PageBenchmark.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class PageBenchmark : Page, IPageChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Shared connection supplied by the containing page. This page subscribes to its
        /// DataReceived and sends start and stop commands but does not create it; PageChanged
        /// disconnects it.
        /// </summary>
        OCPipeClient pipeClient;

        /// <summary>
        /// Backing list of past results, kept to at most five entries by the click handler and by
        /// the five-slot registry read loop.
        /// </summary>
        ObservableCollection<BenchmarkResult> benchmarkResultCollection;

       static GoogleAnalyticsUtility.GABase GAUtil = new GoogleAnalyticsUtility.GABase();
        /// <summary>
        /// Set false when a run starts and true after the first completion message is handled, so
        /// repeated completion messages for one run update the score and history only once.
        /// </summary>
        bool preventBenchmarkMultipleEvent;
        /// <summary>
        /// Flipped by each button click and cleared on completion. It drives
        /// BenchmarkRunningVisibility and the button's IsStart attached property.
        /// </summary>
        bool isBenchmarkRunning;
        string lastBenchmarkScore;

        /// <summary>
        /// Static start time of the current run, shared by all instances, used to compute the
        /// elapsed time reported on cancel or completion.
        /// </summary>
        static DateTime dtLaunchTime;
        public event PropertyChangedEventHandler PropertyChanged;

        ITutorial tutorial;
        TUTORIAL_MODE tutorialmode;
        ILayoutMode layoutMode;
        /// <summary>
        /// True while a benchmark-related tutorial stage is active. It decides whether a click
        /// removes the tutorial highlight and whether completion notifies the tutorial.
        /// </summary>
        bool isTutorial;

        public ObservableCollection<BenchmarkResult> BenchmarkResultCollection
        {
            get { return benchmarkResultCollection; }
            set
            {
                benchmarkResultCollection = value;
                OnPropertyChanged("BenchmarkResultCollection");
            }
        }

        /// <summary>
        /// Computed from isBenchmarkRunning and has no setter, so code that flips the flag must
        /// raise this property's change notification by name.
        /// </summary>
        public Visibility BenchmarkRunningVisibility
        {
            get
            {
                return (isBenchmarkRunning == false) ? Visibility.Hidden : Visibility.Visible;
            }
        }

        public string LastBenchmarkScore
        {
            get
            {
                return lastBenchmarkScore;
            }

            set
            {
                lastBenchmarkScore = value;
                OnPropertyChanged("LastBenchmarkScore");
            }
        }

        /// <summary>
        /// Called when the user leaves the page. It closes the shared pipe connection if one was
        /// supplied.
        /// </summary>
        public void PageChanged()
        {
            if (pipeClient != null)
                pipeClient.Disconnect();
        }

        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Localized strings are merged before InitializeComponent so XAML resource lookups, such
        /// as the button captions, resolve. The score shows a dash until a run completes. The
        /// collection is created before Loaded fires, because Loaded reads the registry history
        /// into it.
        /// </summary>
        public PageBenchmark(OCPipeClient pipeClient, ILayoutMode mode, ITutorial tutorial)
        {
            Resources.MergedDictionaries.Add(CruiserLocalization.CruiserLocalization.Loadlanguage("OverClock"));
			AppDomain.CurrentDomain.SetPrincipalPolicy(PrincipalPolicy.WindowsPrincipal);
            InitializeComponent();
            DataContext = this;

            this.tutorial = tutorial;
            this.layoutMode = mode;
            mode.LayoutChanged += new LayoutChangedEventHandler(Changed_LayoutChanged);
            this.tutorial.TutorialChanged += new TutorialChangedEventHandler(Tutorial_TutorialChanged);

			LastBenchmarkScore = "-";

            Loaded += PageBenchmark_Loaded;

            this.pipeClient = pipeClient;
            this.pipeClient.DataReceived += new PipeClient.DataReceivedEventHandler(PipeClient_DataReceived);
            BenchmarkResultCollection = new ObservableCollection<BenchmarkResult>();

            ButtonBenchmark.Click += ButtonBenchmark_Click;
        }

        /// <summary>
        /// The first benchmark stage clicks the button in code to start a run. RaiseEvent runs the
        /// click handler synchronously, so isTutorial is still false during that click and the
        /// highlight cleanup there is skipped. The second and final stages show a pulsating
        /// highlight and hook mouse enter and leave. The mode is stored last, so later handlers see
        /// the new stage.
        /// </summary>
        private void Tutorial_TutorialChanged(object sender, TutorialChangedEventArgs e)
        {
            if (e.Mode == TUTORIAL_MODE.JOYRIDE_BENCHMARK_FIRST)
            {
                ButtonBenchmark.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                isTutorial = true;
            }
            else if(e.Mode == TUTORIAL_MODE.JOYRIDE_BENCHMARK_SECOND)
            {
                PulsatingCircleBenchmark.Visibility = Visibility.Visible;
                this.MouseEnter += PageBenchmark_MouseEnter;
                this.MouseLeave += PageBenchmark_MouseLeave;

                isTutorial = true;
                GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                GAUtil.SendEvent("Tutorial", "Highlighted", "Run Benchmark");
            }
            else if( e.Mode == TUTORIAL_MODE.JOYRIDE_DONE)
            {
                PulsatingCircleDone.Visibility = Visibility.Visible;
                this.MouseEnter += PageBenchmark_MouseEnter;
                this.MouseLeave += PageBenchmark_MouseLeave;

                isTutorial = true;
                GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                GAUtil.SendEvent("Tutorial", "Highlighted", "Benchmark Your OMEN");
            }

            tutorialmode = e.Mode;
        }

        /// <summary>
        /// Closes the tooltip that the mouse-enter handler may have opened.
        /// </summary>
        private void PageBenchmark_MouseLeave(object sender, MouseEventArgs e)
        {
            ((ToolTip)ButtonBenchmark.ToolTip).IsOpen = false;
        }

        /// <summary>
        /// In the second benchmark stage, entering the page opens the button's tooltip anchored to
        /// the button. In the final stage, it hides the highlight, unsubscribes itself so the
        /// dialog appears once, clears isTutorial and shows a modal dialog.
        /// </summary>
        private void PageBenchmark_MouseEnter(object sender, MouseEventArgs e)
        {
            if (tutorialmode == TUTORIAL_MODE.JOYRIDE_BENCHMARK_SECOND)
            {
                ((ToolTip)ButtonBenchmark.ToolTip).PlacementTarget = ButtonBenchmark;
                ((ToolTip)ButtonBenchmark.ToolTip).IsOpen = true;
                GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                GAUtil.SendEvent("Tutorial", "BaloonPoppedUp", "Run Benchmark");
            }
            else if(tutorialmode == TUTORIAL_MODE.JOYRIDE_DONE)
            {
                PulsatingCircleDone.Visibility = Visibility.Hidden;
                this.MouseEnter -= PageBenchmark_MouseEnter;
                isTutorial = false;
                WindowMessageBox wmb = new WindowMessageBox();
                wmb.ShowDialog();
            }
        }

        /// <summary>
        /// Normal layout enables the button at full opacity, and advanced layout disables it and
        /// fades it slightly. Other modes leave it unchanged.
        /// </summary>
        private void Changed_LayoutChanged(object sender, LayoutChangedEventArgs e)
        {
            if (e.Mode == LAYOUT_MODE.NORMAL)
            {
                this.ButtonBenchmark.IsEnabled = true;
                this.ButtonBenchmark.Opacity = 1.0;
            }
            else if (e.Mode == LAYOUT_MODE.ADVANCED)
            {
                this.ButtonBenchmark.IsEnabled = false;
                this.ButtonBenchmark.Opacity = 0.85;
            }
        }

        /// <summary>
        /// The flag is flipped first, so true means this click starts a run. Starting disables the
        /// tuning page. Cancelling stops the run, re-enables tuning and reloads history from the
        /// registry.
        /// </summary>
        private void ButtonBenchmark_Click(object sender, RoutedEventArgs e)
        {
            isBenchmarkRunning = !isBenchmarkRunning;
            OnPropertyChanged("BenchmarkRunningVisibility");
            if (isBenchmarkRunning)
            {
                GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                GAUtil.SendEvent("Overclocking", "RunBenchmark", "/Benchmark");
                ButtonBenchmark.Content = Resources["LangOCBenchmarkcancel"].ToString();
                preventBenchmarkMultipleEvent = false;
                pipeClient.StartBenchmark();
                layoutMode.LayoutDisableTunningPage();

                // With five results already held, the oldest is dropped and the trimmed list is
                // saved before the run, so the Add on completion keeps the list at five. Example:
                // five entries become four here, then five again after a successful run.
                if (BenchmarkResultCollection.Count == 5)
                {
                    BenchmarkResultCollection.RemoveAt(0);

                    WriteResultToRegistry();
                }

                // Recorded after the start command is sent; cancel and completion subtract it to
                // get the elapsed time.
                dtLaunchTime = DateTime.Now;

                // Once the user actually runs the benchmark during a tutorial stage, the
                // highlight, tooltip and mouse handlers are removed.
                if (isTutorial == true)
                {
                    PulsatingCircleBenchmark.Visibility = Visibility.Hidden;
                    ((ToolTip)ButtonBenchmark.ToolTip).IsOpen = false;
                    this.MouseEnter -= PageBenchmark_MouseEnter;
                    this.MouseLeave -= PageBenchmark_MouseLeave;

                    GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                    GAUtil.SendEvent("Tutorial", "Clicked", "Run Benchmark");
                }
            }
            else
            {
                GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                GAUtil.SendEvent("Overclocking", "CancelBenchmark", "/Benchmark");
                pipeClient.StopBenchmark(true);
                layoutMode.LayoutEnableTunningPage();
                ButtonBenchmark.Content = Resources["LangOCBenchmarkrun"].ToString();

                // Rebuilds the displayed history from stored values.
                ReadResultFromRegistry();
                TimeSpan ts = DateTime.Now - dtLaunchTime;
                GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                // The label carries the elapsed whole milliseconds. The cast truncates, so 1234.9
                // ms becomes 1234.
                GAUtil.SendTiming(ts, "Timing", "CanceledBenchmark", ((long)ts.TotalMilliseconds).ToString());
            }
            // Keeps the button's start or stop visual in step with the flag after either branch.
            ButtonBenchmark.SetValue(OCButtonAttachedProperties.IsStartProperty, isBenchmarkRunning);
        }

        void PageBenchmark_Loaded(object sender, RoutedEventArgs e)
        {
            ReadResultFromRegistry();
        }

        /// <summary>
        /// Dispatches pipe messages by command id. Progress sets the bar from a double at payload
        /// offset 0. Completion re-enables tuning, reports timing, records the score and advances
        /// the tutorial. A watchdog report shows a reboot notice when its flag is true.
        /// </summary>
        void PipeClient_DataReceived(object sender, PipeClient.PipeData rc)
        {
            // Set Benchmark Progress
            if (rc.commandId == (UInt16)OverClockCommandID.COMMAND_BENCHMARK_PERCENT_DONE)
            {
                ProgressBarBenchmark.Value = BitConverter.ToDouble(rc.Data, 0);
            }
            // Set Benchmark Result
            else if (rc.commandId == (UInt16)OverClockCommandID.COMMAND_BENCHMARK_RUN_COMPLETE)
            {
                layoutMode.LayoutEnableTunningPage();
                TimeSpan ts = DateTime.Now - dtLaunchTime;
                GAUtil.SetCustomDimension(19, "Overclocking_Intel");
                GAUtil.SendTiming(ts, "Timing", "CompletedBenchmark", ((long)ts.TotalMilliseconds).ToString());

                // prevenet invoking multiple signals
                if (preventBenchmarkMultipleEvent == false)
                {
                    // Reached only for the first completion message of a run. It resets the
                    // caption and running state before reading the result.
                    ButtonBenchmark.Content = Resources["LangOCBenchmarkrun"].ToString();
                    preventBenchmarkMultipleEvent = true;
                    isBenchmarkRunning = false;
                    OnPropertyChanged("BenchmarkRunningVisibility");
                    // Reads the payload from offset 0 as the result structure.
                    XtuBenchmarkData data = (XtuBenchmarkData)CruiserUtility.Utility.RawDeserialize(rc.Data, 0, typeof(XtuBenchmarkData));
                    // A zero or negative score is not recorded, but the button still returns to
                    // its idle state below.
                    if (data.BenchmarkScore > 0)
                    {
                        BenchmarkResultCollection.Add(new BenchmarkResult(data.BenchmarkScore, data.Timestamp));

                        LastBenchmarkScore = data.BenchmarkScore.ToString();
                        // Saves the new list and reads it back, so the chart range widens if the
                        // new score falls outside it.
                        WriteResultToRegistry();

                        ReadResultFromRegistry();
                    }

                    ButtonBenchmark.SetValue(OCButtonAttachedProperties.IsStartProperty, isBenchmarkRunning);
                }

                // Advances the tutorial according to the stage stored when that stage began.
                // isTutorial is cleared afterwards in every case.
                if (isTutorial == true)
                {
                    if (tutorialmode == TUTORIAL_MODE.JOYRIDE_BENCHMARK_FIRST)
                    {
                        tutorial.FirstRunBenchmarkFinished();
                    }
                    else if (tutorialmode == TUTORIAL_MODE.JOYRIDE_BENCHMARK_SECOND)
                    {
                        tutorial.SecondRunBenchmarkFinished();
                    }
                }
                isTutorial = false;
            }
            else if (rc.commandId == (UInt16)OverClockCommandID.COMMAND_GET_WATCHDOG_FAILED)
            {
                // The payload is read as a boolean, and only true produces the notice.
                bool result = (bool)CruiserUtility.Utility.RawDeserialize(rc.Data, 0,
                    typeof(bool));
                if (result == true)
                {
                    MessageBox.Show("Your PC encountered a problem and was forced to reboot.");
                }
            }
        }

        /// <summary>
        /// Opens or creates the key under the current user, then clears the collection and refills
        /// it from slots 0 to 4. A slot missing either its score or its timestamp is skipped, so
        /// only complete pairs are loaded, in slot order.
        /// </summary>
        void ReadResultFromRegistry()
        {
            RegistryKey registryKeyResult = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
                @"SOFTWARE\IXVEVO\OMEN Ally\Over Clock");

            if (registryKeyResult != null)
            {
                BenchmarkResultCollection.Clear();
                for (int i = 0; i < 5; i++)
				{
                    if( registryKeyResult.GetValue("Result" + i.ToString() + "_Score") != null && registryKeyResult.GetValue("Result" + i.ToString() + "_TimeStamp") != null)
                    {
                        // 혹시 값이 작아서 차트가 짤리면 Max/Min값 조정함

                        object objResult = registryKeyResult.GetValue("Result" + i.ToString() + "_Score");
                        object objTimeStamp = registryKeyResult.GetValue("Result" + i.ToString() + "_TimeStamp");
                        // Scores above MaxValue minus 200 raise the maximum by their distance from
                        // it, rounded up to a multiple of 200. Example: MaxValue 1000 and score
                        // 950; 950 exceeds 800, the distance of 50 rounds up to 200, and MaxValue
                        // becomes 1200.
                        if(Convert.ToInt32( objResult ) > (ChartBenchmark.MaxValue - 200))
                        {
                            ChartBenchmark.MaxValue += (int)Math.Ceiling(Convert.ToDouble(Math.Abs(Convert.ToInt32(objResult) - ChartBenchmark.MaxValue)) / 200) * 200;
                        }
                        // Scores below MinValue, or within 100 above it, lower the minimum by
                        // their distance, rounded up to 200 and clamped at 0. Example: MinValue
                        // 500 and score 550; 50 is under 100, so MinValue becomes 300.
                        if(Convert.ToInt32(objResult) < ChartBenchmark.MinValue || Convert.ToInt32(objResult) - ChartBenchmark.MinValue < 100)
                        {
                            ChartBenchmark.MinValue -= (int)Math.Ceiling(Convert.ToDouble(Math.Abs(Convert.ToInt32(objResult) - ChartBenchmark.MinValue)) / 200) * 200;
                            if (ChartBenchmark.MinValue < 0)
                                ChartBenchmark.MinValue = 0;
                        }
                        BenchmarkResultCollection.Add(new BenchmarkResult(Convert.ToDouble(objResult), Convert.ToInt64(objTimeStamp)));
                    }
				}
            }
            registryKeyResult.Close();
        }

        /// <summary>
        /// Deletes the existing slots, then writes the collection in order to slots 0 upward, with
        /// scores as DWord values and timestamps as QWord values. A slot's timestamp is deleted
        /// only when its score exists, because this method writes the two together.
        /// </summary>
        void WriteResultToRegistry()
        {
            RegistryKey registryKeyResult = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(
                @"SOFTWARE\IXVEVO\OMEN Ally\Over Clock");

            if (registryKeyResult != null)
            {
                for (int i=0; i<5; i++)
                {
                    if (registryKeyResult.GetValue("Result" + i.ToString() + "_Score") != null)
                    {
                        registryKeyResult.DeleteValue("Result" + i.ToString() + "_Score");
                        registryKeyResult.DeleteValue("Result" + i.ToString() + "_TimeStamp");
                    }
                }

                for (int i=0; i< BenchmarkResultCollection.Count; i++)
                {
                    registryKeyResult.SetValue("Result" + i.ToString() + "_Score", BenchmarkResultCollection[i].BenchmarkScore, RegistryValueKind.DWord);
                    registryKeyResult.SetValue("Result" + i.ToString() + "_TimeStamp", BenchmarkResultCollection[i].TimeStamp, RegistryValueKind.QWord);
                }
            }
            registryKeyResult.Close();
        }
    }
}
