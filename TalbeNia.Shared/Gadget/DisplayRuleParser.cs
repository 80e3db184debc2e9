/*
 * Parses a display rule XML file into frames and gadgets and announces each one through an event
 * as soon as it is built. Parse loads the file, binds the "ns" prefix to the root element's
 * namespace, then walks each Frame child of the root and each element inside that frame. Before it
 * constructs a frame or a gadget, it points CurrentNavigator at that element. Constructors that
 * receive the parser read their own element through Select and SelectSingleNode, which always
 * query from the element set last. Any exception ends the parse with false.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.XPath;

namespace TalbeNia.Shared.Gadget
{
    /// <summary>
    /// Carries a newly built frame or gadget to the GadgetFrameCreated and GadgetCreated handlers.
    /// </summary>
    public class CreateContentEventArgs<T> : EventArgs
    {
        public T Content { get; private set; }

        public CreateContentEventArgs(T content)
        {
            Content = content;
        }
    }

    public class NotificationCollection<T> : ObservableCollection<T>
    {
    }

    /// <summary>
    /// Reads a display rule file: each Frame element becomes a GadgetFrame, each gadget element
    /// under it a gadget of the same name. The elements are in the rule file's own namespace,
    /// selected with the "ns" prefix.
    /// </summary>
    public class DisplayRuleParser
    {
        public event EventHandler<CreateContentEventArgs<GadgetFrame>> GadgetFrameCreated;
        public event EventHandler<CreateContentEventArgs<GadgetBase>> GadgetCreated;

        private XmlNamespaceManager _namespaceManager;

        /// <summary>
        /// The element being constructed. It is a clone, because the navigator yielded by an
        /// iterator can move as iteration goes on.
        /// </summary>
        public XPathNavigator CurrentNavigator { get; set; }
        public Metric CurrentMetric { get; private set; }
        /// <summary>
        /// The number of Frame elements, already set when the first GadgetFrameCreated fires.
        /// </summary>
        public int TotalDispFrames { get; private set; }

        public bool Parse(string path, Metric metric)
        {
            try
            {
                CurrentMetric = metric;
                XPathNavigator root;
                using (System.IO.FileStream stream = System.IO.File.OpenRead(path))
                    root = new XPathDocument(stream).CreateNavigator();
                // Moves from the document node to the root element. Its namespace URI becomes
                // "ns", and the Frame query below finds only the root's direct Frame children.
                root.MoveToFollowing(XPathNodeType.Element);
                _namespaceManager = new XmlNamespaceManager(root.NameTable);
                _namespaceManager.AddNamespace("ns", root.NamespaceURI);

                XPathNodeIterator frames = root.Select("ns:Frame", _namespaceManager);
                TotalDispFrames = frames.Count;
                foreach (XPathNavigator frameNav in frames)
                {
                    CurrentNavigator = frameNav.Clone();
                    GadgetFrame frame = new GadgetFrame(this);
                    // Fires before any gadget of this frame is built.
                    if (GadgetFrameCreated != null)
                        GadgetFrameCreated(this, new CreateContentEventArgs<GadgetFrame>(frame));

                    // Takes every element child of the Frame, including Name and MenuItem. Those
                    // fall to the default case below.
                    foreach (XPathNavigator gadgetNav in frameNav.SelectChildren(XPathNodeType.Element))
                    {
                        CurrentNavigator = gadgetNav.Clone();
                        GadgetBase gadget;
                        // Matches on the local name only. Elements with other names are skipped
                        // without a gadget or an event.
                        switch (gadgetNav.LocalName)
                        {
                            case "ColumnTableGadget":
                                gadget = new ColumnTableGadget(this, metric);
                                break;
                            case "ImageGadget":
                                gadget = new ImageGadget(this, metric);
                                break;
                            default:
                                continue;
                        }
                        // This is set after the constructor has run, so a gadget constructor
                        // cannot see its frame.
                        gadget.ParentFrame = frame;
                        if (GadgetCreated != null)
                            GadgetCreated(this, new CreateContentEventArgs<GadgetBase>(gadget));
                    }
                }
                return true;
            }
            catch (Exception err)
            {
                // The error goes only to debug output. Frames and gadgets already announced stay
                // announced, and the caller gets false.
                Debug.WriteLine(err.Message);
                return false;
            }
        }

        /// <summary>
        /// Relative to CurrentNavigator, which is null until Parse has reached a Frame.
        /// </summary>
        public XPathNodeIterator Select(string xpath)
        {
            return CurrentNavigator.Select(xpath, _namespaceManager);
        }

        public XPathNavigator SelectSingleNode(string xpath)
        {
            return CurrentNavigator.SelectSingleNode(xpath, _namespaceManager);
        }

        /// <summary>
        /// The text of a Name element. A Name may hold a Celsius and a Fahrenheit text for names
        /// that carry a temperature unit; the one of the metric's unit is taken.
        /// </summary>
        public static string GetLocalizedValueFromNameElement(XPathNavigator nameElement, Metric metric)
        {
            // Fahrenheit is used only when the metric is non-null and set to temperatureF. A null
            // metric gives Celsius.
            string unitName = (metric != null && metric.Temperature == MeasureType.temperatureF) ? "Fahrenheit" : "Celsius";
            // Matches the unit child by local name in the Name element's own namespace and returns
            // the first match.
            foreach (XPathNavigator child in nameElement.SelectChildren(unitName, nameElement.NamespaceURI))
            {
                return child.Value.Trim();
            }
            // With no matching unit child, returns the whole Name text: all descendant text
            // joined, then trimmed.
            return nameElement.Value.Trim();
        }
    }
}
