/*
 * Shows a string property as a labelled WPF TextBox and writes edits back to the node. The
 * constructor sizes the box from the node's Size: Tiny and Small are single-line, Medium wraps,
 * and any other size wraps and accepts Return. Edits commit on focus loss or, except for Large, on
 * Return, and only when the text differs from the stored value. A successful set refreshes the
 * panel, while a returned error restores the stored text and reports the error.
 */
#region USING DIRECTIVES

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telmetra.StarDynasties.Engine.Creator.Editor;

#endregion

namespace Telmetra.StarDynasties.Creator.Editor
{
    internal class EditorStringPropertyNodeView : EditorNodeView
    {
        private const int TinyWidth = 100;
        private const int SmallWidth = 250;
        private const int MediumWidth = 350;
        private const int MediumHeight = 50;
        private const int LargeWidth = 350;
        private const int LargeHeight = 100;
        private TextBox TextBox;

        /// <summary>
        /// Yields null if Node isn't an IEditorStringPropertyNode, though the constructor only
        /// takes that type.
        /// </summary>
        private IEditorStringPropertyNode StringPropertyNode
        {
            get { return Node as IEditorStringPropertyNode; }
        }

        #region CONSTRUCTORS

        public EditorStringPropertyNodeView(EditorPanel panelManager, IEditorStringPropertyNode node, bool isEven)
            : base(panelManager, node, isEven)
        {
            Orientation = Orientation.Horizontal;
            Label.Content += ":";
            TextBox = new TextBox();

            if (StringPropertyNode.Size == StringPropertySize.Tiny)
            {
                TextBox.VerticalAlignment = VerticalAlignment.Center;
                TextBox.Width = TinyWidth;
            }
            else if (StringPropertyNode.Size == StringPropertySize.Small)
            {
                TextBox.VerticalAlignment = VerticalAlignment.Center;
                TextBox.Width = SmallWidth;
            }
            else if (StringPropertyNode.Size == StringPropertySize.Medium)
            {
                TextBox.Width = MediumWidth;
                TextBox.Height = MediumHeight;
                TextBox.TextWrapping = TextWrapping.Wrap;
            }
            else
            {
                // Any size other than Tiny, Small or Medium lands here.
                TextBox.Width = LargeWidth;
                TextBox.Height = LargeHeight;
                TextBox.TextWrapping = TextWrapping.Wrap;
                TextBox.AcceptsReturn = true;
            }

            TextBox.Text = StringPropertyNode.GetValue();
            TextBox.LostKeyboardFocus += StringProperty_LostKeyboardFocus;
            TextBox.KeyUp += StringProperty_KeyUp;
            Children.Add(TextBox);
        }

        #endregion

        #region METHODS

        public override void Update()
        {
            base.Update();
            // Re-reads the stored value, discarding any uncommitted text in the box.
            TextBox.Text = StringPropertyNode.GetValue();
        }

        #endregion

        #region EVENT HANDLERS

        private void StringProperty_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            StringProperty_Changed();
        }

        private void StringProperty_KeyUp(object sender, KeyEventArgs e)
        {
            // Large boxes take Return as a newline, so they commit only on focus loss.
            if (e.Key == Key.Return && StringPropertyNode.Size != StringPropertySize.Large)
            {
                StringProperty_Changed();
            }
        }

        private void StringProperty_Changed()
        {
            // Skipping unchanged text avoids a SetValue call and a panel refresh on every focus
            // loss.
            if (StringPropertyNode.GetValue() != TextBox.Text)
            {
                var error = StringPropertyNode.SetValue(TextBox.Text);

                if (error == null)
                {
                    PanelManager.Refresh(true);
                }
                else
                {
                    // Puts the stored value back so the box doesn't keep the rejected text.
                    TextBox.Text = StringPropertyNode.GetValue();
                    PanelManager.RaiseError(error);
                }
            }
        }

        #endregion
    }
}
