/*
 * Puts a cap on a collection view: once NumChildren minus MinRemovableChild reaches MaxChildren,
 * the add panel is hidden and an add click is ignored.
 */
using System.Windows.Controls;
using System.Windows;
using Telmetra.StarDynasties.Engine.Creator.Editor;
using System.ComponentModel;

namespace Telmetra.StarDynasties.Creator.Editor
{
    class EditorLimitedCollectionNodeView : EditorCollectionNodeView
    {
        IEditorLimitedCollectionNode LimitedCollectionNode { get { return Node as IEditorLimitedCollectionNode; } }

        public EditorLimitedCollectionNodeView(EditorPanel panelManager, IEditorLimitedCollectionNode node, bool isEven) : base(panelManager, node, isEven)
        {
            // Applies the limit once construction finishes, so the add panel starts with the right
            // visibility.
            Update();
        }

        public override void Update()
        {
            base.Update();
            // Example: 5 children, MinRemovableChild 2 and MaxChildren 3 give 5 - 2 = 3 >= 3, so
            // the panel is hidden; with 4 children, 2 < 3 keeps it visible.
            if (LimitedCollectionNode.NumChildren - LimitedCollectionNode.MinRemovableChild >= LimitedCollectionNode.MaxChildren)
            {
                AddPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                AddPanel.Visibility = Visibility.Visible;
            }
        }

        protected override void CollectionAddButton_Click(object sender, RoutedEventArgs e)
        {
            // Rechecks the limit at click time, so an add never takes the count past the cap even
            // before the panel has been updated.
            if (LimitedCollectionNode.NumChildren - LimitedCollectionNode.MinRemovableChild < LimitedCollectionNode.MaxChildren)
            {
                base.CollectionAddButton_Click(sender, e);
            }
        }

    }
}
