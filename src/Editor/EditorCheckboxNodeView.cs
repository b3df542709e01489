/*
 * Shows a boolean property as a labelled CheckBox. User clicks write IsChecked to the node and
 * refresh the panel. Update copies the node's value back with the Checked and Unchecked handlers
 * detached, so that copy is not treated as an edit.
 */
using Telmetra.StarDynasties.Engine.Creator.Editor;
using System.Windows;
using System.Windows.Controls;

namespace Telmetra.StarDynasties.Creator.Editor
{
    class EditorCheckboxNodeView : EditorNodeView
    {
        private CheckBox CheckBox;

        private IEditorCheckboxNode CheckboxNode
        {
            get
            {
                return Node as IEditorCheckboxNode;
            }
        }

        public EditorCheckboxNodeView(EditorPanel panelManager, IEditorCheckboxNode node, bool isEven) : base(panelManager, node, isEven)
        {
            Orientation = Orientation.Horizontal;
            Label.Content = Label.Content?.ToString() + ":";

            CheckBox = new CheckBox();
            CheckBox.VerticalAlignment = VerticalAlignment.Center;
            CheckBox.IsChecked = CheckboxNode.IsChecked;
            CheckBox.Checked += CheckBox_Checked;
            CheckBox.Unchecked += CheckBox_Unchecked;
            // The enabled state is read only here; Update does not re-read IsEnabled.
            CheckBox.IsEnabled = CheckboxNode.IsEnabled;
            Children.Add(CheckBox);
        }

        public override void Update()
        {
            base.Update();

            CheckBox.Checked -= CheckBox_Checked;
            CheckBox.Unchecked -= CheckBox_Unchecked;
            CheckBox.IsChecked = CheckboxNode.IsChecked;
            CheckBox.Checked += CheckBox_Checked;
            CheckBox.Unchecked += CheckBox_Unchecked;
        }

        /// <summary>
        /// Checked and Unchecked both call ModifyChecked, because it reads the control's current
        /// state rather than the event.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ModifyChecked();
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            ModifyChecked();
        }

        private void ModifyChecked()
        {
            // A null IsChecked counts as false, and the node is written and the panel refreshed
            // only when the value actually differs.
            if (CheckboxNode.IsChecked != CheckBox.IsChecked.GetValueOrDefault())
            {
                CheckboxNode.IsChecked = CheckBox.IsChecked.GetValueOrDefault();
                PanelManager.Refresh(true);
            }
        }
    }
}
