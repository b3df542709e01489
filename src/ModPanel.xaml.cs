/*
 * Lists the packs of one mod and lets the user create, rename, delete and open packs, delete the
 * whole mod, and choose its preview image. Refresh adds pack names in PackList order, so position
 * i in the list box is PackList[i], and every handler indexes PackList by SelectedIndex. Opening,
 * renaming and deleting are reported to the owner through events. SetCollection has to supply the
 * mod first; a null Collection shows an empty, disabled panel.
 */
using Telmetra.StarDynasties.Engine.Creator;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Telmetra.StarDynasties.Creator
{
    /// <summary>
    /// Interaction logic for ModPanel.xaml
    /// </summary>
    public partial class ModPanel : UserControl
    {
        /// <summary>
        /// Null before SetCollection and again after the mod is deleted.
        /// </summary>
        public IMod Collection { get; private set; }

        /// <summary>The editor requested a pack switch.</summary>
        public event Action<ICreatorPack> SwitchToPackRequested;

        /// <summary>Show a message in the Creator status bar.</summary>
        public event Action<string, bool> ShowMessageRequested;

        /// <summary>Pack renamed.</summary>
        public event Action PackRenamed;

        /// <summary>Deleted.</summary>
        public event Action Deleted;

        public ModPanel()
        {
            InitializeComponent();
        }

        private void CollectionContentsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (CollectionContentsListBox.SelectedIndex == -1)
            {
                PackNameTextbox.IsEnabled = false;
                EditButton.IsEnabled = false;
                DeleteButton.IsEnabled = false;
                WordCountLabel.Content = "";
            }
            else
            {
                PackNameTextbox.IsEnabled = true;
                EditButton.IsEnabled = true;
                DeleteButton.IsEnabled = true;
                // SelectedIndex is used directly as a PackList index, which holds because Refresh
                // fills the list in PackList order.
                PackNameTextbox.Text = Collection.PackList[CollectionContentsListBox.SelectedIndex].Name;
                // Focus moves to the name box, so leaving it afterwards raises LostFocus and
                // commits any rename.
                PackNameTextbox.Focus();
            }
        }

        private void CollectionContentsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (CollectionContentsListBox.SelectedIndex != -1)
                EditPack(CollectionContentsListBox.SelectedIndex);
        }

        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            var newPack = Collection.CreateNewPack();
            Refresh();
            // This assumes CreateNewPack appends, so the new pack is the last entry. Refresh clears
            // the list first, so the selection must be set after it.
            CollectionContentsListBox.SelectedIndex = Collection.PackList.Count - 1;
            if (ShowMessageRequested != null)
                ShowMessageRequested("Created new pack: " + newPack.Name, false);
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            if (CollectionContentsListBox.SelectedIndex != -1)
                EditPack(CollectionContentsListBox.SelectedIndex);
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            if (CollectionContentsListBox.SelectedIndex != -1)
            {
                var result = MessageBox.Show("Are you sure you want to delete this pack?", "Please Confirm", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (result == MessageBoxResult.No) return;

                // The pack is found by list position, then the list is rebuilt, which clears the
                // selection.
                Collection.DeletePack(Collection.PackList[CollectionContentsListBox.SelectedIndex]);
                Refresh();
                if (ShowMessageRequested != null)
                    ShowMessageRequested("Deleted pack", false);
            }
        }

        private void DeleteCollectionButton_Click(object sender, RoutedEventArgs e)
        {
            var result = MessageBox.Show("Are you sure you want to delete this mod and all the contained packs?", "Please Confirm", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
            if (result == MessageBoxResult.No) return;

            // Collection is cleared after the folder is deleted, so the TextChanged guard and
            // Refresh treat the panel as empty. Deleted then lets the owner respond.
            CreatorHelper.DeleteCollection(Collection.Path);
            Collection = null;
            if (Deleted != null) Deleted();
        }

        private void PackNameTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // When IsValidPackName rejects the edited text, the stored name is put back. Assigning
            // Text raises TextChanged again with that stored name.
            if (Collection != null && CollectionContentsListBox.SelectedIndex != -1)
            {
                if (!Collection.IsValidPackName(PackNameTextbox.Text))
                {
                    PackNameTextbox.Text = Collection.PackList[CollectionContentsListBox.SelectedIndex].Name;
                }
            }
        }

        private void PackNameTextbox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Both LostFocus and Enter call RenamePack. RenamePack only acts when the name
            // differs, so pressing Enter and then leaving the box renames just once.
            RenamePack(CollectionContentsListBox.SelectedIndex, PackNameTextbox.Text);
        }

        private void PackNameTextbox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                RenamePack(CollectionContentsListBox.SelectedIndex, PackNameTextbox.Text);
        }

        public void SetCollection(IMod collection)
        {
            Collection = collection;
            Refresh();
        }

        public void Refresh()
        {
            // A cleared list has no selection, so the selected-pack fields below are reset.
            CollectionContentsListBox.Items.Clear();

            if (Collection != null)
            {
                FolderLabel.Content = "Folder: " + Collection.Path;
                for (int i = 0; i < Collection.PackList.Count; i++)
                {
                    CollectionContentsListBox.Items.Add(Collection.PackList[i].Name);
                }
                PacksLabel.Content = "Mod is a Collection of " + Collection.PackList.Count + " Packs:";

                NewButton.IsEnabled = true;
                EditButton.IsEnabled = false;
                DeleteButton.IsEnabled = false;

                // update preview image
                if (File.Exists(Collection.Path + @"\preview.jpg"))
                {
                    // The preview is read from the fixed name preview.jpg in the mod folder.
                    var src = new BitmapImage();
                    src.BeginInit();
                    // OnLoad reads the whole file during EndInit, so the file is not held open.
                    // This lets ChoosePreviewImageButton_Clicked overwrite it later.
                    src.CacheOption = BitmapCacheOption.OnLoad;
                    // IgnoreImageCache makes WPF read the file again rather than reuse an image
                    // already cached for the same path, so a replaced preview shows up.
                    src.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    src.UriSource = new Uri(Collection.Path + @"\preview.jpg");
                    src.EndInit();
                    PreviewImage.Source = src;
                }
                else
                {
                    PreviewImage.Source = null;
                }

                if (CollectionContentsListBox.SelectedIndex != -1)
                    PackNameTextbox.Text = Collection.PackList[CollectionContentsListBox.SelectedIndex].Name;
                else
                {
                    PackNameTextbox.Text = null;
                    WordCountLabel.Content = "";
                }
            }
            else
            {
                FolderLabel.Content = "Folder: ";
                PacksLabel.Content = "";
                NewButton.IsEnabled = false;
                EditButton.IsEnabled = false;
                DeleteButton.IsEnabled = false;
                PackNameTextbox.Text = "";
                WordCountLabel.Content = "";
            }
        }

        private void RenamePack(int packIndex, string name)
        {
            // -1 means no pack is selected. An unchanged name is also skipped, which avoids a
            // second rename and message when Enter is followed by a focus loss.
            if (packIndex != -1 && Collection.PackList[packIndex].Name != name)
            {
                Collection.SetPackName(Collection.PackList[packIndex], name);
                // Refresh clears the selection, so the index is set again after it. That raises
                // SelectionChanged, which refills the name box and gives it focus.
                Refresh();
                CollectionContentsListBox.SelectedIndex = packIndex;
                if (ShowMessageRequested != null)
                    ShowMessageRequested("Updated pack name to: " + name, false);

                if (PackRenamed != null) PackRenamed();
            }
        }

        private void EditPack(int packIndex)
        {
            if (SwitchToPackRequested != null)
                SwitchToPackRequested(Collection.PackList[packIndex]);
        }

        private void ChoosePreviewImageButton_Clicked(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();

            // The dialog opens in the mod folder, where preview.jpg is written.
            openFileDialog.InitialDirectory = Collection.Path;
            openFileDialog.Filter = "JPG Image Files (*.jpg)|*.jpg";

            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    // Passing true overwrites any existing preview. A failed copy is ignored and
                    // leaves the previous image in place.
                    File.Copy(openFileDialog.FileName, Collection.Path + @"\preview.jpg", true);
                }
                catch { }
            }

            // This also runs when the dialog is cancelled. It reloads the preview and clears the
            // pack selection.
            Refresh();
        }
    }
}
