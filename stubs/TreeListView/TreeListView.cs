// Stands in for the TreeListView control (TreeListView.dll, declared in System.Windows.Forms): a ListView whose items
// form a tree. The base ListView shows the visible items (roots, and children of expanded items, indented by level);
// the tree lives in TreeListViewItem.Items. Recursive check boxes carry a check down to the children and up to parents
// whose children are then all (un)checked. Simplified: no plus/minus glyphs, no label editing, no drag and drop.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Forms
{
    public enum CheckBoxesTypes { None, Simple, Recursive }

    public class TreeListView : ListView
    {
        bool syncing;
        CheckBoxesTypes checkBoxes = CheckBoxesTypes.None;

        public TreeListView()
        {
            Items = new TreeListViewItemCollection(this, null);
            View = View.Details;
        }

        public new TreeListViewItemCollection Items { get; }
        public TreeListViewItemCollection.TreeListViewItemCollectionComparer Comparer { get; set; } = new TreeListViewItemCollection.TreeListViewItemCollectionComparer();
        public new CheckBoxesTypes CheckBoxes
        {
            get => checkBoxes;
            set { checkBoxes = value; base.CheckBoxes = value != CheckBoxesTypes.None; }
        }
        public new TreeListViewItemCollection SelectedItems => new TreeListViewItemCollection(base.SelectedItems.OfType<TreeListViewItem>());

        public TreeListViewItemCollection GetVisibleItems() => new TreeListViewItemCollection(Visible(Items));
        public void ExpandAll() => SetExpanded(Items, true);
        public void CollapseAll() => SetExpanded(Items, false);

        void SetExpanded(TreeListViewItemCollection items, bool expanded)
        {
            foreach (TreeListViewItem i in items) { i.isExpanded = expanded; SetExpanded(i.Items, expanded); }
            Refill();
        }

        IEnumerable<TreeListViewItem> Visible(TreeListViewItemCollection items)
        {
            foreach (TreeListViewItem i in Comparer.SortOrder == SortOrder.None ? items.Cast<TreeListViewItem>() : items.Cast<TreeListViewItem>().OrderBy(x => x, Comparer))
            {
                yield return i;
                if (i.IsExpanded) foreach (TreeListViewItem c in Visible(i.Items)) yield return c;
            }
        }

        // Puts the visible items into the underlying ListView in tree order.
        internal void Refill()
        {
            syncing = true;
            try
            {
                BeginUpdate();
                base.Items.Clear();
                foreach (TreeListViewItem i in Visible(Items)) { i.IndentCount = i.Level; base.Items.Add(i); }
                EndUpdate();
            }
            finally { syncing = false; }
        }

        internal void SyncChecked(TreeListViewItem item)
        {
            syncing = true;
            try { item.SetBaseChecked(); }
            finally { syncing = false; }
            base.OnItemChecked(new ItemCheckedEventArgs(item));
        }

        // A click on a check box in the list reaches the tree item, which then raises ItemChecked itself.
        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            if (syncing) return;
            if (e.Item is TreeListViewItem t) t.Checked = ((ListViewItem)t).Checked;
            else base.OnItemChecked(e);
        }
    }

    public class TreeListViewItem : ListViewItem
    {
        internal bool isExpanded, isChecked;

        public TreeListViewItem(string text, int imageIndex) : base(text, imageIndex) { Items = new TreeListViewItemCollection(null, this); }
        public TreeListViewItem(string text) : this(text, -1) { }

        public TreeListViewItemCollection Items { get; }
        public TreeListViewItem Parent { get; internal set; }
        public new TreeListView ListView => Parent != null ? Parent.ListView : owner;
        internal TreeListView owner;
        public int Level => Parent == null ? 0 : Parent.Level + 1;
        public bool IsExpanded => isExpanded;
        bool Recursive => ListView?.CheckBoxes == CheckBoxesTypes.Recursive;

        public void Expand() { isExpanded = true; ListView?.Refill(); }
        public void Collapse() { isExpanded = false; ListView?.Refill(); }

        public new bool Checked
        {
            get => isChecked;
            set => SetChecked(value, true);
        }

        public CheckState CheckStatus
        {
            get
            {
                if (!Recursive || Items.Count == 0) return isChecked ? CheckState.Checked : CheckState.Unchecked;
                List<CheckState> states = Items.Cast<TreeListViewItem>().Select(i => i.CheckStatus).Distinct().ToList();
                return states.Count == 1 ? states[0] : CheckState.Indeterminate;
            }
        }

        internal void SetBaseChecked() => base.Checked = isChecked;

        void SetChecked(bool value, bool up)
        {
            if (isChecked == value) return;
            isChecked = value;
            if (Recursive) foreach (TreeListViewItem c in Items) c.SetChecked(value, false);
            if (ListView != null) ListView.SyncChecked(this); else SetBaseChecked();
            if (up && Recursive) Parent?.CheckFromChildren();
        }

        void CheckFromChildren()
        {
            bool value = CheckStatus == CheckState.Checked;
            if (value != isChecked)
            {
                isChecked = value;
                ListView?.SyncChecked(this);
            }
            Parent?.CheckFromChildren();
        }
    }

    public class TreeListViewItemCollection : IEnumerable
    {
        readonly List<TreeListViewItem> items = new List<TreeListViewItem>();
        readonly TreeListView owner;
        readonly TreeListViewItem parent;

        internal TreeListViewItemCollection(TreeListView owner, TreeListViewItem parent) { this.owner = owner; this.parent = parent; }
        internal TreeListViewItemCollection(IEnumerable<TreeListViewItem> items) { this.items.AddRange(items); }

        public int Count => items.Count;
        public TreeListViewItem this[int index] => items[index];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
        public bool Contains(TreeListViewItem item) => items.Contains(item);
        public int IndexOf(TreeListViewItem item) => items.IndexOf(item);
        TreeListView View => owner ?? parent?.ListView;

        public TreeListViewItem Add(TreeListViewItem item)
        {
            item.Parent = parent;
            item.owner = owner;
            items.Add(item);
            View?.Refill();
            return item;
        }

        public TreeListViewItem Add(string text, int imageIndex) => Add(new TreeListViewItem(text, imageIndex));
        public void AddRange(TreeListViewItem[] range) { foreach (TreeListViewItem i in range) Add(i); }

        public void Remove(TreeListViewItem item)
        {
            if (!items.Remove(item)) return;
            item.Parent = null;
            item.owner = null;
            View?.Refill();
        }

        public void Clear()
        {
            TreeListView view = View;
            foreach (TreeListViewItem i in items) { i.Parent = null; i.owner = null; }
            items.Clear();
            view?.Refill();
        }

        public class TreeListViewItemCollectionComparer : IComparer<TreeListViewItem>, IComparer
        {
            public int Column { get; set; }
            public SortOrder SortOrder { get; set; } = SortOrder.Ascending;

            public int Compare(TreeListViewItem x, TreeListViewItem y)
            {
                string Text(TreeListViewItem i) => Column < i.SubItems.Count ? i.SubItems[Column].Text : string.Empty;
                int c = string.Compare(Text(x), Text(y), StringComparison.CurrentCulture);
                return SortOrder == SortOrder.Descending ? -c : c;
            }

            public int Compare(object x, object y) => Compare(x as TreeListViewItem, y as TreeListViewItem);
        }
    }
}
