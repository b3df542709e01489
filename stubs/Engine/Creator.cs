// A stand-in for the game's engine, written from the Creator's calls: mods, their packs and the
// items that packs hold. A mod is a folder holding mod.xml and one XML file per pack.
using System;
using System.Collections.Generic;
using System.IO;
using Telmetra.StarDynasties.Engine.Creator.Editor;
using Telmetra.StarDynasties.Engine.Data;

namespace Telmetra.StarDynasties.Engine.Creator
{
    public static class CreatorHelper
    {
        /// <summary>
        /// A folder without mod.xml gets the folder and a new mod.xml; otherwise the mod is loaded.
        /// </summary>
        public static IMod CreateOrLoad(string path)
        {
            return new Mod(path);
        }

        public static void DeleteCollection(string path)
        {
            Directory.Delete(path, true);
        }
    }

    public interface IMod
    {
        /// <summary>The folder's name.</summary>
        string Name { get; }
        string Path { get; }
        IList<ICreatorPack> PackList { get; }
        Version SavedOnGameVersion { get; }

        /// <summary>Writes every pack file, and mod.xml with the current game version.</summary>
        void SaveAllPackContents();

        /// <summary>Appends a pack under an unused name and writes it at once.</summary>
        ICreatorPack CreateNewPack();

        void DeletePack(ICreatorPack pack);

        /// <summary>False for a blank name, one that is no file name, or one a pack has.</summary>
        bool IsValidPackName(string name);

        void SetPackName(ICreatorPack pack, string name);

        /// <summary>Adds the items of another pack file; a name already taken gets a suffix.</summary>
        void ImportPackContents(string fileName, ICreatorPack pack);
    }

    public interface ICreatorPack
    {
        string Name { get; }
        IEnumerable<ICreateable> GetCreatables();
        IEnumerable<string> GetCreateableTypes();
        ICreateable CreateNew(string type);
        ICreateable CreateCopy(ICreateable creatable);
        void Remove(ICreateable creatable);
    }

    /// <summary>
    /// An item of a pack, and the root node of the editor.
    /// </summary>
    public interface ICreateable : IEditorParentNode
    {
        string CreateableName { get; }
    }

    /// <summary>
    /// The mods that a new game loads.
    /// </summary>
    public class ModSetup
    {
    }
}
