using System.Windows;

// The template of NumericTextBox is in Themes/Generic.xaml of this assembly. Built on Windows only (see EvdeVik.csproj).
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
