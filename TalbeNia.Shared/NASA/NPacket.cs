/*
 * Builds and reads NASA frames. Create fills a packet with one message and the next packet number
 * from a counter shared by all packets. Encode lays out the header bytes, the messages, a CRC-16
 * over the body, the size and the start and end bytes. Decode reads the same layout back. Neither
 * side writes or reads a length for a message value: its width follows from the kind bits of the
 * message number. A structure value takes every byte up to the CRC, so it can only be the last
 * message in a frame.
 */
using System;
using System.Collections.Generic;

namespace TalbeNia.Shared.NASA
{
    /// <summary>
    /// Packet types on the wire. Request, Read, Setting and OperationControl are the program's
    /// other words for Normal.
    /// </summary>
    public enum NPacketType
    {
        StandBy = 0,
        Normal = 1,
        Gathering = 2,
        Install = 3,
        Download = 4,
        /// <summary>
        /// These names share value 1 with Normal. A decoded packet therefore compares equal to
        /// Normal and to each of them alike.
        /// </summary>
        Request = Normal,
        Read = Normal,
        Setting = Normal,
        OperationControl = Normal
    }

    /// <summary>
    /// Data types on the wire, with the program's other words as aliases.
    /// </summary>
    public enum NDataType
    {
        Undefined = 0,
        Read = 1,
        Write = 2,
        Request = 3,
        Notification = 4,
        Response = 5,
        Ack = 6,
        Nack = 7,
        /// <summary>
        /// The aliases share numeric values. For example, a decoded DataType of 3 equals Request,
        /// Enumeration, SingleVariable and Enum alike.
        /// </summary>
        DataRead = Read,
        OBJECT = Read,
        DataWrite = Write,
        Enumeration = Request,
        GetRequestStructure = Request,
        SingleVariable = Request,
        Enum = Request
    }

    public class NCommand
    {
        public NPacketType PacketType;
        public NDataType DataType;
        public byte PacketNumber;
        /// <summary>
        /// Encode keeps only the low two bits, so values 0-3 round-trip.
        /// </summary>
        public int RetryCount;
        public bool IsTryOnce;
    }

    /// <summary>
    /// One message: a number whose bits 10-9 give its kind, and a value or a structure.
    /// </summary>
    public class NMessageSet
    {
        /// <summary>
        /// Kind is (number &gt;&gt; 9) &amp; 3. For 0x40F0, 16624 &gt;&gt; 9 = 32, and 32 &amp; 3 =
        /// 0, which is Enum. For 0x4203, 16899 &gt;&gt; 9 = 33, and 33 &amp; 3 = 1, which is
        /// Variable.
        /// </summary>
        public const int KindEnum = 0, KindVariable = 1, KindLongVariable = 2, KindStructure = 3;

        public ushort MessageNumber;
        public int MsgValue;
        public byte[] Structure = new byte[0];

        public NMessageSet(ushort messageNumber)
        {
            MessageNumber = messageNumber;
        }

        public NMessageSet(ushort messageNumber, int value)
        {
            MessageNumber = messageNumber;
            MsgValue = value;
        }

        public int Kind
        {
            get { return GetKind(MessageNumber); }
        }

        public static int GetKind(ushort messageNumber)
        {
            return (messageNumber >> 9) & 0x03;
        }

        /// <summary>
        /// The bytes of the value as they go on the wire, after the message number.
        /// </summary>
        public byte[] ValueBytes()
        {
            // Enum gives 1 byte, Variable 2 bytes and LongVariable 4 bytes, each big-endian and
            // each keeping only the low bytes of MsgValue. Structure gives its raw bytes, or none
            // when null. For a Variable, 300 becomes 0x01 0x2C.
            switch (Kind)
            {
                case KindEnum:
                    return new byte[] { (byte)MsgValue };
                case KindVariable:
                    return new byte[] { (byte)(MsgValue >> 8), (byte)MsgValue };
                case KindLongVariable:
                    return new byte[] { (byte)(MsgValue >> 24), (byte)(MsgValue >> 16), (byte)(MsgValue >> 8), (byte)MsgValue };
                default:
                    return Structure ?? new byte[0];
            }
        }
    }

    /// <summary>
    /// A NASA frame: 0x32, size, SA, DA, packet information, type, packet number, message count,
    /// messages, CRC-16 over SA .. last message byte, 0x34.
    /// </summary>
    public class NPacket
    {
        public const byte StartByte = 0x32;
        public const byte EndByte = 0x34;
        /// <summary>
        /// Incremented atomically. The byte cast wraps, so the first packet gets 1 and the 256th
        /// gets 0.
        /// </summary>
        private static int _lastPacketNumber;

        public NAddress Sa = NAddress.GetMyAddress();
        public NAddress Da;
        public NCommand Command = new NCommand();
        public List<NMessageSet> MessageSetList = new List<NMessageSet>();
        /// <summary>Reply wait in milliseconds.</summary>
        public int TimeOut = 2000;
        public bool SkipPreamble;

        public static NPacket Create(NAddress da, NPacketType packetType, NDataType dataType, NMessageSet messageSet)
        {
            NPacket packet = new NPacket();
            packet.Da = da;
            packet.Command.PacketType = packetType;
            packet.Command.DataType = dataType;
            // Each Create call advances the shared counter, even if the packet is never sent.
            packet.Command.PacketNumber = (byte)System.Threading.Interlocked.Increment(ref _lastPacketNumber);
            packet.MessageSetList.Add(messageSet);
            return packet;
        }

        public static NPacket Create(NAddress da, NPacketType packetType, NDataType dataType, ushort messageNumber, int value)
        {
            return Create(da, packetType, dataType, new NMessageSet(messageNumber, value));
        }

        public static NPacket Create(NAddress da, NPacketType packetType, NDataType dataType, ushort messageNumber, byte[] structure)
        {
            NMessageSet messageSet = new NMessageSet(messageNumber);
            messageSet.Structure = structure;
            return Create(da, packetType, dataType, messageSet);
        }

        public byte[] Encode()
        {
            List<byte> body = new List<byte>();
            body.AddRange(Sa.ToBytes());
            body.AddRange(Da.ToBytes());
            // Sets bit 7, puts 2 in bits 6-5 and the retry count in bits 4-3. RetryCount 0 gives
            // 0xC0, and 1 gives 0xC8.
            body.Add((byte)(0x80 | (2 << 5) | ((Command.RetryCount & 0x03) << 3)));
            // The packet type goes in the high nibble and the data type in the low nibble. Normal
            // (1) with Request (3) gives 0x13.
            body.Add((byte)(((int)Command.PacketType << 4) | ((int)Command.DataType & 0x0F)));
            body.Add(Command.PacketNumber);
            body.Add((byte)MessageSetList.Count);
            foreach (NMessageSet messageSet in MessageSetList)
            {
                body.Add((byte)(messageSet.MessageNumber >> 8));
                body.Add((byte)messageSet.MessageNumber);
                body.AddRange(messageSet.ValueBytes());
            }
            // Covers only the bytes from the source address through the last message byte,
            // starting from zero. The start byte and size are excluded.
            ushort crc = new Crc16Ccitt(InitialCrcValue.Zeros).ComputeChecksum(body.ToArray());

            List<byte> frame = new List<byte>();
            frame.Add(StartByte);
            // Size counts the body, the two size bytes and the two CRC bytes, but not the start or
            // end byte. A 13-byte body gives size 17 and a 19-byte frame.
            int size = body.Count + 4;
            frame.Add((byte)(size >> 8));
            frame.Add((byte)size);
            frame.AddRange(body);
            frame.Add((byte)(crc >> 8));
            frame.Add((byte)crc);
            frame.Add(EndByte);
            return frame.ToArray();
        }

        /// <summary>
        /// Reads a whole frame (start byte to end byte). The CRC is checked by the tokenizer.
        /// </summary>
        public static NPacket Decode(byte[] frame)
        {
            NPacket packet = new NPacket();
            // Fixed offsets: start byte at 0, size at 1-2 (not read here), SA at 3-5, DA at 6-8,
            // packet information at 9, type at 10, number at 11 and count at 12.
            packet.Sa = new NAddress((NAddress.AddressClass)frame[3], frame[4], frame[5]);
            packet.Da = new NAddress((NAddress.AddressClass)frame[6], frame[7], frame[8]);
            packet.Command.RetryCount = (frame[9] >> 3) & 0x03;
            packet.Command.PacketType = (NPacketType)(frame[10] >> 4);
            packet.Command.DataType = (NDataType)(frame[10] & 0x0F);
            packet.Command.PacketNumber = frame[11];
            int count = frame[12];
            // The index of the first CRC byte. Messages are read only up to it.
            int end = frame.Length - 3;
            int pos = 13;
            // Stops after count messages, or when fewer than two bytes remain for a message
            // number.
            for (int i = 0; i < count && pos + 2 <= end; i++)
            {
                NMessageSet messageSet = new NMessageSet((ushort)((frame[pos] << 8) | frame[pos + 1]));
                pos += 2;
                switch (messageSet.Kind)
                {
                    case NMessageSet.KindEnum:
                        messageSet.MsgValue = frame[pos];
                        pos += 1;
                        break;
                    case NMessageSet.KindVariable:
                        messageSet.MsgValue = (frame[pos] << 8) | frame[pos + 1];
                        pos += 2;
                        break;
                    case NMessageSet.KindLongVariable:
                        messageSet.MsgValue = (frame[pos] << 24) | (frame[pos + 1] << 16) | (frame[pos + 2] << 8) | frame[pos + 3];
                        pos += 4;
                        break;
                    default:
                        // A structure takes all bytes up to the CRC, so any message after it is
                        // not read.
                        messageSet.Structure = new byte[end - pos];
                        Buffer.BlockCopy(frame, pos, messageSet.Structure, 0, end - pos);
                        pos = end;
                        break;
                }
                packet.MessageSetList.Add(messageSet);
            }
            return packet;
        }
    }
}
