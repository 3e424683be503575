/*
 * Builds a tree node for a folder path, with one child node for each subdirectory. Each child's
 * constructor loads its own children, so the whole subtree under the path is read when the node is
 * created.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace PCB_Client
{
    public class NodedFolderViewModel : ViewModelTree
    {
        public string FolderPath = "";

        private string folderName = "";
        public string FolderName
        {
            get
            {
                return folderName;
            }
            set
            {
                if (folderName != value)
                {
                    folderName = value;
                    base.OnPropertyChanged("FolderName");
                }
            }
        }


        public NodedFolderViewModel(string path, NodedFolderViewModel parent) : base(parent, true)
        {
            FolderPath = path;
            // The name is the text after the last backslash, so C:\data\boards gives "boards", and
            // a path ending in a backslash gives an empty name.
            FolderName = path.Split('\\')[path.Split('\\').Length - 1];
            this.LoadChildren();
        }

        protected override void LoadChildren()
        {
            // Any failure, such as a folder that cannot be read, is swallowed, and the children
            // added before it are kept.
            try
            {
                this.Children.Clear();
                foreach (string i in Directory.GetDirectories(FolderPath))
                {
                    Children.Add(new NodedFolderViewModel(i, this));
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
