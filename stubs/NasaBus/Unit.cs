// Stand-in for the air-conditioning units on the NASA bus (a device), not part of the program.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;

namespace NasaBus
{
    /// <summary>
    /// One unit on the bus: its address and its own table of current values by message number
    /// (an int for enum / variable / long messages, bytes for structures). A message the table
    /// has no place for is refused. The network messages live in the table too: 0x2004 network
    /// running, 0x200C reset mode, 0x200A tracking state, 0x200E download direction, 0x2200 CRC.
    /// </summary>
    internal class Unit
    {
        private static readonly ushort[] IndoorNotified = { 0x4000, 0x4001, 0x4006, 0x4011, 0x4201, 0x4203, 0x4205, 0x4206, 0x4217, 0x40BD, 0x4418 };
        private static readonly ushort[] OutdoorNotified = { 0x8206, 0x8208, 0x8204, 0x820A, 0x8238, 0x0202 };
        // The auto-inspect results and the report items: compressor capacity, serial checks 1..15
        // (0x80A1..) and DIP switches K5..K24 (0x80C5..).
        private static readonly ushort[] InspectNotified = new ushort[] { 0x840B, 0x840C, 0x8280 }
            .Concat(Enumerable.Range(0x80A1, 15).Concat(Enumerable.Range(0x80C5, 20)).Select(n => (ushort)n)).ToArray();
        private static readonly ushort[] RemoteNotified = { 0x0202 };

        public readonly NAddress Address;
        public readonly Dictionary<ushort, int> Values = new Dictionary<ushort, int>();
        public readonly Dictionary<ushort, byte[]> Structures = new Dictionary<ushort, byte[]>();
        /// <summary>The download image taken in while in erase-data mode.</summary>
        public readonly List<byte> Image = new List<byte>();
        /// <summary>Set from the command line: Writes of 0x0401 / 0x0402 get no answer at all.</summary>
        public bool NoAck;
        /// <summary>An accepted 0x860B request (operation 1..3) waiting to be sent; 0 = none.</summary>
        public int HistoryRequest;
        private byte _packetNumber;
        private int _notifications;

        private Unit(NAddress.AddressClass addressClass, int setAddress, string serial, string position, int code)
        {
            Address = new NAddress(addressClass, 0, setAddress);
            Values[0x0401] = setAddress;
            Values[0x0202] = 0;
            Values[0x2004] = 1;
            Values[0x200A] = 1;
            Values[0x200C] = 0;
            Values[0x200E] = 0;
            Values[0x2200] = 0;
            Structures[0x0605] = Encoding.UTF8.GetBytes(position);
            Structures[0x0607] = Encoding.ASCII.GetBytes(serial);
            Structures[0x0608] = Bytes(0x91, 0x01, 0x20 + code, 0x4A, 0x24, 0x03, 0x15);
            Structures[0x060C] = Bytes(0x91, 0x01, 0x60 + code, 0x1B, 0x24, 0x02, 0x28);
        }

        public static Unit Outdoor(int setAddress)
        {
            Unit u = new Unit(NAddress.AddressClass.Outdoor, setAddress, "0T3RPAHK100001A", "Roof, north side", 1);
            u.Structures[0x0600] = OptionBasic(0x31, 0xC1, 0xC0, 0x00, 0x40);
            int[] ints = {
                0x40F0, 0, 0x42F0, 480, 0x8092, 0, 0x8202, 0x0A17, 0x8204, 250, 0x8206, 2200, 0x8208, 750,
                0x820A, 650, 0x8238, 58, 0x840B, AutoInspect(3), 0x840C, AutoInspect(6, 11) };
            for (int i = 0; i < ints.Length; i += 2) u.Values[(ushort)ints[i]] = ints[i + 1];
            // Serial checks OK (1), DIP switches K5..K24 on (1) or off (0), compressor capacity 28.
            for (int n = 1; n <= 15; n++) u.Values[(ushort)(0x80A0 + n)] = 1;
            for (int n = 5; n <= 24; n++) u.Values[(ushort)(0x80C0 + n)] = n % 3 == 0 ? 1 : 0;
            u.Values[0x8280] = 28;
            // Inverter 1 / 2, fan 1 / 2 codes and dates, sub micom and hub micom DB codes.
            u.Structures[0x8601] = Bytes(0x91, 0x00, 0x12, 0x3A, 0x91, 0x00, 0x12, 0x3B, 0x24, 0x02, 0x10, 0x24, 0x02, 0x10,
                0x91, 0x00, 0x45, 0x6A, 0x91, 0x00, 0x45, 0x6B, 0x23, 0x11, 0x02, 0x23, 0x11, 0x02,
                0x91, 0x00, 0x78, 0x9A, 0x24, 0x01, 0x05, 0x91, 0x00, 0xAB, 0xCA, 0x23, 0x11, 0x20);
            u.Structures[0x860A] = new byte[] { 0, 1, 1, 0, 0, 2, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0 };
            u.Structures[0x860B] = new byte[6];
            return u;
        }

        /// <summary>A plain indoor unit, or an EHS high-temperature unit with its FSV values.</summary>
        public static Unit Indoor(int setAddress, bool ehs)
        {
            Unit u = ehs
                ? new Unit(NAddress.AddressClass.Indoor, setAddress, "0BN7PAHK500042C", "Plant room – EHS", 3)
                : new Unit(NAddress.AddressClass.Indoor, setAddress, "0JHXPAHK300017B", "Office 101", 2);
            u.Values[0x0402] = 0x11 + setAddress;
            // Capacity 5.6 / 6.3 kW (plain) or 9.0 / 9.0 kW (EHS), fan type 1, chassis 2.
            u.Structures[0x0600] = ehs ? OptionBasic(0x05, 0xA5, 0xA0, 0x02, 0x20) : OptionBasic(0x03, 0x83, 0xF0, 0x01, 0x20);
            for (ushort n = 0x0601; n <= 0x0603; n++)
                u.Structures[n] = new byte[] { 0x02, (byte)(n & 0x0F), (byte)(0x10 + setAddress), 0, 0x05, 0, 0, 0x30, 0, 0 };
            int mode = ehs ? 4 : 1, target = ehs ? 450 : 240;
            int[] ints = {
                0x4000, 1, 0x4001, mode, 0x4006, ehs ? 0 : 1, 0x4011, ehs ? 0 : 1, 0x40BD, 0, 0x40F0, 0,
                0x4201, target, 0x4203, ehs ? 215 : 255, 0x4205, 120, 0x4206, 140, 0x4217, ehs ? 200 : 300,
                0x4229, ehs ? 121 : 5, 0x4418, (target << 16) | (2 << 8) | mode };
            for (int i = 0; i < ints.Length; i += 2) u.Values[(ushort)ints[i]] = ints[i + 1];
            u.Structures[0x4612] = new byte[] { 0x01, 0, 0, 0, 0, 0, 0, 0, (byte)(ehs ? 0 : 0x08), 0, 0, 0 };
            if (ehs)
            {
                u.Values[0x406F] = 2;
                for (ushort n = 0x424A; n <= 0x427C; n++) u.Values[n] = 250 + (n - 0x424A) * 5;
                for (ushort n = 0x4093; n <= 0x40B4; n++) u.Values[n] = (n - 0x4093) % 3;
            }
            return u;
        }

        public static Unit Remote(int setAddress)
        {
            return new Unit(NAddress.AddressClass.B1_WIRED_REMOTE, setAddress, "0PWRPAHK700005D", "Office 101, wall", 4);
        }

        public bool Running { get { return Values[0x2004] != 0; } }

        /// <summary>Cooling capacity in tenths of kW, as the option-basic structure gives it.</summary>
        public int CoolCapacity
        {
            get
            {
                byte[] s;
                return Structures.TryGetValue(0x0600, out s) && s.Length == 10 ? ((s[5] & 0x0F) << 4) + (s[6] >> 4) : 0;
            }
        }

        public bool Has(ushort number)
        {
            return Values.ContainsKey(number) || Structures.ContainsKey(number);
        }

        /// <summary>Answers a packet addressed to this unit or to a broadcast covering it.</summary>
        public List<NPacket> Handle(NPacket request, bool broadcast)
        {
            List<NPacket> replies = new List<NPacket>();
            List<NMessageSet> asked = request.MessageSetList;
            NCommand command = request.Command;
            if (asked.Count == 0) return replies;
            // Answers keep the request's packet type; a Gathering is answered on Normal.
            NPacketType type = command.PacketType == NPacketType.Gathering ? NPacketType.Normal : command.PacketType;
            bool known = asked.All(m => Has(m.MessageNumber));
            ushort first = asked[0].MessageNumber;

            if (command.PacketType == NPacketType.Gathering)
            {
                replies.Add(Reply(request, type, NDataType.Response, new[] { Current(0x0401) }));
                return replies;
            }
            switch (command.DataType)
            {
                case NDataType.Read:
                    if (known)
                        replies.Add(Reply(request, type, NDataType.Response, asked.Select(m => Current(m.MessageNumber))));
                    else if (!broadcast)
                        replies.Add(Reply(request, type, NDataType.Nack, asked));
                    break;
                case NDataType.Write:
                case NDataType.Request:
                    if (NoAck && asked.Any(m => m.MessageNumber == 0x0401 || m.MessageNumber == 0x0402))
                        break;
                    if (!known)
                    {
                        if (!broadcast) replies.Add(Reply(request, type, NDataType.Nack, asked));
                    }
                    else if (command.DataType == NDataType.Request && asked.Any(m => m.MessageNumber == 0x200A))
                    {
                        // The network-tracking read: answered with the state, not acknowledged.
                        replies.Add(Reply(request, type, NDataType.Response, asked.Select(m => Current(m.MessageNumber))));
                    }
                    else if (first == 0x2200)
                    {
                        replies.Add(Reply(request, type, NDataType.Response, new[] { new NMessageSet(0x2200, CheckImage(asked[0].MsgValue)) }));
                    }
                    else if (first == 0x860B && command.DataType == NDataType.Request)
                    {
                        int op = asked[0].Structure.Length > 1 ? asked[0].Structure[1] : 0;
                        // The Ack carries 0x860B without data: the tool reads any 0x860B structure
                        // of 6 bytes or more as a fragment, and [0, op, 0, 0, 0, 0] as the last one.
                        replies.Add(Reply(request, type, op >= 1 && op <= 3 ? NDataType.Ack : NDataType.Nack, new[] { new NMessageSet(0x860B) }));
                        if (op >= 1 && op <= 3) HistoryRequest = op;
                    }
                    else
                    {
                        replies.Add(Reply(request, type, NDataType.Ack, asked));
                        foreach (NMessageSet m in asked) Store(m);
                    }
                    break;
                case NDataType.Notification:
                    foreach (NMessageSet m in asked)
                    {
                        if (m.MessageNumber == 0x2600 && Values[0x200C] == 2)
                            Image.AddRange(m.Structure);
                        else if (m.MessageNumber == 0x200E)
                            Values[0x200E] = m.MsgValue;
                    }
                    break;
            }
            return replies;
        }

        /// <summary>Stores a written value; some messages also change the unit's state.</summary>
        private void Store(NMessageSet m)
        {
            if (m.Kind == NMessageSet.KindStructure)
                Structures[m.MessageNumber] = m.Structure;
            else
                Values[m.MessageNumber] = m.MsgValue;
            switch (m.MessageNumber)
            {
                case 0x0401:
                    // A new set address: the unit speaks from it from now on.
                    Address.SetAddress = m.MsgValue & 0xFF;
                    Values[0x0401] = Address.SetAddress;
                    Program.Log(Address.Class + " unit now at " + Address);
                    break;
                case 0x200C:
                    // 0 = plain restart (carry on); 1 normal-silent, 2 erase-data, 3 gateway: the
                    // unit restarts silent until the network is started again.
                    if (m.MsgValue != 0) Values[0x2004] = 0;
                    if (m.MsgValue == 2) Image.Clear();
                    break;
            }
        }

        /// <summary>1 when the CRC over the received image matches the one sent (low 16 bits).</summary>
        private int CheckImage(int sent)
        {
            ushort crc = new Crc16Ccitt(InitialCrcValue.Zeros).ComputeChecksum(Image.ToArray());
            int result = Image.Count > 0 && crc == (sent & 0xFFFF) ? 1 : 0;
            Program.Log(Address + " image " + Image.Count + " bytes, CRC " + crc.ToString("X4") + ", sent " + (sent & 0xFFFF).ToString("X4") + " -> " + result);
            return result;
        }

        /// <summary>A notification of some of the unit's values to the self-layer broadcast.</summary>
        public NPacket Notification()
        {
            IEnumerable<ushort> numbers = RemoteNotified;
            // Now and then an indoor unit tells its option code, the outdoor unit its serial number
            // (a structure goes alone).
            if (Address.Class == NAddress.AddressClass.Indoor)
                numbers = ++_notifications % 40 == 0 ? new ushort[] { 0x0600 } : IndoorNotified;
            else if (Address.Class == NAddress.AddressClass.Outdoor)
                numbers = ++_notifications % 5 == 0 ? OutdoorNotified.Concat(InspectNotified) : OutdoorNotified;
            if (Address.Class == NAddress.AddressClass.Outdoor && _notifications % 40 == 0)
                numbers = new ushort[] { 0x0607 };
            return NewPacket(NAddress.SelfBroadCast, NPacketType.Normal, NDataType.Notification,
                numbers.Where(Has).Select(Current).ToList());
        }

        /// <summary>Temperatures, pressures and the like wander by a step within their bounds.</summary>
        public void Drift(Random random)
        {
            Walk(random, 0x4203, 1, 150, 320);
            Walk(random, 0x4205, 1, 30, 200);
            Walk(random, 0x4206, 1, 40, 220);
            Walk(random, 0x4217, 5, 80, 480);
            Walk(random, 0x8204, 1, -100, 420);
            Walk(random, 0x820A, 5, 400, 950);
            Walk(random, 0x8206, 10, 1500, 3000);
            Walk(random, 0x8208, 10, 300, 1200);
            Walk(random, 0x8238, 1, 20, 100);
        }

        private void Walk(Random random, ushort number, int step, int min, int max)
        {
            if (!Values.ContainsKey(number)) return;
            int value = (short)Values[number];
            int next = value + random.Next(-1, 2) * step;
            // A value outside the bounds (written by the tool) is left where it is.
            if (value >= min && value <= max && next >= min && next <= max)
                Values[number] = next;
        }

        public NPacket NewPacket(NAddress da, NPacketType type, NDataType dataType, List<NMessageSet> messages)
        {
            NPacket p = new NPacket();
            p.Sa = Address.Clone();
            p.Da = da;
            p.Command.PacketType = type;
            p.Command.DataType = dataType;
            p.Command.PacketNumber = ++_packetNumber;
            p.MessageSetList = messages;
            return p;
        }

        /// <summary>An answer to the request's sender with the request's packet number.</summary>
        private NPacket Reply(NPacket request, NPacketType type, NDataType dataType, IEnumerable<NMessageSet> messages)
        {
            NPacket p = new NPacket();
            p.Sa = Address.Clone();
            p.Da = request.Sa.Clone();
            p.Command.PacketType = type;
            p.Command.DataType = dataType;
            p.Command.PacketNumber = request.Command.PacketNumber;
            // A structure takes the rest of the packet, so it goes last.
            p.MessageSetList = messages.OrderBy(m => m.Kind == NMessageSet.KindStructure ? 1 : 0).ToList();
            return p;
        }

        private NMessageSet Current(ushort number)
        {
            NMessageSet m = new NMessageSet(number);
            int value;
            byte[] structure;
            if (Values.TryGetValue(number, out value)) m.MsgValue = value;
            if (Structures.TryGetValue(number, out structure)) m.Structure = structure;
            return m;
        }

        private static byte[] Bytes(params int[] bytes)
        {
            return bytes.Select(b => (byte)b).ToArray();
        }

        private static byte[] OptionBasic(byte b5, byte b6, byte b7, byte fanType, byte b9)
        {
            return new byte[] { 0x02, 0x10, fanType, 0, 0, b5, b6, b7, 0, b9 };
        }

        /// <summary>Sixteen 2-bit results: 1 (OK) each, 2 (NG) in the fields named.</summary>
        private static int AutoInspect(params int[] ngFields)
        {
            int value = 0;
            for (int field = 0; field < 16; field++)
                value |= (ngFields.Contains(field) ? 2 : 1) << (2 * field);
            return value;
        }
    }
}
