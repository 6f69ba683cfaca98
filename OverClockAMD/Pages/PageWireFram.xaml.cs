/*
 * Drives the AMD overclocking page: two sliders hold the CPU multiplier and voltage, and values
 * move as comma-separated "multiplier,voltage,frequency," strings between the sliders, registry
 * values under HKCU and a pipe client that sends them on. Loading builds the sliders, starts three
 * background loops and requests defaults, and pipe replies return through Pipe_DataReceived, which
 * fills sliders and labels. The default reply seeds the stored default and five profiles, then
 * reapplies the last applied values or, if the SWDog flag is still set, the defaults. Buttons and
 * profile radio buttons share those registry values and tmpVal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using  PipeClient;
using OverClockAMD;
using System.ComponentModel;
using System.Windows.Threading;
using Microsoft.Win32;
using OverClockAMD.PipeClientAMD;


namespace OverClockAMD.Pages
{
    public partial class PageWireFram : UserControl
    {
        #region Constant & Paramater
        private const string IniFile = "dashboard.ini";
        private const string OCAMD = "OVER_CLOCK_AMD";
        /// <summary>
        /// Every registry value this page uses lives under this subkey of HKEY_CURRENT_USER; the
        /// handlers open it themselves and skip their registry reads and writes when it does not
        /// exist.
        /// </summary>
        internal const string AMDOCREGPATH = "SOFTWARE\\IXVEVO\\OMEN Ally\\Over Clock AMD";
        /// <summary>
        /// AMDDef holds the defaults reported by the pipe, AMDSet the last applied values and
        /// AMDProf1 to AMDProf5 the saved profiles, each as a "multiplier,voltage,frequency,"
        /// string; SWDog is a DWord flag read back through Convert.ToBoolean, so any nonzero value
        /// counts as set.
        /// </summary>
        private const string regAMDDef = "AMDDef";
        private const string regAMDSet = "AMDSet";
        private const string regSWDog = "SWDog";
        private const string regProf1 = "AMDProf1";
        private const string regProf2 = "AMDProf2";
        private const string regProf3 = "AMDProf3";
        private const string regProf4 = "AMDProf4";
        private const string regProf5 = "AMDProf5";
        private const string regProfC = "AMDProfC";
        /// <summary>
        /// Loop conditions for the three background threads started in InitUI; Wind_Closing clears
        /// them so each loop ends at its next check.
        /// </summary>
        private bool runUtilization =true;
        private bool runUpdateInfo = true;
        private bool runSWDog = true;
        OCAMDPipeClient pipe;
        UISliderHorz uiSlHorzCPU;
        UISliderHorz uiSlHorzVolt;
        PerformanceCounter cpuCounter;
        Thread thUtilization;
        Thread thUpdateInfo;
        Thread thSWDog;
        /// <summary>
        /// Start of the watchdog window: SWWatchDog clears the SWDog flag once more than
        /// hardCodeVol.SWDog_Time seconds have passed since this moment, and btnApply and the
        /// default-reply restore both reset it.
        /// </summary>
        DateTime setTime = DateTime.Now;
        /// <summary>
        /// Supplies the slider ranges and the watchdog timeout in seconds.
        /// </summary>
        HARDCODEVOL hardCodeVol;
        TMPVALUE tmpVal;
        /// <summary>
        /// Last values loaded, applied or reported by the pipe; btnDiscard reverts the sliders to
        /// them, and frequency is carried unchanged into every string written to AMDSet or a
        /// profile.
        /// </summary>
        struct TMPVALUE
        {            
            public int multiplier;
            public double frequency;
            public double voltage;
        }
        MultiLangIniProcess mlIni;
        #endregion

        #region  constructor
        /// <summary>
        /// Subscribes to pipe replies at once but defers slider creation, thread start and the
        /// default request to the Loaded event, because Window.GetWindow in that handler needs the
        /// page to sit inside a window.
        /// </summary>
        public PageWireFram(OCAMDPipeClient _pipe, HARDCODEVOL _hardCode)
        {
            InitializeComponent();
            pipe = _pipe;
            pipe.DataReceived += Pipe_DataReceived;
            hardCodeVol = _hardCode;
            this.Loaded += PageWireFram_Loaded;
        }
        #endregion

      
        #region Event Process
        //recive pipe feedback 
        private void Pipe_DataReceived(object sender, PipeData rc)
        {
            string str = string.Empty;
            string[] sArray = null;
            try
            {
                // Each case is chosen by the reply's command id; a parse failure in any of them
                // lands in the catch below and is only logged.
                switch ((OverClockCommandID)rc.commandId)
                {
                    case OverClockCommandID.COMMAND_X:
                        if (rc.commandId != (UInt16)OverClockCommandID.COMMAND_X)
                        {
                            this.Background = Brushes.Blue;
                        }
                        else
                        {
                            MessageBox.Show(string.Format("Message back ID[{0}], Data[{1}]", rc.commandId, rc.Data[0]));
                        }
                        break;
                    case OverClockCommandID.COMMAND_SetMultiper:
                        // Shows the set-multiplier reply as text with its first character dropped.
                        MessageBox.Show(string.Format("Pipe Back\nID[{0}], Data[{1}]", ((OverClockCommandID)rc.commandId).ToString(), Encoding.ASCII.GetString(rc.Data).Remove(0, 1)));
                        break;
                    case OverClockCommandID.COMMAND_GetMultiper:
                        // Replies are decoded as ASCII, stripped of NUL padding and split on
                        // commas; these single-value replies use only the first field and move the
                        // slider with changedByCode true, whereas GetCurrent and GetDefault pass
                        // false.
                        str = Encoding.ASCII.GetString(rc.Data).Replace("\0", string.Empty);
                        sArray = str.Split(',');
                        uiSlHorzCPU.SetSliderValue(double.Parse(sArray[0], CultureInfo.InvariantCulture), true);
                        break;
                    case OverClockCommandID.COMMAND_GetVoltage:
                        str = Encoding.ASCII.GetString(rc.Data).Replace("\0", string.Empty);
                        sArray = str.Split(',');
                        uiSlHorzVolt.SetSliderValue(double.Parse(sArray[0], CultureInfo.InvariantCulture), true);
                        break;
                    case OverClockCommandID.COMMAND_GetFrequency:
                        str = Encoding.ASCII.GetString(rc.Data).Replace("\0", string.Empty);
                        sArray = str.Split(',');
                        // Frequency is floored before it is stored and shown, so 3600.7 becomes
                        // 3600; this floored value is what later save strings carry.
                        tmpVal.frequency = Math.Floor(double.Parse(sArray[0], CultureInfo.InvariantCulture));
                        lbMaxVol.Content = tmpVal.frequency.ToString();
                        break;
                    case OverClockCommandID.COMMAND_GetEffectiveFrequency:
                        str = Encoding.ASCII.GetString(rc.Data).Replace("\0", string.Empty);
                        sArray = str.Split(',');
                        // Effective frequency is divided by 1000 and shown with two decimals, so
                        // 3650 displays as 3.65.
                        lbCurrVol.Content = (double.Parse(sArray[0], CultureInfo.InvariantCulture) / 1000).ToString("0.00");
                        break;
                    case OverClockCommandID.COMMAND_GetTemperature:
                        str = Encoding.ASCII.GetString(rc.Data).Replace("\0", string.Empty);
                        sArray = str.Split(',');
                        lbTmpVol.Content = double.Parse(sArray[0], CultureInfo.InvariantCulture).ToString("0.00");
                        break;
                    case OverClockCommandID.COMMAND_GetCurrent:
                        str = Encoding.ASCII.GetString(rc.Data).Replace("\0", string.Empty);
                        sArray = str.Split(',');
                        // The reply carries all three fields in the stored order, e.g.
                        // "36,1.25,3600," gives multiplier 36, voltage 1.25 and frequency 3600;
                        // int.Parse rejects a multiplier written with decimals.
                        tmpVal.multiplier = int.Parse(sArray[0]);
                        tmpVal.voltage = double.Parse(sArray[1], CultureInfo.InvariantCulture);
                        tmpVal.frequency = double.Parse(sArray[2], CultureInfo.InvariantCulture);
                        uiSlHorzCPU.SetSliderValue(tmpVal.multiplier, false);
                        uiSlHorzVolt.SetSliderValue(tmpVal.voltage, false);
                        break;
                    case OverClockCommandID.COMMAND_GetDefault:
                        // The reply string is the CPU's default and becomes the fallback for every
                        // registry value that is missing.
                        str = Encoding.ASCII.GetString(rc.Data).Replace("\0", string.Empty);
                        object obSetRegValue = null;
                        object obDefRegValue = null;
                        object obRef = null;
                        // Opened writable; if the subkey does not exist nothing is seeded,
                        // restored or applied.
                        RegistryKey key = Registry.CurrentUser.OpenSubKey(AMDOCREGPATH, true);
                        if (key != null)
                        {                            
                            #region Define 存在不覆寫
                            obDefRegValue = key.GetValue(regAMDDef);
                            if (obDefRegValue == null)
                            {
                                key.SetValue(regAMDDef, str, RegistryValueKind.String);
                                // Re-read after seeding so the recovery branch below uses the
                                // stored default rather than the reply.
                                obDefRegValue = key.GetValue(regAMDDef);
                            }
                            #endregion
                            #region Profile 存在不覆寫
                            // Profiles start as copies of the default, so choosing a never-saved
                            // profile loads default values.
                            if (key.GetValue(regProf1) == null)
                            {
                                key.SetValue(regProf1, str, RegistryValueKind.String);
                            }
                            if (key.GetValue(regProf2) == null)
                            {
                                key.SetValue(regProf2, str, RegistryValueKind.String);

                            }
                            if (key.GetValue(regProf3) == null)
                            {
                                key.SetValue(regProf3, str, RegistryValueKind.String);
                            }
                            if (key.GetValue(regProf4) == null)
                            {
                                key.SetValue(regProf4, str, RegistryValueKind.String);
                            }
                            if (key.GetValue(regProf5) == null)
                            {
                                key.SetValue(regProf5, str, RegistryValueKind.String);
                            }
                            #endregion
                            #region 安全操作
                            // The flag is raised whenever stored values are pushed below and
                            // cleared by SWWatchDog after SWDog_Time seconds, so finding it true
                            // means the watchdog did not get to clear it after the last push.
                            obRef = key.GetValue(regSWDog);
                            if (obRef == null)
                            {
                                // With no flag yet, it is created cleared and the reply's own
                                // values go to the sliders.
                                key.SetValue(regSWDog, false, RegistryValueKind.DWord);
                                sArray = str.Split(',');
                            }
                            else if (Convert.ToBoolean(obRef))
                            {
                                // Recovery: the stored default replaces AMDSet and is what gets
                                // pushed to the CPU below.
                                sArray = (obDefRegValue as string).Split(',');
                                key.SetValue(regSWDog, false, RegistryValueKind.DWord);
                                key.SetValue(regAMDSet, obDefRegValue as string, RegistryValueKind.String);
                                MessageBox.Show("SW Dog restore to default by last OC failed.");
                            }
                            else
                            {
                                // The values last applied come back; with none stored, the
                                // reported default stands.
                                obSetRegValue = key.GetValue(regAMDSet);
                                sArray = (obSetRegValue != null ? obSetRegValue as string : str).Split(',');
                            }
                            tmpVal.multiplier = int.Parse(sArray[0]);
                            tmpVal.voltage = double.Parse(sArray[1], CultureInfo.InvariantCulture);
                            tmpVal.frequency = double.Parse(sArray[2], CultureInfo.InvariantCulture);
                            uiSlHorzCPU.SetSliderValue(tmpVal.multiplier, false);
                            uiSlHorzVolt.SetSliderValue(tmpVal.voltage, false);
                            // Values reach the CPU only when AMDSet existed or recovery ran;
                            // Convert.ToBoolean(null) is false, so a run with no flag stored only
                            // fills the sliders. The flag is raised before sending and setTime
                            // restarts the watchdog window.
                            if (obSetRegValue != null || Convert.ToBoolean(obRef))
                            {
                                key.SetValue(regSWDog, true, RegistryValueKind.DWord);
                                SetTOCPU(tmpVal.multiplier, tmpVal.voltage);
                                setTime = DateTime.Now;
                            }
                            #endregion
                        }
                        if (key != null) key.Close();
                        break;
                    default:
                        if (rc.commandId != (UInt16)OverClockCommandID.COMMAND_X)
                        {
                            this.Background = Brushes.Blue;
                        }
                        else
                        {
                            MessageBox.Show(string.Format("Message back ID[{0}], Data[{1}]", rc.commandId, rc.Data[0]));
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Logs the error text, the command id and the first parsed field if there is one;
                // the reply is otherwise dropped.
                MainControl.Logger(string.Format("Pipe Rev Exception [{0}] [{1}] [{2}]", ex.Message, (OverClockCommandID)rc.commandId, (sArray != null && sArray.Length > 0) ? sArray[0] : string.Empty));
            }
        }        
        //For Reopen avoid reload happen, because Pipe need base function void OnLosd(object sender, RoutedEventArgs e),
        private void PageWireFram_Loaded(object sender, RoutedEventArgs e)
        {
            // Sliders must exist before GetDefault, because its reply writes straight into them.
            if (!InitUI()) { return; }            
            pipe.GetDefault();
            Window.GetWindow(this).Closing += Wind_Closing;
        }

        /// <summary>
        /// Stops the loops when the hosting window closes; the two polling threads are aborted,
        /// while the watchdog thread leaves on its own at its next check of runSWDog.
        /// </summary>
        private void Wind_Closing(object sender, CancelEventArgs e)
        {
            MainControl.Logger("Closing Page.");
            runSWDog = false;
            runUtilization =false;
            runUpdateInfo = false;            
            thUtilization.Abort();
            thUpdateInfo.Abort();
        }
       
        //initial UI
        private bool InitUI()
        {
            #region add slider
            // Slider ranges come from hardCodeVol; each slider sits in row 2, column 2 of its own
            // grid.
            uiSlHorzCPU = new UISliderHorz("uiCPU", UIType.CPU, hardCodeVol.Multipler_Min, hardCodeVol.Multipler_Max);
            Grid.SetColumn(uiSlHorzCPU, 2);
            Grid.SetRow(uiSlHorzCPU, 2);
            cpuGrid.Children.Add(uiSlHorzCPU);
            uiSlHorzVolt = new UISliderHorz("uiVolt", UIType.Voltage, hardCodeVol.Voltage_Min, hardCodeVol.Voltage_Max);
            Grid.SetColumn(uiSlHorzVolt, 2);
            Grid.SetRow(uiSlHorzVolt, 2);
            voteageGrid.Children.Add(uiSlHorzVolt);
            #endregion
            #region base monitor
            // Reads total CPU time across all processors from the Windows performance counter.
            cpuCounter = new PerformanceCounter();
            cpuCounter.CategoryName = "Processor";
            cpuCounter.CounterName = "% Processor Time";
            cpuCounter.InstanceName = "_Total";

            // Three lowest-priority threads: utilization sampling, pipe polling and the watchdog;
            // each loops until its run flag is cleared.
            thUtilization = new Thread(new ThreadStart(GetCPUUtilization));
            thUtilization.Priority = ThreadPriority.Lowest;            
            thUtilization.Start();
            thUpdateInfo = new Thread(new ThreadStart(GetCPUInfoFromSDK));
            thUpdateInfo.Priority = ThreadPriority.Lowest;
            thUpdateInfo.Start();
            thSWDog = new Thread(new ThreadStart(SWWatchDog));
            thSWDog.Priority = ThreadPriority.Lowest;
            thSWDog.Start();
            #endregion                       
            // Returns true unconditionally, so the Loaded handler always goes on to request
            // defaults.
            return true;
        }

        private void GetCPUUtilization()
        {
            while (runUtilization)
            {
                Thread.Sleep(1000);
                // This runs on a worker thread, so the label update is queued to the UI thread
                // through its Dispatcher; the value is floored to a whole percent.
                lbUsageVol.Dispatcher.BeginInvoke(new Action(() => { lbUsageVol.Content = Math.Floor(cpuCounter.NextValue()); }));                
            }
        }
        private void GetCPUInfoFromSDK()
        {
            while (runUpdateInfo)
            {                
                // Issues three requests about once a second (100 + 100 + 800 ms); their answers
                // come back through Pipe_DataReceived, which updates the frequency, temperature
                // and effective-frequency labels.
                pipe.GetFrequency();
                Thread.Sleep(100);
                pipe.GetTemperature();
                Thread.Sleep(100);
                pipe.GetEffectiveFrequency();
                Thread.Sleep(800);
            }
        }

        private void SWWatchDog()
        {                        
            RegistryKey key = null;
            object obRegKey = null;
            while (runSWDog)
            {
                // Checks once a second; when setTime is more than SWDog_Time seconds old it clears
                // a set SWDog flag, so the next default reply will not restore defaults. It keeps
                // reopening the key each second after that, but writes only while the flag is
                // true.
                if ((DateTime.Now - setTime).TotalSeconds > hardCodeVol.SWDog_Time)
                {
                    key = Registry.CurrentUser.OpenSubKey(AMDOCREGPATH, true);
                    if (key != null)
                    {
                        obRegKey = key.GetValue(regSWDog);
                        if (obRegKey != null)
                        {
                            if (Convert.ToBoolean(obRegKey))
                            {
                                key.SetValue(regSWDog, false, RegistryValueKind.DWord);
                            }
                        }
                    }
                    if (key != null) { key.Close(); }
                }
                Thread.Sleep(1000);
            }
            
        }

        private void SetTOCPU(double multipler, double voltage)
        {
            // Sends multiplier first, then voltage, as two separate pipe commands.
            pipe.SetMultiper(multipler);
            pipe.SetVoltage(voltage);
        }
        #endregion

        #region Something happen
        private void prof_Checked(object sender, RoutedEventArgs e)
        {
            // Handles every profile radio button: prof1 to prof5 load their stored string into the
            // sliders and tmpVal, while a name containing "C" or a missing registry key asks the
            // pipe for the current CPU values, which arrive as a GetCurrent reply.
            RadioButton rd = sender as RadioButton;
            string regName = string.Empty;
            string[] sArray = null;
            Microsoft.Win32.RegistryKey key = null;
            // Opened read-only; selecting a profile never writes the registry.
            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(AMDOCREGPATH, false);
            if (key != null && !rd.Name.Contains("C") )
            {
                switch (rd.Name)
                {
                    case "prof1":
                        regName = regProf1;
                        break;
                    case "prof2":
                        regName = regProf2;
                        break;
                    case "prof3":
                        regName = regProf3;
                        break;
                    case "prof4":
                        regName = regProf4;
                        break;
                    case "prof5":
                        regName = regProf5;
                        break;
                }

                var obSetRegValue = key.GetValue(regName);
                if (obSetRegValue != null)
                {
                    sArray = (obSetRegValue as string).Split(',');
                    // tmpVal takes the profile's values, so btnDiscard later returns to this
                    // profile.
                    tmpVal.multiplier = int.Parse(sArray[0]);
                    tmpVal.voltage = double.Parse(sArray[1], CultureInfo.InvariantCulture);
                    tmpVal.frequency = double.Parse(sArray[2], CultureInfo.InvariantCulture);
                    uiSlHorzCPU.SetSliderValue(tmpVal.multiplier, true);
                    uiSlHorzVolt.SetSliderValue(tmpVal.voltage, true);
                }
            }
            else
            {
                if (pipe !=null) pipe.GetCurrent();
            }
            if (key != null) key.Close();
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            // Dispatches on the clicked button's name; slider values and the checked profile are
            // read first, and any exception is logged rather than shown.
            Button btn = sender as Button;
            RadioButton prof = profGrid.Children.OfType<RadioButton>().FirstOrDefault(x => (bool)x.IsChecked);
            double multipler = uiSlHorzCPU.GetSliderValue();
            double voltage = uiSlHorzVolt.GetSliderValue();
            object obRegKey = null;
            Microsoft.Win32.RegistryKey key = null;
            string str = string.Empty;
            string regName =string.Empty;
            string[] sArray = null;
            try
            {
                switch (btn.Name)
                {
                    case "btnDefault":
                        str = "Default Set error";
                        // Restores the stored default: it becomes AMDSet, the SWDog flag is
                        // cleared, and the values go to the CPU without restarting the watchdog
                        // window.
                        key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(AMDOCREGPATH, true);
                        if (key != null)
                        {
                            obRegKey = key.GetValue(regAMDDef);
                            if (obRegKey != null) { sArray = (obRegKey as string).Split(','); }
                            multipler = double.Parse(sArray[0], CultureInfo.InvariantCulture);
                            voltage = double.Parse(sArray[1], CultureInfo.InvariantCulture);
                            tmpVal.multiplier = (int)multipler;
                            tmpVal.voltage = voltage;
                            str = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},", tmpVal.multiplier, tmpVal.voltage, tmpVal.frequency);
                            key.SetValue(regAMDSet, str, RegistryValueKind.String);
                            key.SetValue(regSWDog, false, RegistryValueKind.DWord);
                        }
                        MainControl.Logger(string.Format("Default Set {0}", str));
                        SetTOCPU(multipler, voltage);
                        // Checking profC fires prof_Checked, which fetches the current values into
                        // the sliders; if profC is already checked no Checked event fires, so the
                        // sliders are set here instead.
                        if (!profC.IsChecked.Value)
                        {                            
                            profC.IsChecked = true;
                        }
                        else
                        {
                            uiSlHorzCPU.SetSliderValue(tmpVal.multiplier, false);
                            uiSlHorzVolt.SetSliderValue(tmpVal.voltage, false);
                        }
                        break;
                    case "btnDiscard":
                        // Reverts the sliders to tmpVal, the last loaded or applied values; it
                        // does nothing while the current-values profile is checked.
                        if (!prof.Name.Contains("C"))
                        {
                            uiSlHorzCPU.SetSliderValue(tmpVal.multiplier, changedByCode: true);
                            uiSlHorzVolt.SetSliderValue(tmpVal.voltage, changedByCode: true);
                        }                        
                        break;
                    case "btnApply":
                        str = "Apply Set error";
                        // The multiplier is truncated to an int for tmpVal and the stored string;
                        // with 36, 1.25 and frequency 3600 the string is "36,1.25,3600,", and
                        // setTime restarts the watchdog window before sending.
                        tmpVal.multiplier = (int)multipler;
                        tmpVal.voltage = voltage;
                        key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(AMDOCREGPATH, true);
                        if (key != null)
                        {
                            str = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},", tmpVal.multiplier, tmpVal.voltage, tmpVal.frequency);
                            key.SetValue(regAMDSet, str, RegistryValueKind.String);
                            
                        }
                        MainControl.Logger(string.Format("Apply Set {0}", str));
                        setTime = DateTime.Now;
                        SetTOCPU(multipler, voltage);                        
                        break;
                    case "profSave":
                        // Saves the slider values to the checked profile's registry value; the
                        // current-values profile cannot be saved and only logs a note.
                        if (!prof.Name.Contains("C"))
                        {
                            str = "Profile save error";
                            tmpVal.multiplier = (int)multipler;
                            tmpVal.voltage = voltage;
                            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(AMDOCREGPATH, true);
                            if (key != null)
                            {
                                str = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},", tmpVal.multiplier, tmpVal.voltage, tmpVal.frequency);
                                switch (prof.Name)
                                {
                                    case "prof1":
                                        regName = regProf1;
                                        break;
                                    case "prof2":
                                        regName = regProf2;
                                        break;
                                    case "prof3":
                                        regName = regProf3;
                                        break;
                                    case "prof4":
                                        regName = regProf4;
                                        break;
                                    case "prof5":
                                        regName = regProf5;
                                        break;
                                }
                                key.SetValue(regName, str, RegistryValueKind.String);
                                
                            }
                        }
                        else
                        {
                            str = "Profile is current profile.";
                        }
                        MainControl.Logger(string.Format("Profile Save {0}", str));
                        break;
                    case "profReset":
                        // Loads the stored default into the sliders without writing the registry;
                        // tmpVal first takes the pre-reset slider values, so btnDiscard afterwards
                        // brings those back.
                        if (!prof.Name.Contains("C"))
                        {
                            str = "Profile reset error";
                            tmpVal.multiplier = (int)multipler;
                            tmpVal.voltage = voltage;
                            key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(AMDOCREGPATH, true);
                            if (key != null)
                            {
                                obRegKey = key.GetValue(regAMDDef);
                                if (obRegKey != null)
                                {
                                    sArray = (obRegKey as string).Split(',');
                                    uiSlHorzCPU.SetSliderValue(int.Parse(sArray[0]), changedByCode: true);
                                    uiSlHorzVolt.SetSliderValue(double.Parse(sArray[1], CultureInfo.InvariantCulture), changedByCode: true);

                                    str = "Profile reset success.";
                                }

                            }
                        }
                        else
                        {
                            str = "Profile is current profile.";
                        }
                        MainControl.Logger(string.Format("Profile reset {0}", str));
                        break;
                    default:
                        break;
                }
                // Closes whichever key a case opened; str holds the outcome text each case logged.
                if (key != null) key.Close();
            }
            catch(Exception ex)
            {
                MainControl.Logger(string.Format("btn_Click exception {0}", ex.Message));
            }
            
            
        }
        #endregion

    }
}
