/*
 * Edits a single numeric node with one text box beside its label. Text is committed on focus loss
 * or Return: it is parsed as a float, compared with the node's value and passed to SetValue. A
 * null result means the node accepted the value and triggers a panel refresh, while a message
 * means it was rejected and the box is restored.
 */
using System.Windows.Controls;
using System.Windows;
using Telmetra.StarDynasties.Engine.Creator.Editor;
using System.Windows.Input;

namespace Telmetra.StarDynasties.Creator.Editor
{
    class EditorNumberPropertyNodeView : EditorNodeView
    {
        public const int NumberPropertyTextBoxWidth = 75;
        IEditorNumberPropertyNode NumberPropertyNode { get { return Node as IEditorNumberPropertyNode; } }


        TextBox TextBox;
        public EditorNumberPropertyNodeView(EditorPanel panelManager, IEditorNumberPropertyNode node, bool isEven) : base(panelManager, node, isEven)
        {
            Orientation = Orientation.Horizontal;
            // Content is an object, so adding ":" makes it a string: a name "Speed" shows as
            // "Speed:".
            Label.Content += ":";

            TextBox = new TextBox();
            TextBox.Text = NumberPropertyNode.GetValue().ToString();
            TextBox.VerticalAlignment = VerticalAlignment.Center;
            TextBox.Width = NumberPropertyTextBoxWidth;
            TextBox.LostFocus += new RoutedEventHandler(NumberProperty_LostFocus);
            TextBox.KeyUp += new KeyEventHandler(NumberProperty_KeyUp);
            Children.Add(TextBox);
        }

        public override void Update()
        {
            base.Update();
            TextBox.Text = NumberPropertyNode.GetValue().ToString();
        }

        void NumberProperty_LostFocus(object sender, RoutedEventArgs e)
        {
            NumberProperty_Changed();
        }

        void NumberProperty_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                NumberProperty_Changed();
            }
        }

        void NumberProperty_Changed()
        {
            float number;
            if (!float.TryParse(TextBox.Text, out number))
            {
                PanelManager.RaiseError("Not a numeric value");
                TextBox.Text = NumberPropertyNode.GetValue().ToString();
            }
            else
            {
                // Equal values are skipped, so leaving an untouched box raises no Modified event.
                if (NumberPropertyNode.GetValue() != number)
                {
                    var error = NumberPropertyNode.SetValue(number);
                    if (error == null)
                    {
                        PanelManager.Refresh();
                    }
                    else
                    {
                        // Restoring first keeps the box matching the node while the error is
                        // shown.
                        TextBox.Text = NumberPropertyNode.GetValue().ToString();
                        PanelManager.RaiseError(error);
                    }
                }
            }
        }
    }
}
