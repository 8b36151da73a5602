/*
 * Value converter that is also its own markup extension, so XAML can use it inline without
 * declaring a resource: ProvideValue returns the instance, and ConvertBack throws
 * NotSupportedException on every call.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace MitaLor.SpectrumPC.SpecAn.Converters
{
  public class DataToGraphRenderObjectConverter : MarkupExtension, IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      return null;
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
