/*
 * Extends the parent-node view for a collection node with a control row under its children. The
 * row holds Add with a drop-down of child types (favourites first), an optional sort button that
 * opens the favourites dialog, and a Paste button. Children from MinRemovableChild onward get
 * Remove, plus Copy and Clone when the node allows pasting. A copied child is held in
 * PanelManager.Copy, and Paste appears only where ChildNodeTypesType matches the copy's. Each edit
 * goes to the node first, then Update and a panel refresh bring the display back in line.
 */
using Telmetra.StarDynasties.Engine;
using Telmetra.StarDynasties.Engine.Creator.Editor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Telmetra.StarDynasties.Creator.Editor
{
    class EditorCollectionNodeView : EditorParentNodeView
    {
        private Button AddButton;
        private ComboBox ComboBox;
        private Button SortButton;
        private Button PasteButton;

        private IEditorCollectionNode CollectionNode
        {
            get
            {
                return Node as IEditorCollectionNode;
            }
        }

        /// <summary>
        /// This is the row holding the Add, type, sort and paste controls. It is protected so
        /// subclasses can reach it, and only this class can replace it.
        /// </summary>
        protected StackPanel AddPanel { get; private set; }

        /// <summary>
        /// The sort icon is requested at size 18 to fit the 18-by-18 sort button.
        /// </summary>
        private Image SortIcon = Helper.GetImage(Directory.GetCurrentDirectory() + "\\" + MainWindow.DataSubFolder + "sorticon.png", 18);

        public EditorCollectionNodeView(EditorPanel panelManager, IEditorCollectionNode node, bool isEven) : base(panelManager, node, isEven)
        {
            AddPanel = new StackPanel();
            AddPanel.Margin = new Thickness(0, 2, 0, 2);
            AddPanel.Orientation = Orientation.Horizontal;

            AddButton = new Button();
            AddButton.Tag = Node;
            AddButton.Content = "Add";
            AddButton.Click += CollectionAddButton_Click;
            AddPanel.Children.Add(AddButton);

            ComboBox = new ComboBox();
            ComboBox.Tag = Node;
            PopulateComboBox();

            AddPanel.Children.Add(ComboBox);

            // The sort button appears only when the collection has a child-type key, because
            // favourites are looked up in Config by that key.
            if(!String.IsNullOrEmpty(CollectionNode.ChildNodeTypesType))
            {
                SortButton = new Button();
                SortButton.Margin = new Thickness(10, 0, 0, 0);
                SortButton.VerticalAlignment = VerticalAlignment.Center;
                SortButton.Width = 18;
                SortButton.Height = 18;
                SortButton.Content = SortIcon;
                SortButton.Click += SortButton_Click;
                AddPanel.Children.Add(SortButton);
            }

            PasteButton = new Button();
            PasteButton.Margin = new Thickness(10, 0, 0, 0);
            PasteButton.Content = "Paste*";
            PasteButton.ToolTip =   "WARNING: Pasting a node may leave the story event in an erroneous state!" + Environment.NewLine
                                    + "Make sure that if you clone a node that has a name or other unique identifier" + Environment.NewLine
                                    + "(e.g. if you clone a context element) that you immediately change that name.";
            // Paste is hidden when no valid copy exists or the copy came from a collection with a
            // different child-type key.
            if(PanelManager.Copy.IsInvalid || PanelManager.Copy.ParentChildNodeTypesType != CollectionNode.ChildNodeTypesType)
            {
                PasteButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                PasteButton.Visibility = Visibility.Visible;
            }
            PasteButton.Click += CollectionPasteButton_Click;
            AddPanel.Children.Add(PasteButton);

            ChildrenPanel.Children.Add(AddPanel);
        }

        public override void Update()
        {
            base.Update();
            // The drop-down is repopulated on every Update so favourites changed through the sort
            // dialog take effect in the order.
            PopulateComboBox();
            if (PanelManager.Copy.IsInvalid || PanelManager.Copy.ParentChildNodeTypesType != CollectionNode.ChildNodeTypesType)
            {
                PasteButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                PasteButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Favourites move to the front and keep their relative order, and the rest follow in their
        /// original order. E.g. types [A, B, C, D] with favourites {C, A}: A is inserted at 0, B
        /// appended, C inserted at 1 and D appended, giving [A, C, B, D].
        /// </summary>
        private void PopulateComboBox()
        {
            ComboBox.Items.Clear();
            IList<string> nodeTypes = CollectionNode.GetNodeTypes();
            if(!String.IsNullOrEmpty(CollectionNode.ChildNodeTypesType))
            {
                IList<string> favs = Config.GetFavList(CollectionNode.ChildNodeTypesType);
                if(favs.Count > 0)
                {
                    int favIndex = 0;
                    List<string> newList = new List<string>();
                    for(int i = 0; i < nodeTypes.Count; i++)
                    {
                        if(favs.Contains(nodeTypes[i]))
                        {
                            newList.Insert(favIndex++, nodeTypes[i]);
                        }
                        else
                        {
                            newList.Add(nodeTypes[i]);
                        }
                    }
                    nodeTypes = newList;
                }
            }
            for (int i = 0; i < nodeTypes.Count; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = nodeTypes[i];
                ComboBox.Items.Add(item);
            }
            // A type is auto-selected only when exactly one exists; otherwise Add does nothing
            // until the user picks one.
            if(nodeTypes.Count == 1)
            {
                ComboBox.SelectedIndex = 0;
            }
        }

        protected override StackPanel OnBuildChildContainer(int childIndex, StackPanel childContainer)
        {
            // Children below MinRemovableChild are returned unwrapped, so they get no Remove, Copy
            // or Clone buttons.
            if (childIndex >= CollectionNode.MinRemovableChild)
            {
                StackPanel panel = new StackPanel();
                panel.Orientation = Orientation.Horizontal;
                panel.Children.Add(childContainer);

                if (CollectionNode.CanPaste)
                {
                    Button copyButton = new Button();
                    copyButton.Tag = Node;
                    copyButton.Margin = new Thickness(4, 3, 0, 0);
                    copyButton.VerticalAlignment = VerticalAlignment.Top;
                    copyButton.Content = "Copy*";
                    copyButton.ToolTip =    "Copying a node will allow you to paste it within other collections of the same type" + Environment.NewLine
                                            + "WARNING: Make sure you paste the node after copying it, even if you figured" + Environment.NewLine
                                            + "out you don't really need it. This feature is a bit janky.";
                    copyButton.Click += CopyButton_Click;
                    // The click handlers cast Tag to int, so the child's index must be the Tag's
                    // final value.
                    copyButton.Tag = childIndex;
                    panel.Children.Add(copyButton);

                    Button cloneButton = new Button();
                    cloneButton.Tag = Node;
                    cloneButton.Margin = new Thickness(4, 3, 0, 0);
                    cloneButton.VerticalAlignment = VerticalAlignment.Top;
                    cloneButton.Content = "Clone*";
                    cloneButton.ToolTip =   "Cloning a node will create a duplicate of it (at the bottom of the list)." + Environment.NewLine
                                            + "WARNING: Cloning a node may leave the story event in an erroneous state!" + Environment.NewLine
                                            + "Make sure that if you clone a node that has a name or other unique identifier" + Environment.NewLine
                                            + "(e.g. if you clone a context element) that you immediately change that name.";
                    cloneButton.Click += CloneButton_Click;
                    cloneButton.Tag = childIndex;
                    panel.Children.Add(cloneButton);
                }

                Button removeButton = new Button();
                removeButton.Tag = Node;
                removeButton.Margin = new Thickness(4, 3, 0, 0);
                removeButton.VerticalAlignment = VerticalAlignment.Top;
                removeButton.Content = "Remove";
                removeButton.Click += CollectionRemoveButton_Click;
                removeButton.Tag = childIndex;
                panel.Children.Add(removeButton);

                return panel;
            }
            return childContainer;
        }

        protected virtual void CollectionAddButton_Click(object sender, RoutedEventArgs e)
        {
            if (ComboBox.SelectedIndex != -1)
            {
                // Adds the new child by the type name shown in the selected item.
                CollectionNode.AddChild((String)(ComboBox.SelectedItem as ComboBoxItem).Content);
                PanelManager.Refresh(true);
            }
        }

        private void CollectionRemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // The index was captured when this row was built, so it is the child's position at
            // that time.
            CollectionNode.RemoveChild((int)(sender as Button).Tag);
            PanelManager.Refresh(true);
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            // Stores the copy in the panel-wide Copy, replacing any earlier one. Update then
            // re-evaluates this view's Paste visibility before the panel refresh.
            PanelManager.Copy = CollectionNode.CopyChild((int)(sender as Button).Tag, PanelManager.Pack);
            Update();
            PanelManager.Refresh(true);
        }

        private void CollectionPasteButton_Click(object sender, RoutedEventArgs e)
        {
            CollectionNode.PasteChild(PanelManager.Pack, PanelManager.Copy);
            // The copy is cleared after one paste, so each copy can be pasted once and Paste
            // buttons collapse on their next Update.
            PanelManager.Copy = CollectionNodeChildCopy.Invalid;
            Update();
            PanelManager.Refresh(true);
        }

        private void CloneButton_Click(object sender, RoutedEventArgs e)
        {
            CollectionNode.DuplicateChild((int)(sender as Button).Tag, PanelManager.Pack);
            Update();
            PanelManager.Refresh(true);
        }
        
        private void SortButton_Click(object sender, RoutedEventArgs e)
        {
            ConfigureAddFavs configureWindow = new ConfigureAddFavs();
            configureWindow.Initialize(CollectionNode.ChildNodeTypesType, CollectionNode.GetNodeTypes());
            // ShowDialog blocks, so the refresh runs only after the favourites dialog is closed.
            // The refresh is passed false here, unlike the node edits above.
            configureWindow.ShowDialog();
            PanelManager.Refresh(false);
        }
    }
}
