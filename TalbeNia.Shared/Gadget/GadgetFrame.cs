using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace TalbeNia.Shared.Gadget
{
    /// <summary>
    /// A frame of the display rule: its title, its gadgets and its menu items. A menu item's
    /// Command is raised through MenuItemClicked when the user picks it.
    /// </summary>
    public class GadgetFrame : FrameBase
    {
        public event EventHandler<StringEventArgs> MenuItemClicked;

        public List<GadgetBase> ChildGadgets { get; private set; }
        /// <summary>Menu item commands with their texts, in rule order.</summary>
        public List<KeyValuePair<string, string>> MenuItems { get; private set; }

        public GadgetFrame(DisplayRuleParser parser)
            : base(parser)
        {
            ChildGadgets = new List<GadgetBase>();
            MenuItems = new List<KeyValuePair<string, string>>();

            XPathNavigator name = parser.SelectSingleNode("ns:Name");
            if (name != null)
                _title = DisplayRuleParser.GetLocalizedValueFromNameElement(name, parser.CurrentMetric);

            foreach (XPathNavigator item in parser.Select("ns:MenuItem"))
            {
                MenuItems.Add(new KeyValuePair<string, string>(item.GetAttribute("Command", ""), item.Value.Trim()));
            }
        }

        public void AddContent(DeviceUnit device)
        {
            foreach (GadgetBase gadget in ChildGadgets)
            {
                if (gadget is ColumnTableGadget)
                    (gadget as ColumnTableGadget).AddContent(device);
            }
        }

        public void UpdateDataEntity(DataEntity data)
        {
            foreach (GadgetBase gadget in ChildGadgets)
            {
                gadget.UpdateDataEntity(data);
            }
        }

        public void OnMenuItemClicked(string command)
        {
            if (MenuItemClicked != null)
                MenuItemClicked(this, new StringEventArgs(command));
        }
    }
}
