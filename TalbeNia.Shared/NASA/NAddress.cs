/*
 * Represents a unit's bus address as a class, a channel and a set address. It converts between
 * that form, a packed int Key, the "CC.HH.AA" hex text and the three wire bytes. Key, ToString and
 * ToBytes all use only the low eight bits of channel and set address. Parse reads back what
 * ToString writes. The broadcast addresses and the program's own address are new instances on each
 * call.
 */
using System;
using System.Globalization;

namespace TalbeNia.Shared.NASA
{
    /// <summary>
    /// A unit's address on the NASA bus: class, channel and set address, written "CC.HH.AA" in hex.
    /// </summary>
    public class NAddress
    {
        public enum AddressClass : byte
        {
            Outdoor = 0x10,
            Indoor = 0x20,
            MCU = 0x38,
            RMC = 0x40,
            B1_WIRED_REMOTE = 0x50,
            PIM = 0x58,
            SIM = 0x59,
            Peak = 0x5A,
            PowerDivider = 0x5B,
            OnoffController = 0x60,
            ServiceTool = 0x80,
            BroadcastSelfLayer = 0xB0,
            BroadcastControlLayer = 0xB1,
            BroadcastSetLayer = 0xB2,
            BroadcastModuleLayer = 0xB4,
            BroadcastLocalLayer = 0xB6,
            BroadcastAll = 0xB7,
            Undefiend = 0xFF
        }

        /// <summary>
        /// Message numbers of the H/W test settings.
        /// </summary>
        public enum InstansNumber : ushort
        {
            HWInfo = 0x40F0,
            HWInfoEXVInitialPosLSTHI = 0x42F0
        }

        public AddressClass Class { get; set; }
        public int Channel { get; set; }
        public int SetAddress { get; set; }

        public NAddress(AddressClass addressClass, int channel, int setAddress)
        {
            Class = addressClass;
            Channel = channel;
            SetAddress = setAddress;
        }

        /// <summary>
        /// The class goes in bits 23-16, the channel in bits 15-8 and the set address in bits 7-0.
        /// Indoor (0x20), channel 0, set 1 gives 0x200001. Channels 0x100 and 0 give the same key.
        /// </summary>
        public int Key
        {
            get { return ((int)Class << 16) | ((Channel & 0xFF) << 8) | (SetAddress & 0xFF); }
        }

        /// <summary>
        /// Each getter returns a new object, so changing one does not affect later calls.
        /// </summary>
        public static NAddress SelfBroadCast { get { return new NAddress(AddressClass.BroadcastSelfLayer, 0xFF, 0xFF); } }
        public static NAddress ModuleBroadCast { get { return new NAddress(AddressClass.BroadcastModuleLayer, 0xFF, 0xFF); } }
        public static NAddress SetBoradCast { get { return new NAddress(AddressClass.BroadcastSetLayer, 0xFF, 0xFF); } }
        public static NAddress AllBroadCast { get { return new NAddress(AddressClass.BroadcastAll, 0xFF, 0xFF); } }

        public static NAddress GetMyAddress()
        {
            // The service tool class with channel 0xFF and set 0x00. NPacket uses it as the
            // default source address.
            return new NAddress(AddressClass.ServiceTool, 0xFF, 0x00);
        }

        public NAddress Clone()
        {
            return new NAddress(Class, Channel, SetAddress);
        }

        public override string ToString()
        {
            // Indoor, channel 0, set 1 gives "20.00.01".
            return ((int)Class).ToString("X2") + "." + (Channel & 0xFF).ToString("X2") + "." + (SetAddress & 0xFF).ToString("X2");
        }

        public static NAddress Parse(string text)
        {
            return Parse(text, true);
        }

        /// <summary>
        /// Returns null for text that is not an address unless throwOnError is set.
        /// </summary>
        public static NAddress Parse(string text, bool throwOnError)
        {
            // Null becomes "", which splits into one part and is therefore rejected.
            string[] parts = (text ?? "").Trim().Split('.');
            byte[] values = new byte[3];
            bool valid = parts.Length == 3;
            for (int i = 0; valid && i < 3; i++)
            {
                // Each part must be one or two hex digits. "20.0.1" is accepted and equals
                // "20.00.01".
                valid = parts[i].Length > 0 && parts[i].Length <= 2
                    && byte.TryParse(parts[i], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out values[i]);
            }
            if (!valid)
            {
                if (throwOnError)
                    throw new FormatException("Not an address: " + text);
                return null;
            }
            // The class byte is not checked against the named classes, so any value from 00 to FF
            // is accepted.
            return new NAddress((AddressClass)values[0], values[1], values[2]);
        }

        /// <summary>
        /// The three address bytes as they go on the wire.
        /// </summary>
        public byte[] ToBytes()
        {
            // The casts keep the low eight bits, the same bits that Key and ToString use.
            return new byte[] { (byte)Class, (byte)Channel, (byte)SetAddress };
        }
    }
}
