using System.Windows;

namespace valvonix
{
    public partial class App : Application
    {
    }
}
