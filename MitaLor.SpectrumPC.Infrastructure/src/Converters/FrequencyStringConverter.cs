/*
 * Converts between frequencies in hertz and text such as "2.500000 MHz". The static Convert picks
 * a unit from the power of ten of the magnitude and scales the value; the IValueConverter Convert
 * passes double values to it. ConvertBack finds a unit name in the text, removes it and multiplies
 * the remaining number by that unit's power of a thousand, using the same units table.
 */
using System;
using System.Text;
using System.Windows.Data;
using System.Windows;

namespace MitaLor.SpectrumPC.Infrastructure.Converters
{
    [ValueConversion(typeof(double), typeof(string))]
    public class FrequencyStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a double converted to a type that accepts a string is handled; every other case
            // reaches the throw below.
            if (targetType.IsAssignableFrom(typeof(string)))
            {
                if (value.GetType() == typeof(double))
                {
                    return FrequencyStringConverter.Convert((double)value);
                }
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// The unit at index i stands for 10 to the power 3i hertz.
        /// </summary>
        static readonly string[] units = {"Hz", "kHz","MHz","GHz","THz","PHz"};
        public static string Convert(double frequency)
        {
            double freq = 0;
            int units_index = 0;
            bool negative = false;

            // manage negative numbers as an internal condition
            if (frequency < 0)
            {
                negative = true;
                // convert to positive value
                frequency = -frequency;
            }

            if (frequency != 0)
            {
                // The truncated exponent divided by three selects the unit; for 2,500,000 the
                // exponent is 6, the index 2 and freq 2.5. Zero skips this and stays 0 in Hz.
                int exponent = (int)Math.Log10(frequency);
                units_index = exponent / 3;
                freq = frequency/ Math.Pow(10, 3*units_index);
            }
            // Decimals are three per unit step so the text keeps 1 Hz resolution: 2.5 MHz gets six
            // and reads "2.500000 MHz", while plain hertz gets one, as in "0.0 Hz".
            int digits = 1;
            if (units_index > 0 && units_index < units.Length)
            {
                digits = units_index * 3;
            }
            string unit = "???";
            if (units_index >= 0 && units_index < units.Length)
            {
                unit = units[units_index];
            }
            string format = "{0:0." + "".PadRight(digits,'0') + "} {1}";
            // restore negative sign if needed
            return (negative ? "-" : "") + String.Format(format, freq, unit);

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(double))
            {
                throw new NotImplementedException();
            }
            string val = value.ToString();
            bool found = false;
            int index = 0;
            int unit_position = -1;
            // The search runs from the largest unit down because "Hz" also occurs inside every
            // other unit name, so "kHz" must be tried before it.
            for (index = units.Length - 1; index >= 0; index--)
			{
			    unit_position = val.IndexOf(units[index]);
                if (unit_position != -1)
                {
                    found = true;
                    break;
                }
			}
            if (!found)
            {
                throw new FormatException("Frequency Parse");
            }
            // The number is what is left without the unit and the spaces around it, so "2.5MHz",
            // "2.5 MHz" and "MHz 2.5" all read 2.5.
            string freq = val.Remove(unit_position, units[index].Length).Trim();
            // For "2.5 MHz" the index is 2, giving 2.5 times 10 to the 6, or 2,500,000.
            return double.Parse(freq) * Math.Pow(10,index*3);
        }

        #endregion
    }
}
