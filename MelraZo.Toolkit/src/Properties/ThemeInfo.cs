using System.Windows;

// The default styles of the controls (FlipView, the inline dialogs) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
