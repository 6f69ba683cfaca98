using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Diagnostics;
using Microsoft.Win32;
using GoogleAnalyticsUtility;

namespace DorleTro
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();

        }

        private BackgroundWorker backgroundWorker;

        private static object locker = new object();        
        static int iCriticalUpdateNumber = 0;
        static int iRecommendedUpdateNumber = 0;
        static int iOptionalUpdateNumber = 0;
        static string strPackageVersion = "";
        private static GABase GAUtil = new GABase();
        private static bool bWaitForInstallComplete = true;

        private void Logger(string lines)
        {


            try
            {
                string strLog = string.Format("{0}:{1}", DateTime.Now, lines);

                // The UI thread and the worker thread both log, so their writes go through one
                // lock.
                lock (locker)
                {

                    // Appends to a fixed path, opening and closing the file for each line.
                    // FileShare.Read lets the log be read while a line is being written.
                    using (FileStream fileStream = new FileStream("C:\\HP\\DATA\\" + "DorleTro.log", FileMode.Append, FileAccess.Write, FileShare.Read))
                    using (StreamWriter log = new StreamWriter(fileStream))
                    {
                        log.WriteLine(strLog);
                    }
                }
            }
            catch (Exception ex)
            {
                // Logging failures go only to debug output, so a missing folder never stops the
                // update.
                Debug.WriteLine(string.Format("{0}:Exception:{1}", MethodBase.GetCurrentMethod().Name, ex.Message));

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Logger(string.Format("{0} Start", MethodBase.GetCurrentMethod().Name));

            //============================To set the position of the Toaster======================
            Rect desktopWorkingArea = SystemParameters.WorkArea;
            // Anchors the toaster to the bottom-right of the work area, which excludes the
            // taskbar. With the 360 x 128 size from the XAML and a work area ending at 1920 x
            // 1040, Left is 1560 and Top is 912.
            this.Left = desktopWorkingArea.Right - this.Width;
            this.Top = desktopWorkingArea.Bottom - this.Height;
            //=====================================================================================

            //=====================================================
            //      for multi languages
            //=====================================================
            this.Resources.MergedDictionaries.Add(CruiserLocalization.CruiserLocalization.Loadlanguage("DorleTro"));

            // The localization dictionary must be merged first. A missing key makes the indexer
            // return null, and ToString then throws.
            UpdateTextContentTextBlock.Text = this.Resources["LangToasterDownloading"].ToString(); 
            //=====================================================

            GAUtil.SendEvent("Notification", "Popup", "RecommendedUpdateInProgress", 0);
            GAUtil.SendView("DorleTro");



            //=====================================================
            //      Fisrt search processes
            //=====================================================
            Process[] processes = Process.GetProcesses();
            string strAllProcess = string.Empty;

            Logger(string.Format("{0} search processes", MethodBase.GetCurrentMethod().Name));

            foreach (Process hProcess in processes)
            {
                strAllProcess = strAllProcess + hProcess.ProcessName + Environment.NewLine;

                // ProcessName carries no ".exe" extension. Every running instance is killed before
                // any update is applied.
                if (hProcess.ProcessName == "OMEN Command Center")
                {
                    Logger(string.Format("{0} Found Dashboard process. RUn hProcess.Kill()", MethodBase.GetCurrentMethod().Name));
                    try
                    {
                        hProcess.Kill();
                    }
                    catch (Exception ex)
                    {
                        // The process may have ended already, or may not be ours to end.
                        Logger(string.Format("{0}:Kill exception:{1}", MethodBase.GetCurrentMethod().Name, ex.Message));
                    }
                }
            }

            backgroundWorker = new BackgroundWorker();
            // Must be true, otherwise ReportProgress throws InvalidOperationException.
            backgroundWorker.WorkerReportsProgress = true;
            backgroundWorker.DoWork += BackgroundWorker_DoWork;
            backgroundWorker.ProgressChanged += BackgroundWorker_ProgressChanged;
            backgroundWorker.RunWorkerCompleted += BackgroundWorker_RunWorkerCompleted;


            // RunWorkerAsync throws if the worker is still busy.
            if (!backgroundWorker.IsBusy)
            {
                Logger(string.Format("{0} Start BackgroundWorker.RunWorkerAsync", MethodBase.GetCurrentMethod().Name));

                backgroundWorker.RunWorkerAsync(123);
            }
            

            Logger(string.Format("{0} End", MethodBase.GetCurrentMethod().Name));
        }

        private void button_Click_1(object sender, RoutedEventArgs e)
        {
            Logger(string.Format("{0}: start", MethodBase.GetCurrentMethod().Name));
            

            // The X button does not wait for the update to finish.
            LaunchDashboardAndCloseUpdater();

            Logger(string.Format("{0}: end", MethodBase.GetCurrentMethod().Name));
        }

        static bool ErrorFlag = false;
       
        /// <summary>
        /// Runs on a worker thread. It queries pending updates, applies those whose title matches,
        /// then waits for the agent's analysis to finish. Every exception is caught and logged, so
        /// RunWorkerCompleted always sees e.Error as null and relies on ErrorFlag instead.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {            

            //=====================================================
            //      Call HP Ally Updates
            //=====================================================

            Logger(string.Format("{0} start", MethodBase.GetCurrentMethod().Name));
            
            // Cleared here so a retry starts without the previous run's error.
            ErrorFlag = false;
            
            BackgroundWorker worker = (BackgroundWorker)sender;

            try
            {
                Logger(string.Format("{0} updatesAPI", MethodBase.GetCurrentMethod().Name));
                HP.SupportAssistant.AppUpdates updatesAPI = new HP.SupportAssistant.AppUpdates();
                Logger(string.Format("{0} updatesAPI", MethodBase.GetCurrentMethod().Name));

                worker.ReportProgress(5);

                Logger(string.Format("{0} UpdateMSG", MethodBase.GetCurrentMethod().Name));

                //=====================================================================
                //      this function is written to make sure(wait) HPAgent is initialized
                //=====================================================================
                HP.SupportAssistant.HPSAMessage oHPSAMessage = new HP.SupportAssistant.HPSAMessage();

                Logger(string.Format("{0} UpdateMSG", MethodBase.GetCurrentMethod().Name));
                
                worker.ReportProgress(10);

                Logger(string.Format("{0}:updatesAPI.GetUpdatesList(null, null)-call", MethodBase.GetCurrentMethod().Name));

                List<HP.SupportAssistant.HPSAUpdate> updatesList = updatesAPI.GetUpdatesList(null, null);

                Logger(string.Format("{0}:updatesAPI.GetUpdatesList(null, null) - done", MethodBase.GetCurrentMethod().Name));

                worker.ReportProgress(15);

                //=========================================================
                //      This Update Code is only for HP OMEN Command Center
                //=========================================================

                if (updatesList.Count > 0)
                {
                    // The same title test is used in this counting pass, in the filling pass and
                    // in RunWorkerCompleted. The count sizes the array that the second pass fills,
                    // so the tests must match or slots would stay null or the index would overrun.
                    int iCntOMENPackage = 0;

                    for (int i = 0; i < updatesList.Count; i++)
                    {
                        int iCompVal = String.Compare("OMEN Command Center", updatesList[i].PackageTitle.Trim(), true);//ignoreCase

                        Logger(string.Format("{0}:updatesList[i].PackageTitle.Trim():{1}:iCompVal:{2}",
                                MethodBase.GetCurrentMethod().Name, updatesList[i].PackageTitle.Trim(), iCompVal));

                        if (iCompVal == 0)//Found OMEN Command Center
                        {
                            Logger(string.Format("Found OMEN Command Center"));
                            iCntOMENPackage = iCntOMENPackage + 1;
                        }
                    }

                    String[] UpdateListUpdateIds = new String[iCntOMENPackage];

                    Logger(string.Format("Package Found updatesList.Count: {0}", updatesList.Count));
                    Logger(string.Format("Package Found iCntOMENPackage: {0}", iCntOMENPackage));

                    int j = 0;
                    for (int i = 0; i < updatesList.Count; i++)
                    {
                        int iCompVal = String.Compare("OMEN Command Center", updatesList[i].PackageTitle.Trim(), true);//ignoreCase

                        Logger(string.Format("{0}:updatesList[i].PackageTitle.Trim():{1}:iCompVal:{2}",
                               MethodBase.GetCurrentMethod().Name, updatesList[i].PackageTitle.Trim(), iCompVal));

                        if (iCompVal == 0)//Found OMEN Command Center
                        {
                            UpdateListUpdateIds[j] = updatesList[i].UpdateId;

                            // Importance 0, 1 and 2 feed the critical, recommended and optional
                            // counters. Any other value is not counted.
                            if (updatesList[i].Importance == 0)
                                iCriticalUpdateNumber++;
                            else if (updatesList[i].Importance == 1)
                                iRecommendedUpdateNumber++;
                            else if (updatesList[i].Importance == 2)
                                iOptionalUpdateNumber++;

                            // With several matches, the version of the last one wins.
                            strPackageVersion = updatesList[i].PackageVersion;

                            j++;

                            Logger(string.Format("Package Title:{0} Version:{1} UpdateId:{2} Importance:{3}",
                                updatesList[i].PackageTitle, updatesList[i].PackageVersion, updatesList[i].UpdateId, updatesList[i].Importance));
                        }
                    }

                    // j equals the match count, so ApplyUpdates runs only when at least one
                    // package matched.
                    if (j > 0)
                    {
                        try
                        {
                            worker.ReportProgress(50);

                            Logger(string.Format("{0}:updaetsAPI.ApplyUpdates(UpdateListUpdateIds) - call", MethodBase.GetCurrentMethod().Name));

                            bool retApply = updatesAPI.ApplyUpdates(UpdateListUpdateIds);

                            if (retApply == false)
                            {
                                // 110 lies outside the 0 to 100 percent range and is the only
                                // value ProgressChanged acts on. It marks a failed ApplyUpdates.
                                worker.ReportProgress(110);
                            }
                            
                            Logger(string.Format("{0}:updaetsAPI.ApplyUpdates(UpdateListUpdateIds) ApplyUpdates returns {1} - done", MethodBase.GetCurrentMethod().Name, retApply));
                        }
                        catch (Exception ex)
                        {
                            Logger(string.Format("{0}:updaetsAPI.ApplyUpdates(UpdateListUpdateIds) - exception {1}", MethodBase.GetCurrentMethod().Name, ex.Message));
                            // A throw fails the install as a false return does.
                            worker.ReportProgress(110);
                        }

                        worker.ReportProgress(55);
                    }

                    /***********************************************

                            Forece to run RunAnalysis - tested ok

                    ***********************************************/

                    bool bAnalysisRunning = false;

                    if (updatesAPI != null)
                    {
                        //Check analysis status
                        bAnalysisRunning = updatesAPI.IsAnalysisRunning();

                        //============================================================
                        //      New added TPM is analysizing to ensure
                        //  DorleTro doees not end too quick for TPM running
                        //============================================================
                       
                        RegistryKey submenu = Registry.CurrentUser.CreateSubKey("SOFTWARE\\HP\\OMEN Ally\\Settings\\Updates");
                        // 1 tells other readers of this key that an analysis is in progress. It is
                        // set back to 0 after the wait loop.
                        submenu.SetValue("HPSAAnalysisState", 1);
                        //============================================================

                        if (bAnalysisRunning == false)
                        {

                            /***********************************************
                            *    To ensure analysis is running
                            ***********************************************/
                            try
                            {
                                // Started only when not already running. A failure here is logged,
                                // and the wait below still runs.
                                bool ret = updatesAPI.RunAnalysis(null, 1);
                                Logger(string.Format("{0}:Initiate updaetsAPI.RunAnalysis {1}", MethodBase.GetCurrentMethod().Name, ret));
                            }
                            catch (Exception ex)
                            {
                                Logger(string.Format("{0}:ex:{1}", MethodBase.GetCurrentMethod().Name, ex.Message));
                            }
                        }
                        else
                        {
                            Logger(string.Format("RunAnalysis is already running bAnalysisRunning:{0}", bAnalysisRunning));
                        }


                        // Read again because RunAnalysis may have just started it. The loop below
                        // waits on this fresh value.
                        bAnalysisRunning = updatesAPI.IsAnalysisRunning();

                        while (bAnalysisRunning == true)
                        {
                            Logger(string.Format("Wait for RunAnalysis complete bAnalysisRunning:{0}", bAnalysisRunning));

                            // Polls every 3 seconds with no time limit. Only the agent reporting
                            // the analysis as stopped, or the flag below, ends the wait.
                            System.Threading.Thread.Sleep(3000);
                            bAnalysisRunning = updatesAPI.IsAnalysisRunning();

                            // Cleared on the UI thread by LaunchDashboardAndCloseUpdater. It is
                            // tested only after the sleep and the next poll, so an abort takes
                            // effect within about 3 seconds.
                            if (bWaitForInstallComplete == false)
                            {
                                Logger(string.Format("RunAnalysis() wait aborted:{0}", bWaitForInstallComplete));
                                break;
                            }
                        }
                        Logger(string.Format("Complete RunAnalysis() bAnalysisRunning:{0}", bAnalysisRunning));

                        //============================================================
                        //      New added TPM is analysizing to ensure
                        //  DorleTro doees not end too quick for TPM running
                        //============================================================

                        submenu.SetValue("HPSAAnalysisState", 0);
                        submenu.Close();
                        //============================================================

                    }

                }
                else
                {
                    Logger(string.Format("There is no updates"));
                }
            }
            catch (Exception ex)
            {
                Logger(string.Format("{0}:Exception:{1}", MethodBase.GetCurrentMethod().Name, ex.Message));

                // The agent failed, so RunWorkerCompleted shows the error view, and no analysis is
                // waited on any longer.
                ErrorFlag = true;
                using (RegistryKey submenu = Registry.CurrentUser.CreateSubKey("SOFTWARE\\HP\\OMEN Ally\\Settings\\Updates"))
                {
                    submenu.SetValue("HPSAAnalysisState", 0);
                }
            }

            Logger(string.Format("{0}: end", MethodBase.GetCurrentMethod().Name));
        }


        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Logger(string.Format("{0}: start", MethodBase.GetCurrentMethod().Name));

            // ProgressChanged runs on the UI thread, so the error view can touch controls here.
            // Every other progress value is only logged.
            if (e.ProgressPercentage == 110)
            {
                showErrorMessage();
            }

            Logger(string.Format("{0}: end", MethodBase.GetCurrentMethod().Name));
        }

        private void showErrorMessage()
        {
            GAUtil.SendEvent("Notification", "Popup", "CriticalUpdateError", 0);
            GAUtil.SendView("DorleTro");

            // Set before RunWorkerCompleted runs, so that handler shows the error view again
            // instead of relaunching the dashboard. DoWork clears it at the start of each run.
            ErrorFlag = true;
            RegistryKey submenu = Registry.CurrentUser.CreateSubKey("SOFTWARE\\HP\\OMEN Ally\\Settings\\Updates");
            submenu.SetValue("LastHPSAAnalysisResultFail", 1);
            submenu.Close();
            // The extra 48 pixels (128 to 176) make room for the Cancel and Try again buttons. The
            // height must change before Top is recomputed, or the window would hang below the work
            // area.
            this.Height = 176;

            //============================To set the position of the Toaster======================
            Rect desktopWorkingArea = SystemParameters.WorkArea;
            this.Left = desktopWorkingArea.Right - this.Width;
            this.Top = desktopWorkingArea.Bottom - this.Height;
            //===================================================================================

            this.cancel_button1.Visibility = System.Windows.Visibility.Visible;
            this.tryagain_button1.Visibility = System.Windows.Visibility.Visible;
            UpdateTextContentTextBlock.Text = this.Resources["LangToasterDownloadingError"].ToString();
        }
        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            Logger(string.Format("{0}: start", MethodBase.GetCurrentMethod().Name));
            
            List<HP.SupportAssistant.HPSAUpdate> updatesListforComplete = new List<HP.SupportAssistant.HPSAUpdate>();
            try
            {
                Logger(string.Format("{0} updatesAPI", MethodBase.GetCurrentMethod().Name));
                // A fresh query after the worker ends. Its matches are added to the same counters
                // that pick the analytics event below.
                HP.SupportAssistant.AppUpdates updatesAPI = new HP.SupportAssistant.AppUpdates();
                Logger(string.Format("{0} updatesAPI", MethodBase.GetCurrentMethod().Name));

                updatesListforComplete = updatesAPI.GetUpdatesList(null, null);
            }
            catch (Exception ex)
            {
                // Without the agent's list the counters keep what the worker counted.
                Logger(string.Format("{0}:Exception:{1}", MethodBase.GetCurrentMethod().Name, ex.Message));
            }

            for (int i = 0; i < updatesListforComplete.Count; i++)
            {
                int iCompVal = String.Compare("OMEN Command Center", updatesListforComplete[i].PackageTitle.Trim(), true);//ignoreCase

                Logger(string.Format("{0}:updatesListforComplete[i].PackageTitle.Trim():{1}:iCompVal:{2}",
                        MethodBase.GetCurrentMethod().Name, updatesListforComplete[i].PackageTitle.Trim(), iCompVal));

                if (iCompVal == 0)//Found OMEN Command Center
                {
                    if (updatesListforComplete[i].Importance == 0)
                        iCriticalUpdateNumber++;
                    else if (updatesListforComplete[i].Importance == 1)
                        iRecommendedUpdateNumber++;
                    else if (updatesListforComplete[i].Importance == 2)
                        iOptionalUpdateNumber++;

                    strPackageVersion = updatesListforComplete[i].PackageVersion;

                    Logger(string.Format("Package Title:{0} Version:{1} UpdateId:{2} Importance:{3}",
                        updatesListforComplete[i].PackageTitle, updatesListforComplete[i].PackageVersion, updatesListforComplete[i].UpdateId, updatesListforComplete[i].Importance));
                }
            }

            //================================================================
            //      Clear in Registry. 
            //================================================================
            Logger(string.Format("{0}:Clear registry key SOFTWARE\\HP\\OMEN Ally\\Settings\\Updates", MethodBase.GetCurrentMethod().Name));
            RegistryKey submenu = Registry.CurrentUser.CreateSubKey("SOFTWARE\\HP\\OMEN Ally\\Settings\\Updates");
            Logger(string.Format("{0}:Clear registry key", MethodBase.GetCurrentMethod().Name));
            // Zeroed on every completion, whether it succeeded or failed.
            submenu.SetValue("Important", 0);
            submenu.SetValue("Optional", 0);
            submenu.SetValue("Recommended", 0);
            submenu.Close();

            if (ErrorFlag == false)
            {
                RegistryKey updatesubmenu = Registry.CurrentUser.CreateSubKey("SOFTWARE\\HP\\OMEN Ally\\Settings\\Updates");
                updatesubmenu.SetValue("LastHPSAAnalysisResultFail", 0);
                updatesubmenu.Close();

                // Critical takes precedence over recommended. With only optional updates, no
                // relaunch event is sent. The value 1 marks a relaunch after success, against -1
                // for a cancel.
                if (iCriticalUpdateNumber > 0)
                {
                    GAUtil.SendEvent("UpdateRelaunch", "Critical", strPackageVersion, 1);
                }
                else if (iRecommendedUpdateNumber > 0)
                {
                    GAUtil.SendEvent("UpdateRelaunch", "Recommended", strPackageVersion, 1);
                }

                GAUtil.SendView("DorleTro");

                Logger(string.Format("{0}: Process.Start(\"OMEN Command Center.exe\")", MethodBase.GetCurrentMethod().Name));

                System.Diagnostics.Process.Start("OMEN Command Center.exe");

                Logger(string.Format("{0}: this.close()", MethodBase.GetCurrentMethod().Name));

                GAUtil.SetEndSession(true);

                this.Close();
            }
            else
            {
                showErrorMessage();
            }

            Logger(string.Format("{0}: end", MethodBase.GetCurrentMethod().Name));
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            Logger(string.Format("{0}: start", MethodBase.GetCurrentMethod().Name));

            GAUtil.SendEvent("Notification", "TryAgain", "CriticalUpdateError", 0);
            GAUtil.SendView("DorleTro");

            // Back to the compact height used before the error, re-anchored to the bottom edge the
            // same way.
            this.Height = 128;

            //============================TO set the position of the Toaster======================
            Rect desktopWorkingArea = SystemParameters.WorkArea;
            this.Left = desktopWorkingArea.Right - this.Width;
            this.Top = desktopWorkingArea.Bottom - this.Height;
            //====================================================================================

            //hide the buttons in this window
            this.cancel_button1.Visibility = System.Windows.Visibility.Hidden;
            this.tryagain_button1.Visibility = System.Windows.Visibility.Hidden;
            UpdateTextContentTextBlock.Text = this.Resources["LangToasterDownloading"].ToString(); 

            // The retry reuses the same worker. DoWork clears ErrorFlag when it starts.
            if (!backgroundWorker.IsBusy)
            {
                Logger(string.Format("{0} Start BackgroundWorker.RunWorkerAsync", MethodBase.GetCurrentMethod().Name));

                backgroundWorker.RunWorkerAsync(123);
            }

            Logger(string.Format("{0}: end", MethodBase.GetCurrentMethod().Name));
        }
        //cancel DorleTro.exe
        private void cancel_button1_Click(object sender, RoutedEventArgs e)
        {
            GAUtil.SendEvent("Notification", "Cancel", "CriticalUpdateError", 0);
            GAUtil.SendView("DorleTro");

            if (iCriticalUpdateNumber > 0)
            {
                // -1 marks the relaunch as cancelled. The success path sends 1 instead.
                GAUtil.SendEvent("UpdateRelaunch", "Critical", strPackageVersion, -1);
            }
            else if (iRecommendedUpdateNumber > 0)
            {
                GAUtil.SendEvent("UpdateRelaunch", "Recommended", strPackageVersion, -1);
            }
            GAUtil.SendView("DorleTro");

            RegistryKey submenu = Registry.CurrentUser.CreateSubKey("SOFTWARE\\HP\\OMEN Ally\\Settings\\Updates");
            // The failure stays recorded, because the update was given up. The dashboard is
            // launched regardless.
            submenu.SetValue("LastHPSAAnalysisResultFail", 1);
            submenu.Close();

            LaunchDashboardAndCloseUpdater();
        }

        /// <summary>
        /// Shared by the close button and Cancel. It relaunches the dashboard without waiting for
        /// the worker, then closes the window.
        /// </summary>
        private void LaunchDashboardAndCloseUpdater()
        {
            Logger(string.Format("{0}: start", MethodBase.GetCurrentMethod().Name));

            Logger(string.Format("{0}: Process.Start(\"OMEN Command Center.exe\")", MethodBase.GetCurrentMethod().Name));

            // Clearing this lets the DoWork wait loop stop at its next poll.
            bWaitForInstallComplete = false;//Otherwise Dashboard will wait

            System.Diagnostics.Process.Start("OMEN Command Center.exe");

            Logger(string.Format("{0}: this.close()", MethodBase.GetCurrentMethod().Name));

            GAUtil.SetEndSession(true);

            this.Close();

            Logger(string.Format("{0}: end", MethodBase.GetCurrentMethod().Name));
        }

    }
}
