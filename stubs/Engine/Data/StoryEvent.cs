// A stand-in for the game's engine, written from the Creator's calls: the one item type that
// packs hold, with a node for each kind of view that the editor builds.
using System.Linq;
using Telmetra.StarDynasties.Engine.Creator;
using Telmetra.StarDynasties.Engine.Creator.Editor;

namespace Telmetra.StarDynasties.Engine.Data
{
    public class StoryEvent : ParentNode, ICreateable
    {
        internal const string TypeName = "StoryEvent";
        /// <summary>
        /// Placeholders in the editor's Data folders.
        /// </summary>
        const string DefaultImage = "DefaultImage";
        const string DefaultIcon = "DefaultIcon";
        static readonly string[] ContextTypes = { "Character", "House", "Faction", "System" };

        readonly Pack Pack;
        readonly StringNode NameNode;

        internal StoryEvent(Pack pack) : base(TypeName)
        {
            Pack = pack;
            NameNode = new StringNode("Name", StringPropertySize.Small, true, null, CheckName);
            var options = new LimitedCollectionNode("Options", null, new[] { "Option" },
                type => new ParentNode(type, new StringNode("Text", StringPropertySize.Small)), 1, false, 4);
            options.AddChild("Option");
            ChildList.AddRange(new EditorNode[]
            {
                NameNode,
                new StringNode("Title", StringPropertySize.Medium),
                new StringNode("Text", StringPropertySize.Large, false, "What the event tells the player. {Name} marks a parameter of the game's dynamic text."),
                new NumberNode("Weight", 1, 0),
                new NumberPairNode("Delay", "Min", "Max"),
                new DropdownNode("Category", "General", "Diplomacy", "War", "Intrigue"),
                new CheckboxNode("Unique"),
                new ImageNode("Image", "UpdateImages", DefaultImage),
                new IconPickerNode("Icon", DefaultIcon),
                new AudioNode("Sound"),
                new FilePickerNode("Attachment", "txt"),
                new CollectionNode("Contexts", "Context", ContextTypes,
                    type => new ParentNode(type, new StringNode("Name", StringPropertySize.Tiny, true)), 0, true),
                options
            });
        }

        public string CreateableName
        {
            get { return NameNode.Value; }
            internal set { NameNode.Value = value; }
        }

        string CheckName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return "The name cannot be empty.";
            if (Pack.GetCreatables().Any(c => c != this && c.CreateableName == name))
                return "Another item of this pack is named " + name + ".";
            return null;
        }
    }
}
