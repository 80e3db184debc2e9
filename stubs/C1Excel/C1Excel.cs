// Stand-in for the C1.C1Excel library, writing real .xls through NPOI: only the members the service files call.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace C1.C1Excel
{
    /// <summary>A workbook kept in memory; Save writes it as a binary .xls.</summary>
    public class C1XLBook
    {
        private readonly XLSheetCollection _sheets = new XLSheetCollection();

        /// <summary>Written to the file's summary information.</summary>
        public string Author { get; set; }

        public XLSheetCollection Sheets
        {
            get { return _sheets; }
        }

        /// <summary>Writes every sheet in the book, in order, to a binary .xls file (replaced if it exists).</summary>
        public void Save(string fileName)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            XlsWriter.Write(this, fileName);
        }
    }

    /// <summary>The sheets of a book, in order. A removed sheet keeps its cells and can be added again.</summary>
    public class XLSheetCollection
    {
        private readonly List<XLSheet> _list = new List<XLSheet>();

        internal IList<XLSheet> List
        {
            get { return _list; }
        }

        /// <summary>Adds a new empty sheet; throws if the book already has a sheet of that name.</summary>
        public XLSheet Add(string name)
        {
            return Add(new XLSheet(name));
        }

        /// <summary>Adds an existing sheet with its cells; throws if the book already has a sheet of that name.</summary>
        public XLSheet Add(XLSheet sheet)
        {
            if (sheet == null)
            {
                throw new ArgumentNullException("sheet");
            }
            foreach (XLSheet s in _list)
            {
                if (string.Equals(s.Name, sheet.Name, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("The book already has a sheet named '" + sheet.Name + "'.", "sheet");
                }
            }
            _list.Add(sheet);
            return sheet;
        }

        /// <summary>Removes every sheet from the book; the sheets themselves are left as they are.</summary>
        public void Clear()
        {
            _list.Clear();
        }
    }

    /// <summary>A sheet: cells addressed by [row, column] from 0, created on first use.</summary>
    public class XLSheet
    {
        private readonly SortedDictionary<int, SortedDictionary<int, XLCell>> _rows =
            new SortedDictionary<int, SortedDictionary<int, XLCell>>();
        private readonly XLColumnCollection _columns = new XLColumnCollection();

        internal XLSheet(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A sheet needs a name.", "name");
            }
            Name = name;
        }

        internal string Name { get; private set; }

        internal SortedDictionary<int, SortedDictionary<int, XLCell>> Rows
        {
            get { return _rows; }
        }

        public XLColumnCollection Columns
        {
            get { return _columns; }
        }

        public XLCell this[int row, int col]
        {
            get
            {
                if (row < 0)
                {
                    throw new ArgumentOutOfRangeException("row");
                }
                if (col < 0)
                {
                    throw new ArgumentOutOfRangeException("col");
                }
                SortedDictionary<int, XLCell> cells;
                if (!_rows.TryGetValue(row, out cells))
                {
                    cells = new SortedDictionary<int, XLCell>();
                    _rows.Add(row, cells);
                }
                XLCell cell;
                if (!cells.TryGetValue(col, out cell))
                {
                    cell = new XLCell();
                    cells.Add(col, cell);
                }
                return cell;
            }
        }
    }

    /// <summary>The columns of a sheet: the n-th column added is column n (from 0).</summary>
    public class XLColumnCollection
    {
        private readonly List<XLColumn> _list = new List<XLColumn>();

        internal IList<XLColumn> List
        {
            get { return _list; }
        }

        public void Add(XLColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }
            _list.Add(column);
        }
    }

    /// <summary>A column: its width in pixels (0 leaves Excel's default) and the style of its cells that have none.</summary>
    public class XLColumn
    {
        public int Width { get; set; }

        public XLStyle Style { get; set; }
    }

    /// <summary>A cell. A double is written as a number, a DateTime as a date, anything else as text.</summary>
    public class XLCell
    {
        internal XLCell()
        {
        }

        public object Value { get; set; }

        public XLStyle Style { get; set; }

        public void SetValue(object value, XLStyle style)
        {
            Value = value;
            Style = style;
        }
    }

    /// <summary>The look of a cell. Properties left unset keep Excel's defaults.</summary>
    public class XLStyle
    {
        private int _rotation;

        public XLStyle(C1XLBook book)
        {
            if (book == null)
            {
                throw new ArgumentNullException("book");
            }
        }

        /// <summary>Solid fill colour; Color.Empty (or a transparent colour) means no fill.</summary>
        public Color BackColor { get; set; }

        /// <summary>Name, size, bold, italic, underline and strikeout are written; null keeps the default font.</summary>
        public Font Font { get; set; }

        public XLAlignHorzEnum AlignHorz { get; set; }

        public XLAlignVertEnum AlignVert { get; set; }

        public XLLineStyleEnum BorderBottom { get; set; }

        public XLLineStyleEnum BorderRight { get; set; }

        /// <summary>An Excel number format, e.g. "0.0" or "HH:mm:ss"; null or empty keeps General.</summary>
        public string Format { get; set; }

        /// <summary>
        /// Text rotation as .xls stores it: 0 to 90 turns the text up by that many degrees, 91 to 180
        /// turns it down by (value - 90) degrees (so 180 reads top to bottom).
        /// </summary>
        public int Rotation
        {
            get { return _rotation; }
            set
            {
                if (value < 0 || value > 180)
                {
                    throw new ArgumentOutOfRangeException("value", "Rotation must be 0 to 180.");
                }
                _rotation = value;
            }
        }
    }

    /// <summary>Cell border lines. None (not set) draws no line.</summary>
    public enum XLLineStyleEnum
    {
        None = 0,
        Thin,
        Double,
    }

    /// <summary>Horizontal alignment. None (not set) keeps Excel's General alignment.</summary>
    public enum XLAlignHorzEnum
    {
        None = 0,
        Center,
    }

    /// <summary>Vertical alignment. None (not set) keeps Excel's default (bottom).</summary>
    public enum XLAlignVertEnum
    {
        None = 0,
        Center,
    }
}
