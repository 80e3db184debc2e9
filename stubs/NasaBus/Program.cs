// Stand-in for the air-conditioning units on the NASA bus (a device), not part of the program.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;

namespace NasaBus
{
    /// <summary>
    /// Serves 127.0.0.1:&lt;port&gt; as a serial-to-network bridge onto a bus holding an outdoor unit
    /// 10.00.00, indoor units 20.00.00 and 20.00.01 (EHS high-temperature) and a wired remote
    /// 50.00.00. One client at a time; the units keep their state between clients.
    /// </summary>
    internal static class Program
    {
        /// <summary>Guards every unit's state and the history.</summary>
        internal static readonly object Sync = new object();
        private static readonly object SendLock = new object();
        private static readonly List<Unit> Units = new List<Unit>();
        private static readonly Random Rng = new Random();
        private static History _history;
        private static NetworkStream _stream;
        private static int _seconds = 3300;

        private static int Main(string[] args)
        {
            int port = 0;
            NAddress noAck = null;
            bool valid = true;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--no-ack-address")
                    valid &= i + 1 < args.Length && (noAck = NAddress.Parse(args[++i], false)) != null;
                else
                    valid &= int.TryParse(args[i], out port);
            }
            if (!valid || port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("usage: mono NasaBus.exe <port> [--no-ack-address CC.HH.AA]");
                return 2;
            }

            Units.Add(Unit.Outdoor(0));
            Units.Add(Unit.Indoor(0, false));
            Units.Add(Unit.Indoor(1, true));
            Units.Add(Unit.Remote(0));
            foreach (Unit unit in Units)
                unit.NoAck = noAck != null && noAck.Key == unit.Address.Key;

            // The outdoor unit has been running a while: its ring of snapshots is full at start.
            _history = new History();
            for (int i = 0; i < History.Capacity; i++)
            {
                for (int s = 0; s < History.RecordSeconds; s++)
                    Tick();
            }

            new Thread(NotifyLoop) { IsBackground = true }.Start();
            new Thread(DriftLoop) { IsBackground = true }.Start();

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Log("listening on 127.0.0.1:" + port + (noAck != null ? ", no ack for address writes to " + noAck : ""));
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Log("client connected");
                Serve(client);
                Log("client left");
            }
        }

        private static void Serve(TcpClient client)
        {
            Tokenizer tokenizer = new Tokenizer();
            byte[] buffer = new byte[4096];
            try
            {
                NetworkStream stream = client.GetStream();
                lock (SendLock) _stream = stream;
                while (true)
                {
                    // A frame left incomplete for a while is noise: the tokenizer drops its start.
                    if (!client.Client.Poll(300000, SelectMode.SelectRead))
                    {
                        foreach (byte[] frame in tokenizer.Stale()) OnFrame(frame);
                        continue;
                    }
                    int count = stream.Read(buffer, 0, buffer.Length);
                    if (count <= 0) break;
                    foreach (byte[] frame in tokenizer.Feed(buffer, count)) OnFrame(frame);
                }
            }
            catch (Exception ex)
            {
                Log("connection: " + ex.Message);
            }
            finally
            {
                lock (SendLock) _stream = null;
                client.Close();
            }
        }

        private static void OnFrame(byte[] frame)
        {
            NPacket packet;
            try
            {
                packet = NPacket.Decode(frame);
            }
            catch (Exception)
            {
                Log("RX undecodable frame of " + frame.Length + " bytes");
                return;
            }
            lock (Sync)
            {
                Log("RX " + Describe(packet));
                // A unit does not answer what a unit sent.
                if (Units.Any(u => u.Address.Key == packet.Sa.Key)) return;
                int cls = (int)packet.Da.Class;
                bool broadcast = cls >= (int)NAddress.AddressClass.BroadcastSelfLayer && cls <= (int)NAddress.AddressClass.BroadcastAll;
                List<Unit> covered = Units.Where(u => broadcast || u.Address.Key == packet.Da.Key).ToList();
                foreach (Unit unit in covered)
                {
                    foreach (NPacket reply in unit.Handle(packet, broadcast))
                    {
                        Send(reply);
                        Log("TX " + Describe(reply));
                    }
                    if (unit.HistoryRequest != 0)
                    {
                        int op = unit.HistoryRequest;
                        unit.HistoryRequest = 0;
                        NAddress to = packet.Sa.Clone();
                        new Thread(() => SendHistory(unit, op, to)) { IsBackground = true }.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Sends the history pages of an operation as fragments: [0, op, page, lastPage, frag,
        /// lastFrag] + up to 40 bytes, 13 fragments per 488-byte page.
        /// </summary>
        private static void SendHistory(Unit unit, int op, NAddress to)
        {
            List<byte[]> pages;
            lock (Sync) pages = _history.Pages(op);
            const int fragSize = 40;
            int lastFrag = (History.PageSize + fragSize - 1) / fragSize - 1;
            for (int page = 0; page < pages.Count; page++)
            {
                for (int frag = 0; frag <= lastFrag; frag++)
                {
                    int length = Math.Min(fragSize, History.PageSize - frag * fragSize);
                    byte[] structure = new byte[6 + length];
                    structure[1] = (byte)op;
                    structure[2] = (byte)page;
                    structure[3] = (byte)(pages.Count - 1);
                    structure[4] = (byte)frag;
                    structure[5] = (byte)lastFrag;
                    Buffer.BlockCopy(pages[page], frag * fragSize, structure, 6, length);
                    NMessageSet message = new NMessageSet(0x860B) { Structure = structure };
                    NPacket packet;
                    lock (Sync) packet = unit.NewPacket(to, NPacketType.Normal, NDataType.Notification, new List<NMessageSet> { message });
                    Send(packet);
                    Thread.Sleep(3);
                }
            }
            Log("TX " + unit.Address + " EEPROM history op " + op + ": " + pages.Count + " pages, " + pages.Count * (lastFrag + 1) + " fragments to " + to);
        }

        /// <summary>Every ~50 ms the next running unit, round robin, notifies some of its values.</summary>
        private static void NotifyLoop()
        {
            int next = 0;
            while (true)
            {
                Thread.Sleep(50);
                NPacket packet = null;
                lock (Sync)
                {
                    for (int i = 0; i < Units.Count && packet == null; i++)
                    {
                        Unit unit = Units[next];
                        next = (next + 1) % Units.Count;
                        if (unit.Running) packet = unit.Notification();
                    }
                }
                if (packet != null) Send(packet);
            }
        }

        private static void DriftLoop()
        {
            while (true)
            {
                Thread.Sleep(1000);
                Tick();
            }
        }

        /// <summary>One second passes: values wander, and every few seconds the outdoor unit records.</summary>
        private static void Tick()
        {
            lock (Sync)
            {
                _seconds++;
                foreach (Unit unit in Units) unit.Drift(Rng);
                if (_seconds % History.RecordSeconds == 0) _history.Record(_seconds, Units);
            }
        }

        private static void Send(NPacket packet)
        {
            byte[] bytes = packet.Encode();
            lock (SendLock)
            {
                if (_stream == null) return;
                try
                {
                    _stream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception ex)
                {
                    Log("send: " + ex.Message);
                }
            }
        }

        private static readonly string[] PacketTypes = { "StandBy", "Normal", "Gathering", "Install", "Download" };
        private static readonly string[] DataTypes = { "Undefined", "Read", "Write", "Request", "Notification", "Response", "Ack", "Nack" };

        private static string Describe(NPacket p)
        {
            int type = (int)p.Command.PacketType, dataType = (int)p.Command.DataType;
            IEnumerable<string> messages = p.MessageSetList.Take(6).Select(m => m.MessageNumber.ToString("X4")
                + (m.Kind == NMessageSet.KindStructure ? "[" + m.Structure.Length + "]" : "=" + m.MsgValue));
            return p.Sa + ">" + p.Da + " " + (type < PacketTypes.Length ? PacketTypes[type] : type.ToString())
                + "/" + (dataType < DataTypes.Length ? DataTypes[dataType] : dataType.ToString()) + " #" + p.Command.PacketNumber
                + " " + string.Join(" ", messages) + (p.MessageSetList.Count > 6 ? " +" + (p.MessageSetList.Count - 6) : "");
        }

        internal static void Log(string text)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
        }
    }

    /// <summary>
    /// Cuts frames out of the byte stream: start 0x32, size (frame length - 2), end 0x34 and a
    /// CRC-16 over SA .. last message byte. Anything else is dropped byte by byte.
    /// </summary>
    internal class Tokenizer
    {
        private const int MinFrame = 16, MaxFrame = 2100;
        private static readonly Crc16Ccitt Crc = new Crc16Ccitt(InitialCrcValue.Zeros);
        private readonly List<byte> _buffer = new List<byte>();
        private int _dropped;

        public List<byte[]> Feed(byte[] data, int count)
        {
            _buffer.AddRange(data.Take(count));
            return Cut();
        }

        /// <summary>No byte came for a while: an incomplete frame is taken as noise.</summary>
        public List<byte[]> Stale()
        {
            if (_buffer.Count == 0) return new List<byte[]>();
            Drop(1);
            return Cut();
        }

        private List<byte[]> Cut()
        {
            List<byte[]> frames = new List<byte[]>();
            while (true)
            {
                int start = _buffer.IndexOf(NPacket.StartByte);
                if (start < 0) start = _buffer.Count;
                if (start > 0) Drop(start);
                if (_buffer.Count < 3) break;
                int length = ((_buffer[1] << 8) | _buffer[2]) + 2;
                if (length < MinFrame || length > MaxFrame)
                {
                    Drop(1);
                    continue;
                }
                if (_buffer.Count < length) break;
                byte[] frame = _buffer.GetRange(0, length).ToArray();
                byte[] body = new byte[length - 6];
                Buffer.BlockCopy(frame, 3, body, 0, body.Length);
                int crc = (frame[length - 3] << 8) | frame[length - 2];
                if (frame[length - 1] != NPacket.EndByte || Crc.ComputeChecksum(body) != crc)
                {
                    Drop(1);
                    continue;
                }
                _buffer.RemoveRange(0, length);
                frames.Add(frame);
            }
            if (_dropped > 0) Program.Log("RX noise: " + _dropped + " byte(s) dropped");
            _dropped = 0;
            return frames;
        }

        private void Drop(int count)
        {
            _buffer.RemoveRange(0, count);
            _dropped += count;
        }
    }
}
