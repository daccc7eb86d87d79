/*
 * Declares the WPF application class; its constructor adds no behaviour.
 */
namespace MelraZo.Modules.Games
{
    using System.Windows;

    public class App : Application
    {
        public App()
        {
        }
    }
}
