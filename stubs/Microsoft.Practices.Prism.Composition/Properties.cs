// Stands in for Prism 5's XAML namespace mapping of Microsoft.Practices.Prism.Composition.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Regions")]
