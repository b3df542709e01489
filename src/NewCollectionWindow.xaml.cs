/*
 * Asks for a parent folder and a mod name, and yields their combined path in NewCollectionPath.
 * Initialize must be called after construction and before the dialog is shown; it arms
 * IsClosingWithoutCreate, so any close except through the Create button leaves NewCollectionPath
 * null. Each name edit removes characters not allowed in file names, rebuilds the path and enables
 * Create only when the name is non-empty. Changing the parent folder reruns that rebuild with the
 * current name.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Telmetra.StarDynasties.Creator
{
    /// <summary>
    /// Interaction logic for NewCollectionWindow.xaml
    /// </summary>
    public partial class NewCollectionWindow : Window
    {
        public string NewCollectionPath { get; private set; }
        private string ParentPath = null;
        /// <summary>
        /// False until Initialize arms it; if Initialize is skipped, closing keeps whatever path
        /// was built.
        /// </summary>
        private bool IsClosingWithoutCreate = false;

        public NewCollectionWindow()
        {
            InitializeComponent();
        }

        public void Initialize(string parentPath)
        {
            // SetParentPath reruns the name handler, which can build a path from existing text, so
            // the path is reset to null after it.
            SetParentPath(parentPath);

            NewCollectionPath = null;
            this.CreateModButton.IsEnabled = false;

            ModFolderLabel.Content = "Mod Folder:";
            IsClosingWithoutCreate = true;
        }

        private void ChangeParentPathButton_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                // Browsing starts at the current parent; an empty or whitespace-only choice is
                // ignored.
                dialog.SelectedPath = ParentPath;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
                {
                    SetParentPath(dialog.SelectedPath);
                }
            }
        }

        /// <summary>
        /// Also called with null arguments from SetParentPath, so it must not use sender or e.
        /// </summary>
        private void ModNameTextbox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var invalidChars = Path.GetInvalidFileNameChars();
            // Strips backslashes and every invalid file-name character: "My:Mod" becomes "MyMod".
            string newModName = ModNameTextbox.Text.Replace("\\", "");
            for (int i = 0; i < invalidChars.Length; i++)
                newModName = newModName.Replace(invalidChars[i].ToString(), "");

            // When characters were removed, writing Text back raises TextChanged again; that pass
            // finds nothing to strip.
            ModNameTextbox.Text = newModName;
            // An empty name clears the path but leaves the label showing the previous folder.
            if (string.IsNullOrEmpty(newModName))
            {
                NewCollectionPath = null;
            }
            else
            {
                // Parent "D:\Mods" and name "MyMod" give "D:\Mods\MyMod"; a null parent gives
                // "\MyMod".
                NewCollectionPath = ParentPath + "\\" + newModName;
                ModFolderLabel.Content = "Mod Folder: " + NewCollectionPath;
            }

            this.CreateModButton.IsEnabled = !string.IsNullOrEmpty(NewCollectionPath);
        }

        private void CreateModButton_Click(object sender, RoutedEventArgs e)
        {
            // Cleared before Close, so Window_Closing keeps the path.
            IsClosingWithoutCreate = false;
            this.Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Any close other than Create, such as the title-bar button, discards the path.
            if (IsClosingWithoutCreate)
                NewCollectionPath = null;
        }

        private void SetParentPath(string parentPath)
        {
            ParentPath = parentPath;
            ParentFolderLabel.Content = ParentPath;
            // Rebuilds the mod path from the typed name under the new parent.
            ModNameTextbox_TextChanged(null, null);
        }
    }
}
