using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TorroNor
{
    class InvertValue : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Unlike ConvertBack, a non-double value throws here uncaught.
            double val = (double)value;
            val = (1.0/val);
            return val;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            try
            {
                // The unboxing cast throws unless value is a boxed double, and the catch then
                // returns UnsetValue, so the binding reports a failed conversion; a zero input
                // gives infinity rather than an exception.
                double val = (double)value;
                val = (1.0 / val);
                return val;
            }
            catch { return DependencyProperty.UnsetValue; }
        }
    }
}
