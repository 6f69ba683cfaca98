/*
 * Shows the welcome screen for AMD overclocking: it loads localized resources, can hide the mask
 * grid, reports a page view to analytics, and on Get Started logs the click and hands control back
 * through the callback.
 */
using GoogleAnalyticsUtility;
using OverClockAMD;
using System.Windows;
using System.Windows.Controls;

namespace OverClockAMD.Pages
{
    /// <summary>
    /// PageWelCome.xaml 的互動邏輯
    /// </summary>
    public partial class PageWelCome : UserControl
    {
        FUNCPOINT func;

        public PageWelCome(bool showMask, FUNCPOINT _func)
        {
            InitializeComponent();
            Resources.MergedDictionaries.Add(CruiserLocalization.CruiserLocalization.Loadlanguage(
                "OverClockAMD"
                ));
            func = _func;
            // The mask stays visible unless the caller passes false.
            if (!showMask) { maskGD.Visibility = Visibility.Collapsed; }
			MainControl.GAUtil.SendView("/OverclockingWelcome");
        }      
        private void btnGo_Click(object sender, RoutedEventArgs e)
        {
            MainControl.GAUtil.SetCustomDimension(19, "Overclocking_AMD");
            MainControl.GAUtil.SendEvent("WindowsButton",
                        "GetStartedClicked", "/OverclockingWelcome", 0);
            // The callback receives PageType.WelCome so the caller knows which page finished.
            func(PageType.WelCome);
        }
    }
}
