using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Super_Sequencer_Designer
{
    /// <summary>
    /// A timer value in ms is stored in the chip as a scale index (ClassAdmChip.Adm1266_TimerScales)
    /// and a 6-bit count, and means scale * count. The static helpers do that split and the
    /// rounding to a storable value; the instance converts a timer column to and from the text of a
    /// NumberTextBox, trimming typed values the same way.
    /// </summary>
    public class TimerValueConverter
    {
        public static readonly double MinValue = 0;

        public static readonly double MaxValue = ClassAdmChip.Adm1266_TimerScales.Values.Max() * ClassAdmChip.Adm1266_TimerValueMax;

        /// <summary>
        /// Takes the finest scale whose count still reaches the timeout, so the rounding error is
        /// smallest; e.g. 6.3 gives scale 0.1 and count 63, 50 gives scale 1 and count 50. The
        /// count is rounded to the nearest whole number and clamped to 0..Adm1266_TimerValueMax, so
        /// timeouts above the largest span get the coarsest scale and count 63.
        /// </summary>
        public static void GetScaleValue(double timeout, out int freq, out double freqFactor, out int freqPow)
        {
            freq = ClassAdmChip.Adm1266_TimerScales.Keys.Max();
            foreach (var scale in ClassAdmChip.Adm1266_TimerScales.OrderBy(s => s.Key))
            {
                if (Math.Round(timeout / scale.Value, MidpointRounding.AwayFromZero) <= ClassAdmChip.Adm1266_TimerValueMax)
                {
                    freq = scale.Key;
                    break;
                }
            }

            freqFactor = ClassAdmChip.Adm1266_TimerScales[freq];
            double count = Math.Round(timeout / freqFactor, MidpointRounding.AwayFromZero);
            freqPow = (int)Math.Max(0, Math.Min(count, ClassAdmChip.Adm1266_TimerValueMax));
        }

        /// <summary>
        /// The nearest value the timer can hold, e.g. 6.34 gives 6.3 and 1234 gives 1240 (20 * 62).
        /// The result is rounded to one decimal, the finest scale, so no binary fraction noise is
        /// kept.
        /// </summary>
        public static double GetTrimmedTimerValue(double timeout)
        {
            int freq;
            double freqFactor;
            int freqPow;
            GetScaleValue(timeout, out freq, out freqFactor, out freqPow);
            return Math.Round(freqFactor * freqPow, 1);
        }

        public class ValueConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null || value == DBNull.Value)
                    return string.Empty;

                return System.Convert.ToDouble(value).ToString(culture);
            }

            /// <summary>
            /// Text that is not a number gives no value, and the source keeps its old one.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                double timeout;
                if (!double.TryParse(value as string, NumberStyles.Float, culture, out timeout))
                    return Binding.DoNothing;

                return GetTrimmedTimerValue(timeout);
            }
        }
    }
}
