using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Telmetra.StarDynasties.Creator
{
    internal static class Helper
    {
        /// <summary>
        /// Keyed by file name. A hit reuses that BitmapImage and skips decoding.
        /// </summary>
        static Dictionary<string, BitmapImage> BitmapImageLibrary = new Dictionary<string, BitmapImage>();


        public static Image GetImage(string filename, int width)
        {
            var image = new Image();
            ReloadImage(image, filename, width);
            return image;
        }

        public static void ReloadImage(Image image, string filename, int width)
        {
            try
            {
                image.Width = width;
                BitmapImage bitmapImage;
                if (!BitmapImageLibrary.TryGetValue(filename, out bitmapImage))
                {
                    bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // Decoding at the display width saves memory for large files. The Image has
                    // that same width, so it is shown at the size it was decoded to.
                    bitmapImage.DecodePixelWidth = width;
                    bitmapImage.UriSource = new Uri(filename);
                    bitmapImage.EndInit();
                    BitmapImageLibrary[filename] = bitmapImage;
                }
                // Any failure while creating or loading the bitmap is ignored, and the Image keeps
                // its previous Source.
                image.Source = bitmapImage;
            }
            catch { }
        }
    }
}
