// Assembly attributes of the Prism stand-in: the XAML namespace under which the region attached
// properties (RegionManager.RegionName) are written in XAML.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://www.codeplex.com/prism", "Microsoft.Practices.Prism.Regions")]
