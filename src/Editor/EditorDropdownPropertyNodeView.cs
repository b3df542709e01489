/*
 * Shows a choice property whose items come from the node's DropdownState: each ValueArr entry
 * becomes an item, and SelectedIndex marks the current one. A user pick goes to SetSelectedIndex,
 * followed by a panel refresh. Update rebuilds the items with the handler detached, so the rebuild
 * does not write back.
 */
using Telmetra.StarDynasties.Engine.Creator.Editor;
using System.Windows;
using System.Windows.Controls;

namespace Telmetra.StarDynasties.Creator.Editor
{
    class EditorDropdownPropertyNodeView : EditorNodeView
    {
        private ComboBox ComboBox;

        private IEditorDropdownPropertyNode DropdownPropertyNode
        {
            get
            {
                return Node as IEditorDropdownPropertyNode;
            }
        }

        public EditorDropdownPropertyNodeView(EditorPanel panelManager, IEditorDropdownPropertyNode node, bool isEven) : base(panelManager, node, isEven)
        {
            Orientation = Orientation.Horizontal;

            Label.Content = Label.Content?.ToString() + ":";

            ComboBox = new ComboBox();
            ComboBox.VerticalAlignment = VerticalAlignment.Center;

            RefreshComboBoxContents();

            ComboBox.SelectionChanged += DropdownProperty_SelectionChanged;
            Children.Add(ComboBox);
        }

        public override void Update()
        {
            base.Update();

            ComboBox.SelectionChanged -= DropdownProperty_SelectionChanged;
            RefreshComboBoxContents();
            ComboBox.SelectionChanged += DropdownProperty_SelectionChanged;
        }

        private void DropdownProperty_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The node is written only when the index differs, so re-selecting the current item
            // causes no refresh.
            if (DropdownPropertyNode.GetState().SelectedIndex != ComboBox.SelectedIndex)
            {
                DropdownPropertyNode.SetSelectedIndex(ComboBox.SelectedIndex);
                PanelManager.Refresh(true);
            }
        }

        private void RefreshComboBoxContents()
        {
            // Rebuilding the items each time lets the list of values change between updates, not
            // just the selection.
            ComboBox.Items.Clear();

            DropdownState state = DropdownPropertyNode.GetState();

            for (int i = 0; i < state.ValueArr.Length; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = state.ValueArr[i];
                ComboBox.Items.Add(item);

                // If SelectedIndex matches no position, e.g. -1, no item is selected.
                if (state.SelectedIndex == i)
                {
                    ComboBox.SelectedItem = item;
                }
            }
        }
    }
}
