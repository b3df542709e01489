// A stand-in for the game's engine, written from the Creator's calls: the nodes that the editor
// shows. Each node saves its value into its own element of the pack file and loads it back, and
// copies are made through that same save and load.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.Creator.Editor;
using Telmetra.StarDynasties.Engine.Utility;

namespace Telmetra.StarDynasties.Engine.Data
{
    public abstract class EditorNode : IEditorNode
    {
        protected EditorNode(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Also the name of the node's element in the pack file.
        /// </summary>
        public string Name { get; }

        public virtual bool IsValid
        {
            get { return true; }
        }

        internal abstract void Save(XmlElement element);
        internal abstract void Load(XmlElement element);

        internal XmlElement SaveElement(XmlDocument document)
        {
            XmlElement element = document.CreateElement(Name);
            Save(element);
            return element;
        }

        protected static string ToText(float value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        protected static float ToFloat(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A node whose value is one text. The empty text is saved as an empty element, which loads as
    /// null in a node that starts as null.
    /// </summary>
    public abstract class TextValueNode : EditorNode
    {
        readonly bool IsNullable;
        internal string Value;

        protected TextValueNode(string name, string value) : base(name)
        {
            Value = value;
            IsNullable = value == null;
        }

        internal override void Save(XmlElement element)
        {
            if (!string.IsNullOrEmpty(Value))
                element.InnerText = Value;
        }

        internal override void Load(XmlElement element)
        {
            Value = IsNullable && element.InnerText == "" ? null : element.InnerText;
        }
    }

    public class StringNode : TextValueNode, IEditorStringPropertyNode, IEditorHasHelpInfo
    {
        readonly bool IsRequired;
        readonly Func<string, string> Check;

        /// <summary>
        /// A required node is invalid while it is empty. Check returns the message with which a
        /// value is refused, else null.
        /// </summary>
        public StringNode(string name, StringPropertySize size, bool isRequired = false, string helpInfo = null, Func<string, string> check = null) : base(name, "")
        {
            Size = size;
            IsRequired = isRequired;
            HelpInfo = helpInfo;
            Check = check;
        }

        public StringPropertySize Size { get; }
        public string HelpInfo { get; }

        public override bool IsValid
        {
            get { return !IsRequired || !string.IsNullOrEmpty(Value); }
        }

        public string GetValue()
        {
            return Value;
        }

        public string SetValue(string value)
        {
            string error = Check == null ? null : Check(value);
            if (error == null)
                Value = value;
            return error;
        }
    }

    public class NumberNode : EditorNode, IEditorNumberPropertyNode
    {
        readonly float MinValue;
        float Value;

        public NumberNode(string name, float value, float minValue) : base(name)
        {
            Value = value;
            MinValue = minValue;
        }

        public float GetValue()
        {
            return Value;
        }

        public string SetValue(float value)
        {
            if (value < MinValue)
                return Name + " cannot be below " + MinValue + ".";
            Value = value;
            return null;
        }

        internal override void Save(XmlElement element)
        {
            element.InnerText = ToText(Value);
        }

        internal override void Load(XmlElement element)
        {
            Value = ToFloat(element.InnerText);
        }
    }

    /// <summary>
    /// X cannot go above Y, nor Y below X.
    /// </summary>
    public class NumberPairNode : EditorNode, IEditorNumberPairPropertyNode
    {
        float X;
        float Y;

        public NumberPairNode(string name, string nameX, string nameY) : base(name)
        {
            NameX = nameX;
            NameY = nameY;
        }

        public string NameX { get; }
        public string NameY { get; }

        public float GetValueX()
        {
            return X;
        }

        public float GetValueY()
        {
            return Y;
        }

        public string SetValueX(float value)
        {
            if (value > Y)
                return NameX + " cannot be above " + NameY + ".";
            X = value;
            return null;
        }

        public string SetValueY(float value)
        {
            if (value < X)
                return NameY + " cannot be below " + NameX + ".";
            Y = value;
            return null;
        }

        internal override void Save(XmlElement element)
        {
            element.SetAttribute(NameX, ToText(X));
            element.SetAttribute(NameY, ToText(Y));
        }

        internal override void Load(XmlElement element)
        {
            X = ToFloat(element.GetAttribute(NameX));
            Y = ToFloat(element.GetAttribute(NameY));
        }
    }

    public class DropdownNode : EditorNode, IEditorDropdownPropertyNode
    {
        readonly string[] ValueArr;
        int SelectedIndex;

        public DropdownNode(string name, params string[] valueArr) : base(name)
        {
            ValueArr = valueArr;
        }

        public DropdownState GetState()
        {
            return new DropdownState(ValueArr, SelectedIndex);
        }

        public void SetSelectedIndex(int index)
        {
            SelectedIndex = index;
        }

        /// <summary>
        /// The selected value is saved, so a value that the list no longer has loads as no
        /// selection.
        /// </summary>
        internal override void Save(XmlElement element)
        {
            if (SelectedIndex != -1)
                element.InnerText = ValueArr[SelectedIndex];
        }

        internal override void Load(XmlElement element)
        {
            SelectedIndex = Array.IndexOf(ValueArr, element.InnerText);
        }
    }

    public class CheckboxNode : EditorNode, IEditorCheckboxNode
    {
        public CheckboxNode(string name) : base(name)
        {
        }

        public bool IsChecked { get; set; }

        public bool IsEnabled
        {
            get { return true; }
        }

        internal override void Save(XmlElement element)
        {
            element.InnerText = XmlConvert.ToString(IsChecked);
        }

        internal override void Load(XmlElement element)
        {
            IsChecked = XmlConvert.ToBoolean(element.InnerText);
        }
    }

    public class ImageNode : TextValueNode, IEditorImageNode
    {
        public ImageNode(string name, string imageSetEditorFolder, string defaultValue) : base(name, defaultValue)
        {
            ImageSetEditorFolder = imageSetEditorFolder;
            DefaultValue = defaultValue;
        }

        public string ImageSetEditorFolder { get; }
        public string DefaultValue { get; }

        public string GetValue()
        {
            return Value;
        }

        public void SetValue(string value)
        {
            Value = value;
        }
    }

    /// <summary>
    /// Saves the icon's name as its text and the colour's channels as attributes.
    /// </summary>
    public class IconPickerNode : EditorNode, IEditorIconPickerNode
    {
        string IconName;
        RGBColor Color = RGBColors.White;

        public IconPickerNode(string name, string defaultIconName) : base(name)
        {
            IconName = DefaultIconName = defaultIconName;
        }

        public string DefaultIconName { get; }

        public bool CanPickColor
        {
            get { return true; }
        }

        public string GetIconName()
        {
            return IconName;
        }

        public void SetIconName(string iconName)
        {
            IconName = iconName;
        }

        public RGBColor GetColor()
        {
            return Color;
        }

        public void SetColor(RGBColor color)
        {
            Color = color;
        }

        internal override void Save(XmlElement element)
        {
            element.InnerText = IconName;
            element.SetAttribute("Red", ToText(Color.Red));
            element.SetAttribute("Green", ToText(Color.Green));
            element.SetAttribute("Blue", ToText(Color.Blue));
            element.SetAttribute("Alpha", ToText(Color.Alpha));
        }

        internal override void Load(XmlElement element)
        {
            IconName = element.InnerText;
            Color = new RGBColor(ToFloat(element.GetAttribute("Red")), ToFloat(element.GetAttribute("Green")),
                ToFloat(element.GetAttribute("Blue")), ToFloat(element.GetAttribute("Alpha")));
        }
    }

    public class AudioNode : TextValueNode, IEditorAudioNode
    {
        public AudioNode(string name) : base(name, null)
        {
        }

        public string GetValue()
        {
            return Value;
        }

        public void SetValue(string value)
        {
            Value = value;
        }
    }

    public class FilePickerNode : TextValueNode, IEditorFilePickerNode
    {
        public FilePickerNode(string name, string extensionConstraint) : base(name, null)
        {
            ExtensionConstraint = extensionConstraint;
        }

        public string ExtensionConstraint { get; }

        public string Filename
        {
            get { return Value; }
            set { Value = value; }
        }
    }

    /// <summary>
    /// Invalid while a child is.
    /// </summary>
    public class ParentNode : EditorNode, IEditorParentNode
    {
        protected readonly List<EditorNode> ChildList;

        public ParentNode(string name, params EditorNode[] children) : base(name)
        {
            ChildList = children.ToList();
        }

        public int NumChildren
        {
            get { return ChildList.Count; }
        }

        public override bool IsValid
        {
            get { return ChildList.All(c => c.IsValid); }
        }

        public IEditorNode GetChild(int index)
        {
            return ChildList[index];
        }

        internal override void Save(XmlElement element)
        {
            foreach (EditorNode child in ChildList)
                element.AppendChild(child.SaveElement(element.OwnerDocument));
        }

        /// <summary>
        /// A child whose element is missing keeps its value.
        /// </summary>
        internal override void Load(XmlElement element)
        {
            foreach (EditorNode child in ChildList)
            {
                XmlElement childElement = element[child.Name];
                if (childElement != null)
                    child.Load(childElement);
            }
        }
    }

    /// <summary>
    /// Children are created by type, named after it, and saved as elements of that name.
    /// </summary>
    public class CollectionNode : ParentNode, IEditorCollectionNode, IEditorPeekableNode
    {
        readonly string[] NodeTypes;
        readonly Func<string, EditorNode> CreateChild;

        public CollectionNode(string name, string childNodeTypesType, string[] nodeTypes, Func<string, EditorNode> createChild, int minRemovableChild, bool canPaste) : base(name)
        {
            ChildNodeTypesType = childNodeTypesType;
            NodeTypes = nodeTypes;
            CreateChild = createChild;
            MinRemovableChild = minRemovableChild;
            CanPaste = canPaste;
        }

        public string ChildNodeTypesType { get; }
        public int MinRemovableChild { get; }
        public bool CanPaste { get; }

        public string ShowIfCollapsed
        {
            get { return NumChildren.ToString(); }
        }

        protected virtual bool IsFull
        {
            get { return false; }
        }

        public IList<string> GetNodeTypes()
        {
            return NodeTypes;
        }

        public void AddChild(string nodeType)
        {
            if (!IsFull)
                ChildList.Add(CreateChild(nodeType));
        }

        public void RemoveChild(int index)
        {
            ChildList.RemoveAt(index);
        }

        public CollectionNodeChildCopy CopyChild(int index, ICreatorPack pack)
        {
            return new CollectionNodeChildCopy(ChildNodeTypesType, ChildList[index].SaveElement(new XmlDocument()));
        }

        public void PasteChild(ICreatorPack pack, CollectionNodeChildCopy copy)
        {
            if (!IsFull)
                ChildList.Add(LoadChild(copy.Child));
        }

        public void DuplicateChild(int index, ICreatorPack pack)
        {
            PasteChild(pack, CopyChild(index, pack));
        }

        internal override void Load(XmlElement element)
        {
            ChildList.Clear();
            foreach (XmlElement childElement in element.ChildNodes.OfType<XmlElement>())
                ChildList.Add(LoadChild(childElement));
        }

        EditorNode LoadChild(XmlElement element)
        {
            EditorNode child = CreateChild(element.Name);
            child.Load(element);
            return child;
        }
    }

    /// <summary>
    /// Holds at most MaxChildren children from MinRemovableChild on.
    /// </summary>
    public class LimitedCollectionNode : CollectionNode, IEditorLimitedCollectionNode
    {
        public LimitedCollectionNode(string name, string childNodeTypesType, string[] nodeTypes, Func<string, EditorNode> createChild, int minRemovableChild, bool canPaste, int maxChildren)
            : base(name, childNodeTypesType, nodeTypes, createChild, minRemovableChild, canPaste)
        {
            MaxChildren = maxChildren;
        }

        public int MaxChildren { get; }

        protected override bool IsFull
        {
            get { return NumChildren - MinRemovableChild >= MaxChildren; }
        }
    }
}
