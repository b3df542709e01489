/*
 * Hosts the main window, which swaps three panels (mod contents, pack contents and the item
 * editor) inside Contents, showing one at a time in response to menu clicks and panel events.
 * IsCurrentSaveDirty tracks unsaved work; SaveMenuItem's enabled state and a trailing "*" in the
 * title follow it, and new, open and close ask for confirmation while it is set. UpdateTitle
 * rebuilds the title from whichever mod, pack and editor item are loaded and visible. The static
 * constructor fixes the working directory before any instance exists, so the relative config, data
 * and help paths resolve. Translation-spreadsheet commands derive core and config folders from the
 * mods path, and the language entries restart the process.
 */
using Microsoft.Win32;
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.Data;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace Telmetra.StarDynasties.Creator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Relative to the current directory; the static constructor may move that directory and
        /// rewrite DataSubFolder.
        /// </summary>
        internal static string ConfigSubFolder = "Config\\";
        internal static string DataSubFolder = "Data\\";
        /// <summary>
        /// Used only when the constructor receives no mods path and this folder exists.
        /// </summary>
        internal static string ModsPathInDevEnvironment = "C:\\Development\\Unity\\StarDynasties\\Mods";

        private static readonly SolidColorBrush NonErrorMessageBackground = SystemColors.WindowBrush;
        /// <summary>
        /// Opaque colour with full red and half-strength green and blue, a light red.
        /// </summary>
        private static readonly SolidColorBrush ErrorMessageBackground = new SolidColorBrush(Color.FromArgb(0xff, 0xff, 0x80, 0x80));

        /// <summary>
        /// May remain null; GetPaths then refuses the spreadsheet commands, and the open dialog
        /// keeps its default folder.
        /// </summary>
        private string ModsPath;
        private ModPanel ModPanel;
        private CreatorPackPanel PackPanel;
        private Editor.EditorPanel EditorPanel;

        /// <summary>
        /// Set by any mod, pack or editor change; cleared by a successful save, by opening a mod
        /// and by deleting one.
        /// </summary>
        private bool IsCurrentSaveDirty;

        /// <summary>
        /// Runs once, before the first MainWindow is used. When started in a folder whose path ends
        /// in "Creator", the working directory moves up a level and DataSubFolder gains the
        /// "Creator\" prefix, so data and the help file still resolve, while ConfigSubFolder now
        /// resolves in the parent.
        /// </summary>
        static MainWindow()
        {
            if (Directory.GetCurrentDirectory().EndsWith("Creator"))
            {
                Directory.SetCurrentDirectory("..\\");
                DataSubFolder = "Creator\\Data\\";
            }
        }

        public MainWindow(string modsPath)
        {
            ModsPath = modsPath;
            // Only a null argument falls back; an empty string is kept as given.
            if (ModsPath == null && new DirectoryInfo(ModsPathInDevEnvironment).Exists)
            {
                ModsPath = ModsPathInDevEnvironment;
            }

            // Must run first, because Contents and the menu items used below are created from the
            // XAML.
            InitializeComponent();

            ModPanel = new ModPanel();
            ModPanel.SwitchToPackRequested += CollectionPanel_SwitchToPackRequested;
            // Deleted has two handlers, run in subscription order; the reset in
            // CollectionPanel_Deleted runs last, so the dirty flag ends false.
            ModPanel.Deleted += CollectionPanel_Dirtied;
            ModPanel.Deleted += CollectionPanel_Deleted;
            ModPanel.PackRenamed += UpdateTitle;
            ModPanel.ShowMessageRequested += ShowMessage;
            // Every panel starts collapsed until a mod is opened.
            ModPanel.Visibility = System.Windows.Visibility.Collapsed;
            Contents.Children.Add(ModPanel);

            PackPanel = new CreatorPackPanel();
            PackPanel.EditorRequested += PackPanel_EditorRequested;
            PackPanel.Modified += PackPanel_Modified;
            PackPanel.ShowMessageRequested += ShowMessage;
            PackPanel.Visibility = System.Windows.Visibility.Collapsed;
            Contents.Children.Add(PackPanel);

            // The editor gets the other two panels so it can reach the current mod and pack.
            EditorPanel = new Editor.EditorPanel(ModPanel, PackPanel);
            EditorPanel.Message += ShowMessage;
            EditorPanel.Modified += EditorPanel_Modified;
            EditorPanel.Visibility = System.Windows.Visibility.Collapsed;
            Contents.Children.Add(EditorPanel);

            IsCurrentSaveDirty = false;

            // Must precede the reads of Main.Language and Config below.
            Main.Start();

            // Disables the menu entry for the language already loaded, so only the other one can
            // be chosen.
            if (Main.Language == Engine.Language.EnglishUK) //Change translation menu to show which language is loaded
            {
                SwitchToEngHeader.IsEnabled = false;
            }
            else if (Main.Language == Engine.Language.German)
            {
                SwitchToDEHeader.IsEnabled = false;
            }
            TranslationMenu.Visibility = System.Windows.Visibility.Collapsed;

            // A stored size of zero or less falls back to the window's current font size.
            int fontSize = Config.GetValue("FontSize");
            if (fontSize <= 0)
            {
                fontSize = (int)Application.Current.MainWindow.FontSize;
            }

            if (EngineToggles.UseSteam == false)
            {
                SteamWarning.Visibility = System.Windows.Visibility.Visible;
            }

            Application.Current.MainWindow.FontSize = fontSize;
        }

        #region GUI Events
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Prompts only when there are unsaved changes; No cancels the close, Yes closes
            // without saving.
            if (IsCurrentSaveDirty && MessageBox.Show("Are you sure? The changes to the current mod will be lost", "Exit Creator", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                e.Cancel = true;
            }
        }

        private void FileNewItem_Click(object sender, RoutedEventArgs e)
        {
            if (IsCurrentSaveDirty && MessageBox.Show("Are you sure? The changes to the current mod will be lost", "New Mod", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }

            // Modal; NewCollectionPath stays null unless the user pressed Create.
            var window = new NewCollectionWindow();
            window.Initialize(ModsPath);
            window.ShowDialog();
            if (!string.IsNullOrEmpty(window.NewCollectionPath))
            {
                OpenCollection(CreatorHelper.CreateOrLoad(window.NewCollectionPath));
                ShowMessage("New Mod Created");
            }
        }

        private void FileOpenItem_Click(object sender, RoutedEventArgs e)
        {
            if (IsCurrentSaveDirty && MessageBox.Show("Are you sure? The changes to the current mod will be lost", "Open Existing Mod", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
            {
                return;
            }

            var dialog = new OpenFileDialog();
            if (!string.IsNullOrEmpty(ModsPath))
            {
                dialog.InitialDirectory = ModsPath;
            }
            // Only files named mod.xml can be chosen; the mod is identified by their folder.
            dialog.Filter = "Mod Definition Files (mod.xml)|mod.xml";
            if (dialog.ShowDialog() == true)
            {
                string path = dialog.FileName;
                // Cuts at the last backslash to keep the folder: "X\MyMod\mod.xml" becomes
                // "X\MyMod".
                path = path.Substring(0, path.LastIndexOf('\\'));
                OpenCollection(CreatorHelper.CreateOrLoad(path));
                ShowMessage("Opened Existing Mod");
            }
        }

        private void FileSaveMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // If saving throws, the lines below are skipped, so the dirty flag, save item and
                // title stay as they were.
                ModPanel.Collection.SaveAllPackContents();
                IsCurrentSaveDirty = false;
                SaveMenuItem.IsEnabled = false;

                ModPanel.Refresh();
                UpdateTitle();

                ShowMessage("Mod saved");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Save Failed", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void FileExitItem_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ModContentsMenuHeader_Click(object sender, RoutedEventArgs e)
        {
            // Like the other view switches, this hides the overlay and every other panel before
            // showing one.
            OverlayMessage.Visibility = Visibility.Collapsed;
            ModPanel.Visibility = Visibility.Visible;
            PackPanel.Visibility = Visibility.Collapsed;
            EditorPanel.Visibility = Visibility.Collapsed;
            ModPanel.Refresh();
            UpdateTitle();
            ShowMessage("Showing contents of mod");
        }

        private void PackContentsMenuHeader_Click(object sender, RoutedEventArgs e)
        {
            OverlayMessage.Visibility = Visibility.Collapsed;
            ModPanel.Visibility = Visibility.Collapsed;
            EditorPanel.Visibility = Visibility.Collapsed;
            PackPanel.Visibility = Visibility.Visible;
            PackPanel.Refresh();
            UpdateTitle();
        }

        private void IncreaseFontSize_Click(object sender, RoutedEventArgs e)
        {
            // Persisted as an int, so a fractional size is stored truncated.
            Application.Current.MainWindow.FontSize += 1.0;
            Config.SetValue("FontSize", (int)Application.Current.MainWindow.FontSize);
        }

        private void DecreaseFontSize_Click(object sender, RoutedEventArgs e)
        {
            // The size stops at one, since WPF refuses a font size of zero or less.
            Application.Current.MainWindow.FontSize = Math.Max(1.0, Application.Current.MainWindow.FontSize - 1.0);
            Config.SetValue("FontSize", (int)Application.Current.MainWindow.FontSize);
        }

        private void HelpMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The help file path depends on DataSubFolder as set by the static constructor.
            System.Windows.Forms.Help.ShowHelp(null, Directory.GetCurrentDirectory() + "\\" + DataSubFolder + "creator.chm");
        }
        #endregion

        #region Panel Events
        private void CollectionPanel_SwitchToPackRequested(ICreatorPack pack)
        {
            // The pack is set before the panel is shown; enabling the pack menu entry then lets
            // the user come back to it.
            PackPanel.SetPack(ModPanel.Collection, pack);

            OverlayMessage.Visibility = Visibility.Collapsed;
            ModPanel.Visibility = Visibility.Collapsed;
            EditorPanel.Visibility = Visibility.Collapsed;
            PackPanel.Visibility = Visibility.Visible;

            PackContentsMenuHeader.IsEnabled = true;

            UpdateTitle();
            ShowMessage("Showing contents of pack: " + PackPanel.Pack.Name);
        }

        private void CollectionPanel_Dirtied()
        {
            IsCurrentSaveDirty = true;
            SaveMenuItem.IsEnabled = true;
            UpdateTitle();
        }

        /// <summary>
        /// Menu entries stay disabled until another mod is opened.
        /// </summary>
        private void CollectionPanel_Deleted()
        {
            ModPanel.Visibility = Visibility.Collapsed;
            UpdateTitle();
            SaveMenuItem.IsEnabled = false;
            ModContentsMenuHeader.IsEnabled = false;
            PackContentsMenuHeader.IsEnabled = false;
            IsCurrentSaveDirty = false;
            ShowMessage("Deleted Mod");
        }

        /// <summary>
        /// Opening always clears the dirty flag; Save is enabled only when CompareTo returns
        /// exactly -1, meaning the mod was saved on an older game version than Main.Version.
        /// </summary>
        private void OpenCollection(IMod collection)
        {
            ModPanel.SetCollection(collection);

            OverlayMessage.Visibility = Visibility.Collapsed;
            ModPanel.Visibility = Visibility.Visible;
            EditorPanel.Visibility = Visibility.Collapsed;
            PackPanel.Visibility = Visibility.Collapsed;

            IsCurrentSaveDirty = false;
            SaveMenuItem.IsEnabled = collection.SavedOnGameVersion.CompareTo(Main.Version) == -1;
            ModContentsMenuHeader.IsEnabled = true;
            PackContentsMenuHeader.IsEnabled = false;

            UpdateTitle();
        }

        /// <summary>
        /// Builds the title from scratch on each call: base name, then " - " and the mod name, the
        /// pack name when the pack panel or editor is visible, the editor item's name when the
        /// editor is visible, and "*" when dirty.
        /// </summary>
        private void UpdateTitle()
        {
            Title = "Star Dynasties Creator";
            if (ModPanel != null && ModPanel.Collection != null)
            {
                Title += " - " + ModPanel.Collection.Name;
                // && binds tighter than ||, so a visible editor enters this branch on its own,
                // without the PackPanel checks.
                if (PackPanel != null && PackPanel.Pack != null && PackPanel.Visibility == Visibility.Visible || EditorPanel.Visibility == Visibility.Visible)
                {
                    Title += " - " + PackPanel.Pack.Name;
                    if (EditorPanel != null && EditorPanel.RootNode != null && EditorPanel.Visibility == Visibility.Visible)
                    {
                        Title += " - " + EditorPanel.RootNode.CreateableName;
                    }
                }
                // The star is added only while a mod is loaded.
                if (IsCurrentSaveDirty) Title += "*";
            }
        }

        /// <summary>
        /// Calls inside this class pass only the message; the panel events subscribed in the
        /// constructor may pass isError.
        /// </summary>
        private void ShowMessage(string message, bool isError = false)
        {
            MessageLabel.Content = message;
            if (isError)
                MessageLabel.Background = ErrorMessageBackground;
            else
                MessageLabel.Background = NonErrorMessageBackground;
        }

        /// <summary>
        /// Hides the pack panel and shows the editor before the item is loaded into it.
        /// </summary>
        private void PackPanel_EditorRequested(ICreateable obj)
        {
            PackPanel.Visibility = Visibility.Collapsed;
            EditorPanel.Visibility = Visibility.Visible;
            EditorPanel.SetCreateable(obj);
            UpdateTitle();
        }

        /// <summary>
        /// Same effect as a pack change: the mod is marked unsaved.
        /// </summary>
        private void EditorPanel_Modified()
        {
            IsCurrentSaveDirty = true;
            SaveMenuItem.IsEnabled = true;
            UpdateTitle();
        }

        private void PackPanel_Modified()
        {
            IsCurrentSaveDirty = true;
            SaveMenuItem.IsEnabled = true;
            UpdateTitle();
        }
        #endregion

        #region Lockit
        /// <summary>
        /// Every spreadsheet command first needs GetPaths, which fails when no mods path is known.
        /// </summary>
        private void GenerateLockit_Click(object sender, RoutedEventArgs e)
        {
            string corePath, configPath;
            if (GetPaths(out corePath, out configPath))
                LockitHelper.GenerateNew(corePath, configPath);
        }

        private void UpdateLockit_Click(object sender, RoutedEventArgs e)
        {
            string corePath, configPath;
            if (GetPaths(out corePath, out configPath))
            {
                // Asks for an existing spreadsheet, which GenerateDelta compares against the
                // current text.
                var openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "Excel Files (*.xlsx)|*.xlsx";
                if (openFileDialog.ShowDialog() == true)
                    LockitHelper.GenerateDelta(openFileDialog.FileName, corePath, configPath);
            }
        }

        private void ImportLockit_Click(object sender, RoutedEventArgs e)
        {
            string corePath, configPath;
            if (!GetPaths(out corePath, out configPath))
                return;

            string oldLockitFilePath, newTranslationFilePath;
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Excel Files (*.xlsx)|*.xlsx";
            openFileDialog.Title = "Choose Lockit File";
            // Only an explicit false cancels; a null dialog result carries on.
            if (openFileDialog.ShowDialog() == false) return;
            oldLockitFilePath = openFileDialog.FileName;

            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "CSV Files (*.csv)|*.csv";
            saveFileDialog.Title = "Choose CSV File to Create or Overwrite";
            // The dialog's result is ignored; an empty FileName is treated as cancel.
            saveFileDialog.ShowDialog();
            if (saveFileDialog.FileName != "")
            {
                newTranslationFilePath = saveFileDialog.FileName;
                LockitHelper.ImportTranslatedLockit(oldLockitFilePath, corePath, configPath, newTranslationFilePath);
            }
        }

        /// <summary>
        /// If ModsPath ends in "Mods", those four characters become "Core": "D:\Game\Mods" gives
        /// "D:\Game\Core". Otherwise the last five characters are dropped and "Core\" added:
        /// "D:\Game\Mods\" gives "D:\Game\Core\".
        /// </summary>
        private bool GetPaths(out string corePath, out string configPath)
        {
            if (ModsPath == null)
            {
                MessageBox.Show("The editor needs to have been loaded directly from the game for this function to work.");
                corePath = configPath = null;
                return false;
            }
            // Resolved against the current directory, so it depends on the static constructor.
            var configDirectory = new DirectoryInfo(ConfigSubFolder);
            configPath = configDirectory.FullName;
            if (ModsPath.EndsWith("Mods"))
            {
                corePath = ModsPath.Substring(0, ModsPath.Length - 4) + "Core";
            }
            else
            {
                corePath = ModsPath.Substring(0, ModsPath.Length - 5) + "Core\\";
            }
            return true;
        }
        #endregion

        #region Language & Dynamic Text
        private void DynamicTextTester_Clicked(object sender, RoutedEventArgs e)
        {
            var window = new DynamicTextTesterWindow();
            window.Show();
        }

        /// <summary>
        /// The language is stored for the next start; a new copy of this executable is launched,
        /// then this instance shuts down.
        /// </summary>
        private void SwitchToEngHeader_Click(object sender, RoutedEventArgs e)
        {
            Main.SetLanguageOnNextStart(Engine.Language.EnglishUK);
            System.Diagnostics.Process.Start(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            Application.Current.Shutdown();
        }

        private void SwitchToDEHeader_Click(object sender, RoutedEventArgs e)
        {
            Main.SetLanguageOnNextStart(Engine.Language.German);
            System.Diagnostics.Process.Start(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);
            Application.Current.Shutdown();
        }
        #endregion
    }
}
