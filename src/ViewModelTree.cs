/*
 * Base for tree nodes that fill their children on first expansion. A node built with lazy loading
 * holds one shared placeholder child. Setting IsExpanded to true swaps that placeholder for
 * whatever the subclass's LoadChildren adds. Subclasses go through the protected constructor and
 * override LoadChildren; the placeholder itself comes from the private constructor.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace PCB_Client
{
    /// <summary>
    /// 树形列表节点的基类：延迟加载时先放一个占位子节点，展开时才调用 LoadChildren
    /// </summary>
    public class ViewModelTree : INotifyPropertyChanged
    {
        /// <summary>
        /// One instance shared by every node, so the expansion check can compare references; it has
        /// no parent and no children of its own.
        /// </summary>
        private static readonly ViewModelTree placeholder = new ViewModelTree();
        private readonly ObservableCollection<ViewModelTree> children = new ObservableCollection<ViewModelTree>();
        private bool isExpanded;

        public event PropertyChangedEventHandler PropertyChanged;

        private ViewModelTree()
        {
        }

        protected ViewModelTree(ViewModelTree parent, bool lazyLoadChildren)
        {
            Parent = parent;
            if (lazyLoadChildren)
            {
                children.Add(placeholder);
            }
        }

        public ViewModelTree Parent { get; private set; }

        public ObservableCollection<ViewModelTree> Children
        {
            get { return children; }
        }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (isExpanded == value)
                {
                    return;
                }
                isExpanded = value;
                OnPropertyChanged("IsExpanded");
                // Only the first expansion loads. Once the placeholder is removed this test fails,
                // so collapsing and expanding again does not call LoadChildren a second time, even
                // if that first call added nothing.
                if (isExpanded && children.Count == 1 && children[0] == placeholder)
                {
                    children.Remove(placeholder);
                    LoadChildren();
                }
            }
        }

        protected virtual void LoadChildren()
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
