using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace dorvatra.models
{
    /// <summary>
    /// Node of the tree of IGE characteristics (IGESettings_Form): a group or, when it has no children,
    /// one characteristic of IGE_CHARTYPES identified by Num. Checking a group checks all its
    /// children; a group shows checked, unchecked or (mixed) indeterminate after its children.
    /// </summary>
    public class IGETreeViewNode : INotifyPropertyChanged
    {
        private string text;
        private int num;
        private bool? isChecked = false;
        private bool isExpanded;

        public IGETreeViewNode()
        {
            Children = new ObservableCollection<IGETreeViewNode>();
            Children.CollectionChanged += Children_CollectionChanged;
            Parent = new List<IGETreeViewNode>();
        }

        /// <summary>
        /// Child nodes; adding or removing one recomputes the check state of this node.
        /// </summary>
        public ObservableCollection<IGETreeViewNode> Children { get; }

        /// <summary>
        /// The nodes this node hangs under (normally one); they follow its check state.
        /// </summary>
        public List<IGETreeViewNode> Parent { get; }

        /// <summary>
        /// Caption shown beside the check box.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Number (IGE_CHARTYPES.NUM) of the characteristic of a leaf node.
        /// </summary>
        public int Num
        {
            get { return num; }
            set { num = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Check state: true, false or null (a group whose children differ). Setting it sets all
        /// children alike and updates the parents.
        /// </summary>
        public bool? IsChecked
        {
            get { return isChecked; }
            set { SetIsChecked(value, true, true); }
        }

        /// <summary>
        /// Whether the node is shown expanded in the tree.
        /// </summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (isExpanded == value) return;
                isExpanded = value;
                OnPropertyChanged();
            }
        }

        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (value == isChecked) return;

            isChecked = value;

            if (updateChildren && isChecked.HasValue)
            {
                foreach (IGETreeViewNode child in Children)
                    child.SetIsChecked(isChecked, true, false);
            }

            if (updateParent)
            {
                foreach (IGETreeViewNode p in Parent)
                    p.VerifyCheckState();
            }

            OnPropertyChanged(nameof(IsChecked));
        }

        /// <summary>
        /// Sets the state of a group from its children: the common state, or null if they differ.
        /// </summary>
        private void VerifyCheckState()
        {
            if (Children.Count == 0) return;

            bool? state = Children[0].IsChecked;
            for (int i = 1; i < Children.Count; i++)
            {
                if (Children[i].IsChecked != state)
                {
                    state = null;
                    break;
                }
            }
            SetIsChecked(state, false, true);
        }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            VerifyCheckState();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }
    }
}
