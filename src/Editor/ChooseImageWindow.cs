/*
 * Builds a fixed-size picker window with one gray button per image, inside a vertically scrolling
 * wrap panel. The standard images named in the list come first, then any .jpg, .png or .jpeg files
 * found beneath the mod folder. Each button's Tag holds the image name without extension. A click
 * passes that name to the caller's callback and closes the window, so a caller using ShowDialog
 * can read the choice once the dialog returns.
 */
using Telmetra.StarDynasties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telmetra.StarDynasties.Creator.Editor
{
    class ChooseImageWindow : Window
    {
        /// <summary>
        /// Receives the chosen name on each button click, just before the window closes.
        /// </summary>
        private Action<string> ImageSelected;

        public ChooseImageWindow(Action<string> imageSelected, string standardImagesPath, List<string> standardImageList, string standardImagePostfix, int windowWidth, int windowHeight, int imageWidth, string modPath = null)
        {
            ImageSelected = imageSelected;
            Title = "Select Image";
            Width = windowWidth;
            Height = windowHeight;
            ResizeMode = ResizeMode.NoResize;

            WrapPanel panel = new WrapPanel();

            Button button;
            foreach (string standardImageName in standardImageList)
            {
                button = new Button();
                button.Background = Brushes.Gray;
                // The path is plain concatenation of the current directory, a backslash,
                // standardImagesPath, the name and the postfix. So standardImagesPath must end
                // with its own separator, e.g. "Data\Icons\" + "star" + ".png".
                button.Content = GetImage(Directory.GetCurrentDirectory() + "\\" + standardImagesPath + standardImageName + standardImagePostfix, imageWidth);
                button.Click += ImageButton_Click;
                button.Tag = standardImageName;
                panel.Children.Add(button);
            }

            if(modPath != null)
            {
                List<FileInfo> modFiles = new List<FileInfo>();
                DirectoryInfo modPicturesDir = new DirectoryInfo(modPath);
                if(modPicturesDir.Exists)
                {
                    // Each extension is searched separately through all subfolders, so mod buttons
                    // are grouped by extension, not by folder.
                    modFiles.AddRange(modPicturesDir.GetFiles("*.jpg", SearchOption.AllDirectories));
                    modFiles.AddRange(modPicturesDir.GetFiles("*.png", SearchOption.AllDirectories));
                    modFiles.AddRange(modPicturesDir.GetFiles("*.jpeg", SearchOption.AllDirectories));
                }
                foreach (FileInfo modFile in modFiles)
                {
                    // A file named exactly preview.jpg is not offered as a choice.
                    if(modFile.Name != "preview.jpg")
                    {
                        button = new Button();
                        button.Background = Brushes.Gray;
                        button.Content = GetImage(modFile.FullName, imageWidth);
                        button.Click += ImageButton_Click;
                        // Only the bare file name is stored, so a mod file and a standard image
                        // with the same name produce the same selection.
                        button.Tag = Path.GetFileNameWithoutExtension(modFile.Name);
                        panel.Children.Add(button);
                    }
                }
            }

            ScrollViewer scrollViewer = new ScrollViewer();
            scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            scrollViewer.Content = panel;

            AddChild(scrollViewer);
        }

        private Image GetImage(string filename, int width)
        {
            Image image = new Image();
            BitmapImage imageSource = new BitmapImage();
            imageSource.BeginInit();
            // DecodePixelWidth decodes the bitmap at display width instead of full size, and it
            // only takes effect between BeginInit and EndInit.
            image.Width = imageSource.DecodePixelWidth = width;
            imageSource.UriSource = new Uri(filename);
            imageSource.EndInit();
            image.Source = imageSource;
            return image;
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            ImageSelected((sender as Button).Tag as string);
            Close();
        }
    }
}
