/*
 * Shows an icon property as a preview image with a Change button and, when the node allows it, a
 * drop-down of sixteen fixed colours. Standard icons are the .png files in the data Icons folder,
 * listed once by the static constructor. Other names are looked up as .jpg, .png or .jpeg under
 * the mod folder, with hits cached per view. When nothing is found, the node's default icon is
 * shown. Change opens ChooseImageWindow over both sources, and RefreshState re-syncs the image and
 * colours on construction and on each Update.
 */
using Telmetra.StarDynasties.Engine.Creator.Editor;
using Telmetra.StarDynasties.Engine.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Image = System.Windows.Controls.Image;
using ColorLibrary = Telmetra.StarDynasties.Engine.UI.ColorLibrary;

namespace Telmetra.StarDynasties.Creator.Editor
{
    class EditorIconPickerNodeView : EditorNodeView
    {
        private static string IconFolder;
        private static List<string> IconList;
        /// <summary>
        /// Holds the same names as IconList, for quick checks of whether an icon name is a standard
        /// icon.
        /// </summary>
        private static HashSet<string> IconSet;
        /// <summary>
        /// A colour's position in this list is its drop-down index, and the selection handler maps
        /// the index straight back to it, so the order must match the items built in RefreshState.
        /// </summary>
        private static List<RGBColor> RGBColorList;
        private static List<SolidColorBrush> BrushList;

        private string ModPath;

        static EditorIconPickerNodeView()
        {
            IconFolder = MainWindow.DataSubFolder + "Icons\\";

            IconSet = new HashSet<string>();

            RGBColorList = new List<RGBColor>()
            {
                RGBColors.White, ColorLibrary.Red, ColorLibrary.Positive, ColorLibrary.Yellow, ColorLibrary.Cyan,
                ColorLibrary.Purple, ColorLibrary.RankRuler, ColorLibrary.RankNoble, ColorLibrary.Red2, ColorLibrary.Yellow2,
                ColorLibrary.Cyan2, ColorLibrary.Purple2, ColorLibrary.Red3, ColorLibrary.Yellow3, ColorLibrary.Cyan3, ColorLibrary.Purple3
            };
            // BrushList matches RGBColorList index for index; RefreshState uses only its count and
            // builds a fresh brush for each item.
            BrushList = RGBColorList.Select(c => new SolidColorBrush(FromRGBColor(c))).ToList();

            IconList = new List<string>();
            foreach (string filePath in Directory.GetFiles(IconFolder))
            {
                if (filePath.EndsWith(".png"))
                {
                    string fileName = filePath.Substring(filePath.LastIndexOf('\\') + 1);
                    fileName = fileName.Substring(0, fileName.LastIndexOf('.'));
                    IconList.Add(fileName);
                    IconSet.Add(fileName);
                }
            }
        }

        private static System.Windows.Media.Color FromRGBColor(RGBColor color)
        {
            // Channels in the range 0 to 1 are multiplied by 255 and truncated to bytes, e.g. 0.5
            // becomes 127.
            return System.Windows.Media.Color.FromArgb((byte)(color.Alpha * 255), (byte)(color.Red * 255), (byte)(color.Green * 255), (byte)(color.Blue * 255));
        }

        private Image Image;
        private ComboBox ComboBox;

        private IEditorIconPickerNode IconPickerNode
        {
            get
            {
                return Node as IEditorIconPickerNode;
            }
        }

        /// <summary>
        /// Only successful mod lookups are cached, so a name that is not found is searched again on
        /// every refresh.
        /// </summary>
        private Dictionary<String, String> ModFileNameToPath = new Dictionary<String, String>();

        public EditorIconPickerNodeView(EditorPanel panelManager, IEditorNode node, bool isEven, string modPath) : base(panelManager, node, isEven)
        {
            ModPath = modPath;

            StackPanel buttonPanel = new StackPanel();
            buttonPanel.Background = Brushes.Gray;

            Image = new Image();
            buttonPanel.Children.Add(Image);

            Button button = new Button();
            button.Content = "Change";
            buttonPanel.Children.Add(button);
            button.Click += ModifyButton_Click;

            ComboBox = new ComboBox();
            ComboBox.SelectionChanged += ComboBox_SelectionChanged;

            LabelStackPanel.Children.Add(buttonPanel);
            LabelStackPanel.Children.Add(ComboBox);

            RefreshState();
        }

        public override void Update()
        {
            base.Update();

            RefreshState();
        }

        private void RefreshState()
        {
            // A name found among the standard icons always loads from the Icons folder, even if a
            // mod file has the same name.
            if (IconSet.Contains(IconPickerNode.GetIconName()))
            {
                Helper.ReloadImage(Image, Directory.GetCurrentDirectory() + "\\" + IconFolder + IconPickerNode.GetIconName() + ".png", 32);
            }
            else
            {
                string searchName = IconPickerNode.GetIconName();
                string filePath;
                // On a cache miss, the first match wins, with the .jpg search before .png and .png
                // before .jpeg.
                if (!ModFileNameToPath.TryGetValue(searchName, out filePath))
                {
                    List<FileInfo> modFiles = new List<FileInfo>();
                    DirectoryInfo modPicturesDir = new DirectoryInfo(ModPath);
                    if (modPicturesDir.Exists)
                    {
                        modFiles.AddRange(modPicturesDir.GetFiles(searchName + ".jpg", SearchOption.AllDirectories));
                        modFiles.AddRange(modPicturesDir.GetFiles(searchName + ".png", SearchOption.AllDirectories));
                        modFiles.AddRange(modPicturesDir.GetFiles(searchName + ".jpeg", SearchOption.AllDirectories));
                    }
                    if (modFiles.Count > 0)
                    {
                        filePath = modFiles[0].FullName;   
                        ModFileNameToPath[searchName] = filePath;
                    }
                }
                // filePath stays null when the cache misses and no file is found, which selects
                // the default icon.
                if (String.IsNullOrEmpty(filePath))
                {
                    Helper.ReloadImage(Image, Directory.GetCurrentDirectory() + "\\" + IconFolder + IconPickerNode.DefaultIconName + ".png", 32);
                }
                else
                {
                    Helper.ReloadImage(Image, filePath, 32);
                }
            }
            if (IconPickerNode.CanPickColor)
            {
                ComboBox.Visibility = Visibility.Visible;
                // The handler is detached while the items are cleared and rebuilt, so selection
                // changes made here do not write to the node.
                ComboBox.SelectionChanged -= ComboBox_SelectionChanged;

                ComboBox.Items.Clear();
                RGBColor color = IconPickerNode.GetColor();
                for (int i = 0; i < BrushList.Count; i++)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    Rectangle rectangle = new Rectangle();
                    rectangle.Width = 32;
                    rectangle.Height = 32;
                    rectangle.Fill = new SolidColorBrush(FromRGBColor(RGBColorList[i]));
                    item.Content = rectangle;

                    ComboBox.Items.Add(item);
                    // Colours are matched with AreClose rather than exact equality, and if none is
                    // close, nothing is selected.
                    if (RGBColor.AreClose(RGBColorList[i], color))
                    {
                        ComboBox.SelectedItem = item;
                    }
                }

                ComboBox.SelectionChanged += ComboBox_SelectionChanged;
            }
            else
            {
                ComboBox.Visibility = Visibility.Collapsed;
            }

        }

        private void ModifyButton_Click(object sender, RoutedEventArgs e)
        {
            String selectedIcon = IconPickerNode.GetIconName();

            // The callback only updates the local selectedIcon. ShowDialog blocks, so the name is
            // compared after the window closes and stored on the node only if it changed. Closing
            // without a pick leaves the old name and causes no refresh.
            ChooseImageWindow chooseIconWindow = new ChooseImageWindow(
                s => selectedIcon = s,
                IconFolder,
                IconList, 
                ".png",
                500,
                500,
                32,
                ModPath);

            chooseIconWindow.ShowDialog();

            if (selectedIcon != IconPickerNode.GetIconName())
            {
                IconPickerNode.SetIconName(selectedIcon);
                PanelManager.Refresh(true);
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index goes straight into RGBColorList, in the same order the items were built.
            RGBColor newColor = RGBColorList[ComboBox.SelectedIndex];
            if (!RGBColor.AreClose(newColor, IconPickerNode.GetColor()))
            {
                IconPickerNode.SetColor(newColor);
                PanelManager.Refresh(true);
            }
        }
    }
}
