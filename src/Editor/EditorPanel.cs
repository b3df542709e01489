/*
 * Scrollable host of the editor tree for one createable object. SetCreateable builds the root view
 * through GetView, which picks a view class from the interfaces a node implements; parent views
 * call GetView again for each child. Views report edits through Refresh, which updates the tree
 * from the root down and raises Modified. RaiseError and RaiseMessage forward text through the
 * Message event, with a flag that tells errors apart.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.Creator.Editor;
using System.IO;
using Telmetra.StarDynasties.Engine;

namespace Telmetra.StarDynasties.Creator.Editor
{
    class EditorPanel : ScrollViewer
    {
        const int OffsetSize = 32;
        const int StringPropertyLabelWidth = 100;
        const int StringPropertyTextBoxWidth = 250;

        ModPanel ModPanel;
        CreatorPackPanel PackPanel;
        EditorNodeView RootNodeView;
        MediaPlayer MediaPlayer;

        public ICreateable RootNode { get; private set; }
        /// <summary>
        /// Carries the text and whether it is an error; Refresh sends a null text after each
        /// modification.
        /// </summary>
        public event Action<string, bool> Message;
        public event Action Modified;
        public CollectionNodeChildCopy Copy = CollectionNodeChildCopy.Invalid;
        
        public ICreatorPack Pack { get { return PackPanel.Pack; } }

        public EditorPanel(ModPanel modPanel, CreatorPackPanel packPanel) {
            this.ModPanel = modPanel;
            PackPanel = packPanel;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            MediaPlayer = new MediaPlayer();
        }
        public void RaiseError(string errorMsg) {
            // With no subscriber, both raise methods do nothing.
            if(Message != null)
                Message(errorMsg, true);
        }
        public void RaiseMessage(string msg) {
            if(Message != null)
                Message(msg, false);
        }
        /// <summary>
        /// One MediaPlayer is shared, so opening a new file replaces what was loaded before;
        /// filename must be absolute, since the Uri constructor rejects a relative path.
        /// </summary>
        public void Play(string filename) {
            MediaPlayer.Open(new Uri(filename));
            MediaPlayer.Play();
        }
        public void SetCreateable(ICreateable node) {
            RootNode = node;
            var rootStackPanel = new StackPanel();
            // The root view is even, so it takes the plain window background and its children take
            // the alternate shade.
            rootStackPanel.Children.Add(RootNodeView = GetView(RootNode, true));
            // A 200-pixel empty grid below the tree lets the last rows scroll up from the bottom
            // edge.
            var spacer = new Grid() { Height = 200 };
            rootStackPanel.Children.Add(spacer);
            Content = rootStackPanel;
            RaiseMessage("Now editing " + node.CreateableName);
        }
        /// <summary>
        /// SetCreateable must have run first, or RootNodeView is null. Passing false resyncs every
        /// view without raising Modified or sending a message.
        /// </summary>
        public void Refresh(bool isModified = true) {
            RootNodeView.Update();
            if (isModified)
            {
                if (Modified != null) Modified();
                RaiseMessage(null);
            }
        }

        /// <summary>
        /// Tests interfaces in a fixed order and returns on the first match, so a node that
        /// implements several of them gets the earliest view. Limited collections come before plain
        /// collections, and parent nodes before the property kinds. A node matching none gets a
        /// plain EditorNodeView showing only its label and help.
        /// </summary>
        internal EditorNodeView GetView(IEditorNode node, bool isEven)
        {
            var limitedCollection = node as IEditorLimitedCollectionNode;
            if (limitedCollection != null)
            {
                return new EditorLimitedCollectionNodeView(this, limitedCollection, isEven);
            }
            var collectionNode = node as IEditorCollectionNode;
            if (collectionNode != null)
            {
                return new EditorCollectionNodeView(this, collectionNode, isEven);
            }
            var parentNode = node as IEditorParentNode;
            if (parentNode != null)
            {
                return new EditorParentNodeView(this, parentNode, isEven);
            }
            
            var stringPropertyNode = node as IEditorStringPropertyNode;
            if (stringPropertyNode != null)
            {
                return new EditorStringPropertyNodeView(this, stringPropertyNode, isEven);
            }

            var numberPairPropertyNode = node as IEditorNumberPairPropertyNode;
            if(numberPairPropertyNode != null)
            {
                return new EditorNumberPairPropertyNodeView(this, numberPairPropertyNode, isEven);
            }

            var numberPropertyNode = node as IEditorNumberPropertyNode;
            if (numberPropertyNode != null)
            {
                return new EditorNumberPropertyNodeView(this, numberPropertyNode, isEven);
            }            

            var dropdownPropertyNode = node as IEditorDropdownPropertyNode;
            if(dropdownPropertyNode != null)
            {
                return new EditorDropdownPropertyNodeView(this, dropdownPropertyNode, isEven);
            }

            var checkboxNode = node as IEditorCheckboxNode;
            if(checkboxNode != null)
            {
                return new EditorCheckboxNodeView(this, checkboxNode, isEven);
            }

            var imageNode = node as IEditorImageNode;
            if(imageNode != null)
            {
                // The mod collection path is where this view searches for image files that are not
                // in the data folder.
                return (new EditorImageNodeView(this, imageNode, isEven, ModPanel.Collection.Path));
            }
            var iconPickerNode = node as IEditorIconPickerNode;
            if (iconPickerNode != null)
            {
                return (new EditorIconPickerNodeView(this, iconPickerNode, isEven, ModPanel.Collection.Path));
            }
            var audioNode = node as IEditorAudioNode;
            if (audioNode != null)
            {
                return (new EditorAudioNodeView(this, audioNode, isEven));
            }
            var filePickerNode = node as IEditorFilePickerNode;
            if (filePickerNode != null)
            {
                return (new EditorFilePickerNodeView(this, filePickerNode, isEven, ModPanel.Collection.Path));
            }
            return new EditorNodeView(this, node, isEven);
        }
    }
}
