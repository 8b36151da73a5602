// Assembly attributes of the docking stand-in: the XAML namespace the shell writes its dock site
// elements in (docking:Workspace, docking:TabbedMdiHost).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/docking", "ActiproSoftware.Windows.Controls.Docking")]
