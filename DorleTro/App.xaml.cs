using System.Windows;

namespace DorleTro
{
    public partial class App : Application
    {
    }
}
