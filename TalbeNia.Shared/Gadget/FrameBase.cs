/*
 * Holds the layout settings of a display frame and of one displayed factor. FrameBase reads its
 * ID, Width and Height from the attributes of the parser's current XML node when it is
 * constructed, so the parser must already sit on the frame element. Callers set the title,
 * visibility and UI object afterwards. FactorInfo carries a factor's protocol ID, type, unit,
 * position and device address, and links to the GadgetEntity that holds its live value. When told
 * the value changed, it raises PropertyChanged for TextValue.
 */
using System;
using System.ComponentModel;
using System.Xml.XPath;

namespace TalbeNia.Shared.Gadget
{
    public abstract class FrameBase
    {
        #region Public members
        #region Public Propeties
        /// <summary>
        /// Untyped handle to whatever UI object renders this frame; nothing in this class reads it.
        /// </summary>
        public object ReferenceFrameUI { get; set; }
        public bool IsVisible
        {
            get { return _isVisible; }
            set { _isVisible = value; }
        }
        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Width and Height can only be set by the constructor from XML attributes; 0 means the
        /// attribute was absent.
        /// </summary>
        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        #endregion
        #endregion
        #region Protected members

        protected XPathNavigator _xmlRule;

        protected string _id;
        protected string _title = "";
        protected int _width = 0;
        protected int _height = 0;
        protected bool _isVisible = true;

        #endregion

        #region Constructor

        /// <summary>
        /// Reads attributes of parser.CurrentNavigator, where an absent attribute comes back as an
        /// empty string. That leaves ID empty and the size at 0. A present but non-numeric Width or
        /// Height, such as "12px", makes int.Parse throw a FormatException.
        /// </summary>
        public FrameBase(DisplayRuleParser parser)
        {
            _id = parser.CurrentNavigator.GetAttribute("ID", "");

            string width = parser.CurrentNavigator.GetAttribute("Width", "");
            if (width != string.Empty)
            {
                _width = int.Parse(width);
            }
            string height = parser.CurrentNavigator.GetAttribute("Height", "");
            if (height != string.Empty)
            {
                _height = int.Parse(height);
            }
        }

        #endregion

    }
}

namespace TalbeNia.Shared
{
    /// <summary>
    /// One factor shown on an image gadget. ImageGadget assigns Value from its entity dictionary,
    /// so factors with the same device address and protocol ID point at the same GadgetEntity.
    /// </summary>
    public class FactorInfo : INotifyPropertyChanged
    {
        private string _name;
        private string _protocolID;
        private string _type;
        private string _unit;
        private int _multiValue;
        
        private int _locationX;
        private int _locationY;

        private int _deviceAddr;
        
        private GadgetEntity _gadgetValueEntity;

        #region INotifyPropertyChanged 成員

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Starts with Type "string", an empty ProtocolID, zero for every number and no entity;
        /// Unit stays null until it is set.
        /// </summary>
        public FactorInfo(string name)
        {
            _name = name;
            _protocolID = "";
            _type = "string";
            _multiValue = 0;
            _locationX = 0;
            _locationY = 0;
            _deviceAddr = 0;

            _gadgetValueEntity = null;
        }

        #region Public Propeties

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string ProtocolID
        {
            get { return _protocolID; }
            set { _protocolID = value; }
        }

        public string Type
        {
            get { return _type; }
            set { _type = value; }
        }

        public int MultiValue
        {
            get { return _multiValue; }
            set { _multiValue = value; }
        }

        public int LocationX
        {
            get { return _locationX; }
            set { _locationX = value; }
        }

        public int LocationY
        {
            get { return _locationY; }
            set { _locationY = value; }
        }

        public int DeviceAddr
        {
            get { return _deviceAddr; }
            set { _deviceAddr = value; }
        }

        public string Unit
        {
            get { return _unit; }
            set { _unit = value; }
        }

        public GadgetEntity Value
        {
            get { return _gadgetValueEntity; }
            set { _gadgetValueEntity = value; }
        }

        /// <summary>
        /// Text comes from the linked GadgetEntity's ToString, so Value must be assigned before
        /// this is read.
        /// </summary>
        public string TextValue
        {
            get { return _gadgetValueEntity.ToString(); }
        }

        #endregion

        /// <summary>
        /// Always names TextValue, so bound views refresh the displayed text. ImageGadget calls
        /// this when an incoming update's ID equals the factor's ProtocolID.
        /// </summary>
        public void OnPropertyChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("TextValue"));
        }
    }
}
