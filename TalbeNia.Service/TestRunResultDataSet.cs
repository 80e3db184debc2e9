/*
 * Builds a typed DataSet with a single table of string columns: ProtocolID, InspectFactor and four
 * result columns named with digits. The table returns TestRunResultTableRow for every row it
 * creates. Each row caches its table, so its properties index by the stored DataColumn objects.
 */
using System;
using System.Collections;
using System.Data;

namespace TalbeNia.Service
{
    /// <summary>
    /// The test-run results: one row per inspected item (read from
    /// TestRunResultDataSetTemplate.xml), and one column per outdoor set address 0 to 3, named
    /// "0" to "3".
    /// </summary>
    public class TestRunResultDataSet : DataSet
    {
        private TestRunResultTableDataTable _tableTestRunResultTable;

        public TestRunResultDataSet()
        {
            // DataSet.WriteXml writes this name as the root element.
            DataSetName = "TestRunResultDataSet";

            _tableTestRunResultTable = new TestRunResultTableDataTable();
            Tables.Add(_tableTestRunResultTable);
        }

        public TestRunResultTableDataTable TestRunResultTable
        {
            get { return _tableTestRunResultTable; }
        }

        /// <summary>
        /// Enumerating the table gives its rows as TestRunResultTableRow.
        /// </summary>
        public class TestRunResultTableDataTable : DataTable, IEnumerable
        {
            /// <summary>
            /// These are filled once in the constructor and handed to the row properties through
            /// the internal accessors.
            /// </summary>
            private DataColumn _columnProtocolID;
            private DataColumn _columnInspectFactor;
            private DataColumn _column0;
            private DataColumn _column1;
            private DataColumn _column2;
            private DataColumn _column3;

            public TestRunResultTableDataTable()
                : base("TestRunResultTable")
            {
                _columnProtocolID = Columns.Add("ProtocolID", typeof(string));
                _columnInspectFactor = Columns.Add("InspectFactor", typeof(string));
                // The column names are bare digits, which cannot start a C# identifier. The
                // matching properties are therefore _0 to _3, and outdoor address 2 maps to
                // property _2 and column "2".
                _column0 = Columns.Add("0", typeof(string));
                _column1 = Columns.Add("1", typeof(string));
                _column2 = Columns.Add("2", typeof(string));
                _column3 = Columns.Add("3", typeof(string));
            }

            internal DataColumn ProtocolIDColumn
            {
                get { return _columnProtocolID; }
            }

            internal DataColumn InspectFactorColumn
            {
                get { return _columnInspectFactor; }
            }

            internal DataColumn _0Column
            {
                get { return _column0; }
            }

            internal DataColumn _1Column
            {
                get { return _column1; }
            }

            internal DataColumn _2Column
            {
                get { return _column2; }
            }

            internal DataColumn _3Column
            {
                get { return _column3; }
            }

            /// <summary>
            /// Every enumerated item is a TestRunResultTableRow, because NewRowFromBuilder creates
            /// all rows of this table.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return Rows.GetEnumerator();
            }

            protected override Type GetRowType()
            {
                return typeof(TestRunResultTableRow);
            }

            /// <summary>
            /// Rows built by NewRow or by loading XML pass through here, so the cast in
            /// TestRunResultTableRow's constructor holds.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TestRunResultTableRow(builder);
            }
        }

        public class TestRunResultTableRow : DataRow
        {
            private TestRunResultTableDataTable _tableTestRunResultTable;

            internal TestRunResultTableRow(DataRowBuilder builder)
                : base(builder)
            {
                // Table is already set by the base constructor. Caching the typed table lets each
                // property reach its column without a name lookup.
                _tableTestRunResultTable = (TestRunResultTableDataTable)Table;
            }

            public string ProtocolID
            {
                get { return (string)this[_tableTestRunResultTable.ProtocolIDColumn]; }
                set { this[_tableTestRunResultTable.ProtocolIDColumn] = value; }
            }

            public string InspectFactor
            {
                get { return (string)this[_tableTestRunResultTable.InspectFactorColumn]; }
                set { this[_tableTestRunResultTable.InspectFactorColumn] = value; }
            }

            /// <summary>
            /// The getter casts to string directly, so reading a cell that was never filled throws
            /// InvalidCastException, because the cell holds DBNull.
            /// </summary>
            public string _0
            {
                get { return (string)this[_tableTestRunResultTable._0Column]; }
                set { this[_tableTestRunResultTable._0Column] = value; }
            }

            public string _1
            {
                get { return (string)this[_tableTestRunResultTable._1Column]; }
                set { this[_tableTestRunResultTable._1Column] = value; }
            }

            public string _2
            {
                get { return (string)this[_tableTestRunResultTable._2Column]; }
                set { this[_tableTestRunResultTable._2Column] = value; }
            }

            public string _3
            {
                get { return (string)this[_tableTestRunResultTable._3Column]; }
                set { this[_tableTestRunResultTable._3Column] = value; }
            }
        }
    }
}
