using System.Windows;

namespace MelraZo.Services.Account
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
