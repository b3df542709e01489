// A stand-in for the game's engine, written from the Creator's calls: what the editor's views
// ask of the nodes that they show.
using System.Collections.Generic;
using System.Xml;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Creator.Editor
{
    public enum StringPropertySize
    {
        Tiny,
        Small,
        Medium,
        Large
    }

    public interface IEditorNode
    {
        string Name { get; }
        bool IsValid { get; }
    }

    public interface IEditorHasHelpInfo
    {
        string HelpInfo { get; }
    }

    public interface IEditorPeekableNode
    {
        /// <summary>What the label shows while the node is collapsed.</summary>
        string ShowIfCollapsed { get; }
    }

    public interface IEditorParentNode : IEditorNode
    {
        int NumChildren { get; }
        IEditorNode GetChild(int index);
    }

    public interface IEditorCollectionNode : IEditorParentNode
    {
        /// <summary>The key of the child types, shared by collections whose children can be pasted
        /// into each other.</summary>
        string ChildNodeTypesType { get; }
        IList<string> GetNodeTypes();
        /// <summary>Children below this index cannot be removed.</summary>
        int MinRemovableChild { get; }
        bool CanPaste { get; }
        void AddChild(string nodeType);
        void RemoveChild(int index);
        CollectionNodeChildCopy CopyChild(int index, ICreatorPack pack);
        void PasteChild(ICreatorPack pack, CollectionNodeChildCopy copy);
        void DuplicateChild(int index, ICreatorPack pack);
    }

    public interface IEditorLimitedCollectionNode : IEditorCollectionNode
    {
        /// <summary>The most removable children that the collection holds.</summary>
        int MaxChildren { get; }
    }

    /// <summary>
    /// SetValue returns an error message when it refuses the value, else null.
    /// </summary>
    public interface IEditorStringPropertyNode : IEditorNode
    {
        StringPropertySize Size { get; }
        string GetValue();
        string SetValue(string value);
    }

    public interface IEditorNumberPropertyNode : IEditorNode
    {
        float GetValue();
        string SetValue(float value);
    }

    public interface IEditorNumberPairPropertyNode : IEditorNode
    {
        string NameX { get; }
        string NameY { get; }
        float GetValueX();
        float GetValueY();
        string SetValueX(float value);
        string SetValueY(float value);
    }

    public interface IEditorDropdownPropertyNode : IEditorNode
    {
        DropdownState GetState();
        void SetSelectedIndex(int index);
    }

    public class DropdownState
    {
        public DropdownState(string[] valueArr, int selectedIndex)
        {
            ValueArr = valueArr;
            SelectedIndex = selectedIndex;
        }

        public string[] ValueArr { get; }
        public int SelectedIndex { get; }
    }

    public interface IEditorCheckboxNode : IEditorNode
    {
        bool IsChecked { get; set; }
        bool IsEnabled { get; }
    }

    /// <summary>
    /// Values are image names without extension.
    /// </summary>
    public interface IEditorImageNode : IEditorNode
    {
        /// <summary>The folder of the standard images, under the editor's Data folder.</summary>
        string ImageSetEditorFolder { get; }
        string DefaultValue { get; }
        string GetValue();
        void SetValue(string value);
    }

    public interface IEditorIconPickerNode : IEditorNode
    {
        string DefaultIconName { get; }
        bool CanPickColor { get; }
        string GetIconName();
        void SetIconName(string iconName);
        RGBColor GetColor();
        void SetColor(RGBColor color);
    }

    /// <summary>
    /// The value is a sound effect's name, null for none.
    /// </summary>
    public interface IEditorAudioNode : IEditorNode
    {
        string GetValue();
        void SetValue(string value);
    }

    public interface IEditorFilePickerNode : IEditorNode
    {
        /// <summary>The extension without its dot, e.g. "txt".</summary>
        string ExtensionConstraint { get; }
        string Filename { get; set; }
    }

    /// <summary>
    /// A collection child, copied as it would be saved in its pack file.
    /// </summary>
    public class CollectionNodeChildCopy
    {
        public static readonly CollectionNodeChildCopy Invalid = new CollectionNodeChildCopy(null, null);

        public CollectionNodeChildCopy(string parentChildNodeTypesType, XmlElement child)
        {
            ParentChildNodeTypesType = parentChildNodeTypesType;
            Child = child;
        }

        public string ParentChildNodeTypesType { get; }
        public XmlElement Child { get; }

        public bool IsInvalid
        {
            get { return Child == null; }
        }
    }
}
