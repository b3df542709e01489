/*
 * Edits a node holding two numbers, X and Y, in one horizontal row: the label gets a colon, then
 * each coordinate has its own name label and text box. Each box commits when it loses focus or on
 * Return, parsing a float and asking the node to accept it. Rejected input restores the box from
 * the node and reports through the panel. Accepted input refreshes the whole panel, whose update
 * pass rewrites both names and boxes from the node.
 */
using System.Windows.Controls;
using System.Windows;
using Telmetra.StarDynasties.Engine.Creator.Editor;
using System.Windows.Input;

namespace Telmetra.StarDynasties.Creator.Editor
{
    class EditorNumberPairPropertyNodeView : EditorNodeView
    {
        public const int NumberPropertyTextBoxWidth = 75;
        IEditorNumberPairPropertyNode NumberPairPropertyNode { get { return Node as IEditorNumberPairPropertyNode; } }


        Label XName;
        TextBox XTextBox;
        Label YName;
        TextBox YTextBox;
        public EditorNumberPairPropertyNodeView(EditorPanel panelManager, IEditorNumberPairPropertyNode node, bool isEven) : base(panelManager, node, isEven)
        {
            // Switches the base vertical panel to horizontal so the boxes sit beside the label
            // strip.
            Orientation = Orientation.Horizontal;
            Label.Content += ":";

            XName = new Label();
            XName.Content = NumberPairPropertyNode.NameX;
            Children.Add(XName);

            XTextBox = new TextBox();
            // ToString and float.TryParse both use the current culture, so text shown here parses
            // back to the same value.
            XTextBox.Text = NumberPairPropertyNode.GetValueX().ToString();
            XTextBox.VerticalAlignment = VerticalAlignment.Center;
            XTextBox.Width = NumberPropertyTextBoxWidth;
            XTextBox.LostFocus += new RoutedEventHandler(NumberPropertyX_LostFocus);
            XTextBox.KeyUp += new KeyEventHandler(NumberPropertyX_KeyUp);
            Children.Add(XTextBox);


            YName = new Label();
            YName.Content = NumberPairPropertyNode.NameY;
            Children.Add(YName);

            YTextBox = new TextBox();
            YTextBox.Text = NumberPairPropertyNode.GetValueY().ToString();
            YTextBox.VerticalAlignment = VerticalAlignment.Center;
            YTextBox.Width = NumberPropertyTextBoxWidth;
            YTextBox.LostFocus += new RoutedEventHandler(NumberPropertyY_LostFocus);
            YTextBox.KeyUp += new KeyEventHandler(NumberPropertyY_KeyUp);
            Children.Add(YTextBox);
        }

        public override void Update()
        {
            base.Update();
            // Names are reread as well as values, so any change in NameX or NameY shows after a
            // refresh.
            XName.Content = NumberPairPropertyNode.NameX;
            XTextBox.Text = NumberPairPropertyNode.GetValueX().ToString();
            YName.Content = NumberPairPropertyNode.NameY;
            YTextBox.Text = NumberPairPropertyNode.GetValueY().ToString();
        }

        void NumberPropertyX_LostFocus(object sender, RoutedEventArgs e)
        {
            NumberPropertyX_Changed();
        }

        void NumberPropertyX_KeyUp(object sender, KeyEventArgs e)
        {
            // Return commits without leaving the box; if focus leaves afterwards, the second
            // commit sees an equal value and does nothing.
            if (e.Key == Key.Return)
            {
                NumberPropertyX_Changed();
            }
        }
        void NumberPropertyY_LostFocus(object sender, RoutedEventArgs e)
        {
            NumberPropertyY_Changed();
        }

        void NumberPropertyY_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                NumberPropertyY_Changed();
            }
        }

        void NumberPropertyX_Changed()
        {
            float number;
            // On unparsable text the box is reset to the node's value, so the box never keeps text
            // the node does not hold.
            if (!float.TryParse(XTextBox.Text, out number))
            {
                PanelManager.RaiseError("Not a numeric value");
                XTextBox.Text = NumberPairPropertyNode.GetValueX().ToString();
            }
            else
            {
                // An unchanged value skips SetValueX, so focus merely leaving the box fires no
                // refresh and no Modified event.
                if (NumberPairPropertyNode.GetValueX() != number)
                {
                    // SetValueX returns null on success or an error message; on error the box is
                    // restored before the message is raised.
                    var error = NumberPairPropertyNode.SetValueX(number);
                    if (error == null)
                    {
                        PanelManager.Refresh();
                    }
                    else
                    {
                        XTextBox.Text = NumberPairPropertyNode.GetValueX().ToString();
                        PanelManager.RaiseError(error);
                    }
                }
            }
        }
        void NumberPropertyY_Changed()
        {
            float number;
            // Mirrors the X path for Y, with the same reset, skip and error rules.
            if (!float.TryParse(YTextBox.Text, out number))
            {
                PanelManager.RaiseError("Not a numeric value");
                YTextBox.Text = NumberPairPropertyNode.GetValueY().ToString();
            }
            else
            {
                if (NumberPairPropertyNode.GetValueY() != number)
                {
                    var error = NumberPairPropertyNode.SetValueY(number);
                    if (error == null)
                    {
                        PanelManager.Refresh();
                    }
                    else
                    {
                        YTextBox.Text = NumberPairPropertyNode.GetValueY().ToString();
                        PanelManager.RaiseError(error);
                    }
                }
            }
        }
    }
}
