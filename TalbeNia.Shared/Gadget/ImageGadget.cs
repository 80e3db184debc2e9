/*
 * Builds an image gadget from its XML rule: a background image loaded from ImgPath and a list of
 * factors, each placed at a point on the image and bound to a value entity. Construction runs the
 * base parsing first, then DisplayAnalyze, which walks the Factor children and moves the shared
 * parser's CurrentNavigator onto each one. Every factor gets a GadgetEntity keyed by its device
 * address and ProtocolID, and factors with repeated keys share one. Data updates then notify every
 * factor with a matching ProtocolID.
 */
using System;

using System.Collections;
using System.Drawing;
using System.IO;
using System.Xml.XPath;

namespace TalbeNia.Shared.Gadget
{
    public class ImageGadget : GadgetBase
    {
        ArrayList _factorInfos;
        Image _image;
        /// <summary>
        /// The gadget element node, saved before parsing moves the navigator, so Clone can put the
        /// parser back on it.
        /// </summary>
        XPathNavigator _rootXml = null;

        public ImageGadget(DisplayRuleParser parser, Metric thisMetric)
            : base(parser, thisMetric)
        {
            _rootXml = parser.CurrentNavigator;
            _image = null;
            _factorInfos = new ArrayList();

            DisplayAnalyze();
        }

        /// <summary>
        /// The setter discards assignments, so the address stays the one derived from DeviceRange.
        /// </summary>
        public override int DeviceAddress
        {
            get
            {
                return base.DeviceAddress;
            }
            set
            {
            }
        }

        public Image DataSource
        {
            get { return _image; }
        }

        public ArrayList FactorInfos
        {
            get { return _factorInfos; }
        }

        public int ValueNum
        {
            get { return _factorInfos.Count; }
        }

        /// <summary>
        /// The base class stores the data in its entity. Factors are then matched by ProtocolID
        /// alone, so every factor with that ID is notified, whatever its device address.
        /// </summary>
        public override void UpdateDataEntity(DataEntity data)
        {
            base.UpdateDataEntity(data);
            foreach (FactorInfo info in _factorInfos)
            {
                if (info.ProtocolID == data.ID)
                    info.OnPropertyChanged();
            }
        }

        protected void DisplayAnalyze()
        {
            // An empty path or a file that does not exist leaves DataSource null.
            string imgFilePath = _parser.CurrentNavigator.GetAttribute("ImgPath", "");
            if (imgFilePath != string.Empty && File.Exists(imgFilePath))
            {
                // A copy is kept, so the file is released at once.
                using (Image fileImage = Image.FromFile(imgFilePath))
                    _image = new Bitmap(fileImage);
            }

            // When Factor children exist, the loop leaves _parser.CurrentNavigator on the last one
            // rather than on the gadget element.
            foreach (XPathNavigator factorNav in _parser.Select("./ns:Factor"))
            {
                _parser.CurrentNavigator = factorNav;

                // The first Name child gives the localized factor name, which also labels a new
                // entity.
                XPathNodeIterator iter = _parser.Select("./ns:Name");
                iter.MoveNext();
                string name = DisplayRuleParser.GetLocalizedValueFromNameElement(iter.Current, _parser.CurrentMetric);
                FactorInfo factorInfo = new FactorInfo(name);

                // A hex Device attribute takes precedence; for example, Device="1A" gives 26.
                // Otherwise the gadget's single address is used if it has one, and with -1
                // DeviceAddr stays 0.
                if (factorNav.GetAttribute("Device", "") != string.Empty)
                {
                    factorInfo.DeviceAddr = Convert.ToInt32(factorNav.GetAttribute("Device", ""), 16);
                }
                else
                {
                    if (DeviceAddress >= 0)
                    {
                        factorInfo.DeviceAddr = DeviceAddress;
                    }
                }

                factorInfo.ProtocolID = factorNav.GetAttribute("ProtocolID", "");

                // MultiValue, Type and Unit are optional Value children; when one is absent, the
                // FactorInfo default remains.
                iter = _parser.Select("./ns:Value/ns:MultiValue");
                if (iter.Count > 0)
                {
                    iter.MoveNext();
                    factorInfo.MultiValue = Convert.ToInt16(iter.Current.Value);
                }

                iter = _parser.Select("./ns:Value/ns:Type");
                if (iter.Count > 0)
                {
                    iter.MoveNext();
                    factorInfo.Type = iter.Current.Value;
                }

                iter = _parser.Select("./ns:Value/ns:Unit");
                if (iter.Count > 0)
                {
                    iter.MoveNext();
                    factorInfo.Unit = iter.Current.Value;
                }

                // Both attributes are required, because Convert.ToInt16 throws on the empty string
                // returned for an absent attribute.
                factorInfo.LocationX = Convert.ToInt16(factorNav.GetAttribute("LocationX", ""));
                factorInfo.LocationY = Convert.ToInt16(factorNav.GetAttribute("LocationY", ""));

                // Factors with the same device address and ProtocolID share one GadgetEntity, and
                // the first such factor's name labels it.
                DisplayKEY key = new DisplayKEY(factorInfo.DeviceAddr, factorInfo.ProtocolID);
                if (!_valueDictionary.ContainsKey(key))
                    _valueDictionary.Add(key, new GadgetEntity(factorInfo.DeviceAddr, factorInfo.ProtocolID, name));
                factorInfo.Value = _valueDictionary[key];

                _factorInfos.Add(factorInfo);
            }

        }

        /// <summary>
        /// Puts the shared parser back on the saved gadget node and parses it again. The clone gets
        /// fresh entities and factors but the same parent frame, and the parser is left wherever
        /// the clone's parsing ends.
        /// </summary>
        public override GadgetBase Clone()
        {
            _parser.CurrentNavigator = _rootXml;

            ImageGadget clone = new ImageGadget(_parser, _thisMetric);

            clone.ParentFrame = ParentFrame;

            return clone;
        }
    }
}
