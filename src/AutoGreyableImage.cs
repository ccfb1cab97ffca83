/*
 * Shows an Image's picture in grey while the control is disabled and restores it when the control
 * is enabled again. A static constructor attaches a change callback to the IsEnabled property for
 * this type only. On disable, the callback reloads the bitmap from its URI and wraps it in a grey
 * pixel-format conversion. It also uses the original bitmap as the opacity mask so that
 * transparent areas stay transparent. On enable, it unwraps that conversion.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Diagnostics;



namespace SellaVia.Data.WPF
{
    /// <summary>
    /// Image for SellaVia application. Can easy implement image changing by enabling property.
    /// </summary>
    public class AutoGreyableImage : Image
    {
        static AutoGreyableImage()
        {
            // The default stays true and only the callback is added, so it runs whenever IsEnabled
            // changes on an instance of this type.
            UIElement.IsEnabledProperty.OverrideMetadata(typeof(AutoGreyableImage), new FrameworkPropertyMetadata(true, OnAutoGreyScaleImageIsEnabledPropertyChanged));
        }

        private static void OnAutoGreyScaleImageIsEnabledPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs args)
        {
            AutoGreyableImage image = source as AutoGreyableImage;
            bool newValue = Convert.ToBoolean(args.NewValue);
            try
            {
                if (image != null)
                {
                    if (!newValue)
                    {
                        // The bitmap is rebuilt from the URI text of the current source, so this
                        // works only when Source.ToString yields a URI; any failure ends in the
                        // catch below.
                        BitmapImage bmp = new BitmapImage(new Uri(image.Source.ToString()));
                        image.Source = new FormatConvertedBitmap(bmp, PixelFormats.Gray32Float, null, 0); 
                        image.OpacityMask = new ImageBrush(bmp);                        
                    }
                    else
                    {
                        // The cast expects the grey wrapper made above; if Source is anything else
                        // the cast throws and the catch writes the message.
                        image.Source = ((FormatConvertedBitmap)image.Source).Source;
                        image.OpacityMask = null;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.Message);
            }
        }
    }
}
