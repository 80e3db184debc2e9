using System.Collections.Generic;
using System.Xml.XPath;

namespace TalbeNia.Communicator.NASA
{
    /// <summary>
    /// The look-up tables of the rule file's MappingTable elements:
    /// <c>&lt;Table Name="..."&gt;&lt;Item Key="..."&gt;text&lt;/Item&gt;...&lt;/Table&gt;</c>.
    /// </summary>
    public class MappingTable
    {
        private Dictionary<string, Dictionary<string, string>> _tables = new Dictionary<string, Dictionary<string, string>>();

        public MappingTable(XPathNodeIterator mappingTableIterator)
        {
            foreach (XPathNavigator mappingTable in mappingTableIterator)
            {
                XPathNodeIterator tableIter = mappingTable.Select("./ns:Table", NPacketParser.NamespaceManager);
                foreach (XPathNavigator table in tableIter)
                {
                    Dictionary<string, string> items = new Dictionary<string, string>();
                    XPathNodeIterator itemIter = table.Select("./ns:Item", NPacketParser.NamespaceManager);
                    foreach (XPathNavigator item in itemIter)
                    {
                        items[item.GetAttribute("Key", "")] = item.Value;
                    }
                    _tables[table.GetAttribute("Name", "")] = items;
                }
            }
        }

        /// <summary>
        /// The text the table maps the key to, or null when the table or the key is not there.
        /// </summary>
        public string GetValue(string tableName, string key)
        {
            Dictionary<string, string> items;
            if (_tables.TryGetValue(tableName, out items) == false)
                return null;

            string value;
            if (items.TryGetValue(key, out value))
                return value;

            return null;
        }
    }
}
