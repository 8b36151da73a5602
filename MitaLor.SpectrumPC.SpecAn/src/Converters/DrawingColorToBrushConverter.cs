using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace MitaLor.SpectrumPC.SpecAn.Converters
{
  /// <summary>
  /// Shows a System.Drawing.Color, the colour type of a trace, as a WPF brush; one-way only. Used
  /// inline as a markup extension, like DataToGraphRenderObjectConverter.
  /// </summary>
  public class DrawingColorToBrushConverter : MarkupExtension, IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      var color = (System.Drawing.Color)value;
      return new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }

    #endregion

    public override object ProvideValue(IServiceProvider serviceProvider)
    {
      return this;
    }
  }
}
