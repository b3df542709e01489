/*
 * Base row for every editor node: a horizontal label strip with the node's name and, when help
 * text exists, a help icon with a tooltip, on a background that marks validity and alternates
 * shade by nesting. Subclasses add their controls after the label strip and override Update for
 * refreshes; the base Update only recomputes the background. Wrap indents a child element inside a
 * three-column grid.
 */
using Telmetra.StarDynasties.Engine.Creator.Editor;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telmetra.StarDynasties.Creator.Editor
{
    class EditorNodeView : StackPanel
    {
        const int OffsetSize = 32;

        static readonly SolidColorBrush ValidBackground = SystemColors.WindowBrush;
        /// <summary>
        /// Each channel of the window brush lowered by 20 gives the shade for rows whose isEven is
        /// false; parent views flip the flag for each level, so nesting alternates between the two.
        /// </summary>
        static readonly SolidColorBrush ValidAlternativeBackground = new SolidColorBrush(Color.FromArgb(255,
            (byte)(SystemColors.WindowBrush.Color.R - 20),
            (byte)(SystemColors.WindowBrush.Color.G - 20),
            (byte)(SystemColors.WindowBrush.Color.B - 20)));
        /// <summary>
        /// Invalid nodes take this red tint whatever their isEven value.
        /// </summary>
        static readonly SolidColorBrush InvalidBackground = new SolidColorBrush(Color.FromArgb(255, 255, 128, 128));
        protected EditorPanel PanelManager { get; private set; }
        protected IEditorNode Node { get; private set; }
        protected StackPanel LabelStackPanel { get; private set; }
        protected Label Label { get; private set; }
        protected bool IsEven { get; private set; }

        public EditorNodeView(EditorPanel panelManager, IEditorNode node, bool isEven)
        {
            PanelManager = panelManager;
            Node = node;
            IsEven = isEven;
            
            Background = Node.IsValid 
                ? (isEven
                    ? ValidBackground
                    : ValidAlternativeBackground)
                : InvalidBackground;
            LabelStackPanel = new StackPanel();
            LabelStackPanel.Orientation = Orientation.Horizontal;
            Label = new Label();
            Label.Content = Node.Name;
            LabelStackPanel.Children.Add(Label);
            var helpNode = Node as IEditorHasHelpInfo;
            // The icon appears only for nodes that implement IEditorHasHelpInfo with non-empty
            // text.
            if (helpNode != null && !string.IsNullOrEmpty(helpNode.HelpInfo))
            {
                var helpIcon = new Image();
                helpIcon.Width = helpIcon.Height = 16;
                var bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                helpIcon.Width = bitmapImage.DecodePixelWidth = 16;
                bitmapImage.UriSource = new Uri(Directory.GetCurrentDirectory() + "\\" + MainWindow.DataSubFolder + "helpicon.png");
                bitmapImage.EndInit();
                helpIcon.Source = bitmapImage;

                var toolTip = new ToolTip();
                toolTip.Content = helpNode.HelpInfo;
                // Keeps the tooltip open for 100000 ms, that is 100 seconds, so longer help text
                // can be read.
                ToolTipService.SetShowDuration(helpIcon, 100000);
                helpIcon.ToolTip = toolTip;
                LabelStackPanel.Children.Add(helpIcon);
            }
            Children.Add(LabelStackPanel);
        }

        /// <summary>
        /// The background is the only base state that follows the node; the label text is set once
        /// at construction.
        /// </summary>
        public virtual void Update()
        {
            Background = Node.IsValid
                ? (IsEven
                    ? ValidBackground
                    : ValidAlternativeBackground)
                : InvalidBackground;
        }

        /// <summary>
        /// Puts element in the middle column, between a left column of offset × 32 pixels and a
        /// right column of half that; for offset 1 this gives 32 pixels on the left and 16 on the
        /// right, inside a 2-pixel margin.
        /// </summary>
        protected UIElement Wrap(UIElement element, int offset)
        {
            Grid container = new Grid
            {
                Margin = new Thickness(2, 2, 2, 2),
                RowDefinitions = { new RowDefinition() },
            };
            container.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(offset * OffsetSize)
            });
            container.ColumnDefinitions.Add(new ColumnDefinition());
            container.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(offset * OffsetSize/2)
            });
            container.Children.Add(element);
            Grid.SetRow(element, 0);
            Grid.SetColumn(element, 1);

            return container;
        }
    }
}
