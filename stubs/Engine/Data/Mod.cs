// A stand-in for the game's engine, written from the Creator's calls: a mod is a folder holding
// mod.xml (its pack list and the game version it was saved on) and one XML file per pack, named
// after the pack.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Telmetra.StarDynasties.Engine.Creator;

namespace Telmetra.StarDynasties.Engine.Data
{
    public class Mod : IMod
    {
        const string ModFilename = "mod.xml";

        /// <summary>
        /// A folder without mod.xml gets the folder and a mod.xml saved with the current game
        /// version; otherwise mod.xml and its packs are loaded.
        /// </summary>
        internal Mod(string path)
        {
            Path = path;
            if (!File.Exists(ModFile))
            {
                Directory.CreateDirectory(path);
                SavedOnGameVersion = Main.Version;
                SaveModFile();
                return;
            }
            var document = new XmlDocument();
            document.Load(ModFile);
            SavedOnGameVersion = new Version(document.DocumentElement.GetAttribute("GameVersion"));
            foreach (XmlElement packElement in document.DocumentElement.GetElementsByTagName("Pack"))
            {
                var pack = new Pack(packElement.InnerText);
                pack.AddItemsFrom(GetPackFile(pack));
                PackList.Add(pack);
            }
        }

        public string Name
        {
            get { return new DirectoryInfo(Path).Name; }
        }

        public string Path { get; }
        public IList<ICreatorPack> PackList { get; } = new List<ICreatorPack>();
        public Version SavedOnGameVersion { get; private set; }

        string ModFile
        {
            get { return System.IO.Path.Combine(Path, ModFilename); }
        }

        public void SaveAllPackContents()
        {
            foreach (Pack pack in PackList)
                pack.Save(GetPackFile(pack));
            SavedOnGameVersion = Main.Version;
            SaveModFile();
        }

        public ICreatorPack CreateNewPack()
        {
            var pack = new Pack(Pack.GetUnusedName("New Pack", HasPack));
            PackList.Add(pack);
            pack.Save(GetPackFile(pack));
            SaveModFile();
            return pack;
        }

        public void DeletePack(ICreatorPack pack)
        {
            File.Delete(GetPackFile(pack));
            PackList.Remove(pack);
            SaveModFile();
        }

        /// <summary>
        /// Names are compared ignoring case, as Windows compares file names; "mod" would be the
        /// file of mod.xml.
        /// </summary>
        public bool IsValidPackName(string name)
        {
            return !string.IsNullOrWhiteSpace(name) && name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) == -1
                && !HasPack(name) && !string.Equals(name + ".xml", ModFilename, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Moves the pack's file, so unsaved changes to its items stay unsaved.
        /// </summary>
        public void SetPackName(ICreatorPack pack, string name)
        {
            string oldFile = GetPackFile(pack);
            ((Pack)pack).Name = name;
            File.Move(oldFile, GetPackFile(pack));
            SaveModFile();
        }

        public void ImportPackContents(string fileName, ICreatorPack pack)
        {
            ((Pack)pack).AddItemsFrom(fileName);
        }

        bool HasPack(string name)
        {
            return PackList.Any(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        string GetPackFile(ICreatorPack pack)
        {
            return System.IO.Path.Combine(Path, pack.Name + ".xml");
        }

        void SaveModFile()
        {
            var document = new XmlDocument();
            XmlElement root = document.CreateElement("Mod");
            root.SetAttribute("GameVersion", SavedOnGameVersion.ToString());
            document.AppendChild(root);
            foreach (ICreatorPack pack in PackList)
                root.AppendChild(document.CreateElement("Pack")).InnerText = pack.Name;
            document.Save(ModFile);
        }
    }

    /// <summary>
    /// Its file holds a Pack element with an element for each item, named after the item's type.
    /// </summary>
    public class Pack : ICreatorPack
    {
        /// <summary>
        /// Line breaks are written as entities and whitespace is kept on load, so texts read back
        /// as they were.
        /// </summary>
        static readonly XmlWriterSettings WriterSettings = new XmlWriterSettings { Indent = true, NewLineHandling = NewLineHandling.Entitize };

        readonly List<StoryEvent> ItemList = new List<StoryEvent>();

        internal Pack(string name)
        {
            Name = name;
        }

        public string Name { get; internal set; }

        public IEnumerable<ICreateable> GetCreatables()
        {
            return ItemList;
        }

        public IEnumerable<string> GetCreateableTypes()
        {
            return new[] { StoryEvent.TypeName };
        }

        public ICreateable CreateNew(string type)
        {
            return Add(CreateItem(type), "New " + type);
        }

        /// <summary>
        /// The copy is the item saved and loaded again, under an unused name.
        /// </summary>
        public ICreateable CreateCopy(ICreateable creatable)
        {
            var item = (StoryEvent)creatable;
            return Add(LoadItem(item.SaveElement(new XmlDocument())), item.CreateableName);
        }

        public void Remove(ICreateable creatable)
        {
            ItemList.Remove((StoryEvent)creatable);
        }

        /// <summary>
        /// The first of name, "name 2", "name 3", ... that is not taken.
        /// </summary>
        internal static string GetUnusedName(string name, Func<string, bool> isTaken)
        {
            string unusedName = name;
            for (int i = 2; isTaken(unusedName); i++)
                unusedName = name + " " + i;
            return unusedName;
        }

        /// <summary>
        /// Adds the items of a pack file; an item whose name is taken gets a suffix.
        /// </summary>
        internal void AddItemsFrom(string filename)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.Load(filename);
            foreach (XmlElement element in document.DocumentElement.ChildNodes.OfType<XmlElement>())
            {
                StoryEvent item = LoadItem(element);
                Add(item, item.CreateableName);
            }
        }

        internal void Save(string filename)
        {
            var document = new XmlDocument();
            XmlElement root = document.CreateElement("Pack");
            document.AppendChild(root);
            foreach (StoryEvent item in ItemList)
                root.AppendChild(item.SaveElement(document));
            using (XmlWriter writer = XmlWriter.Create(filename, WriterSettings))
                document.Save(writer);
        }

        StoryEvent Add(StoryEvent item, string name)
        {
            item.CreateableName = GetUnusedName(name, n => ItemList.Any(i => i.CreateableName == n));
            ItemList.Add(item);
            return item;
        }

        StoryEvent CreateItem(string type)
        {
            if (type != StoryEvent.TypeName)
                throw new ArgumentException("Packs hold no items of type " + type + ".");
            return new StoryEvent(this);
        }

        StoryEvent LoadItem(XmlElement element)
        {
            StoryEvent item = CreateItem(element.Name);
            item.Load(element);
            return item;
        }
    }
}
