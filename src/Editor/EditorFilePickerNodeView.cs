/*
 * Lets the user pick a file for an editor node from a combo box, and writes the chosen file name
 * back into the node. The constructor scans the mod folder once, including subfolders, for files
 * with the node's extension and keeps them in FileList. RefreshState rebuilds the combo items from
 * that fixed list on creation and on every Update, and selects the entry matching the node's
 * current Filename. The selection handler is detached during each rebuild, so only user choices
 * reach the node and trigger a panel refresh.
 */
using Telmetra.StarDynasties.Engine.Creator.Editor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;

namespace Telmetra.StarDynasties.Creator.Editor
{
    class EditorFilePickerNodeView : EditorNodeView
    {
        /// <summary>
        /// The as-cast gives null for a node that does not implement the picker interface; the
        /// constructor only accepts such nodes, so this holds for views built here.
        /// </summary>
        private IEditorFilePickerNode FilePickerNode { get { return Node as IEditorFilePickerNode; } }

        private readonly ComboBox ComboBox;
        /// <summary>
        /// Filled once in the constructor; files added to the folder later do not show until a new
        /// view is built.
        /// </summary>
        private readonly List<FileInfo> FileList = new List<FileInfo>();

        public EditorFilePickerNodeView(EditorPanel panelManager, IEditorFilePickerNode node, bool isEven, string modPath) : base(panelManager, node, isEven)
        {
            if (modPath == null) throw new ArgumentNullException("modPath");

            // A null or empty constraint becomes "*", giving the pattern "*.*"; a constraint of
            // "xml" gives "*.xml", so the constraint is expected without a leading dot.
            var postfix = string.IsNullOrEmpty(FilePickerNode.ExtensionConstraint) ? "*" : FilePickerNode.ExtensionConstraint;
            var directory = new DirectoryInfo(modPath);
            if (!directory.Exists) throw new ArgumentException("That path does not exist", "modPath");
            // Subfolders are searched, but only FileInfo.Name, without its folder, is shown and
            // stored, so same-named files in different subfolders appear as identical entries.
            FileList.AddRange(directory.GetFiles("*." + postfix, SearchOption.AllDirectories));

            ComboBox = new ComboBox();
            ComboBox.SelectionChanged += ComboBox_SelectionChanged;
            Label.Content += ":";
            LabelStackPanel.Children.Add(ComboBox);

            // Fills the combo box before the view is first shown.
            RefreshState();
        }

        public override void Update()
        {
            base.Update();

            // Re-syncs the combo box with the node's Filename after the base view has updated.
            RefreshState();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index -1 means nothing is selected, which clears the node's file name to null.
            if (ComboBox.SelectedIndex == -1)
                FilePickerNode.Filename = null;
            else
                FilePickerNode.Filename = (string)((ComboBoxItem)ComboBox.SelectedItem).Content;
            PanelManager.Refresh(true);
        }

        private void RefreshState()
        {
            // Clearing the items drops the selection to -1; with the handler attached, that would
            // null the node's Filename and refresh the panel in the middle of the rebuild.
            ComboBox.SelectionChanged -= ComboBox_SelectionChanged;
            ComboBox.Items.Clear();
            for (int i = 0; i < FileList.Count; i++)
            {
                var item = new ComboBoxItem()
                {
                    Content = FileList[i].Name
                };
                ComboBox.Items.Add(item);

                // Matching uses case-sensitive ordinal string equality; if several items match,
                // the last one stays selected, and if none match, nothing is selected while the
                // node keeps its Filename.
                if (FileList[i].Name == FilePickerNode.Filename)
                    ComboBox.SelectedItem = item;
            }
            ComboBox.SelectionChanged += ComboBox_SelectionChanged;
        }
    }
}
