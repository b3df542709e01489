/*
 * Shows an image-valued editor node as a 350-pixel preview with a Change button that opens an
 * image chooser. A static constructor indexes the .jpg files of two data folders once per process
 * into shared name lists and sets, and each instance looks these up by its node's folder.
 * RefreshImage turns the node's current value into a file: first among the indexed names, then by
 * searching the mod folder, and otherwise the node's default image. Picking a new image writes it
 * to the node and refreshes the whole panel, which reaches Update here through the parent views
 * and reloads the preview.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using Telmetra.StarDynasties.Engine.Creator.Editor;
using System.IO;
using System.Windows.Media.Imaging;
using System.Collections.Generic;

namespace Telmetra.StarDynasties.Creator.Editor
{
    class EditorImageNodeView : EditorNodeView
    {
        /// <summary>
        /// Maps a folder name to its image names in the order GetFiles returned them; this list
        /// goes to the chooser window, and ImageInFolderSet holds the same names for fast
        /// membership tests.
        /// </summary>
        static Dictionary<string, List<string>> ImageInFolderList;
        static Dictionary<string, HashSet<string>> ImageInFolderSet;
        static EditorImageNodeView()
        {
            ImageInFolderList = new Dictionary<string, List<string>>();
            ImageInFolderSet = new Dictionary<string, HashSet<string>>();
            // Only these two folders are indexed, so a node whose ImageSetEditorFolder names any
            // other folder makes the instance constructor throw on the dictionary lookup.
            LoadImagesInFolder("UpdateImages");
            LoadImagesInFolder("InstallationImages");
        }
        static void LoadImagesInFolder(string folderName)
        {
            var list = new List<string>();
            var set = new HashSet<string>();
            foreach (var fileName in Directory.GetFiles(MainWindow.DataSubFolder + folderName + "\\"))
            {
                // The suffix test is case-sensitive, so a file ending in ".JPG" is not indexed.
                if (fileName.EndsWith(".jpg"))
                {
                    // Strips the directory and the extension, so "...\UpdateImages\Cruiser.jpg"
                    // becomes "Cruiser", which is the form node values take, since RefreshImage
                    // appends ".jpg" to them.
                    var name = fileName.Substring(fileName.LastIndexOf('\\') + 1);
                    name = name.Substring(0, name.LastIndexOf('.'));
                    list.Add(name);
                    set.Add(name);
                }
            }
            ImageInFolderList[folderName] = list;
            ImageInFolderSet[folderName] = set;
        }
        
        string ImageFolder;
        List<string> ImageList;
        HashSet<string> ImageSet;
        string ModPath;

        IEditorImageNode ImageNode { get { return Node as IEditorImageNode; } }
        Image Image;
        BitmapImage BitmapImage;
        /// <summary>
        /// Caches mod image names already found on disk, so the recursive search runs once per
        /// found name per view; names that were not found are not cached and are searched again on
        /// every refresh.
        /// </summary>
        Dictionary<string, string> ModFileNameToPath = new Dictionary<string,string>();
        public EditorImageNodeView(EditorPanel panelManager, IEditorNode node, bool isEven, string modPath) : base(panelManager, node, isEven) {
            ModPath = modPath;
            // Ends with a backslash so a file name can be appended directly; the path stays
            // relative to the working directory until RefreshImage prefixes it.
            ImageFolder = MainWindow.DataSubFolder + ImageNode.ImageSetEditorFolder + "\\";
            ImageList = ImageInFolderList[ImageNode.ImageSetEditorFolder];
            ImageSet = ImageInFolderSet[ImageNode.ImageSetEditorFolder];
            var stackPanel = new StackPanel();
            Image = new Image();
            RefreshImage();

            stackPanel.Children.Add(Image);

            // Change Button
            Button modifyButton = new Button();
            modifyButton.Content = "Change";
            modifyButton.Click += new RoutedEventHandler(ModifyButton_Click);

            stackPanel.Children.Add(modifyButton);

            Children.Add(Wrap(stackPanel, 1));
        }

        public override void Update()
        {
            base.Update();
            RefreshImage();
        }
        void ModifyButton_Click(object sender, RoutedEventArgs e) {
            var selectedImage = ImageNode.GetValue();
            // The callback overwrites the local selectedImage; if it is never invoked,
            // selectedImage keeps the current value and the comparison below sees no change.
            var chooseImageWindow = new ChooseImageWindow(s => { selectedImage = s; }, ImageFolder, ImageList, ".jpg", 850, 600, 200, ModPath);
            chooseImageWindow.ShowDialog();
            if (selectedImage != ImageNode.GetValue())
            {
                ImageNode.SetValue(selectedImage);
                // Refresh updates the views from the root and raises Modified; this preview is
                // reloaded by that pass.
                PanelManager.Refresh();
            }
        }

        void RefreshImage()
        {
            // A fresh BitmapImage is needed each time because its source can only be set between
            // BeginInit and EndInit.
            BitmapImage = new BitmapImage();
            BitmapImage.BeginInit();
            // Decoding at the 350-pixel display width keeps large images from being held in memory
            // at full size.
            Image.Width = BitmapImage.DecodePixelWidth = 350;
            if (ImageSet.Contains(ImageNode.GetValue()))
            {
                BitmapImage.UriSource = new Uri(Directory.GetCurrentDirectory() +  "\\" + ImageFolder + ImageNode.GetValue() + ".jpg");
            }
            else
            {
                // well we can have a custom file now
                string filePath;
                if (!ModFileNameToPath.TryGetValue(ImageNode.GetValue(), out filePath))
                {
                    List<FileInfo> files = new List<FileInfo>();
                    var modFolder = new DirectoryInfo(ModPath);
                    if (modFolder.Exists)
                    {
                        // Searches all subfolders for .jpg, then .png, then .jpeg, and takes the
                        // first hit, so a .jpg anywhere in the mod wins over a .png with the same
                        // name.
                        files.AddRange(modFolder.GetFiles(ImageNode.GetValue() + ".jpg", SearchOption.AllDirectories));
                        files.AddRange(modFolder.GetFiles(ImageNode.GetValue() + ".png", SearchOption.AllDirectories)); //Getting png files
                        files.AddRange(modFolder.GetFiles(ImageNode.GetValue() + ".jpeg", SearchOption.AllDirectories)); //Getting jpeg files
                    }
                    if (files.Count > 0)
                    {
                        filePath = files[0].FullName;
                        ModFileNameToPath[ImageNode.GetValue()] = filePath;
                    }
                }

                // filePath stays null when neither the cache nor the search found a file,
                // including when the mod folder does not exist; then the node's default name is
                // loaded from the data folder.
                if (string.IsNullOrEmpty(filePath))
                {
                    BitmapImage.UriSource = new Uri(Directory.GetCurrentDirectory() + "\\" + ImageFolder + ImageNode.DefaultValue + ".jpg");
                }
                else
                {
                    BitmapImage.UriSource = new Uri(filePath);
                }
            }
            
            BitmapImage.EndInit();
            Image.Source = BitmapImage;
        }
    }
}
