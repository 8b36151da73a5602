// Stand-in for the Xceed WPF toolkit's DateTimeUpDown, which is not served: a plain WPF control
// holding a nullable DateTime Value (two-way by default), shown as text in a TextBox that commits
// as it is typed (a text that is no time yet does not convert). Only what 012's GoToTime.xaml uses.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Lets the user see and type a date and time.
    /// </summary>
    public class DateTimeUpDown : ContentControl
    {
        /// <summary>
        /// The chosen date and time; null when none.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime?), typeof(DateTimeUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public DateTimeUpDown()
        {
            TextBox text = new TextBox();
            text.SetBinding(TextBox.TextProperty, new Binding("Value")
            {
                Source = this,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                ConverterCulture = CultureInfo.CurrentCulture,
                TargetNullValue = string.Empty
            });
            this.Content = text;
        }

        /// <summary>
        /// The chosen date and time; null when none.
        /// </summary>
        public DateTime? Value
        {
            get { return (DateTime?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }
}
