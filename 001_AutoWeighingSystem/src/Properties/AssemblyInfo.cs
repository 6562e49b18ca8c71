using System.Windows;

// 自定义控件（机台模板、吸料风机等）的默认样式在本程序集的 Themes/Generic.xaml
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
