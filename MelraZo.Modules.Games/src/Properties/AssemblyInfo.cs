using System.Windows;

// Themes/Generic.xaml holds the default styles of the module's controls.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
