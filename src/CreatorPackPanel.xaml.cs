/*
 * Shows the contents of one creator pack, sorted by name, and the types of item it can create. It
 * lets the user create, edit, copy, delete and import items. The list boxes hold only name and
 * type strings, so each action maps the selected name back to its object through
 * Pack.GetCreatables. Opening an item is left to whoever handles EditorRequested. Modified and
 * ShowMessageRequested report changes to the owner. SetPack has to run first, because the handlers
 * use Pack and Collection without null checks.
 */
using Telmetra.StarDynasties.Engine.Creator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telmetra.StarDynasties.Creator
{
    /// <summary>
    /// Interaction logic for CreatorPackPanel.xaml
    /// </summary>
    public partial class CreatorPackPanel : UserControl
    {
        /// <summary>
        /// The mod that owns Pack; here it is used only to import another pack file's contents.
        /// </summary>
        private IMod Collection;
        public ICreatorPack Pack { get; private set; }

        public event Action<ICreateable> EditorRequested;

        public event Action Modified;

        /// <summary>Show a message in the Creator status bar.</summary>
        public event Action<string, bool> ShowMessageRequested;

        public CreatorPackPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Refresh is called at once, so the lists match the new pack straight away.
        /// </summary>
        public void SetPack(IMod collection, ICreatorPack pack)
        {
            Collection = collection;
            Pack = pack;
            Refresh();
        }

        public void Refresh()
        {
            PackContentsListBox.Items.Clear();

            var contents = Pack.GetCreatables().ToList();
            // Names are compared with string.CompareTo, which is culture-sensitive. Each later
            // lookup finds an object by its displayed name, so if two items share a name,
            // FirstOrDefault returns the first one.
            contents.Sort((c1, c2) => c1.CreateableName.CompareTo(c2.CreateableName));
            foreach (var creatable in contents)
                PackContentsListBox.Items.Add(creatable.CreateableName);
            CreatablesLabel.Content = "Items in Pack (" + PackContentsListBox.Items.Count + "):";

            // Clearing the list drops its selection, so the buttons that need a selection are
            // switched off after it. They come back on only through the SelectionChanged handlers.
            EditButton.IsEnabled = false;
            DeleteButton.IsEnabled = false;
            CopyButton.IsEnabled = false;

            CreateableTypeListBox.Items.Clear();
            foreach (string t in Pack.GetCreateableTypes())
                CreateableTypeListBox.Items.Add(t);
            CreateButton.IsEnabled = false;
        }

        /// <summary>
        /// Any change turns the buttons on, even when the change leaves nothing selected.
        /// </summary>
        private void PackContentsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            EditButton.IsEnabled = true;
            DeleteButton.IsEnabled = true;
            CopyButton.IsEnabled = true;
        }

        private void PackContentsListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (PackContentsListBox.SelectedIndex != -1)
                Edit();
        }

        private void CreateableTypeListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CreateButton.IsEnabled = true;
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            Create();
        }

        private void CreateableTypeListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (CreateableTypeListBox.SelectedIndex != -1)
                Create();
        }

        private void EditButton_Click(object sender, RoutedEventArgs e)
        {
            Edit();
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Holding either Shift key skips the confirmation, so a run of deletions needs no
            // dialog each time.
            if (!Keyboard.IsKeyDown(Key.LeftShift) && !Keyboard.IsKeyDown(Key.RightShift))
            {
                var result = MessageBox.Show("Are you sure you want to delete this event?" + Environment.NewLine + Environment.NewLine +
                    "Note: If you hold down Shift while clicking Delete, this confirmation window will not be shown", "Delete Createable", MessageBoxButton.YesNo, MessageBoxImage.Exclamation);
                if (result == MessageBoxResult.No)
                    return;
            }

            string name = (string)PackContentsListBox.SelectedItem;
            var creatable = Pack.GetCreatables().FirstOrDefault(c => c.CreateableName == name);
            // The list is rebuilt after removal, which clears the selection and disables Edit,
            // Delete and Copy.
            Pack.Remove(creatable);
            Refresh();
            if (ShowMessageRequested != null)
                ShowMessageRequested("Deleted " + name, false);

            if (Modified != null)
                Modified();
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            var source = Pack.GetCreatables().FirstOrDefault(c => c.CreateableName == (string)PackContentsListBox.SelectedItem);
            // The copy goes straight to the editor. The list is not refreshed here, so it appears
            // only at the next Refresh.
            var copy = Pack.CreateCopy(source);

            if (EditorRequested != null)
                EditorRequested(copy);

            if (Modified != null)
                Modified();
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();

            openFileDialog.Title = "Choose a pack. The contents of that pack will be imported into this pack.";
            openFileDialog.Filter = "Creator Pack Files (*.xml)|*.xml";

            if (openFileDialog.ShowDialog() == true)
            {
                // A chosen file whose name ends in "mod.xml" is skipped with no message; any other
                // file is merged into this pack.
                if (!openFileDialog.FileName.EndsWith("mod.xml"))
                {
                    Collection.ImportPackContents(openFileDialog.FileName, Pack);
                    Refresh();
                    if (ShowMessageRequested != null)
                        ShowMessageRequested("Imported contents from " + openFileDialog.FileName, false);

                    if (Modified != null) Modified();
                }
            }
        }

        private void Create()
        {
            // Refresh runs before EditorRequested, so the new item is already listed when its
            // editor opens.
            var creatable = Pack.CreateNew((string)CreateableTypeListBox.SelectedItem);
            Refresh();

            if (EditorRequested != null)
                EditorRequested(creatable);

            if (Modified != null)
                Modified();
        }

        /// <summary>
        /// Only opens the editor; nothing here raises Modified.
        /// </summary>
        private void Edit()
        {
            var creatable = Pack.GetCreatables().FirstOrDefault(c => c.CreateableName == (string)PackContentsListBox.SelectedItem);

            if (EditorRequested != null)
                EditorRequested(creatable);
        }
    }
}
