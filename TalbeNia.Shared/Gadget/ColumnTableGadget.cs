using System;
using System.Collections.Generic;
using System.Xml.XPath;
using TalbeNia.Shared.NASA;

namespace TalbeNia.Shared.Gadget
{
    /// <summary>
    /// A table with a row per Item of the rule and a column per joined unit. Each joined unit gets
    /// one GadgetEntity per item.
    /// </summary>
    public class ColumnTableGadget : GadgetBase
    {
        XPathNavigator _rootXml;
        Dictionary<string, DataEntity> _reservedWords = new Dictionary<string, DataEntity>();

        /// <summary>Item protocol IDs with their names, in rule order.</summary>
        public List<KeyValuePair<string, string>> Items { get; private set; }
        public List<NAddress> JoinedDevices { get; private set; }

        public ColumnTableGadget(DisplayRuleParser parser, Metric thisMetric)
            : base(parser, thisMetric)
        {
            _rootXml = parser.CurrentNavigator;
            Items = new List<KeyValuePair<string, string>>();
            JoinedDevices = new List<NAddress>();

            foreach (XPathNavigator item in parser.Select("ns:Item"))
            {
                XPathNavigator name = item.SelectSingleNode("*[local-name()='Name']");
                string text = name == null ? item.GetAttribute("ProtocolID", "")
                    : DisplayRuleParser.GetLocalizedValueFromNameElement(name, parser.CurrentMetric);
                Items.Add(new KeyValuePair<string, string>(item.GetAttribute("ProtocolID", ""), text));
            }
        }

        /// <summary>
        /// Joins a unit of the gadget's address class, or one its DeviceToJoin admits.
        /// </summary>
        public void AddContent(DeviceUnit device)
        {
            bool admitted = device.Address.Class == _addressClass
                || (_deviceToJoinCondition != null && _deviceToJoinCondition.Admits(device.Address));
            if (!admitted || JoinedDevices.Exists(a => a.Key == device.Address.Key))
                return;

            JoinedDevices.Add(device.Address);
            foreach (KeyValuePair<string, string> item in Items)
            {
                GadgetEntity entity = new GadgetEntity(device.Address.Key, item.Key, item.Value);
                _valueDictionary.Add(entity.ProtocolID, entity);
                if (_reservedWords.ContainsKey(item.Key))
                    entity.HoldingDataEntity = _reservedWords[item.Key];
                OnGadgetValueEntityAddedEvent(entity);
            }
            OnGadgetChangedEvent();
        }

        /// <summary>
        /// A reserved word ("#...") is not a unit's own value, so it reaches the item in every column,
        /// and a column that joins later starts with its last value.
        /// </summary>
        public override void UpdateDataEntity(DataEntity data)
        {
            if (!data.ID.StartsWith("#"))
            {
                base.UpdateDataEntity(data);
                return;
            }
            _reservedWords[data.ID] = data;
            foreach (GadgetEntity entity in _valueDictionary.Values)
            {
                if (entity.ProtocolID.ProtocolID == data.ID)
                    entity.HoldingDataEntity = data;
            }
        }

        public override GadgetBase Clone()
        {
            _parser.CurrentNavigator = _rootXml;
            ColumnTableGadget clone = new ColumnTableGadget(_parser, _thisMetric);
            clone.ParentFrame = ParentFrame;
            return clone;
        }
    }

    /// <summary>
    /// The DeviceToJoin element: AddressClass holds the names of further classes that join.
    /// </summary>
    public class DeviceToJoinCondition
    {
        private List<NAddress.AddressClass> _classes = new List<NAddress.AddressClass>();

        public DeviceToJoinCondition(XPathNavigator nav)
        {
            foreach (string name in nav.GetAttribute("AddressClass", "").Split(new char[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                _classes.Add((NAddress.AddressClass)Enum.Parse(typeof(NAddress.AddressClass), name));
            }
        }

        public bool Admits(NAddress address)
        {
            return _classes.Contains(address.Class);
        }
    }
}
