using System;
using System.Windows.Forms;
using VALRADOR.Data.Waterfall;
using VALRADOR.Data.Waterfall.Forms;

namespace WaterfallViewerExample
{
  /// <summary>
  /// Shows the .wfl recording named on the command line in a WaterfallViewer filling a Form.
  /// </summary>
  static class Program
  {
    [STAThread]
    static void Main(string[] args)
    {
      using (var waterfall = WaterfallDataSource.Open(args[0], true))
      using (var form = new Form { Text = args[0], Width = 800, Height = 600 })
      {
        form.Controls.Add(new WaterfallViewer { Dock = DockStyle.Fill, Waterfall = waterfall });
        Application.Run(form);
      }
    }
  }
}
