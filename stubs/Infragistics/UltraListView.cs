// Stand-in for the Infragistics controls on the WinForms ListView/Label: Infragistics.Win.UltraWinListView.
// Only the members that DeviceUpdateView calls. UltraListView is a System.Windows.Forms.ListView in
// Details view: column 0 shows each item's Value, the sub-item columns show SubItems[key].Value, and
// CheckState is the row's check box. Changing Value, a sub-item Value or CheckState later updates the row.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win
{
    /// <summary>Column header look. Default is the value before the designer sets one.</summary>
    public enum HeaderStyle
    {
        Default,
        Standard
    }
}

namespace Infragistics.Win.UltraWinListView
{
    /// <summary>Default leaves the WinForms default (multi-select); Single allows one selected row.</summary>
    public enum SelectionType
    {
        Default,
        Single
    }

    /// <summary>Sort order of the main column; Ascending sorts the rows by their shown Value.</summary>
    public enum Sorting
    {
        None,
        Ascending
    }

    /// <summary>The stand-in always shows the Details view.</summary>
    public enum UltraListViewStyle
    {
        Details
    }

    /// <summary>CheckBox shows a check box on each row.</summary>
    public enum CheckBoxStyle
    {
        None,
        CheckBox
    }

    /// <summary>Kept for the designer; the stand-in does not auto-size columns.</summary>
    public enum ColumnAutoSizeMode
    {
        None,
        Header
    }

    public class UltraListView : ListView, ISupportInitialize
    {
        private readonly UltraListViewItemsCollection _items;
        private readonly UltraListViewSubItemColumnsCollection _subItemColumns;
        private readonly UltraListViewMainColumn _mainColumn;
        private readonly UltraListViewItemSettings _itemSettings;
        private readonly UltraListViewDetailsSettings _viewSettingsDetails;

        public UltraListView()
        {
            base.View = System.Windows.Forms.View.Details;
            FullRowSelect = true;
            HideSelection = false;
            _mainColumn = new UltraListViewMainColumn(this);
            Columns.Add(_mainColumn.Header);
            _subItemColumns = new UltraListViewSubItemColumnsCollection(this);
            _items = new UltraListViewItemsCollection(this);
            _itemSettings = new UltraListViewItemSettings(this);
            _viewSettingsDetails = new UltraListViewDetailsSettings(this);
        }

        public new UltraListViewItemsCollection Items { get { return _items; } }

        public UltraListViewMainColumn MainColumn { get { return _mainColumn; } }

        public UltraListViewSubItemColumnsCollection SubItemColumns { get { return _subItemColumns; } }

        public UltraListViewItemSettings ItemSettings { get { return _itemSettings; } }

        public UltraListViewDetailsSettings ViewSettingsDetails { get { return _viewSettingsDetails; } }

        public new UltraListViewStyle View
        {
            get { return UltraListViewStyle.Details; }
            // The value is ignored and the control stays in Details view, unlike the Infragistics
            // UltraListView, which can also show its items in other views such as List or Icons.
            set { base.View = System.Windows.Forms.View.Details; }
        }

        /// <summary>The WinForms rows behind Items.</summary>
        internal ListViewItemCollection BaseItems { get { return base.Items; } }

        void ISupportInitialize.BeginInit() { }

        void ISupportInitialize.EndInit() { }

        /// <summary>Rebuilds every row's sub-items after the sub-item columns change.</summary>
        internal void RefreshAllRows()
        {
            foreach (UltraListViewItem item in _items)
                item.UpdateRow();
        }
    }

    public class UltraListViewMainColumn
    {
        private readonly UltraListView _owner;
        private Sorting _sorting = Sorting.None;
        internal readonly ColumnHeader Header = new ColumnHeader();

        internal UltraListViewMainColumn(UltraListView owner)
        {
            _owner = owner;
        }

        public string Text
        {
            get { return Header.Text; }
            set { Header.Text = value; }
        }

        public int Width
        {
            get { return Header.Width; }
            set { Header.Width = value; }
        }

        public Sorting Sorting
        {
            get { return _sorting; }
            set
            {
                _sorting = value;
                _owner.Sorting = value == Sorting.Ascending ? SortOrder.Ascending : SortOrder.None;
            }
        }
    }

    public class UltraListViewSubItemColumn
    {
        private string _key;
        internal readonly ColumnHeader Header = new ColumnHeader();

        public UltraListViewSubItemColumn(string key)
        {
            _key = key;
            Header.Text = key;
        }

        public string Key
        {
            get { return _key; }
            set { _key = value; }
        }

        public string Text
        {
            get { return Header.Text; }
            set { Header.Text = value; }
        }

        public int Width
        {
            get { return Header.Width; }
            set { Header.Width = value; }
        }
    }

    public class UltraListViewSubItemColumnsCollection
    {
        private readonly UltraListView _owner;
        internal readonly List<UltraListViewSubItemColumn> List = new List<UltraListViewSubItemColumn>();

        internal UltraListViewSubItemColumnsCollection(UltraListView owner)
        {
            _owner = owner;
        }

        public void AddRange(UltraListViewSubItemColumn[] columns)
        {
            foreach (UltraListViewSubItemColumn column in columns)
            {
                List.Add(column);
                _owner.Columns.Add(column.Header);
            }
            _owner.RefreshAllRows();
        }
    }

    public class UltraListViewItemSettings
    {
        private readonly UltraListView _owner;
        private SelectionType _selectionType = SelectionType.Default;

        internal UltraListViewItemSettings(UltraListView owner)
        {
            _owner = owner;
        }

        public SelectionType SelectionType
        {
            get { return _selectionType; }
            set
            {
                _selectionType = value;
                _owner.MultiSelect = value != SelectionType.Single;
            }
        }
    }

    public class UltraListViewDetailsSettings
    {
        private readonly UltraListView _owner;
        private CheckBoxStyle _checkBoxStyle = CheckBoxStyle.None;
        private bool _allowColumnSorting = true;

        internal UltraListViewDetailsSettings(UltraListView owner)
        {
            _owner = owner;
        }

        public bool AllowColumnMoving
        {
            get { return _owner.AllowColumnReorder; }
            set { _owner.AllowColumnReorder = value; }
        }

        /// <summary>False makes the headers not clickable.</summary>
        public bool AllowColumnSorting
        {
            get { return _allowColumnSorting; }
            set
            {
                _allowColumnSorting = value;
                _owner.HeaderStyle = value ? System.Windows.Forms.ColumnHeaderStyle.Clickable : System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            }
        }

        public CheckBoxStyle CheckBoxStyle
        {
            get { return _checkBoxStyle; }
            set
            {
                _checkBoxStyle = value;
                _owner.CheckBoxes = value == CheckBoxStyle.CheckBox;
            }
        }

        /// <summary>Stored only.</summary>
        public ColumnAutoSizeMode ColumnAutoSizeMode { get; set; }

        /// <summary>Stored only; the WinForms header look is used.</summary>
        public Infragistics.Win.HeaderStyle ColumnHeaderStyle { get; set; }

        /// <summary>Stored only; no sort arrow is drawn either way.</summary>
        public bool ColumnsShowSortIndicators { get; set; }
    }

    public class UltraListViewItemsCollection : IEnumerable<UltraListViewItem>
    {
        private readonly UltraListView _owner;
        private readonly List<UltraListViewItem> _list = new List<UltraListViewItem>();

        internal UltraListViewItemsCollection(UltraListView owner)
        {
            _owner = owner;
        }

        /// <summary>Items in the order they were added (the shown order may be sorted).</summary>
        public UltraListViewItem this[int index]
        {
            get { return _list[index]; }
        }

        public void Add(UltraListViewItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            if (item.Key != null && Exists(item.Key))
                throw new ArgumentException("An item with the key '" + item.Key + "' is already in the list.");
            _list.Add(item);
            item.Attach(_owner);
            _owner.BaseItems.Add(item.Row);
        }

        public void Clear()
        {
            foreach (UltraListViewItem item in _list)
                item.Detach();
            _list.Clear();
            _owner.BaseItems.Clear();
        }

        public bool Exists(string key)
        {
            return IndexOf(key) >= 0;
        }

        /// <summary>Index of the item with this key, or -1.</summary>
        public int IndexOf(string key)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if (string.Equals(_list[i].Key, key, StringComparison.Ordinal))
                    return i;
            }
            return -1;
        }

        public IEnumerator<UltraListViewItem> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class UltraListViewItem
    {
        private object _value;
        private readonly UltraListViewSubItemsCollection _subItems;
        private UltraListView _owner;
        internal readonly ListViewItem Row = new ListViewItem();

        public UltraListViewItem()
        {
            _subItems = new UltraListViewSubItemsCollection(this);
        }

        public string Key { get; set; }

        public object Tag { get; set; }

        /// <summary>Shown in the main column.</summary>
        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Row.Text = value == null ? string.Empty : value.ToString();
            }
        }

        /// <summary>The row's check box: Checked when ticked, otherwise Unchecked.</summary>
        public CheckState CheckState
        {
            get { return Row.Checked ? CheckState.Checked : CheckState.Unchecked; }
            set { Row.Checked = value == CheckState.Checked; }
        }

        public UltraListViewSubItemsCollection SubItems { get { return _subItems; } }

        internal void Attach(UltraListView owner)
        {
            _owner = owner;
            UpdateRow();
        }

        internal void Detach()
        {
            _owner = null;
        }

        /// <summary>Writes the sub-item values into the row, one cell per sub-item column.</summary>
        internal void UpdateRow()
        {
            if (_owner == null)
                return;
            List<UltraListViewSubItemColumn> columns = _owner.SubItemColumns.List;
            while (Row.SubItems.Count > columns.Count + 1)
                Row.SubItems.RemoveAt(Row.SubItems.Count - 1);
            while (Row.SubItems.Count < columns.Count + 1)
                Row.SubItems.Add(string.Empty);
            for (int i = 0; i < columns.Count; i++)
            {
                object value = _subItems.ValueOf(columns[i].Key);
                Row.SubItems[i + 1].Text = value == null ? string.Empty : value.ToString();
            }
        }
    }

    public class UltraListViewSubItemsCollection
    {
        private readonly UltraListViewItem _item;
        private readonly Dictionary<string, UltraListViewSubItem> _byKey = new Dictionary<string, UltraListViewSubItem>();

        internal UltraListViewSubItemsCollection(UltraListViewItem item)
        {
            _item = item;
        }

        /// <summary>The sub-item for a column key; created empty on first use.</summary>
        public UltraListViewSubItem this[string key]
        {
            get
            {
                UltraListViewSubItem subItem;
                if (!_byKey.TryGetValue(key, out subItem))
                {
                    subItem = new UltraListViewSubItem(_item);
                    _byKey.Add(key, subItem);
                }
                return subItem;
            }
        }

        internal object ValueOf(string key)
        {
            UltraListViewSubItem subItem;
            return key != null && _byKey.TryGetValue(key, out subItem) ? subItem.Value : null;
        }
    }

    public class UltraListViewSubItem
    {
        private readonly UltraListViewItem _item;
        private object _value;

        internal UltraListViewSubItem(UltraListViewItem item)
        {
            _item = item;
        }

        public object Value
        {
            get { return _value; }
            set
            {
                _value = value;
                _item.UpdateRow();
            }
        }
    }
}
