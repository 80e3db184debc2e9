/*
 * Builds a typed DataSet of three tables: site info, outdoor info and indoor info. Each table is a
 * DataTable subclass that overrides GetRowType and NewRowFromBuilder, so every row it creates is
 * its own row class. The site table keeps its four DataColumn objects, and SiteInfoTableRow
 * properties index by those objects instead of by name. The outdoor and indoor tables offer
 * Add…Row methods that fill a new row by column name and append it. Tables are reachable both
 * through the typed properties and through Tables by name.
 */
using System;
using System.Collections;
using System.Data;

namespace TalbeNia.Service
{
    /// <summary>
    /// The report tables of one service check: the site rows (read from
    /// ReportDataSetTemplate.xml), one outdoor row and one indoor row per unit. Table and column
    /// names are the element names of the template, so DataSet.ReadXml fills the site table.
    /// </summary>
    public class ReportDataSet : DataSet
    {
        /// <summary>
        /// The typed properties return these fields, which are the same instances added to Tables.
        /// A table fetched either way is the same object.
        /// </summary>
        private SiteInfoTableDataTable _tableSiteInfoTable;
        private OutdoorInfoTableDataTable _tableOutdoorInfoTable;
        private IndoorInfoTableDataTable _tableIndoorInfoTable;

        public ReportDataSet()
        {
            // DataSet.WriteXml uses this as the root element name.
            DataSetName = "ReportDataSet";

            _tableSiteInfoTable = new SiteInfoTableDataTable();
            _tableOutdoorInfoTable = new OutdoorInfoTableDataTable();
            _tableIndoorInfoTable = new IndoorInfoTableDataTable();

            // Tables are added in this order, so Tables[0] is the site table, Tables[1] the
            // outdoor table and Tables[2] the indoor table.
            Tables.Add(_tableSiteInfoTable);
            Tables.Add(_tableOutdoorInfoTable);
            Tables.Add(_tableIndoorInfoTable);
        }

        public SiteInfoTableDataTable SiteInfoTable
        {
            get { return _tableSiteInfoTable; }
        }

        public OutdoorInfoTableDataTable OutdoorInfoTable
        {
            get { return _tableOutdoorInfoTable; }
        }

        public IndoorInfoTableDataTable IndoorInfoTable
        {
            get { return _tableIndoorInfoTable; }
        }

        /// <summary>
        /// Enumerating the table gives its rows as SiteInfoTableRow.
        /// </summary>
        public class SiteInfoTableDataTable : DataTable, IEnumerable
        {
            /// <summary>
            /// These are captured once in the constructor, so row accessors index by column object
            /// with no name lookup.
            /// </summary>
            private DataColumn _columnCategoryStringKey;
            private DataColumn _columnItemStringKey;
            private DataColumn _columnProtocolID;
            private DataColumn _columnValue;

            public SiteInfoTableDataTable()
                : base("SiteInfoTable")
            {
                // Columns.Add(name, type) creates the column and returns it, so the field and the
                // table share one column object.
                _columnCategoryStringKey = Columns.Add("CategoryStringKey", typeof(string));
                _columnItemStringKey = Columns.Add("ItemStringKey", typeof(string));
                _columnProtocolID = Columns.Add("ProtocolID", typeof(string));
                _columnValue = Columns.Add("Value", typeof(string));
            }

            internal DataColumn CategoryStringKeyColumn
            {
                get { return _columnCategoryStringKey; }
            }

            internal DataColumn ItemStringKeyColumn
            {
                get { return _columnItemStringKey; }
            }

            internal DataColumn ProtocolIDColumn
            {
                get { return _columnProtocolID; }
            }

            internal DataColumn ValueColumn
            {
                get { return _columnValue; }
            }

            /// <summary>
            /// The items are typed as object. Each item is a SiteInfoTableRow because of
            /// NewRowFromBuilder, so foreach with a SiteInfoTableRow loop variable casts each item
            /// without failing.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return Rows.GetEnumerator();
            }

            protected override Type GetRowType()
            {
                return typeof(SiteInfoTableRow);
            }

            /// <summary>
            /// The table calls this whenever it creates a row. NewRow, and rows loaded from XML,
            /// therefore come out as SiteInfoTableRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SiteInfoTableRow(builder);
            }
        }

        /// <summary>
        /// Columns: UnitName, RegionalName, SerialNumber, Location, MainMicomVersion,
        /// SubMicomVersion, EepromVersion, and AddressNumber (the unit's address text, set after
        /// the row is added).
        /// </summary>
        public class OutdoorInfoTableDataTable : DataTable, IEnumerable
        {
            public OutdoorInfoTableDataTable()
                : base("OutdoorInfoTable")
            {
                Columns.Add("UnitName", typeof(string));
                Columns.Add("RegionalName", typeof(string));
                Columns.Add("SerialNumber", typeof(string));
                Columns.Add("Location", typeof(string));
                Columns.Add("MainMicomVersion", typeof(string));
                Columns.Add("SubMicomVersion", typeof(string));
                Columns.Add("EepromVersion", typeof(string));
                Columns.Add("AddressNumber", typeof(string));
            }

            /// <summary>
            /// The cast on NewRow holds only because NewRowFromBuilder returns OutdoorInfoTableRow.
            /// AddressNumber is not a parameter and stays DBNull until set. The returned row is
            /// already in the table, so a later assignment such as row["AddressNumber"] changes the
            /// stored row.
            /// </summary>
            public OutdoorInfoTableRow AddOutdoorInfoTableRow(string unitName, string regionalName, string serialNumber, string location, string mainMicomVersion, string subMicomVersion, string eepromVersion)
            {
                OutdoorInfoTableRow row = (OutdoorInfoTableRow)NewRow();
                row["UnitName"] = unitName;
                row["RegionalName"] = regionalName;
                row["SerialNumber"] = serialNumber;
                row["Location"] = location;
                row["MainMicomVersion"] = mainMicomVersion;
                row["SubMicomVersion"] = subMicomVersion;
                row["EepromVersion"] = eepromVersion;
                Rows.Add(row);
                return row;
            }

            public IEnumerator GetEnumerator()
            {
                return Rows.GetEnumerator();
            }

            protected override Type GetRowType()
            {
                return typeof(OutdoorInfoTableRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new OutdoorInfoTableRow(builder);
            }
        }

        /// <summary>
        /// Columns: Address (in the decimal form "20.00.10"), SerialNumber, Model.
        /// </summary>
        public class IndoorInfoTableDataTable : DataTable, IEnumerable
        {
            public IndoorInfoTableDataTable()
                : base("IndoorInfoTable")
            {
                Columns.Add("Address", typeof(string));
                Columns.Add("SerialNumber", typeof(string));
                Columns.Add("Model", typeof(string));
            }

            /// <summary>
            /// This works the same way as the outdoor version. Rows are appended in call order, and
            /// nothing rejects a duplicate address.
            /// </summary>
            public IndoorInfoTableRow AddIndoorInfoTableRow(string address, string serialNumber, string model)
            {
                IndoorInfoTableRow row = (IndoorInfoTableRow)NewRow();
                row["Address"] = address;
                row["SerialNumber"] = serialNumber;
                row["Model"] = model;
                Rows.Add(row);
                return row;
            }

            public IEnumerator GetEnumerator()
            {
                return Rows.GetEnumerator();
            }

            protected override Type GetRowType()
            {
                return typeof(IndoorInfoTableRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new IndoorInfoTableRow(builder);
            }
        }

        public class SiteInfoTableRow : DataRow
        {
            private SiteInfoTableDataTable _tableSiteInfoTable;

            /// <summary>
            /// The base constructor attaches the row to the table that built it. Only
            /// SiteInfoTableDataTable.NewRowFromBuilder calls this internal constructor, so the
            /// cast matches.
            /// </summary>
            internal SiteInfoTableRow(DataRowBuilder builder)
                : base(builder)
            {
                _tableSiteInfoTable = (SiteInfoTableDataTable)Table;
            }

            public string CategoryStringKey
            {
                // The getter casts straight to string. A column that was never filled holds
                // DBNull, and this cast then throws InvalidCastException.
                get { return (string)this[_tableSiteInfoTable.CategoryStringKeyColumn]; }
                set { this[_tableSiteInfoTable.CategoryStringKeyColumn] = value; }
            }

            public string ItemStringKey
            {
                get { return (string)this[_tableSiteInfoTable.ItemStringKeyColumn]; }
                set { this[_tableSiteInfoTable.ItemStringKeyColumn] = value; }
            }

            public string ProtocolID
            {
                get { return (string)this[_tableSiteInfoTable.ProtocolIDColumn]; }
                set { this[_tableSiteInfoTable.ProtocolIDColumn] = value; }
            }

            public string Value
            {
                get { return (string)this[_tableSiteInfoTable.ValueColumn]; }
                set { this[_tableSiteInfoTable.ValueColumn] = value; }
            }
        }

        /// <summary>
        /// This row type has no typed properties, so its values are read and written through the
        /// string indexer, for example row["AddressNumber"].
        /// </summary>
        public class OutdoorInfoTableRow : DataRow
        {
            internal OutdoorInfoTableRow(DataRowBuilder builder)
                : base(builder)
            {
            }
        }

        /// <summary>
        /// Indoor values are likewise reached by name: row["Address"], row["SerialNumber"] and
        /// row["Model"].
        /// </summary>
        public class IndoorInfoTableRow : DataRow
        {
            internal IndoorInfoTableRow(DataRowBuilder builder)
                : base(builder)
            {
            }
        }
    }
}
