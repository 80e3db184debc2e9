/*
 * Defines the shared base for display gadgets. Each gadget has settings read from one XML rule
 * node, a dictionary of GadgetEntity values keyed by device address and data ID, and events that
 * tell the UI about changes. The constructor reads the address class, appearance attributes, valid
 * device addresses and an optional DeviceToJoin child, all from the parser's current node, so the
 * parser must point at the gadget element when a subclass calls it. Subclasses fill the
 * dictionary, and UpdateDataEntity routes incoming DataEntity objects to the matching entry. The
 * selection events keep no state here; they only pass arguments on to subscribers.
 */
using System;
using System.Collections.Generic;

using System.Xml.XPath;

using static TalbeNia.Shared.NASA.NAddress;

namespace TalbeNia.Shared.Gadget
{
    /// <summary>
    /// Placement of a gadget; the Layout property maps the XML Layout attribute text onto these
    /// values.
    /// </summary>
    public enum GadgetDockStyle
    {
        Top,
        Bottom,
        Left,
        Right,
        FrameFloating,
        FrameMain,
        PanelFill,
        PanelNone
    }

    /// <summary>
    /// Subclasses implement Clone and add entries to _valueDictionary; the lookups and the
    /// selection-event method here work only on entities already in that dictionary.
    /// </summary>
    public abstract class GadgetBase
    {
        #region Public members
        public abstract GadgetBase Clone();

        #region Events
        public event EventHandler<EventArgs> GadgetChanged;
        public event EventHandler<GagetEntityEventArgs> GadgetValueEntityAdded;
        public event EventHandler<CellSelectableEventArgs> CellSelectableChanged;
        public event EventHandler ControlUIChanged;
        #endregion

        #region Properties
        /// <summary>
        /// This is the dictionary's live value view, not a copy, so entries added later appear in
        /// it.
        /// </summary>
        public Dictionary<DisplayKEY, GadgetEntity>.ValueCollection GadgetEntities { get { return _valueDictionary.Values; } }
        public bool IsGridExportSeletable { get { return _isGridExportSelectable; } }
        public bool IsReportExport { get { return _isReportExport; } }
        public int LocationX
        {
            get { return _locationX; }
        }

        public int LocationY
        {
            get { return _locationY; }
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public GadgetFrame ParentFrame
        {
            get { return _parentFrame; }
            set 
            { 
                _parentFrame = value; 
            }
        }

        /// <summary>
        /// "Floating" and "Main" map to the frame styles, and "Fill" and "None" to the panel
        /// styles. Any unmatched text, including what is read when the attribute is absent, falls
        /// through to PanelNone. The match is case-sensitive, so "top" also gives PanelNone.
        /// </summary>
        public GadgetDockStyle Layout
        {
            get
            {
                switch (_layout)
                {
                    case "Top":
                        return GadgetDockStyle.Top;
                    case "Bottom":
                        return GadgetDockStyle.Bottom;
                    case "Left":
                        return GadgetDockStyle.Left;
                    case "Right":
                        return GadgetDockStyle.Right;

                    case "Floating":
                        return GadgetDockStyle.FrameFloating;
                    case "Main":
                        return GadgetDockStyle.FrameMain;

                    case "Fill":
                        return GadgetDockStyle.PanelFill;
                    case "None":
                        return GadgetDockStyle.PanelNone;
                }
                return GadgetDockStyle.PanelNone;
            }
        }

        public XPathNavigator XmlRule { get { return null; } }

        #endregion
        #endregion

        #region Protected members
        #region Variables

        /// <summary>
        /// Keyed by DisplayKEY, built from a device address and a data ID. Subclasses add entries
        /// while parsing, and UpdateDataEntity and GetValueEntity look entries up here.
        /// </summary>
        protected Dictionary<DisplayKEY, GadgetEntity> _valueDictionary = new Dictionary<DisplayKEY, GadgetEntity>();

        protected GadgetFrame _parentFrame;
        protected DisplayRuleParser _parser;
        protected Metric _thisMetric;
        protected AddressClass _addressClass;
        protected DeviceToJoinCondition _deviceToJoinCondition;

        // for Appearance
        protected int _locationX = 0;
        protected int _locationY = 0;
        protected int _width = 0;
        protected int _height = 0;
        protected string _layout = "None";
        protected string _name = "";
        protected bool _isGridExportSelectable = false;
        protected bool _isReportExport = true;

        /// <summary>
        /// -1 means there is no single device address: DeviceRange was absent or listed more than
        /// one address.
        /// </summary>
        protected int _deviceAddress = -1;   
        /// <summary>
        /// The capacity of 256 only pre-sizes the list; it does not cap how many addresses are
        /// added.
        /// </summary>
        protected List<int> _validDeviceAddressRange = new List<int>(256);
        #endregion
        #endregion

        /// <summary>
        /// Leaves every setting at its field default and the parser null.
        /// </summary>
        protected GadgetBase()
        {
        }

        /// <summary>
        /// Each step reads _parser.CurrentNavigator, so the navigator must stay on the gadget
        /// element until these calls finish. A subclass that moves it, as ImageGadget does, must do
        /// so after base construction.
        /// </summary>
        public GadgetBase(DisplayRuleParser parser, Metric thisMetric)
        {
            _thisMetric = thisMetric;
            _parser = parser;
            _addressClass = InitializeDeviceType(_parser);
            InitializeAppearance();
            InitializeValidDeviceAddress();

            // DeviceToJoin is optional; without it _deviceToJoinCondition stays null.
            XPathNavigator gadgteValueDevice = _parser.SelectSingleNode("./ns:DeviceToJoin");
            if (gadgteValueDevice != null)
            {
                _deviceToJoinCondition = new DeviceToJoinCondition(gadgteValueDevice);
            }
        }
        /// <summary>
        /// An absent AddressClass gives Undefiend. Any other text must match an enum member name
        /// exactly, because Enum.Parse with no ignoreCase argument is case-sensitive; otherwise it
        /// throws.
        /// </summary>
        AddressClass InitializeDeviceType(DisplayRuleParser parser)
        {
            string typeOfDevice = parser.CurrentNavigator.GetAttribute("AddressClass", "");
            if (typeOfDevice == string.Empty)
                return AddressClass.Undefiend;

            return (AddressClass)(Enum.Parse(typeof(AddressClass), typeOfDevice));
        }
        #region Public functions
        /// <summary>
        /// Passes the security class, true and the caller's list to subscribers; this class keeps
        /// no selection state itself.
        /// </summary>
        public void SetGadgetEntitySelectable(int securityClass, List<GadgetEntity> selectedList)
        {
            if (CellSelectableChanged != null)
            {
                CellSelectableChanged(this, new CellSelectableEventArgs(securityClass, null, true, selectedList));
            }
        }
        /// <summary>
        /// Passes -1 as the security class, with false and no list.
        /// </summary>
        public void ResetGadgetEntitySelectable()
        {
            if (CellSelectableChanged != null)
            {
                CellSelectableChanged(this, new CellSelectableEventArgs(-1, null, false, null));
            }
        }
        /// <summary>
        /// The entity is found by sender address key and data ID. Data whose key is not in the
        /// dictionary is dropped without any signal.
        /// </summary>
        public virtual void UpdateDataEntity(DataEntity data)
        {
            GadgetEntity value = GetCorrespondingGadgetEntity(data);
            if (value == null)
                return;

            value.HoldingDataEntity = data;
        }

        /// <summary>
        /// Returns false and a null value when the key is absent, as Dictionary.TryGetValue does.
        /// </summary>
        public bool GetValueEntity(DisplayKEY displayID, out GadgetEntity value)
        {
            return _valueDictionary.TryGetValue(displayID, out value);
        }

        /// <summary>
        /// Scans the entities for one whose FullName equals deletingKey and raises one event for
        /// the first match. If nothing matches, no event is raised.
        /// </summary>
        public void RestoreSelectedToSelectable(int securityClass, string deletingKey)
        {
            foreach (GadgetEntity entity in _valueDictionary.Values)
            {
                if (entity.FullName == deletingKey)
                {
                    if (CellSelectableChanged != null)
                    {
                        CellSelectableChanged(this, new CellSelectableEventArgs(securityClass, deletingKey, true, null));
                    }
                    return;
                }
            }
        }

        public virtual void ResetDataField()
        {
        }


        #endregion

        #region Private functions
        /// <summary>
        /// The key here must be built the same way subclasses build theirs when adding entities,
        /// from data.NSenderAddress.Key and data.ID, or updates never find their entity.
        /// </summary>
        GadgetEntity GetCorrespondingGadgetEntity(DataEntity data)
        {
            GadgetEntity gadgetValueField;
            DisplayKEY key = new DisplayKEY(data.NSenderAddress.Key, data.ID);
            if (_valueDictionary.TryGetValue(key, out gadgetValueField))
            {
                return gadgetValueField;
            }
            return null;
        }
        #endregion

        #region OnChangedEvent
        protected void OnGadgetChangedEvent()
        {
            if (GadgetChanged != null)
            {
                GadgetChanged(this, new EventArgs());
            }
        }

        public void OnControlUIChangedEvent()
        {
            if (ControlUIChanged != null)
            {
                ControlUIChanged(this, new EventArgs());
            }
        }

        protected void OnGadgetValueEntityAddedEvent(GadgetEntity gadgetValueEntity)
        {
            if (GadgetValueEntityAdded != null)
            {
                GadgetValueEntityAdded(this, new GagetEntityEventArgs(gadgetValueEntity));
            }
        }
        #endregion

        #region Appearance Initialize
        /// <summary>
        /// Position and size are parsed as base-10 Int16. Values outside -32768..32767 throw an
        /// OverflowException, and absent attributes keep the default of 0.
        /// </summary>
        void InitializeAppearance()
        {
            string attributeValue = _parser.CurrentNavigator.GetAttribute("LocationX", "");
            if (attributeValue != string.Empty)
                _locationX = Convert.ToInt16(attributeValue, 10);
            attributeValue = _parser.CurrentNavigator.GetAttribute("LocationY", "");
            if (attributeValue != string.Empty)
                _locationY = Convert.ToInt16(attributeValue, 10);
            attributeValue = _parser.CurrentNavigator.GetAttribute("Width", "");
            if (attributeValue != string.Empty)
                _width = Convert.ToInt16(attributeValue, 10);
            attributeValue = _parser.CurrentNavigator.GetAttribute("Height", "");
            if (attributeValue != string.Empty)
                _height = Convert.ToInt16(attributeValue, 10);

            // Convert.ToBoolean accepts only "true" or "false", in any letter case; any other text
            // throws.
            attributeValue = _parser.CurrentNavigator.GetAttribute("ExcelExportSelectable", "");
            if (attributeValue != string.Empty)
            {
                _isGridExportSelectable = Convert.ToBoolean(attributeValue);
            }

            attributeValue = _parser.CurrentNavigator.GetAttribute("ReportExport", "");
            if (attributeValue != string.Empty)
            {
                _isReportExport = Convert.ToBoolean(attributeValue);
            }

            // Stored raw; the Layout property converts it on every read.
            _layout = _parser.CurrentNavigator.GetAttribute("Layout", "");

            // Only the first Name child is used, localized for the parser's current metric.
            // Without one, the name is empty.
            XPathNodeIterator iter = _parser.Select("ns:Name");
            if (iter.Count > 0)
            {
                iter.MoveNext();
                _name = DisplayRuleParser.GetLocalizedValueFromNameElement(iter.Current, _parser.CurrentMetric);
            }
            else
            {
                _name = string.Empty;
            }
        }
        #endregion

        #region [Valid Device Address Initialize]

        /// <summary>
        /// DeviceRange is a comma-separated list of hex entries, each a single address or an
        /// inclusive lo~hi span. For example, "10~12,1F" yields 16, 17, 18 and 31. Duplicates are
        /// kept, and a span whose start exceeds its end adds nothing.
        /// </summary>
        void InitializeValidDeviceAddress()
        {
            string deviceRange = _parser.CurrentNavigator.GetAttribute("DeviceRange", "");
            if (deviceRange != string.Empty)
            {
                deviceRange = deviceRange.Trim();
                string[] entries = deviceRange.Split(',');
                foreach (string s in entries)
                {
                    if (s.Contains("~"))
                    {
                        string[] bounds = s.Split('~');
                        int start, end;
                        start = Convert.ToInt32(bounds[0], 16);
                        end = Convert.ToInt32(bounds[1], 16);
                        for (int i = start; i <= end; ++i)
                        {
                            _validDeviceAddressRange.Add(i);
                        }
                    }
                    else
                    {
                        _validDeviceAddressRange.Add(Convert.ToInt32(s, 16));
                    }
                }
            }
            // Exactly one address becomes the gadget's fixed DeviceAddress; for example,
            // DeviceRange="05" gives 5. Two or more addresses keep -1.
            if (_validDeviceAddressRange.Count > 0)
            {
                if (_validDeviceAddressRange.Count == 1)
                {
                    _deviceAddress = _validDeviceAddressRange[0];
                }
                else
                {
                    _deviceAddress = -1;
                }
            }
        }
        #endregion
        /// <summary>
        /// Virtual so subclasses can change how assignments behave; ImageGadget discards them.
        /// </summary>
        public virtual int DeviceAddress
        {
            get { return _deviceAddress; }
            set { _deviceAddress = value; }
        }

        /// <summary>
        /// Linear search over the parsed list.
        /// </summary>
        public bool HasDeviceRange(int addr)
        {
            return _validDeviceAddressRange.Contains(addr);
        }

        /// <summary>
        /// Returns the list itself, so changes made by a caller alter this gadget's range.
        /// </summary>
        public List<int> ValidDeviceAddressRange
        {
            get { return _validDeviceAddressRange; }
        }
    }
}
