/*
 * A dialog for one owning node type that moves names between an available list and a favourites
 * list, saving every change through Config. Initialize must run before use, because it supplies
 * the node type and candidate list and fills both boxes. Double-clicking an entry adds or removes
 * it as a favourite, and then both boxes are rebuilt.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telmetra.StarDynasties.Creator
{
    public partial class ConfigureAddFavs : Window
    {
        string NodeType;
        IList<string> NodeTypeList;

        public ConfigureAddFavs()
        {
            InitializeComponent();
        }

        public void Initialize(string nodeType, IList<string> nodeTypeList)
        {
            NodeType = nodeType;
            NodeTypeList = nodeTypeList;
            UpdateLists();
        }

        void NodeTypeListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (NodeTypeListBox.SelectedIndex != -1)
            { 
                Config.AddFav(NodeType, (string)NodeTypeListBox.SelectedItem);
                UpdateLists();
            }
        }

        void FavNodeTypeListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (FavNodeTypeListBox.SelectedIndex != -1)
            {
                Config.RemoveFav(NodeType, (string)FavNodeTypeListBox.SelectedItem);
                UpdateLists();
            }
        }

        void UpdateLists()
        {
            IList<string> favList = Config.GetFavList(NodeType);
            FavNodeTypeListBox.Items.Clear();
            for (int i = 0; i < favList.Count; ++i)
            {
                FavNodeTypeListBox.Items.Add(favList[i]);
            }
            NodeTypeListBox.Items.Clear();
            for (int i = 0; i < NodeTypeList.Count; ++i)
            {
                // Favourites are left out of the available list, so a name is never shown in both
                // boxes.
                if (!favList.Contains(NodeTypeList[i]))
                {
                    NodeTypeListBox.Items.Add(NodeTypeList[i]);
                }
            }
        }
    }
}
