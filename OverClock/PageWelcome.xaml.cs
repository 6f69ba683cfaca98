/*
 * Shows the localized welcome page and records a view for analytics. When the start button is
 * pressed it calls the GET_STARTED callback it was given before sending an analytics event.
 */
using GoogleAnalyticsUtility;
using System.Windows;
using System.Windows.Controls;

namespace OverClock
{
    /// <summary>
    /// Interaction logic for PageWelcome.xaml
    /// </summary>
    public partial class PageWelcome : Page
    {
        /// <summary>
        /// Static, so every welcome page shares one analytics instance.
        /// </summary>
        private static GABase GAUtil = new GABase();
        private GET_STARTED func;

        public PageWelcome(GET_STARTED getStartedFunc)
        {
            // The language resources are merged before InitializeComponent so the markup can
            // resolve them while it is parsed.
            Resources.MergedDictionaries.Add(CruiserLocalization.CruiserLocalization.Loadlanguage("OverClock"));
            InitializeComponent();
            func = getStartedFunc;
            ButtonStart.Click += ButtonStart_Click;
            GAUtil.SendView("/OverclockingWelcome");
        }

        private void ButtonStart_Click(object sender, RoutedEventArgs e)
        {
            func();
            GAUtil.SetCustomDimension(19, "Overclocking_Intel");
            GAUtil.SendEvent("WindowsButton", "GetStartedClicked", "/OverclockingWelcome", 0);
        }
        
    }
}
