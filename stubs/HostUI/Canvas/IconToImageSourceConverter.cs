// Stand-in for the host UI's converter from an icon, or an executable's path, to an image.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Ixtelin.Synapse3.Common
{
    public class IconToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is System.Drawing.Icon icon)
                return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            string path = value as string;
            if (string.IsNullOrEmpty(path) || !System.IO.File.Exists(path))
                return null;
            using (System.Drawing.Icon pathIcon = System.Drawing.Icon.ExtractAssociatedIcon(path))
                return Imaging.CreateBitmapSourceFromHIcon(pathIcon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
