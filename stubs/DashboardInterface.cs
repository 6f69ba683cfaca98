// Stand-in for the dashboard's module contract: the interface each module's MainControl
// implements, and the interface version the host expects. The dashboard itself is not here;
// stubs/DashboardHost plays its part.
using System.Windows.Media.Imaging;

namespace DashboardInterface
{
    public static class InterfaceInfo
    {
        public const string INTERFACE_VERSION = "1.0";
    }

    public interface IDashboardInterface
    {
        string interfaceVersion { get; }
        string moduleName { get; }
        void initialize();
        void uninitialize();
        int show();
        int hide();
        bool isPlatformSupported();
        BitmapImage getModuleLogoImage();
        BitmapImage getModuleLogoImage2();
        void ApplyProfile(string strProfileName);
    }
}
