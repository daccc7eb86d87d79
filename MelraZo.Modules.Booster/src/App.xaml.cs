using System.Windows;

namespace MelraZo.Modules.Booster
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
    }
}
