using System;
using System.Collections.Generic;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;

namespace TalbeNia.Communicator.NASA
{
    /// <summary>
    /// Cuts NASA frames out of the received byte stream. Bytes are fed in the chunks the port
    /// delivers them. Each whole frame that passes the size, end byte and CRC checks is raised
    /// once through PacketReceived.
    /// </summary>
    public class NPacketTokenizer
    {
        // Start byte, two size bytes, SA, DA, packet information, type, packet number, message
        // count, two CRC bytes and the end byte: a frame with no message at all.
        private const int MinFrameLength = 16;
        // The largest frame on the bus is a download block of 1 KiB (1042 bytes). A size far
        // beyond that can only follow a stray start byte, and waiting for that many bytes would
        // hold back the frames behind it.
        private const int MaxFrameLength = 2048;

        public event EventHandler<BytesReceiveEventArgs> PacketReceived;

        private List<byte> _buffer = new List<byte>();
        private Crc16Ccitt _crc = new Crc16Ccitt(InitialCrcValue.Zeros);

        /// <summary>
        /// Adds received bytes and raises PacketReceived for each frame they complete.
        /// </summary>
        /// <param name="data">the receive buffer</param>
        /// <param name="count">the number of bytes in the buffer that were received</param>
        public void Append(byte[] data, int count)
        {
            for (int i = 0; i < count; i++)
            {
                _buffer.Add(data[i]);
            }

            while (true)
            {
                // Bytes before a start byte belong to no frame and are dropped.
                int start = _buffer.IndexOf(NPacket.StartByte);
                if (start < 0)
                {
                    _buffer.Clear();
                    return;
                }
                if (start > 0)
                {
                    _buffer.RemoveRange(0, start);
                }

                if (_buffer.Count < 3)
                    return;

                // The size is the frame length minus 2.
                int frameLength = ((_buffer[1] << 8) | _buffer[2]) + 2;

                if (frameLength < MinFrameLength || frameLength > MaxFrameLength)
                {
                    // Not a frame: skip this start byte and look for the next one.
                    _buffer.RemoveAt(0);
                    continue;
                }

                if (_buffer.Count < frameLength)
                    return;

                byte[] frame = _buffer.GetRange(0, frameLength).ToArray();

                if (IsValidFrame(frame) == false)
                {
                    _buffer.RemoveAt(0);
                    continue;
                }

                _buffer.RemoveRange(0, frameLength);

                if (PacketReceived != null)
                {
                    PacketReceived(this, new BytesReceiveEventArgs(frame, DateTime.Now));
                }
            }
        }

        /// <summary>
        /// Checks the end byte and the CRC (over SA .. last message byte).
        /// </summary>
        private bool IsValidFrame(byte[] frame)
        {
            if (frame[frame.Length - 1] != NPacket.EndByte)
                return false;

            byte[] body = new byte[frame.Length - 6];
            Buffer.BlockCopy(frame, 3, body, 0, body.Length);

            ushort crc = _crc.ComputeChecksum(body);
            ushort frameCrc = (ushort)((frame[frame.Length - 3] << 8) | frame[frame.Length - 2]);

            return crc == frameCrc;
        }
    }
}
