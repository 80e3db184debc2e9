using System;
using TalbeNia.Shared.NASA;

namespace TalbeNia.Communicator.NASA
{
    /// <summary>
    /// A decoded packet and the time its frame was received.
    /// </summary>
    public class NPacketReceivedEventArgs : EventArgs
    {
        public NPacket Packet { get; private set; }
        public DateTime TimeStamp { get; private set; }

        public NPacketReceivedEventArgs(NPacket packet, DateTime time)
        {
            Packet = packet;
            TimeStamp = time;
        }
    }
}
