/*
 * Two WPF value converters for the license dialog's bindings, each exposing a shared static
 * Instance. LicenseDialogColorConverter turns the binding's converter parameter, a color key, into
 * a SolidColorBrush and caches the resolved Color per key. LicenseDialogImageLoader turns the
 * parameter, a file name, into a BitmapImage loaded from the controller's wizard theme folder.
 * Both ignore the bound value and support only one-way conversion.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Markup;
using TELTATRO.AppKit;
using System.Globalization;
using TELTATRO.CoreKit;

namespace TELTATRO.LicensingWpfKit
{
    public class LicenseDialogColorConverter : IValueConverter
    {
        public static LicenseDialogColorConverter Instance = new LicenseDialogColorConverter();

        /// <summary>
        /// Cache from key to resolved Color, filled lazily by Convert and shared by every binding
        /// that uses the same converter object.
        /// </summary>
        private Dictionary<string, Color> mColorMap;
        public Dictionary<string, Color> ColorMap
        {
            get
            {
                return mColorMap;
            }
        }
        public LicenseDialogColorConverter()
        {
            mColorMap = new Dictionary<string, Color>();
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null parameter yields a white brush without touching the cache.
            Color color = Colors.White;

            if (parameter != null)
            {
                string colorKey = parameter.ToString();

                // On a cache miss the key is parsed as a color name or hex string, e.g. "Red" or
                // "#FF0000". An unparsable key becomes white, and that result is cached too, so a
                // bad key is parsed only once.
                if (!mColorMap.TryGetValue(colorKey, out color))
                {
                    try
                    {
                        color = (Color)ColorConverter.ConvertFromString(colorKey);
                    }
                    catch
                    {
                        color = Colors.White;
                    }

                    mColorMap.Add(colorKey, color);
                }
            }

            // A new brush is created on every call; only the Color is cached.
            return new SolidColorBrush(color);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class LicenseDialogImageLoader : IValueConverter
    {
        public static LicenseDialogImageLoader Instance = new LicenseDialogImageLoader();
        /// <summary>
        /// While this is null, every conversion returns UnsetValue.
        /// </summary>
        public ILicenseUIController Controller { get; set; }

        public static object LoadImage(string file, IUrl wizardResourcePath)
        {
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(System.IO.Path.Combine(wizardResourcePath.ToFileSystemPath(), file));
            // Missing or zero-length files return UnsetValue, which makes the binding fall back to
            // its FallbackValue or the property default.
            if (fileInfo.Exists && fileInfo.Length > 0)
            {
                BitmapImage logo = new BitmapImage();
                try
                {
                    logo.BeginInit();
                    // OnLoad reads the whole image during EndInit, so the file is not kept open
                    // and decoding errors surface inside this try block.
                    logo.CacheOption = BitmapCacheOption.OnLoad;
                    logo.UriSource = new Uri(fileInfo.FullName);
                    logo.EndInit();
                    return logo;
                }
                catch
                {
                    return DependencyProperty.UnsetValue;
                }
            }

            return DependencyProperty.UnsetValue;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
                return DependencyProperty.UnsetValue;

            if (Controller != null)
            {
                string imagePath = parameter.ToString();
                // The parameter is a path relative to the theme folder, combined with it in
                // LoadImage.
                IUrl wizardResourcePath = Controller.WizardThemePath;
                return LoadImage(imagePath, wizardResourcePath);
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
