using System.Windows;

// Generic.xaml in this assembly holds the default templates of its custom controls.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
