/*
 * Shows a node with children as a collapsible block: an expand button before the label and an
 * indented panel with one view per child. RebuildChildren keeps three lists aligned by index,
 * namely the child nodes, their views and the panel's elements. It replaces each entry whose child
 * differs and then trims any surplus. Update reconciles first and then updates every child view,
 * so a panel refresh reaches the whole tree. Child views are built with the opposite isEven, so
 * shades alternate by depth.
 */
using Telmetra.StarDynasties.Engine.Creator.Editor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Telmetra.StarDynasties.Creator.Editor
{
    class EditorParentNodeView : EditorNodeView
    {
        /// <summary>
        /// ChildNodeList, ChildViewList and ChildrenPanel.Children must change together; the same
        /// index refers to the same child in all three.
        /// </summary>
        List<IEditorNode> ChildNodeList;
        List<EditorNodeView> ChildViewList;
        Button ExpandButton;

        IEditorParentNode ParentNode { get { return Node as IEditorParentNode; } }

        protected StackPanel ChildrenPanel { get; private set; }
        /// <summary>
        /// Each view loads its own icons at 12 pixels, because a WPF element can have only one
        /// parent.
        /// </summary>
        Image PlusIcon = Helper.GetImage(Directory.GetCurrentDirectory() + "\\" + MainWindow.DataSubFolder + "plusicon.png", 12);
        Image MinusIcon = Helper.GetImage(Directory.GetCurrentDirectory() + "\\" + MainWindow.DataSubFolder + "minusicon.png", 12);
        public EditorParentNodeView(EditorPanel panelManager, IEditorParentNode node, bool isEven): base(panelManager, node, isEven)
        {
            ChildNodeList = new List<IEditorNode>();
            ChildViewList = new List<EditorNodeView>();
            ExpandButton = new Button();
            ExpandButton.VerticalAlignment = VerticalAlignment.Center;
            ExpandButton.Width = 12;
            ExpandButton.Height = 12;
            ExpandButton.Content = MinusIcon;
            ExpandButton.Click += new RoutedEventHandler(ExpandButton_Click);
            // Inserted at position 0 so the button comes before the name and the help icon.
            LabelStackPanel.Children.Insert(0, ExpandButton);
            ChildrenPanel = new StackPanel();
            RebuildChildren();
            Children.Add(Wrap(ChildrenPanel, 1));
        }

        public override void Update()
        {
            base.Update();
            RebuildChildren();
            // Runs over all children, including views just built by this pass.
            for (int i = 0; i < ChildViewList.Count; i++)
            {
                ChildViewList[i].Update();
            }
        }

        void RebuildChildren()
        {
            for (int index = 0; index < ParentNode.NumChildren; index++)
            {
                // Compares by reference, so an entry is kept only while the same child object is
                // still at that index.
                if (ChildNodeList.Count <= index || ParentNode.GetChild(index) != ChildNodeList[index])
                {
                    // With [A, B, C] becoming [A, X, B, C], index 1 replaces B with X, index 2
                    // replaces C with B and index 3 appends C, so every view after an insertion is
                    // rebuilt.
                    if (ChildNodeList.Count > index)
                    {
                        ChildNodeList.RemoveAt(index);
                        ChildViewList.RemoveAt(index);
                        ChildrenPanel.Children.RemoveAt(index);
                    }
                    ChildNodeList.Insert(index, ParentNode.GetChild(index));
                    var childView = PanelManager.GetView(ParentNode.GetChild(index), !IsEven);
                    ChildViewList.Insert(index, childView);
                    var childStackPanel = new StackPanel();
                    childStackPanel.Orientation = Orientation.Horizontal;
                    childStackPanel.Children.Add(childView);
                    childStackPanel.Margin = new Thickness(0, 1, 0, 1);
                    // Whatever OnBuildChildContainer returns takes the child's slot in
                    // ChildrenPanel, which keeps the index-based removals aligned.
                    ChildrenPanel.Children.Insert(index, OnBuildChildContainer(index, childStackPanel));
                }
            }
            // Drops trailing entries when the node now has fewer children than are shown.
            if (ParentNode.NumChildren < ChildNodeList.Count)
            {
                var numRemove = ChildNodeList.Count - ParentNode.NumChildren;
                ChildNodeList.RemoveRange(ParentNode.NumChildren, numRemove);
                ChildViewList.RemoveRange(ParentNode.NumChildren, numRemove);
                ChildrenPanel.Children.RemoveRange(ParentNode.NumChildren, numRemove);
            }
            // The root and nodes with under two children cannot collapse; they are forced open so
            // a lone child cannot stay hidden, with the button and label shown as expanded.
            if (ParentNode.NumChildren < 2 || PanelManager.RootNode == ParentNode)
            {
                ExpandButton.Visibility = Visibility.Collapsed;
                ChildrenPanel.Visibility = Visibility.Visible;
                ExpandButton.Content = MinusIcon;
                Label.Content = Node.Name;
            }
            else
            {
                ExpandButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hook for subclasses to decorate a child's row, given its index; the base returns the row
        /// unchanged.
        /// </summary>
        protected virtual StackPanel OnBuildChildContainer(int childIndex, StackPanel childContainer)
        {
            return childContainer;
        }

        /// <summary>
        /// Collapsing and expanding only change visibility; the child views stay built and keep
        /// updating while hidden.
        /// </summary>
        void ExpandButton_Click(object sender, RoutedEventArgs e)
        {
            if (ChildrenPanel.Visibility == Visibility.Visible)
            {
                ExpandButton.Content = PlusIcon;
                ChildrenPanel.Visibility = Visibility.Collapsed;
                if (Node is IEditorPeekableNode)
                {
                    // A collapsed peekable node shows its ShowIfCollapsed text in parentheses
                    // after the name.
                    Label.Content = Node.Name + " (" + (Node as IEditorPeekableNode).ShowIfCollapsed + ")";
                }
            }
            else
            {
                ExpandButton.Content = MinusIcon;
                ChildrenPanel.Visibility = Visibility.Visible;
                Label.Content = Node.Name;
            }
        }
    }
}
