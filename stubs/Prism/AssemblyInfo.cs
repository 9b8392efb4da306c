/*
 * Stand-in for Prism (Prism.Core, Prism.Wpf and Prism.DryIoc), which NuGet does not serve here: maps
 * the XAML namespace that the portal's markup uses onto the stand-in's namespaces.
 */
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.DryIoc")]
