using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.XPath;
using TalbeNia.Shared;

namespace TalbeNia.Communicator.NASA
{
    /// <summary>
    /// The value of a rule-file variable.
    /// </summary>
    public class VariableContent
    {
        public string Data;
        public bool IsGlobal;

        public VariableContent(string data, bool isGlobal)
        {
            Data = data;
            IsGlobal = isGlobal;
        }
    }

    /// <summary>
    /// The variables that the rule file declares in its VariableList. A global variable holds one
    /// value; any other holds one value per sending unit. Rules set them through VariableAssign and
    /// read them in their Conditions.
    /// </summary>
    public static class Variables
    {
        private static Dictionary<string, VariableContent> _variables = new Dictionary<string, VariableContent>();
        private static Dictionary<string, Dictionary<string, VariableContent>> _valuesByAddress = new Dictionary<string, Dictionary<string, VariableContent>>();

        /// <summary>
        /// Reads the declarations, <c>&lt;Variable Name="..." Global="true"&gt;initial value&lt;/Variable&gt;</c>,
        /// of the VariableList elements. Values from an earlier load are forgotten.
        /// </summary>
        public static void ParseRule(XPathNodeIterator variableListIterator)
        {
            _variables = new Dictionary<string, VariableContent>();
            _valuesByAddress = new Dictionary<string, Dictionary<string, VariableContent>>();

            foreach (XPathNavigator variableList in variableListIterator)
            {
                XPathNodeIterator iter = variableList.Select("./ns:Variable", NPacketParser.NamespaceManager);
                foreach (XPathNavigator variable in iter)
                {
                    string name = variable.GetAttribute("Name", "");
                    string global = variable.GetAttribute("Global", "");
                    bool isGlobal = (global != string.Empty) && XmlConvert.ToBoolean(global);

                    _variables[name] = new VariableContent(variable.Value, isGlobal);
                    if (!isGlobal)
                    {
                        _valuesByAddress[name] = new Dictionary<string, VariableContent>();
                    }
                }
            }
        }

        /// <summary>
        /// The declared variable: the value of a global one, the initial value of any other.
        /// Null for a name that is not declared.
        /// </summary>
        public static VariableContent GetContent(string name)
        {
            VariableContent content;
            if (_variables.TryGetValue(name, out content))
                return content;

            return null;
        }

        /// <summary>
        /// The value of the variable for a unit ("CC.HH.AA"): a global variable gives its one
        /// value. Null when the name is not declared or nothing was assigned for that unit yet.
        /// </summary>
        public static VariableContent GetContent(string name, string address)
        {
            VariableContent content = GetContent(name);
            if (content == null || content.IsGlobal)
                return content;

            VariableContent addressContent;
            if (_valuesByAddress[name].TryGetValue(address, out addressContent))
                return addressContent;

            return null;
        }

        /// <summary>
        /// Stores the entity's numeric value in each variable that the rule's VariableAssign
        /// elements name, for the entity's sender unless the variable is global. Names that are
        /// not declared are passed over.
        /// </summary>
        public static void UpdateValue(DataEntity entity, XPathNodeIterator assignIterator)
        {
            foreach (XPathNavigator assign in assignIterator)
            {
                string name = assign.Value;
                VariableContent content = GetContent(name);
                if (content == null)
                    continue;

                string data = entity.NumericValue.ToString(CultureInfo.InvariantCulture);
                if (content.IsGlobal)
                {
                    content.Data = data;
                }
                else
                {
                    _valuesByAddress[name][entity.NSenderAddress.ToString()] = new VariableContent(data, false);
                }
            }
        }
    }
}
