namespace DbrResources.Converters
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A size to readable text: 1536 gives "1.5 KB". The parameter may name the unit of the value ("MB" by default, as the program's sizes are, or "bytes", "KB"...).
    /// Same Convert as an IValueConverter, without the WPF interface, so that the view models using it also run where WPF is absent.
    /// </summary>
    public class SizeToTextConverter
    {
        private static readonly string[] Units = { "bytes", "KB", "MB", "GB", "TB", "PB" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }

            double size = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            int unit = parameter == null ? 2 : Math.Max(0, Array.FindIndex(Units, u => string.Equals(u, parameter.ToString(), StringComparison.OrdinalIgnoreCase)));
            while (unit < Units.Length - 1 && Math.Round(size, 1) >= 1024)
            {
                size /= 1024;
                unit++;
            }

            return string.Format(culture ?? CultureInfo.CurrentCulture, "{0:0.#} {1}", size, Units[unit]);
        }
    }
}
