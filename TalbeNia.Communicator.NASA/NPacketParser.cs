/*
 * Turns decoded packets from a tokenizer into named data values, using parsing rules read from an
 * XML rule file that is checked against a schema. Setting PacketTokenizer subscribes to its packet
 * event and reloads the rules. The reload builds a map from message number to rule element, the
 * shared namespace manager, the variable rules and an optional mapping table. Each received packet
 * is decoded and counted toward deciding that a normal connection is up, then raised whole through
 * NasaPacketReceived unless this node sent it. Once the connection counts as up, each message set
 * that has a rule is walked through that rule's Enum, Variable, Structure and Condition elements,
 * and the resulting DataEntity objects are raised through EntityReceived.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Diagnostics;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;
using System.Globalization;
using System.Windows.Forms;
using System.IO;

namespace TalbeNia.Communicator.NASA
{
	public class NPacketParser
	{
        /// <summary>
        /// Raised once per decoded value: entries from a message's rule, values split out of
        /// structures and bit fields, and derived saturated temperatures. It is invoked
        /// synchronously inside the tokenizer's packet handler, so subscribers run on that caller's
        /// thread.
        /// </summary>
        public event EventHandler<DataEntityEventArgs> EntityReceived;
        /// <summary>
        /// Raised for every packet not sent from this node's own address, both before and after the
        /// connection counts as established. It carries the decoded packet and the tokenizer's time
        /// stamp.
        /// </summary>
        public event EventHandler<NPacketReceivedEventArgs> NasaPacketReceived;

        private NPacketTokenizer _packetTokenizer;
        /// <summary>
        /// Maps a message number, parsed from the rule's hexadecimal Index attribute, to its rule
        /// element. It is rebuilt on each rule load and checked before ParsePacket runs, so only
        /// message numbers that have a rule get parsed.
        /// </summary>
        private Dictionary<ushort, XPathNavigator> _protocolByMessage;
		/// <summary>
		/// Static, so every instance shares the manager from the most recent rule load. The public
		/// static helpers below use it to resolve the ns prefix, and it is null until some instance
		/// has had PacketTokenizer set.
		/// </summary>
		private static XmlNamespaceManager _namespaceManager;
        /// <summary>
        /// Null when the rule file has no MappingTable element. ParsePacket reads it for the
        /// saturated temperature lookup.
        /// </summary>
        private MappingTable _mappingTable;
        /// <summary>
        /// Carries state from one message to the next: the TextValue of the last main micom code
        /// entity from an outdoor-class sender. A later EEPROM code message reads it to choose its
        /// text format. One value serves all outdoor senders.
        /// </summary>
        private string OutdoorMicomDBCode;

        /// <summary>
        /// XPath Document로부터 Namespace 관리자를 리턴합니다.
        /// </summary>
        public static XmlNamespaceManager NamespaceManager
        {
            // Returns the manager from the latest load, or null before any PacketTokenizer
            // assignment.
            get { return _namespaceManager; }
        }

        /// <summary>
		/// 데이터를 공급할 <see cref="NPacketTokenizer"/>를 가져오고 설정합니다.
		/// </summary>
		public NPacketTokenizer PacketTokenizer
		{
			get { return _packetTokenizer; }
			set
			{
				// The old tokenizer is unsubscribed before the new one is subscribed, so the same
				// instance set again keeps a single handler.
				if (_packetTokenizer != null)
					_packetTokenizer.PacketReceived -= new EventHandler<BytesReceiveEventArgs>(Event_PacketTokenizer_PacketReceived);

				_packetTokenizer = value;

				if (_packetTokenizer != null)
					_packetTokenizer.PacketReceived += new EventHandler<BytesReceiveEventArgs>(Event_PacketTokenizer_PacketReceived);

				// Rules are reloaded on every assignment, null included, so the rule file and
				// schema must exist whenever the property is set. A read or validation failure
				// propagates out of this setter after the subscription has already changed.
				this.LoadProtocolRule();
			}
		}

		/// <summary>
		/// 프로토콜 확장자가 .ptc인 파일에서 NASA패킷 파싱 정보를 로딩합니다.
		/// </summary>
		private void LoadProtocolRule()
		{
            //프로토콜 XML을 파싱한다. (Schema Validation을 위해 ValidationType.Schema Setting)
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            // Both the schema and the rule file are found relative to the application's startup
            // folder, under Projects\RuleScript.
            schemaSet.Add("urn:AirKitRuleSchema", Application.StartupPath + @"\Projects\RuleScript\AirKitRuleSchema.xsd");

            XmlReaderSettings readerSettings = new XmlReaderSettings();
            readerSettings.ProhibitDtd = false;
            readerSettings.XmlResolver = null;
            readerSettings.ValidationType = ValidationType.Schema;
            readerSettings.Schemas = schemaSet;
            // Each schema validation error reaches Event_ValidationError, which throws. A rule
            // file that does not match the schema therefore stops the load while the XPathDocument
            // is being built.
            readerSettings.ValidationEventHandler += new ValidationEventHandler(Event_ValidationError);

            //변경된 규칙 xml을 얻는다.
            byte[] buffer = GetBufferProtocolXml(Application.StartupPath + @"\Projects\RuleScript\NASA.ptc");

            // The raw file bytes, not a decoded string, go to the reader, so XmlReader works out
            // the encoding from the bytes and the XML declaration.
            Stream stream = new MemoryStream(buffer);
            XmlReader reader = XmlReader.Create(stream, readerSettings);
            XPathDocument document = new XPathDocument(reader);
            XPathNavigator rootNavigator = document.CreateNavigator();

            _namespaceManager = new XmlNamespaceManager(rootNavigator.NameTable);
            _namespaceManager.AddNamespace("ns", "urn:AirKitRuleSchema");

            XPathNodeIterator deviceIterator = rootNavigator.Select("/ns:NasaProtocol", _namespaceManager);
            // Only the first NasaProtocol root element is used. Its element children become the
            // message rules.
            deviceIterator.MoveNext();

            //네비게이터로부터 모델에 대한 정보를 추출합니다.
            _protocolByMessage = new Dictionary<ushort, XPathNavigator>();
            this.ParseDeviceModel(deviceIterator.Current);

            //변수 정보를 읽어들임
            Variables.ParseRule(rootNavigator.Select("/ns:NasaProtocol/ns:VariableList", _namespaceManager));

            XPathNodeIterator mappingTableIterator = rootNavigator.Select("/ns:NasaProtocol/ns:MappingTable", _namespaceManager);
            if(mappingTableIterator.Count > 0)
            {
                _mappingTable = new MappingTable(mappingTableIterator);
            }
            else
            {
                _mappingTable = null;
            }

		}

		/// <summary>
		/// NSG 설정 정보를 읽어들임
		/// </summary>
		/// <param name="deviceModel"></param>
		private void ParseDeviceModel(XPathNavigator deviceModel)
		{
			XPathNodeIterator iter = deviceModel.SelectChildren(XPathNodeType.Element);

			foreach (XPathNavigator rule in iter)
			{
                // These two children of the root are tables, not message rules, so they stay out
                // of the map. Every other child is read for its ProtocolID and Index attributes.
                if (rule.Name == "MappingTable" || rule.Name == "VariableList") continue;
                
                string ruleName = rule.GetAttribute("ProtocolID", "");

				// Index is plain hexadecimal without a prefix, so "4203" becomes 0x4203 (16899). A
				// second rule with the same Index makes Dictionary.Add throw, which aborts the
				// load.
				ushort index = ushort.Parse(rule.GetAttribute("Index", ""), NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo);
				_protocolByMessage.Add(index, rule);
			}
		}

        private byte[] GetBufferProtocolXml(string fileName)
        {

            // Reads the whole file into one buffer, closes it and returns the bytes as read.
            FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read);
            byte[] buf = new byte[fs.Length];
            fs.Read(buf, 0, buf.Length);
            string str = System.Text.Encoding.UTF8.GetString(buf);
            fs.Close();
            return buf;
        }

        /// <summary>
        /// NSG 통신 정의 파일중 XPath Navigator가 가리키는 xml node 속성값을 이용하여,
        /// Unit Type으로 리턴해 줍니다.(Unit의 문자열을 MeasureType열거형으로 Parsing해줌)
        /// </summary>
        /// <param name="thisNavigator">입력 XPath Navigator</param>
        public static MeasureType GetUnit(XPathNavigator thisNavigator)
        {
            // Takes the first Unit child of the rule element and hands its text to Metric.Parse.
            // ParsePacket calls this for every rule it parses.
            XPathNodeIterator iter = thisNavigator.Select("./ns:Unit", _namespaceManager);
            iter.MoveNext();
            string unit = iter.Current.Value;
            return Metric.Parse(unit);
        }

        /// <summary>
        /// NSG 통신 정의 파일중 XPath Navigator가 가리키는 xml node 속성값을 이용하여,
        /// Shared Operator로 리턴해 줍니다.(serialize 될때, 이 값으로 scaling될 수 있다.)
        /// </summary>
        /// <param name="thisNavigator">입력 XPath Navigator</param>
        public static double GetScale(XPathNavigator thisNavigator)
        {
            // Looks only at the first Arithmatic child. If its Operation is Division, its numeric
            // text is the scale, so Division 10 gives 10. Any other first operation, or none,
            // gives 1.
            XPathNavigator iter = thisNavigator.SelectSingleNode("./ns:Arithmatic", _namespaceManager);
            if (iter != null)
            {
                if (iter.GetAttribute("Operation", "") == "Division")
                {
                    return iter.ValueAsDouble;
                }
            }
            return 1;
        }

        /// <summary>
        /// Variable/Structure/Enum 중 어떤 형식인지를 가져옵니다.
        /// </summary>
        /// <param name="thisNavigator"></param>
        public static string GetType(XPathNavigator thisNavigator)
        {
            // Enum is tested before Variable, so a rule holding both reports Enum. A rule with
            // neither reports Structure.
            if (thisNavigator.SelectSingleNode("./ns:Enum", _namespaceManager) != null)
                return "Enum";

            if (thisNavigator.SelectSingleNode("./ns:Variable", _namespaceManager) != null)
                return "Variable";

            return "Structure";
        }

        public static Dictionary<int, string> GetEnumItems(XPathNavigator thisNavigator)
        {
            // Returns null, not an empty dictionary, when there are no Enum items. Value
            // attributes are decimal integers, and a repeated Value makes Dictionary.Add throw.
            XPathNodeIterator iter = thisNavigator.Select("./ns:Enum/ns:Item", _namespaceManager);
            if (iter.Count == 0) return null;

            Dictionary<int, string> items = new Dictionary<int, string>();

            int value;
            string text;
            foreach (XPathNavigator item in iter)
            {
                value = int.Parse(item.GetAttribute("Value", ""));
                text = item.SelectSingleNode("./ns:String", _namespaceManager).Value;

                items.Add(value, text);
            }

            return items;
        }

        /// <summary>
        /// 입력된 정보를 가지고 XML에서 Data정보를 채워넣어 줍니다.
        /// </summary>
        /// <param name="operand">XML Navigator</param>
        /// <param name="address">데이터를 찾으려는 Address</param>
        private static string GetData(XPathNavigator operand, string address)
        {
            // A Value operand yields its own text. A Variable operand yields the global content's
            // data when the variable is global; otherwise it yields the content stored for the
            // given address, or an empty string when that address has none. Any other element name
            // also gives an empty string.
            if (operand.Name == "Value")
            {
                string type = operand.GetAttribute("Type", "");
                return operand.Value;
            }
            else if (operand.Name == "Variable")
            {
                string varName = operand.Value;
                VariableContent varContent = Variables.GetContent(varName);
                string retData = varContent.Data;
                if (!varContent.IsGlobal)
                {
                    VariableContent addressContent = Variables.GetContent(varName, address);

                    if (addressContent != null)
                    {
                        return addressContent.Data;
                    }
                }
                else
                {
                    return retData;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds a version entity whose number is the whole message value and whose text is a
        /// version string built from seven chosen structure bytes. It is addressed from the given
        /// sender to this node.
        /// </summary>
        private DataEntity CreateVersionInfoDataEntity(NMessageSet thisMessage, NAddress senderAddress, string id, int[] infoDigits)
        {
            DataEntity d = new DataEntity();
            d.ID = id;
            d.NumericValue = thisMessage.MsgValue;
            d.NSenderAddress = senderAddress;
            d.NDestAddress = NAddress.GetMyAddress();
            d.TextValue = GetVersionInfoFromMessage(thisMessage, infoDigits);
            return d;
        }

        private string GetVersionInfoFromMessage(NMessageSet thisMessage, int[] infoDigits)
        {
            // Each byte is written as two uppercase hex digits. Bytes 12 34 56 78 09 0A 0B at the
            // chosen positions give "DB12-345678 09/0A/0B".
            StringBuilder sb = new StringBuilder();
            sb.Append("DB");
            sb.Append(thisMessage.Structure[infoDigits[0]].ToString("X2"));
            sb.Append("-");
            sb.Append(thisMessage.Structure[infoDigits[1]].ToString("X2"));
            sb.Append(thisMessage.Structure[infoDigits[2]].ToString("X2"));
            sb.Append(thisMessage.Structure[infoDigits[3]].ToString("X2"));

            sb.Append(" ");

            sb.Append(thisMessage.Structure[infoDigits[4]].ToString("X2"));
            sb.Append("/");
            sb.Append(thisMessage.Structure[infoDigits[5]].ToString("X2"));
            sb.Append("/");
            sb.Append(thisMessage.Structure[infoDigits[6]].ToString("X2"));

            return sb.ToString();
        }

        private string GetEEPROMVersionForInitalOutdoorModel(NMessageSet thisMessage, int[] infoDigits)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("DB");
            // Unlike GetVersionInfoFromMessage, this turns the three middle bytes into a decimal
            // number. Of their six hex digits, the first five are read as one hex number and
            // printed in decimal, and the sixth digit is kept as a suffix. Bytes 01 23 4A give
            // "01234A", so the number is 0x1234 = 4660, the suffix is "A" and the middle part
            // reads "04660A".
            string hexCode = thisMessage.Structure[infoDigits[1]].ToString("X2") + thisMessage.Structure[infoDigits[2]].ToString("X2") + thisMessage.Structure[infoDigits[3]].ToString("X2");

            string postscript = hexCode.Substring(5, 1);
            hexCode = hexCode.Substring(0, 5);


            int number = System.Convert.ToInt32(hexCode, 16);

            string zeros = "";

            // Pads with zeros up to five digits. Five hex digits can reach 1048575, and values
            // from 100000 up get no padding, which makes the middle part longer.
            for(int i = number.ToString().Length ; i < 5 ; i++)
            {
                zeros += "0";
            }
            

            sb.Append(thisMessage.Structure[infoDigits[0]].ToString("X2"));
            sb.Append("-");
            sb.Append(zeros);
            sb.Append(number);
            sb.Append(postscript);

            sb.Append(" ");

            sb.Append(thisMessage.Structure[infoDigits[4]].ToString("X2"));
            sb.Append("/");
            sb.Append(thisMessage.Structure[infoDigits[5]].ToString("X2"));
            sb.Append("/");
            sb.Append(thisMessage.Structure[infoDigits[6]].ToString("X2"));

            

            return sb.ToString();




        }

        /// <summary>
        /// 메시지 번호에 해당하는 파싱 규칙 XPath Navigator를 리턴합니다. 없으면 null을 리턴합니다.
        /// </summary>
        /// <param name="messageNumber">메시지 번호</param>
        public XPathNavigator GetMessageInfo(ushort messageNumber)
        {
            if (_protocolByMessage.ContainsKey(messageNumber))
                return _protocolByMessage[messageNumber];

            return null;
        }

        private void ParsePacket(NPacket packet, NMessageSet thisMessage, DateTime timeStamp)
        {
            try
            {
                // Runs once per message set that has a rule. One DataEntity is filled from the
                // rule's attributes and then shared by the Enum, Variable, Structure and Condition
                // branches, so the list can hold the same object that a later Condition edits.
                XPathNavigator parsingRuleNavigator = _protocolByMessage[thisMessage.MessageNumber];
                XPathNodeIterator assignIterator = parsingRuleNavigator.Select("./ns:VariableAssign", _namespaceManager);

                DataEntity entity = new DataEntity();
                // NaN marks that no branch has set a number yet. Structure entities whose branch
                // never sets a number are raised with NaN.
                entity.NumericValue = double.NaN;
                entity.NSenderAddress = packet.Sa;
                entity.NDestAddress = packet.Da;
                entity.ID = parsingRuleNavigator.GetAttribute("ProtocolID", "");
                entity.Unit = GetUnit(parsingRuleNavigator);

                List<DataEntity> resultEntities = new List<DataEntity>();
                XPathNodeIterator childElements = parsingRuleNavigator.SelectChildren(XPathNodeType.Element);

                // Children run in document order, and the order matters. A Condition placed after
                // the value element can rename the entity already in the list or clear the list. A
                // Variable element placed after a replaceValue Condition overwrites the replaced
                // number with the raw message value. Clearing drops only entries added before the
                // Condition.
                foreach (XPathNavigator element in childElements)
                {
                    switch (element.Name)
                    {
                        case "Enum":
                            // The number is the raw message value without any arithmetic, and the
                            // text comes from GetEnumString matched against that same raw value.
                            entity.NumericValue = thisMessage.MsgValue;
                            entity.TextValue = this.GetEnumString(element, thisMessage.MsgValue);

                            resultEntities.Add(entity);
                            break;
                        case "Variable":
                            ProcessVariableElement(thisMessage, parsingRuleNavigator, entity, element);
                            resultEntities.Add(entity);
                            break;
                        case "Structure":
                            // Structure handling adds its own entries to the list: the shared
                            // entity, clones of it, or new entities, depending on the ID.
                            ProcessStructureElemenet(thisMessage, parsingRuleNavigator, entity, element, resultEntities);
                            break;
                        case "Condition":
                            if (!ProcessConditionElement(element, entity, thisMessage))
                            {
                                // A failed condition empties the list, so nothing from the earlier
                                // elements is raised. The variable assignments and the saturated
                                // temperature step below still run with the entity's values.
                                resultEntities.Clear();
                            }
                            break;
                    }
                }
                // Runs after all children, so the declared variable assignments see the final
                // entity, including any replaced number or ID.
                Variables.UpdateValue(entity, assignIterator);

                foreach (DataEntity res in resultEntities)
                {
                    // Time stamps are set only here, on the listed entities. Entities that
                    // ProcessVariableElement raises directly are not stamped by this method.
                    res.TimeStamp = timeStamp;

                    if (EntityReceived != null)
                    {
                        EntityReceived(this, new DataEntityEventArgs(res));
                    }
                }

                // For the two pressure IDs a second entity is derived. SaturatedPressTempMap is
                // looked up with the pressure's ToString text as key, so 25 looks up "25". A
                // result that parses as a number is raised as a temperature with the same
                // addresses and time stamp; one that does not parse raises nothing.
                if (entity.ID == "VAR_out_sensor_highpress" || entity.ID == "VAR_out_sensor_lowpress")
                {
                    DataEntity saturatedTempEntity = new DataEntity();

                    if (entity.ID == "VAR_out_sensor_highpress")
                        saturatedTempEntity.ID = "Saturated T_Pd";
                    else
                        saturatedTempEntity.ID = "Saturated T_Ps";

                    string val = _mappingTable.GetValue("SaturatedPressTempMap", entity.NumericValue.ToString());

                    double dVal;

                    if(double.TryParse(val,  System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out dVal))
                    {
                        saturatedTempEntity.NumericValue = dVal;
                        saturatedTempEntity.NSenderAddress = entity.NSenderAddress;
                        saturatedTempEntity.NDestAddress = entity.NDestAddress;
                        saturatedTempEntity.Unit = MeasureType.Temperature;
                        saturatedTempEntity.TimeStamp = timeStamp;
                        if (EntityReceived != null)
                        {
                            EntityReceived(this, new DataEntityEventArgs(saturatedTempEntity));
                        }
                    }

                }




            }
            catch (Exception err)
            {
                // Any exception while parsing a message set is written to debug output, and the
                // rest of that set is skipped. Entities already raised for it stay raised, and
                // later message sets in the packet are still parsed.
                System.Diagnostics.Debug.WriteLine(err.Message);
            }
        }

        private void ProcessStructureElemenet(NMessageSet thisMessage, XPathNavigator thisNavigator, DataEntity entity, XPathNavigator thisElement, List<DataEntity> resultEntities)
        {
            // Structure rules are decoded here by hand, keyed by the rule's ProtocolID. An ID not
            // listed here adds nothing to the list, so its message yields no entity.
            switch (entity.ID)
            {
                case "STR_ad_id_serial_number":
                    // Serial numbers are read as ASCII text over the whole structure.
                    entity.TextValue = Encoding.ASCII.GetString(thisMessage.Structure);
                    resultEntities.Add(entity);
                    break;
                case "STR_ad_info_equip_position":
                    // Invalid UTF-8 sequences decode to the replacement character U+FFFD, which
                    // the next line turns into spaces.
                    entity.TextValue = Encoding.UTF8.GetString(thisMessage.Structure);
                    entity.TextValue = entity.TextValue.Replace("\uFFFD", " ");
                    resultEntities.Add(entity);
                    break;
                case "STR_ad_option_basic":
                case "STR_ad_option_install":
                case "STR_ad_option_install_2":
                case "STR_ad_option_cycle":
                    // Option codes are decoded only from exactly 10 bytes; any other length adds
                    // nothing.
                    if (thisMessage.Structure.Length != 10)
                        break;
                    entity.TextValue = IndoorOptionCode.ToString(thisMessage.Structure);
                    resultEntities.Add(entity);

                    #region STR_AD_OPTION_BASIC 밖에...
                    if (entity.ID == "STR_ad_option_basic")
                    {
                        // The basic option code also yields derived values. Chassis size is the
                        // high nibble of byte 9, so 0x70 gives 7.
                        int in_chassis_size = thisMessage.Structure[9] >> 4;
                        DataEntity chassisSizeEntity = entity.Clone();
                        chassisSizeEntity.ID = "ENUM_in_chassis_size";
                        chassisSizeEntity.NumericValue = in_chassis_size;
                        chassisSizeEntity.TextValue = "";
                        chassisSizeEntity.Unit = MeasureType.No;
                        resultEntities.Add(chassisSizeEntity);

                        // Each capacity is a byte built from two nibbles and read in tenths, and
                        // the high nibble of byte 5 picks which capacities are whole numbers
                        // instead. Bytes 5 to 7 = 12 34 56 give cool (2<<4)+3 = 35 and heat
                        // (4<<4)+5 = 69, which read as 3.5 and 6.9. Type 1 then scales cool back
                        // to 35. Type 2 scales heat, type 3 scales both, and any other type keeps
                        // tenths.
                        double capa_cool = ((thisMessage.Structure[5] & 0x0F) << 4) + (thisMessage.Structure[6] >> 4);
                        capa_cool /= 10.0;
                        double capa_heat = ((thisMessage.Structure[6] & 0x0F) << 4) + (thisMessage.Structure[7] >> 4);
                        capa_heat /= 10.0;

                        int capa_type = thisMessage.Structure[5] >> 4;

                        switch (capa_type)
                        {
                            case 1:
                                capa_cool *= 10;
                                break;
                            case 2:
                                capa_heat *= 10;
                                break;
                            case 3:
                                capa_cool *= 10;
                                capa_heat *= 10;
                                break;

                        }

                        DataEntity capacityCoolEntity = entity.Clone();
                        capacityCoolEntity.ID = "VAR_in_capacity_cool_absolute";
                        capacityCoolEntity.NumericValue = capa_cool;
                        capacityCoolEntity.TextValue = "";
                        capacityCoolEntity.Unit = MeasureType.No;
                        resultEntities.Add(capacityCoolEntity);

                        DataEntity capacityHeatEntity = entity.Clone();
                        capacityHeatEntity.ID = "VAR_in_capacity_heat_absolute";
                        capacityHeatEntity.NumericValue = capa_heat;
                        capacityHeatEntity.TextValue = "";
                        capacityHeatEntity.Unit = MeasureType.No;
                        resultEntities.Add(capacityHeatEntity);

                        int in_fan_type = thisMessage.Structure[2] & 0x0F;
                        DataEntity fanTypeEntity = entity.Clone();
                        fanTypeEntity.ID = "ENUM_in_fan_type";
                        fanTypeEntity.NumericValue = in_fan_type;
                        fanTypeEntity.TextValue = "";
                        fanTypeEntity.Unit = MeasureType.No;
                        resultEntities.Add(fanTypeEntity);

                        // Packs nibbles into one number: bits 16-19 from byte 0, bits 12-15 the
                        // fan type, bits 8-11 the low nibble of byte 5, bits 4-7 the high nibble
                        // of byte 6, and bits 0-3 the chassis size. Bytes 0=05, 2=03, 5=12, 6=34,
                        // 9=70 give 0x53237.
                        int in_refrigerant_id = ((thisMessage.Structure[0] & 0x0F) << 16) + (in_fan_type << 12)
                            + ((thisMessage.Structure[5] & 0x0F) << 8) + (thisMessage.Structure[6] & 0xF0) + in_chassis_size;
                        DataEntity refrigerantIdEntity = entity.Clone();
                        refrigerantIdEntity.ID = "VAR_in_refrigerant_id";
                        refrigerantIdEntity.NumericValue = in_refrigerant_id;
                        refrigerantIdEntity.TextValue = "";
                        refrigerantIdEntity.Unit = MeasureType.No;
                        resultEntities.Add(refrigerantIdEntity);
                    }
                    #endregion
                    break;
                case "STR_ad_dbcode_micom_main":
                    // The version string needs seven bytes. A shorter structure adds nothing but
                    // still reaches the outdoor check below.
                    if (thisMessage.Structure.Length > 6)
                    {
                        entity.TextValue = GetVersionInfoFromMessage(thisMessage, new int[] { 0, 1, 2, 3, 4, 5, 6 });
                        resultEntities.Add(entity);
                    }

                    // Stores the entity's TextValue for the later EEPROM message whether or not a
                    // new string was built above.
                    if (entity.NSenderAddress.Class == NAddress.AddressClass.Outdoor)
                    {
                        OutdoorMicomDBCode = entity.TextValue;
                    }

                    break;
                case "STR_ad_dbcode_eeprom":
                    if (thisMessage.Structure.Length > 6)
                    {
                        entity.TextValue = GetVersionInfoFromMessage(thisMessage, new int[] { 0, 1, 2, 3, 4, 5, 6 });

                        // When the last outdoor main code contains the text "DB91-01472A", the
                        // EEPROM code is formatted with the decimal middle part instead. This
                        // works only if the main code message was parsed first.
                        if (OutdoorMicomDBCode != null && OutdoorMicomDBCode.Contains("DB91-01472A"))
                        {
                            entity.TextValue = GetEEPROMVersionForInitalOutdoorModel(thisMessage, new int[] { 0, 1, 2, 3, 4, 5, 6 });
                        }


                        resultEntities.Add(entity);
                    }
                    break;
                case "STR_out_Base_Option":
                    // Each byte position is one outdoor option. Positions with no known option
                    // give null and are skipped.
                    for (int i = 0; i < thisMessage.Structure.Length; i++)
                    {
                        DataEntity outdoorOptionEntity = this.ParseOutdoorBasicOption(i, thisMessage.Structure[i], entity.NSenderAddress);
                        if (outdoorOptionEntity != null)
                            resultEntities.Add(outdoorOptionEntity);
                    }
                    break;
                case "STR_out_install_inverter_and_bootloader_info":
                    // More than 34 bytes gives five module versions taken from fixed byte
                    // positions, and exactly 42 bytes adds a sixth from bytes 35 to 41. Lengths
                    // from 35 to 41 yield only the five.
                    if (thisMessage.Structure.Length > 34)
                    {
                        resultEntities.Add(CreateVersionInfoDataEntity(thisMessage, entity.NSenderAddress, "SubMicomInfo", new int[] { 28, 29, 30, 31, 32, 33, 34 }));
                        resultEntities.Add(CreateVersionInfoDataEntity(thisMessage, entity.NSenderAddress, "InverterMicom1Info", new int[] { 0, 1, 2, 3, 8, 9, 10 }));
                        resultEntities.Add(CreateVersionInfoDataEntity(thisMessage, entity.NSenderAddress, "InverterMicom2Info", new int[] { 4, 5, 6, 7, 11, 12, 13 }));
                        resultEntities.Add(CreateVersionInfoDataEntity(thisMessage, entity.NSenderAddress, "FanMicom1Info", new int[] { 14, 15, 16, 17, 22, 23, 24 }));
                        resultEntities.Add(CreateVersionInfoDataEntity(thisMessage, entity.NSenderAddress, "FanMicom2Info", new int[] { 18, 19, 20, 21, 25, 26, 27 }));
                    }
                    if (thisMessage.Structure.Length == 42)
                    {
                        resultEntities.Add(CreateVersionInfoDataEntity(thisMessage, entity.NSenderAddress, "HubMicom2Info", new int[] { 35, 36, 37, 38, 39, 40, 41 }));
                    }
                    break;
                case "STR_IN_INSTALL_INDOOR_SETUP_INFO":
                    if (thisMessage.Structure.Length == 12)
                    {
                        DataEntity mtfcExistEntity = entity.Clone();
                        mtfcExistEntity.ID = "Enum_Mtfc_Exist";
                        // Bit 3 of byte 8 gives 0 or 1, so 0x0C gives 1. Only a 12-byte structure
                        // is decoded.
                        int mtfc_exist = (thisMessage.Structure[8] & 0x08) >> 3;
                        mtfcExistEntity.NumericValue = mtfc_exist;
                        resultEntities.Add(mtfcExistEntity);
                    }
                    break;
                default:
                    break;
            }
        }

        private void ProcessVariableElement(NMessageSet thisMessage, XPathNavigator thisNavigator, DataEntity entity, XPathNavigator element)
        {
            //여러개의 실외에서 통신에러 발생시 에러코드가 모두 같은 것으로 보고됨.
            //이를 방지하기 위해 통신 에러시 에러 코드를 0으로 리셋함
            if (entity.ID == "VAR_ad_error_code1" && thisMessage.MsgValue == 0xFFFF)
            {
                thisMessage.MsgValue = 0;
            }

            // Takes the raw value first, then applies the sign, then the rule's arithmetic, in
            // that order.
            entity.NumericValue = thisMessage.MsgValue;

            // With Signed set to true, in any letter case, the 16-bit value is read as two's
            // complement: 65535 becomes -1 and 32768 becomes -32768, while values up to 32767 stay
            // as they are.
            if (element.GetAttribute("Signed", "") != string.Empty && element.GetAttribute("Signed", "").ToUpper() == "TRUE")
            {
                if (entity.NumericValue > 32767)
                {
                    entity.NumericValue = entity.NumericValue - 65535.0 - 1;
                }

            }

            // Applies the Arithmatic children of the rule element, not those of the Variable
            // element.
            entity.NumericValue = ProcessArithmaticElement(thisNavigator, entity.NumericValue);

            //자체 시험 정보는 시험 결과값이 나올 때 자체 시험 성공/실패 여부를 따로 Shared Memory Unit에 전송함.
            if (entity.ID == "LVAR_OUT_AUTO_INSPECT_RESULT0")
            {
                // The inspection results are raised at once, ahead of the main entity that
                // ParsePacket raises later. CreateTestRunDataEntity unpacks each one from a byte
                // and bit position of the message value. Nothing is built when there are no
                // subscribers.
                if (EntityReceived != null)
                {
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_SvcValve", 0, 0)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_PressureSensor", 0, 2)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_RunComp1", 0, 4)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_RunComp2", 0, 6)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_RunComp3", 1, 0)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_HighPressure", 1, 2)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_LowPressure", 1, 4)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_IndoorSensor", 1, 6)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_OutSensor", 2, 0)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_CurrentComp1", 2, 2)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_CurrentComp2", 2, 4)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_CurrentComp3", 2, 6)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_Dsh", 3, 0)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_PwmValve", 3, 2)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_LiquidValve", 3, 4)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_OilGasValve", 3, 6)));
                }
            }
            else if (entity.ID == "LVAR_OUT_AUTO_INSPECT_RESULT1")
            {
                if (EntityReceived != null)
                {
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_HotGasValve", 0, 0)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_EviEev", 0, 2)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_MainEev", 0, 4)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_4wayValve", 0, 6)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_DischargeSensor", 1, 0)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_CondoutSensor", 1, 2)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_IndoorEevOpen", 1, 4)));
                    EntityReceived(this, new DataEntityEventArgs(CreateTestRunDataEntity(thisMessage, entity.NSenderAddress, "AutoCheck_IndoorEevClose", 1, 6)));
                }
            }
            else if (entity.ID == "LVAR_IN_EMPTY_ROOM_CONTROL_DATA")
            {
                if (EntityReceived != null)
                {
                    // The value packs three fields: the low byte is the mode, the next byte is the
                    // fan, and the upper 16 bits are the set temperature in tenths. 0x00FA0104
                    // gives Heat, Low and 250/10 = 25.0.
                    int operation_mode = thisMessage.MsgValue & 0x000000FF;
                    int fan_mode = (thisMessage.MsgValue & 0x0000FF00) >> 8;
                    // The mask is unsigned, so the result is computed as long and the shift yields
                    // 0 to 65535 even for a negative message value.
                    long set_temp = (thisMessage.MsgValue & 0xFFFF0000) >> 16;

                    DataEntity operationModeEntity = entity.Clone();
                    operationModeEntity.ID = "Enum_in_Empty_Room_Operation_Mode";
                    operationModeEntity.NumericValue = operation_mode;
                    switch ((int)operationModeEntity.NumericValue)
                    {
                        case 0x00:
                            operationModeEntity.TextValue = "Auto";
                            break;
                        case 0x01:
                            operationModeEntity.TextValue = "Cool";
                            break;
                        case 0x02:
                            operationModeEntity.TextValue = "Dry";  
                            break;
                        case 0x03:
                            operationModeEntity.TextValue = "Fan";
                            break;
                        case 0x04:
                            operationModeEntity.TextValue = "Heat";
                            break;
                        default:
                            operationModeEntity.TextValue = "Unknown";
                            break;
                    }

                    EntityReceived(this, new DataEntityEventArgs(operationModeEntity));

                    DataEntity fanModeEntity = entity.Clone();
                    fanModeEntity.ID = "Enum_in_Empty_Room_Fan_Mode";
                    fanModeEntity.NumericValue = fan_mode;
                    switch ((int)fanModeEntity.NumericValue)
                    {
                        case 0x00:
                            fanModeEntity.TextValue = "Auto";
                            break;
                        case 0x01:
                            fanModeEntity.TextValue = "Low";
                            break;
                        case 0x02:
                            fanModeEntity.TextValue = "Mid";
                            break;
                        case 0x03:
                            fanModeEntity.TextValue = "High";
                            break;
                        case 0x04:
                            fanModeEntity.TextValue = "Turbo";
                            break;
                        default:
                            fanModeEntity.TextValue = "Unknown";
                            break;
                    }


                    EntityReceived(this, new DataEntityEventArgs(fanModeEntity));

                    DataEntity setTempEntity = entity.Clone();
                    setTempEntity.ID = "VAR_in_Empty_Room_Set_Temp";
                    setTempEntity.NumericValue = set_temp / (double)10;
                    setTempEntity.Unit = MeasureType.Temperature;

                    EntityReceived(this, new DataEntityEventArgs(setTempEntity));
                }
            }
        }

        private bool ProcessConditionElement(XPathNavigator conditionElement, DataEntity entity, NMessageSet thisMessage)
        {
            // Returns false only to tell ParsePacket to clear its list. Through the Action element
            // it may also change the entity's number or ID.
            bool ret = true;
            XPathNavigator logicalOperationNav = conditionElement.SelectSingleNode("./ns:LogicalOperation", _namespaceManager);
            XPathNodeIterator logicalOperationIter = conditionElement.Select("./ns:LogicalOperation", _namespaceManager);

            bool conditionMet = true;

            double[] valueOfOperand = null;
            string[] valueOfAddress = null;
            bool isDestAddressMatched = false;

            // Operations are evaluated in order and combine unevenly. Equal sets conditionMet from
            // its own test and discards earlier results. Greater Than and Less Than are tested
            // only while conditionMet is still true, so once it is false they leave it false. Only
            // the first two operands of each operation are compared.
            foreach (XPathNavigator logicalOperation in logicalOperationIter)
            {
                string operatorName = logicalOperation.GetAttribute("Operator", "");
                XPathNodeIterator operands = logicalOperation.SelectChildren(XPathNodeType.Element);

                // An operation whose XML contains the text addressvariable is treated as an
                // address comparison. Its operands are read as strings, and the numeric operands
                // are dropped.
                if (operands.Current.InnerXml.Contains("addressvariable"))
                {
                    valueOfAddress = GetAddressValue(operands, entity.NSenderAddress);
                    valueOfOperand = null;
                }
                else
                {
                    valueOfOperand = GetOperandValue(operands, entity.NSenderAddress);
                }

                // An address operation clears the numeric operands, so it goes to the address
                // branch below. A variable with no content is NaN, and every comparison with NaN
                // is false.
                if (valueOfOperand != null)
                {
                    if (operatorName == "Equal")
                    {
                        if (valueOfOperand[0] == valueOfOperand[1])
                            conditionMet = true;
                        else
                            conditionMet = false;
                    }
                    else if (operatorName == "Greater Than" && conditionMet)
                    {
                        if (valueOfOperand[0] > valueOfOperand[1])
                        {
                            conditionMet = true;
                        }
                        else
                            conditionMet = false;
                    }
                    else if (operatorName == "Less Than" && conditionMet)
                    {
                        if (valueOfOperand[0] < valueOfOperand[1])
                        {
                            conditionMet = true;
                        }
                        else
                            conditionMet = false;
                    }
                }
                else
                {
                    if (operatorName == "Equal")
                    {
                        // Only the DA keyword is handled; any other address name changes nothing.
                        switch (valueOfAddress[0])
                        {
                            // The DA comparison never fails the condition. It only decides through
                            // isDestAddressMatched whether a later replaceID action renames the
                            // entity.
                            case "DA":
                                if (entity.NDestAddress.ToString() == valueOfAddress[1])
                                {
                                    conditionMet = true;
                                    isDestAddressMatched = true;
                                }
                                else
                                {
                                    conditionMet = true;
                                    isDestAddressMatched = false;
                                }

                                break;
                        }
                    }
                }

            }

            // The first Action decides the result. enable passes conditionMet through.
            // replaceValue, when met, swaps the number for the sender-address content of the
            // variable named by the Action text, and fails when there is none. replaceID, when
            // met, renames the entity to the Action text only if the destination matched. An unmet
            // replaceValue or replaceID returns true and leaves the entity alone.
            XPathNavigator actionNavigator = conditionElement.SelectSingleNode("./ns:Action", _namespaceManager);

            if (actionNavigator.GetAttribute("KindOfAction", "") == "enable")
            {
                if (conditionMet)
                    ret = true;
                else
                {
                    ret = false;
                }
            }
            else if (actionNavigator.GetAttribute("KindOfAction", "") == "replaceValue" && conditionMet)
            {

                VariableContent varContent = Variables.GetContent(actionNavigator.Value, entity.NSenderAddress.ToString());
                if (varContent != null)
                {
                    // Content data is parsed with the invariant culture, so it must use a period
                    // as the decimal point.
                    entity.NumericValue = double.Parse(varContent.Data, CultureInfo.InvariantCulture);
                }
                else
                {
                    ret = false;
                }
            }
            else if (actionNavigator.GetAttribute("KindOfAction", "") == "replaceID" && conditionMet)
            {
                if (isDestAddressMatched)
                {
                    entity.ID = actionNavigator.Value;

                }

                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Arithmatic 요소에 정의된 연산을 입력값에 차례로 적용한 결과를 리턴해줍니다.
        /// </summary>
        /// <param name="thisNavigator">Arithmatic 요소를 가진 XPath Navigator</param>
        /// <param name="value">연산을 적용할 값</param>
        /// <returns></returns>
        private double ProcessArithmaticElement(XPathNavigator thisNavigator, double value)
        {
            // Operations apply in document order to a running value: raw 250 with Division 10 and
            // then Subtract 5 gives 20.
            XPathNodeIterator arithmaticIter = thisNavigator.Select("ns:Arithmatic", _namespaceManager);

            double runningValue = value;

            foreach (XPathNavigator element in arithmaticIter)
            {

                string hexText = null;
                double operandValue;

                string Operation = element.GetAttribute("Operation", "");

                // This name check is case-sensitive, while the switch below is not. A LogicalAnd
                // operand must start with 0x and the rest is read as hex, so 0x0F gives 15.
                // Without the prefix the parse receives null and throws.
                if (Operation.Equals("LogicalAnd"))
                {
                    if (element.Value.Contains("0x"))
                    {
                        hexText = element.Value;
                        hexText = hexText.Substring(2, hexText.Length - 2);
                    }
                    // 16진수
                    operandValue = int.Parse(hexText, System.Globalization.NumberStyles.HexNumber);
                }
                else
                {
                    operandValue = double.Parse(element.Value, CultureInfo.InvariantCulture);
                }



                // Names are matched in upper case, so Division and DIV act alike. An unknown name
                // leaves the running value unchanged, after its operand has been parsed.
                Operation = Operation.ToUpper();
                switch (Operation)
                {
                    case "ADD":
                    case "ADDITION":
                        runningValue += operandValue;
                        break;

                    case "SUB":
                    case "SUBTRACT":
                        runningValue -= operandValue;
                        break;

                    case "MUL":
                    case "MULTIPLY":
                        runningValue *= operandValue;
                        break;

                    case "DIV":
                    case "DIVISION":
                        runningValue /= operandValue;
                        break;

                    case "SUBSTITUTION":
                        runningValue = operandValue;
                        break;

                    case "LOGICALAND":
                        // Truncates the running value to int before masking.
                        runningValue = (int)runningValue & (int)operandValue;
                        break;

                }
            }
            return runningValue;
        }

        private DataEntity CreateTestRunDataEntity(NMessageSet thisMessage, NAddress senderAddress, string id, int byteIndex, int bitIndex)
        {
            DataEntity d = new DataEntity();
            // Each result is a 2-bit field. byteIndex picks the byte of the message value, and
            // bitIndex is the lower bit of the pair. For 0x00000900 with byte 1 and bit 2, the
            // byte is 0x09 and (0x09 & 0x0C) >> 2 = 2, which gives NG.
            int resultByteValue = thisMessage.MsgValue & ((0xFF) << byteIndex * 8);
            int resultByte = resultByteValue >> byteIndex * 8;
            int resultBitValue = resultByte & ((0x3) << bitIndex);
            int result = resultBitValue >> bitIndex;

            d.ID = id;
            d.NumericValue = result;
            d.NSenderAddress = senderAddress;
            d.NDestAddress = NAddress.GetMyAddress();

            // 1 is OK and 2 is NG; 0 and 3 show the localized undetermined text.
            switch (result)
            {
                case 0x01:
                    d.TextValue = "OK";
                    break;
                case 0x02:
                    d.TextValue = "NG";
                    break;
                default:
                    d.TextValue = LocalText.GetInstance().GetAppText("TestRun_Undetermined");    //OK와 NG가 아니면 모두 Undetermined으로 보여줌.
                    break;
            }
            return d;
        }

        private string[] GetAddressValue(XPathNodeIterator operands, NAddress targetAddress)
        {
            // Both address operand types yield their text unchanged. An operand of any other type
            // yields an empty string, which keeps positions 0 and 1 lined up.
            List<string> retValue = new List<string>();
            foreach (XPathNavigator operand in operands)
            {

                string addressValue = "";

                string type = operand.GetAttribute("Type", "");

                if (type == "addressvariable")
                {
                    addressValue = operand.Value;
                }
                else if (type == "addressconstant")
                {
                    addressValue = operand.Value;
                }
                retValue.Add(addressValue);

            }
            return retValue.ToArray();
        }

        private double[] GetOperandValue(XPathNodeIterator operands, NAddress targetAddress)
        {
            List<double> retValue = new List<double>();
            foreach (XPathNavigator operand in operands)
            {
                // A variable operand reads the content stored for the sender's address and becomes
                // NaN when there is none. A constant reads its own number, and any other type
                // counts as 0.
                double value = 0;
                string type = operand.GetAttribute("Type", "");
                if (type == "variable")
                {
                    VariableContent varContent = Variables.GetContent(operand.Value, targetAddress.ToString());
                    if (varContent == null)
                    {
                        value = double.NaN;
                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine("변수값" + operand.Value + "  :" + varContent.Data.ToString());
                        value = double.Parse(varContent.Data, CultureInfo.InvariantCulture);
                    }
                }
                else if (type == "constant")
                {
                    value = operand.ValueAsDouble;
                }

                retValue.Add(value);

            }
            return retValue.ToArray();


        }

		/// <summary>
		/// 입력된 Outdoor 기본 옵션 정보로부터 설정항목 문자열 및 설정값 문자열 집합을 Value로 가진 DataEntity 객체를 리턴합니다.
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		/// <returns></returns>
        private DataEntity ParseOutdoorBasicOption(int index, byte value, NAddress nAddress)
		{
			// Maps one byte of the outdoor basic option structure, by its position, to an option
			// ID and display text. Values a known position does not list read Undefined.
			DataEntity d = new DataEntity();
            d.NSenderAddress = nAddress;
            d.NDestAddress = NAddress.GetMyAddress();
			d.NumericValue = value;

			switch (index)
			{
				case 0x00:
					d.ID = "BoptID_CompCut";

					switch (value)
					{
						case 0x00:
							d.TextValue = "No Apply";
							break;
						case 0x01:
							d.TextValue = "Comp1 Cut";
							break;
						case 0x02:
							d.TextValue = "Comp2 Cut";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

				case 0x01:
					d.ID = "BoptID_CapaRevC";
					switch (value)
					{
						case 0x00:
							d.TextValue = "7~9°";
							break;
						case 0x01:
							d.TextValue = "5~7°";
							break;
						case 0x02:
							d.TextValue = "9~11°";
							break;
						case 0x03:
							d.TextValue = "10~12°";
							break;
						case 0x04:
							d.TextValue = "11~13°";
							break;
						case 0x05:
							d.TextValue = "12~14°";
							break;
						case 0x06:
							d.TextValue = "13~15°";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;
				case 0x02:
					d.ID = "BoptID_CapaRevH";

					switch (value)
					{
						case 0x00:
							d.TextValue = "30%";
							break;
						case 0x01:
							d.TextValue = "25%";
							break;
						case 0x02:
							d.TextValue = "26%";
							break;
						case 0x03:
							d.TextValue = "27%";
							break;
						case 0x04:
							d.TextValue = "28%";
							break;
						case 0x05:
							d.TextValue = "29%";
							break;
						case 0x06:
							d.TextValue = "31%";
							break;
						case 0x07:
							d.TextValue = "32%";
							break;
						case 0x08:
							d.TextValue = "33%";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

				case 0x03:
					d.ID = "BoptID_CurLimit";

					switch (value)
					{
						case 0x00:
							d.TextValue = "100%";
							break;
						case 0x01:
							d.TextValue = "95%";
							break;
						case 0x02:
							d.TextValue = "90%";
							break;
						case 0x03:
							d.TextValue = "85%";
							break;
						case 0x04:
							d.TextValue = "80%";
							break;
						case 0x05:
							d.TextValue = "75%";
							break;
						case 0x06:
							d.TextValue = "70%";
							break;
						case 0x07:
							d.TextValue = "65%";
							break;
						case 0x08:
							d.TextValue = "60%";
							break;
						case 0x09:
							d.TextValue = "55%";
							break;
						case 0x0A:
							d.TextValue = "50%";
							break;
						case 0x0B:
							d.TextValue = "No Limit";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

				case 0x04:
					d.ID = "BoptID_OilRec";

					switch (value)
					{
						case 0x00:
							d.TextValue = "Basic";
							break;
						case 0x01:
							d.TextValue = "Option";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

				case 0x05:
					d.ID = "BoptID_Defrost";

					switch (value)
					{
						case 0x00:
							d.TextValue = "Basic";
							break;
						case 0x01:
							d.TextValue = "Option";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

				case 0x06:
					d.ID = "BoptID_FanRev";

					switch (value)
					{
						case 0x00:
							d.TextValue = "Basic";
							break;
						case 0x01:
							d.TextValue = "Option";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

				case 0x07:
					d.ID = "BoptID_Silence";

					switch (value)
					{
						case 0x00:
							d.TextValue = "Basic";
							break;
						case 0x01:
							d.TextValue = "Level1";
							break;
						case 0x02:
							d.TextValue = "Level2";
							break;
						case 0x03:
							d.TextValue = "Level3";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

				case 0x08:
					d.ID = "BoptID_Drop";

					switch (value)
					{
						case 0x00:
							d.TextValue = "No Apply";
							break;
						case 0x01:
							d.TextValue = "Reverse Head Level1";
							break;
						case 0x02:
							d.TextValue = "Reverse Head Level2";
							break;
						case 0x03:
							d.TextValue = "Forward Head";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

				case 0x09:
					d.ID = "BoptID_PipeLen";

					switch (value)
					{
						case 0x00:
							d.TextValue = "Basic";
							break;
						case 0x01:
							d.TextValue = "Level1";
							break;
						case 0x02:
							d.TextValue = "Level2";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

				case 0x0A:
					d.ID = "BoptID_PowerSav";

					switch (value)
					{
						case 0x00:
							d.TextValue = "No Apply";
							break;
						case 0x01:
							d.TextValue = "Apply";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

				case 0x0B:
					d.ID = "BoptID_RotatDefrost";

					switch (value)
					{
						case 0x00:
							d.TextValue = "No Apply";
							break;
						case 0x01:
							d.TextValue = "Apply";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;
				case 0x0C:
					d.ID = "BoptID_CoolingLowTempArea";

					switch (value)
					{
						case 0x00:
							d.TextValue = "No Apply";
							break;
						case 0x01:
							d.TextValue = "Apply";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

				case 0x0D:
					d.ID = "BoptID_CurLimit_UPL";
					switch (value)
					{
						case 0x00:
							d.TextValue = "7~9°";
							break;
						case 0x01:
							d.TextValue = "5~7°";
							break;
						case 0x02:
							d.TextValue = "9~11°";
							break;
						case 0x03:
							d.TextValue = "10~12°";
							break;
						case 0x04:
							d.TextValue = "11~13°";
							break;
						case 0x05:
							d.TextValue = "12~14°";
							break;
						case 0x06:
							d.TextValue = "13~15°";
							break;
						case 0x7F:
							d.TextValue = "No Apply";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

				case 0x0E:
					d.ID = "BoptID_CapaRevH_UPL";

					switch (value)
					{
						case 0x00:
							d.TextValue = "30%";
							break;
						case 0x01:
							d.TextValue = "25%";
							break;
						case 0x02:
							d.TextValue = "26%";
							break;
						case 0x03:
							d.TextValue = "27%";
							break;
						case 0x04:
							d.TextValue = "28%";
							break;
						case 0x05:
							d.TextValue = "29%";
							break;
						case 0x06:
							d.TextValue = "31%";
							break;
						case 0x07:
							d.TextValue = "32%";
							break;
						case 0x08:
							d.TextValue = "33%";
							break;
						case 0x7F:
							d.TextValue = "No Apply";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

				case 0x0F:
					d.ID = "BoptID_CapaRevC_UPL";

					switch (value)
					{
						case 0x00:
							d.TextValue = "100%";
							break;
						case 0x01:
							d.TextValue = "95%";
							break;
						case 0x02:
							d.TextValue = "90%";
							break;
						case 0x03:
							d.TextValue = "85%";
							break;
						case 0x04:
							d.TextValue = "80%";
							break;
						case 0x05:
							d.TextValue = "75%";
							break;
						case 0x06:
							d.TextValue = "70%";
							break;
						case 0x07:
							d.TextValue = "65%";
							break;
						case 0x08:
							d.TextValue = "60%";
							break;
						case 0x09:
							d.TextValue = "55%";
							break;
						case 0x0A:
							d.TextValue = "50%";
							break;
						case 0x0B:
							d.TextValue = "No Limit";
							break;
						case 0x7F:
							d.TextValue = "No Apply";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

                case 0x10:
					 d.ID = "BoptID_NasaChannel";

					// Values 0 to 15 are manual channels, so 5 gives "Manual Setting : 5". 16
					// means auto addressing, and anything higher is Undefined.
					if (value < 16)
					{
						d.TextValue = "Manual Setting : " + value.ToString();
					}
					else if (value == 16)
					{
						d.TextValue = "Auto Addressing";
					}
					else
					{
						d.TextValue = "Undefined";
					}
					break;
				case 0x12:
					 d.ID = "BoptID_FlowWaterControl";
					if(value == 0)
					{
						d.TextValue = "N/A";
					}
					else if(value == 1)
					{
						d.TextValue = "7~10V";
					}
					else if(value == 2)
					{
						d.TextValue = "5~10V";
					}
					else if(value == 3)
					{
						d.TextValue = "3~10V";
					}
					else
					{
						d.TextValue = "Value:Out of bound";
					}
					break;

				case 0x13:
					d.ID = "BoptID_ForcedSilence";

					switch (value)
					{
						case 0x00:
							d.TextValue = "Basic";
							break;
						case 0x01:
							d.TextValue = "Level1";
							break;
						case 0x02:
							d.TextValue = "Level2";
							break;
						case 0x03:
							d.TextValue = "Level3";
							break;
						default:
							d.TextValue = "Undefined";
							break;
					}
					break;

                default:
                    break;
			}

            // Positions 0x11 and above 0x13 get no ID here. The method returns null when ID is
            // null or empty, and the caller skips it.
            return (string.IsNullOrEmpty(d.ID)) ? null : d;
		}

		private string ParseStructure(ushort messageNumber, byte[] structure)
		{
			switch (messageNumber)
			{
				case 0x600:
					if (structure.Length != 10)
						return string.Empty;
					string outputCode = "1";
					for (int i = 0; i <= 9; i++)
					{
						int highNibble = structure[i] >> 4;
						int lowNibble = structure[i] & 0x0F;
						outputCode += highNibble.ToString("X");
						outputCode += lowNibble.ToString("X");
					}	
					break;
			}

			return null;



		}


        /// <summary>
        /// Enum 요소에서 입력값과 일치하는 항목(값 또는 범위)의 문자열을 리턴해줍니다.
        /// 일치하는 항목이 없으면 Default 문자열을 리턴합니다.
        /// </summary>
        private string GetEnumString(XPathNavigator xPathNavigator, int matchingValue)
        {
            string retValue = string.Empty;
            // An exact Value match wins. Otherwise the first Item whose inclusive ValueFrom to
            // ValueTo range holds the value supplies its whole text, so a 10 to 19 range matches
            // 15. An empty result falls back to the Default string, and to an empty string when
            // there is no Default.
            XPathNavigator searchItem = xPathNavigator.SelectSingleNode("child::ns:Item[@Value='" + matchingValue.ToString() + "']/ns:String", _namespaceManager);
            if (searchItem != null)
            {
                retValue = searchItem.Value;
            }
            else
            {
                XPathNodeIterator otherItems = xPathNavigator.Select("child::ns:Item[@ValueFrom]", _namespaceManager);
                foreach (XPathNavigator item in otherItems)
                {
                    int valueFrom = int.Parse(item.GetAttribute("ValueFrom", ""));
                    int valueTo = int.Parse(item.GetAttribute("ValueTo", ""));

                    if (matchingValue >= valueFrom && matchingValue <= valueTo)
                    {
                        retValue = item.Value;
                        break;
                    }
                }
            }

            if (retValue == string.Empty)
            {
                XPathNavigator defaultValue = xPathNavigator.SelectSingleNode("child::ns:Default/ns:String", _namespaceManager);
                if (defaultValue != null)
                {
                    retValue = defaultValue.Value;
                }
            }

            return retValue;
        }



        /// <summary>
        /// Counters for connection detection. They advance only until isNormalconnectionEstd turns
        /// true.
        /// </summary>
        int installPacketCount = 0;
        int inNormalPacketCount = 0;
        /// <summary>
        /// Public, and never cleared by this code. Once true it stays true unless outside code
        /// resets it.
        /// </summary>
        public bool isNormalconnectionEstd = false;
        int _normalPacketCount = 0;

        /// <summary>
        /// Lets callers read or reset the count of non-normal packets that holds back the
        /// connection decision.
        /// </summary>
        public int InstallPacketCount
        {
            get { return installPacketCount; }
            set { installPacketCount = value; }
        }

        private void Event_PacketTokenizer_PacketReceived(object sender, BytesReceiveEventArgs e)
        {
			Debug.WriteLineIf(false, "RCV: " + ByteUtility.ToString(e.Data, e.Data.Length));

            // Every packet is counted before the own-address check, so this node's own packets
            // count too.
            NPacket packet = NPacket.Decode(e.Data);

            if (!isNormalconnectionEstd)
            {
                if (packet.Command.PacketType != NPacketType.Normal)
                {
                    installPacketCount++;
                }
                if (packet.Command.PacketType == NPacketType.Normal)
                {
                    inNormalPacketCount++;
                }

                // Parsing starts after 26 normal packets with no others, or after 51 normal
                // packets with fewer than 10 others. With 3 non-normal packets, parsing waits for
                // the 51st normal one.
                if (inNormalPacketCount > 25 && installPacketCount == 0)
                {
                    isNormalconnectionEstd = true;
                    
                }
                if (inNormalPacketCount > 50 && installPacketCount < 10)
                {
                    isNormalconnectionEstd = true;
                    
                }

            }

            // Packets from this node's own address stop here, before either event is raised.
            if (packet.Sa.Key == NAddress.GetMyAddress().Key)
                return;

            if (NasaPacketReceived != null)
            {
                NasaPacketReceived(this, new NPacketReceivedEventArgs(packet, e.TimeStamp));
            }

            if (isNormalconnectionEstd)
            {

                foreach (NMessageSet thisMessage in packet.MessageSetList)
                {

                    // ParsePacket indexes the map directly, so message numbers without a rule are
                    // skipped here.
                    if (_protocolByMessage.ContainsKey(thisMessage.MessageNumber) == false)
                    {
                        continue;
                    }

                    ParsePacket(packet, thisMessage, e.TimeStamp);
                }
            }
        }


        private void Event_ValidationError(object sender, ValidationEventArgs e)
        {
            // Throwing here ends the XPathDocument load inside LoadProtocolRule, so a schema error
            // reaches whoever set PacketTokenizer.
            throw new ApplicationException(e.Message, e.Exception);
        }
	}
}
