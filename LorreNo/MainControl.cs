using DashboardInterface;
using LorreNo.PipeClient;
using LorreNo.SubControls;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace LorreNo
{
    /// <summary>
    /// The module's start, which the dashboard creates: it shows the macro key panel and holds the
    /// keyboard service's pipe that the panel reports changes on.
    /// </summary>
    public class MainControl : UserControl, IDashboardInterface
    {
        /// <summary>
        /// Created and connected in initialize, and dropped in uninitialize.
        /// </summary>
        public static MacroKeyPipeClient macroKeyPipe;

        public MainControl()
        {
            Content = new UcSingleMacroKey();
        }

        public string interfaceVersion
        {
            get { return InterfaceInfo.INTERFACE_VERSION; }
        }

        public string moduleName
        {
            get { return "Macro Keys"; }
        }

        public void initialize()
        {
            macroKeyPipe = new MacroKeyPipeClient(@"\\.\pipe\" + MacroKeyPipeClient.PipeName);
            macroKeyPipe.Connect();
        }

        public void uninitialize()
        {
            if (macroKeyPipe != null)
            {
                macroKeyPipe.Disconnect();
                macroKeyPipe = null;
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
