/*
 * Shows an audio-effect property as a drop-down of "None" followed by the .mp3 names in the data
 * AudioEffects folder, with a Play button beside it. The static constructor reads the name list
 * once and every instance shares it. Picking an entry writes the name to the node, or null for
 * "None", then refreshes the panel. Update pulls the node's value back into the drop-down.
 */
using Telmetra.StarDynasties.Engine.Creator.Editor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Telmetra.StarDynasties.Creator.Editor
{
    class EditorAudioNodeView : EditorNodeView
    {
        private static string AudioFolder;
        private static List<string> AudioList;

        private ComboBox ComboBox;

        static EditorAudioNodeView()
        {
            // This is a relative path, so it is resolved against the current working directory
            // when the type is first used.
            AudioFolder = MainWindow.DataSubFolder + "AudioEffects\\";

            AudioList = new List<string>();
            // Index 0 is reserved for "None", which the selection handler turns into a null node
            // value and Play ignores.
            AudioList.Add("None");
            foreach (string filePath in Directory.GetFiles(AudioFolder))
            {
                if(filePath.EndsWith(".mp3"))
                {   
                    // Strips the directory and then the last extension, e.g.
                    // "...\AudioEffects\laser.mp3" becomes "laser".
                    string fileName = filePath.Substring(filePath.LastIndexOf('\\') + 1);
                    fileName = fileName.Substring(0, fileName.LastIndexOf('.'));
                    AudioList.Add(fileName);
                }
            }
        }

        private IEditorAudioNode AudioNode
        {
            get
            {
                return Node as IEditorAudioNode;
            }
        }

        public EditorAudioNodeView(EditorPanel panelManager, IEditorNode node, bool isEven) : base(panelManager, node, isEven)
        {
            Orientation = Orientation.Horizontal;

            Label.Content = Label.Content?.ToString() + ":";

            ComboBox = new ComboBox();
            ComboBox.VerticalAlignment = VerticalAlignment.Center;

            for (int i = 0; i < AudioList.Count; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = AudioList[i];
                ComboBox.Items.Add(item);
                // If the node's value matches no name, nothing is selected here and the check
                // below falls back to "None".
                if (AudioList[i] == AudioNode.GetValue())
                {
                    ComboBox.SelectedItem = item;
                }
            }

            if (ComboBox.SelectedIndex == -1)
            {
                ComboBox.SelectedIndex = 0;
            }

            // The handler is attached only after the initial selection, so building the list does
            // not write to the node.
            ComboBox.SelectionChanged += ComboBox_SelectionChanged;
            Children.Add(ComboBox);

            Button playButton = new Button();
            playButton.Content = "Play";
            playButton.VerticalAlignment = VerticalAlignment.Center;
            playButton.Click += PlayButton_Click;
            Children.Add(playButton);
        }

        public override void Update()
        {
            base.Update();

            // The handler is detached while syncing so a programmatic selection is not written
            // back to the node. A null or unknown value falls back to "None", as in the constructor.
            ComboBox.SelectionChanged -= ComboBox_SelectionChanged;
            ComboBox.SelectedIndex = Math.Max(0, AudioList.IndexOf(AudioNode.GetValue()));
            ComboBox.SelectionChanged += ComboBox_SelectionChanged;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Comparing with the node's current index skips the write and refresh when the
            // selection already matches the node.
            if (AudioList.IndexOf(AudioNode.GetValue()) != ComboBox.SelectedIndex)
            {
                if(ComboBox.SelectedIndex == 0)
                {
                    AudioNode.SetValue(null);
                }
                else
                {
                    AudioNode.SetValue(AudioList[ComboBox.SelectedIndex]);
                }
                PanelManager.Refresh(true);
            }
        }

        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            if(ComboBox.SelectedIndex == -1 || ComboBox.SelectedIndex == 0)
            {
                return;
            }
            String audioName = AudioList[ComboBox.SelectedIndex];
            if (!String.IsNullOrEmpty(audioName))
            {
                // The list stores names without the extension, so the full path is rebuilt from
                // the folder, the name and ".mp3".
                PanelManager.Play(Directory.GetCurrentDirectory() + "\\" + AudioFolder + audioName + ".mp3");
            }
        }
    }
}
