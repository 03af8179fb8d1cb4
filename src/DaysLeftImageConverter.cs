/*
 * Turns the trial days left into a countdown image. The day count comes from the Controller
 * property, not from the bound value. It is clamped to 0..45 and made into a two-digit file name
 * that LicenseDialogImageLoader loads.
 */
namespace TELTATRO.LicensingWpfKit
{
    using TELTATRO.LicensingKit;
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class DaysLeftImageConverter : IValueConverter
    {
        public static readonly int smMaxTrialImages = 45;

        public static DaysLeftImageConverter Instance = new DaysLeftImageConverter();

        #region Implementation of IValueConverter

        public ITrialDaysLeftController Controller { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null parameter yields UnsetValue; otherwise the parameter's content is ignored.
            if (parameter == null)
            {
                return DependencyProperty.UnsetValue;
            }

            var days = 0;
            // Without a Controller, days stays 0 and the 00 image is used.
            if (Controller != null)
            {
                days = Controller.TrialDaysLeft;
            }

            if (days < 0)
            {
                days = 0;
            }

            if (days > smMaxTrialImages)
            {
                days = smMaxTrialImages;
            }

            // For example, 7 days gives CountDownDays\07.png, -3 gives 00.png and 60 gives 45.png.
            var fileName = string.Format(@"CountDownDays\{0:00}.png", days);
            return LicenseDialogImageLoader.Instance.Convert(value, targetType, fileName, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
