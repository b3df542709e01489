/*
 * Keeps the editor's settings in an XML file under the main window's data folder. The static
 * constructor loads or creates that file once, with a CreatorConfig root. Integer settings are
 * child elements named by key. Favourite lists are CollectionNodeTypeFavList elements, one per
 * owning node type, each holding NodeType entries kept sorted by name. Every change rewrites the
 * whole file at once, and AddFav and RemoveFav evict the node type's cached list so the next
 * GetFavList rebuilds it from the XML.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Telmetra.StarDynasties.Creator
{
    class Config
    {
        private static readonly string ConfigFilename;
        private static readonly XmlDocument XmlDocument;
        private static readonly XmlNode RootNode;
        private static readonly Dictionary<string, IList<string>> CachedFavLists;

        static Config()
        {
            ConfigFilename = MainWindow.DataSubFolder + "config.xml";
            CachedFavLists = new Dictionary<string, IList<string>>();
            XmlDocument = new XmlDocument();
            // With no resolver, external DTDs or entities referenced by the file are not fetched
            // while loading.
            XmlDocument.XmlResolver = null;
            if (System.IO.File.Exists(ConfigFilename))
            {
                XmlDocument.Load(ConfigFilename);
                // The loaded file's root element must be named CreatorConfig; otherwise RootNode
                // is null.
                RootNode = XmlDocument["CreatorConfig"];
            }
            else
            {
                // A missing file is written at once, holding only the empty root.
                RootNode = XmlDocument.CreateElement("CreatorConfig");
                XmlDocument.AppendChild(RootNode);
                XmlDocument.Save(ConfigFilename);
            }
        }

        /// <summary>
        /// A missing element or unparsable text gives 0, since TryParse sets value to 0 on failure;
        /// for example, text "abc" yields 0.
        /// </summary>
        public static int GetValue(string name)
        {
            int value = 0;
            XmlNode node = RootNode[name];
            if (node != null)
            {
                int.TryParse(node.InnerText, out value);
            }
            return value;
        }

        /// <summary>
        /// Creates the element the first time a key is set, and saves the file on every call even
        /// if the value is unchanged.
        /// </summary>
        public static void SetValue(string name, int value)
        {
            XmlNode node = RootNode[name];
            if (node == null)
            {
                node = XmlDocument.CreateElement(name);
                RootNode.AppendChild(node);
            }
            node.InnerText = value.ToString();
            XmlDocument.Save(ConfigFilename);
        }

        public static IList<string> GetFavList(string nodeType)
        {
            IList<string> favList;
            // A cached miss is stored too, so repeated lookups for a node type with no favourites
            // skip the scan.
            if (CachedFavLists.TryGetValue(nodeType, out favList))
            {
                return favList;
            }
            // Uses the first matching list element and returns its entries' Name attributes in
            // document order, which AddNodeTypeFavListEntry keeps sorted.
            foreach (XmlNode node in RootNode.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == "CollectionNodeTypeFavList" &&
                    nodeType == node.Attributes["NodeType"].InnerText)
                {
                    var list = new List<string>();
                    foreach (XmlNode n2 in node.ChildNodes)
                    {
                        if (n2.NodeType == XmlNodeType.Element && n2.Name == "NodeType")
                        {
                            list.Add(n2.Attributes["Name"].InnerText);
                        }
                    }
                    CachedFavLists[nodeType] = list;
                    return list;
                }
            }
            CachedFavLists[nodeType] = Engine.Memory.MemoryHelper.EmptyList<string>();
            return Engine.Memory.MemoryHelper.EmptyList<string>();
        }

        public static void AddFav(string nodeType, string favNodeType)
        {
            // Evicted before any change so that GetFavList cannot return a stale list afterwards.
            CachedFavLists.Remove(nodeType);
            foreach (XmlNode node in RootNode.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == "CollectionNodeTypeFavList" &&
                    nodeType == node.Attributes["NodeType"].InnerText)
                {
                    // already exists?
                    foreach (XmlNode n2 in node.ChildNodes)
                    {
                        if (n2.NodeType == XmlNodeType.Element && n2.Name == "NodeType" &&
                            n2.Attributes["Name"].InnerText == favNodeType)
                        {
                            // A duplicate favourite returns without saving, so the file is left
                            // untouched.
                            return;
                        }
                    }
                    AddNodeTypeFavListEntry(node, favNodeType);
                    XmlDocument.Save(ConfigFilename);
                    return;
                }
            }
            // When no list exists yet for this node type, it is created with this favourite as its
            // first entry.
            XmlNode childNode = XmlDocument.CreateElement("CollectionNodeTypeFavList");
            XmlAttribute attribute = XmlDocument.CreateAttribute("NodeType");
            attribute.InnerText = nodeType;
            childNode.Attributes.Append(attribute);
            RootNode.AppendChild(childNode);
            AddNodeTypeFavListEntry(childNode, favNodeType);
            XmlDocument.Save(ConfigFilename);
        }

        /// <summary>
        /// Removes only the first matching entry; if nothing matches, nothing is saved.
        /// </summary>
        public static void RemoveFav(string nodeType, string favNodeType)
        {
            CachedFavLists.Remove(nodeType);
            foreach (XmlNode node in RootNode.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == "CollectionNodeTypeFavList" &&
                    nodeType == node.Attributes["NodeType"].InnerText)
                {
                    foreach (XmlNode n2 in node.ChildNodes)
                    {
                        if (n2.NodeType == XmlNodeType.Element && n2.Name == "NodeType" &&
                            n2.Attributes["Name"].InnerText == favNodeType)
                        {
                            node.RemoveChild(n2);
                            // Drops the whole list element once it has no child nodes left, so
                            // empty lists do not linger in the file.
                            if (node.ChildNodes.Count == 0)
                            {
                                RootNode.RemoveChild(node);
                            }
                            XmlDocument.Save(ConfigFilename);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Re-sorts after appending, so entries stay ordered by Name.
        /// </summary>
        private static void AddNodeTypeFavListEntry(XmlNode favListNode, string favNodeType)
        {
            XmlNode childNode = XmlDocument.CreateElement("NodeType");
            XmlAttribute attribute = XmlDocument.CreateAttribute("Name");
            attribute.InnerText = favNodeType;
            childNode.Attributes.Append(attribute);
            favListNode.AppendChild(childNode);
            SortNodeTypeFavListXmlNode(favListNode);
        }

        private static void SortNodeTypeFavListXmlNode(XmlNode favListNode)
        {
            // Element children are gathered first because removing them while enumerating
            // ChildNodes would disturb the enumeration.
            var sortList = new List<XmlNode>();
            foreach (XmlNode childNode in favListNode.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    sortList.Add(childNode);
                }
            }
            foreach (var node in sortList)
            {
                favListNode.RemoveChild(node);
            }
            // Re-appends the entries ordered by Name, so that Zeta then Alpha becomes Alpha then
            // Zeta; non-element children such as comments stay where they are and end up before
            // the sorted entries.
            foreach (var node in sortList.OrderBy(n => n.Attributes["Name"].InnerText))
            {
                favListNode.AppendChild(node);
            }
        }
    }
}
