/*
 * Turns a bool selected flag into the image path for a scene's background, giving the selected
 * image for true. Conversion runs only one way.
 */
using System;
using System.Windows.Data;

namespace RenderClient.Control
{
    public class SceneSelectStatusToBgPathConverter:IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-bool value makes this cast throw.
            if ((bool)value)
                return "/Images/场景背景selected.png";
            return "/Images/场景背景.png";
        }

        public object  ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
