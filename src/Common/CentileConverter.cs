/*
 * Scales fractional values to whole hundredths and back for data binding. Convert turns a float,
 * decimal or double into an int by multiplying by 100 and truncating, or turns an int into the
 * float, decimal or double target type by dividing by 100; ConvertBack divides by 100 into
 * whichever of those three types is the target.
 */
using System;
using Windows.UI.Xaml.Data;

namespace SoundSynthLab.Common
{
    public class CentileConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // These checks compare exact runtime types, so a null value or any other numeric type
            // skips every branch.
            if (value?.GetType() == typeof(float)) return FloatToInteger((float)value);
            if (value?.GetType() == typeof(decimal)) return DecimalToInteger((decimal)value);
            if (value?.GetType() == typeof(double)) return DoubleToInteger((double)value);
            if (value?.GetType() == typeof(int))
            {
                if (targetType == typeof(float)) return IntegerToFloat((int)value);
                if (targetType == typeof(decimal)) return IntegerToDecimal((int)value);
                if (targetType == typeof(double)) return IntegerToDouble((int)value);
            }
            // Returned for null, for unlisted types, or for an int whose target type is not float,
            // decimal or double.
            return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // The value is unboxed as a double, so a boxed int here throws; a double 25.0 becomes
            // 0.25.
            if (targetType == typeof(float)) return IntegerToFloat((double)value);
            if (targetType == typeof(decimal)) return IntegerToDecimal((double)value);
            if (targetType == typeof(double)) return IntegerToDouble((double)value);
            return 1;
        }

        /// <summary>
        /// The int cast truncates toward zero, so 1.239 becomes 123.9 and then 123, and -0.5
        /// becomes -50.
        /// </summary>
        private int FloatToInteger(float value) { return (int)(value * 100); }
        private int DecimalToInteger(decimal value) { return (int)(value * 100); }
        private int DoubleToInteger(double value) { return (int)(value * 100); }

        private float IntegerToFloat(double value) { return ((float)value / 100); }
        private decimal IntegerToDecimal(double value) { return ((decimal)value / 100); }
        private double IntegerToDouble(double value) { return (value / 100); }
    }
}
