using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;
using TalbeNia.Communicator.NASA;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.Shared.IO;
using TalbeNia.Shared.NASA;

namespace Communicator.Service
{
    /// <summary>
    /// Talks to the bus through the configured port: a serial port name, or host:port of a
    /// serial-to-network bridge. A thread of its own reads the port into the tokenizer, whose
    /// frames the parser turns into packets and entities. Replies are matched on that thread;
    /// entity and packet events go through the SynchronizationContext current when the port was
    /// opened, or straight from the reader thread when there was none; so do the frames, each
    /// before its packet.
    /// </summary>
    public class CommunicationService
    {
        private const ushort NetworkControlMessage = 0x2004;
        public const ushort ResetModeMessage = 0x200C;
        private const int RetryCount = 3;

        private class PendingReply
        {
            public NPacket Request;
            public NPacket Response;
            public ManualResetEvent Received = new ManualResetEvent(false);
        }

        public event EventHandler<DataEntityEventArgs> EntityReceived;
        public event EventHandler<NPacketReceivedEventArgs> NasaPacketReceived;
        public event EventHandler<BytesReceiveEventArgs> BytesReceived;

        private NPacketParser _parser = new NPacketParser();
        private NPacketTokenizer _tokenizer = new NPacketTokenizer();
        private Stream _stream;
        private SerialPort _serialPort;
        private TcpClient _tcpClient;
        private SynchronizationContext _context;
        private List<PendingReply> _pendingReplies = new List<PendingReply>();
        private Queue<NPacket> _asyncQueue = new Queue<NPacket>();
        private object _writeLock = new object();
        private uint _receivedPacketCount;
        private SavedData _savedData;

        public CommunicationService()
        {
            // Subscribed before the parser, so a frame's BytesReceived comes before its packet.
            _tokenizer.PacketReceived += new EventHandler<BytesReceiveEventArgs>(Tokenizer_PacketReceived);
            _parser.PacketTokenizer = _tokenizer;
            _parser.NasaPacketReceived += new EventHandler<NPacketReceivedEventArgs>(Parser_NasaPacketReceived);
            _parser.EntityReceived += new EventHandler<DataEntityEventArgs>(Parser_EntityReceived);

            Thread sender = new Thread(AsyncSendProc);
            sender.IsBackground = true;
            sender.Start();
        }

        public uint NReceivedPacketCount
        {
            get { return _receivedPacketCount; }
        }

        /// <summary>
        /// The raw-data recording while one runs, else null.
        /// </summary>
        public SavedData getSavedDataInstance
        {
            get { return _savedData; }
        }

        public void Open(string port)
        {
            _context = SynchronizationContext.Current;
            int colon = port.LastIndexOf(':');
            if (colon > 0)
            {
                _tcpClient = new TcpClient(port.Substring(0, colon), int.Parse(port.Substring(colon + 1)));
                _stream = _tcpClient.GetStream();
            }
            else
            {
                _serialPort = new SerialPort(port, 9600, Parity.Even, 8, StopBits.One);
                _serialPort.Open();
                _stream = _serialPort.BaseStream;
            }

            Thread reader = new Thread(ReadProc);
            reader.IsBackground = true;
            reader.Start(_stream);
        }

        public void Close()
        {
            Stream stream = _stream;
            _stream = null;
            if (stream != null)
                stream.Close();
            if (_tcpClient != null)
                _tcpClient.Close();
            if (_serialPort != null)
                _serialPort.Close();
            _tcpClient = null;
            _serialPort = null;
        }

        /// <summary>
        /// Sends the packet and waits for the reply from its destination, trying again up to
        /// three times unless IsTryOnce. A broadcast or a notification is not waited for.
        /// </summary>
        public CrpResult NSend(NPacket packet)
        {
            bool waitReply = !IsBroadcast(packet.Da) && packet.Command.DataType != NDataType.Notification;
            int tries = packet.Command.IsTryOnce ? 1 : RetryCount;
            CrpResult result = new CrpResult();
            result.State = CrpState.Timeout;

            for (int i = 0; i < tries && result.State == CrpState.Timeout; i++)
            {
                packet.Command.RetryCount = i;
                result = Transmit(packet, waitReply);
            }
            return result;
        }

        /// <summary>
        /// Queues the packet; one sender thread sends the queue in order.
        /// </summary>
        public void NSendAsync(NPacket packet)
        {
            lock (_asyncQueue)
            {
                _asyncQueue.Enqueue(packet);
                Monitor.Pulse(_asyncQueue);
            }
        }

        /// <summary>
        /// Asks the units of a layer to stop talking; true when a unit acknowledged.
        /// </summary>
        public bool NNetworkStop(NetworkLayer layer)
        {
            NPacket packet = NPacket.Create(LayerBroadcast(layer), NPacketType.Normal, NDataType.Write, NetworkControlMessage, 0);
            return Transmit(packet, true).State == CrpState.Success;
        }

        public void NetworkStart(NetworkLayer layer)
        {
            NPacket packet = NPacket.Create(LayerBroadcast(layer), NPacketType.Normal, NDataType.Write, NetworkControlMessage, 1);
            packet.Command.IsTryOnce = true;
            NSend(packet);
        }

        /// <summary>
        /// Writes the reset mode to the unit, which restarts in that mode.
        /// </summary>
        public void ResetDevice(NAddress address, ResetType resetType)
        {
            NPacket packet = NPacket.Create(address, NPacketType.Download, NDataType.Write, ResetModeMessage, (int)resetType);
            packet.TimeOut = 1000;
            NSend(packet);
        }

        /// <summary>
        /// Puts an entity made by the program into the same stream as the received ones.
        /// </summary>
        public void FlowEntityStream(DataEntity entity)
        {
            if (EntityReceived != null)
                EntityReceived(this, new DataEntityEventArgs(entity));
        }

        public void StartRawDataRecording(string folder, string modelName)
        {
            _savedData = new SavedData(folder, modelName);
        }

        public void StopRawDataRecording()
        {
            SavedData savedData = _savedData;
            _savedData = null;
            if (savedData != null)
                savedData.Close();
        }

        private CrpResult Transmit(NPacket packet, bool waitReply)
        {
            CrpResult result = new CrpResult();
            PendingReply pending = new PendingReply();
            pending.Request = packet;
            if (waitReply)
            {
                lock (_pendingReplies)
                    _pendingReplies.Add(pending);
            }
            try
            {
                byte[] frame = packet.Encode();
                lock (_writeLock)
                {
                    if (_stream == null)
                        throw new IOException("The port is not open.");
                    _stream.Write(frame, 0, frame.Length);
                }
                if (!waitReply)
                {
                    result.State = CrpState.Success;
                }
                else if (pending.Received.WaitOne(packet.TimeOut))
                {
                    result.State = CrpState.Success;
                    result.ResponsePacket = pending.Response;
                }
                else
                {
                    result.State = CrpState.Timeout;
                }
            }
            catch (Exception err)
            {
                System.Diagnostics.Debug.WriteLine(err.Message);
                result.State = CrpState.Fail;
            }
            finally
            {
                lock (_pendingReplies)
                    _pendingReplies.Remove(pending);
            }
            return result;
        }

        private void AsyncSendProc()
        {
            while (true)
            {
                NPacket packet;
                lock (_asyncQueue)
                {
                    while (_asyncQueue.Count == 0)
                        Monitor.Wait(_asyncQueue);
                    packet = _asyncQueue.Dequeue();
                }
                NSend(packet);
            }
        }

        private void ReadProc(object state)
        {
            Stream stream = (Stream)state;
            byte[] buffer = new byte[4096];
            try
            {
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    _tokenizer.Append(buffer, count);
                }
            }
            catch (Exception err)
            {
                System.Diagnostics.Debug.WriteLine(err.Message);
            }
        }

        private void Tokenizer_PacketReceived(object sender, BytesReceiveEventArgs e)
        {
            _receivedPacketCount++;
            SavedData savedData = _savedData;
            if (savedData != null)
                savedData.Write(e);
            Raise(() =>
            {
                if (BytesReceived != null)
                    BytesReceived(this, e);
            });
        }

        /// <summary>
        /// Runs on the reader thread: a reply with the request's packet number from its
        /// destination (any unit, for a broadcast) completes the waiting send.
        /// </summary>
        private void Parser_NasaPacketReceived(object sender, NPacketReceivedEventArgs e)
        {
            NDataType dataType = e.Packet.Command.DataType;
            if (dataType == NDataType.Response || dataType == NDataType.Ack || dataType == NDataType.Nack)
            {
                lock (_pendingReplies)
                {
                    foreach (PendingReply pending in _pendingReplies)
                    {
                        if (pending.Request.Command.PacketNumber == e.Packet.Command.PacketNumber
                            && (IsBroadcast(pending.Request.Da) || pending.Request.Da.Key == e.Packet.Sa.Key))
                        {
                            pending.Response = e.Packet;
                            pending.Received.Set();
                            break;
                        }
                    }
                }
            }
            Raise(() =>
            {
                if (NasaPacketReceived != null)
                    NasaPacketReceived(this, e);
            });
        }

        private void Parser_EntityReceived(object sender, DataEntityEventArgs e)
        {
            Raise(() =>
            {
                if (EntityReceived != null)
                    EntityReceived(this, e);
            });
        }

        /// <summary>
        /// A handler that throws is reported and the others go on, so the reader thread and the
        /// program keep running.
        /// </summary>
        private void Raise(Action action)
        {
            SendOrPostCallback callback = state =>
            {
                try
                {
                    action();
                }
                catch (Exception err)
                {
                    Console.Error.WriteLine(err);
                }
            };
            if (_context == null)
                callback(null);
            else
                _context.Post(callback, null);
        }

        private static bool IsBroadcast(NAddress address)
        {
            return address.Class >= NAddress.AddressClass.BroadcastSelfLayer && address.Class <= NAddress.AddressClass.BroadcastAll;
        }

        private static NAddress LayerBroadcast(NetworkLayer layer)
        {
            return new NAddress((NAddress.AddressClass)layer, 0xFF, 0xFF);
        }
    }

    /// <summary>
    /// The raw-data recording: one received frame a line, in a text file of the record folder.
    /// </summary>
    public class SavedData
    {
        private StreamWriter _writer;
        private string _filePath;

        public SavedData(string folder, string modelName)
        {
            Directory.CreateDirectory(folder);
            _filePath = Path.Combine(folder, IOPath.GenerateFileName(modelName, "txt", "RawData", false));
            _writer = new StreamWriter(_filePath);
        }

        /// <summary>
        /// The file's name; setting it renames the file with "_" and the value before its
        /// extension.
        /// </summary>
        public string RawDataFileName
        {
            get { return Path.GetFileName(_filePath); }
            set
            {
                lock (this)
                {
                    string newPath = Path.Combine(Path.GetDirectoryName(_filePath),
                        Path.GetFileNameWithoutExtension(_filePath) + "_" + value + Path.GetExtension(_filePath));
                    _writer.Close();
                    File.Move(_filePath, newPath);
                    _filePath = newPath;
                    _writer = new StreamWriter(_filePath, true);
                }
            }
        }

        public void Write(BytesReceiveEventArgs e)
        {
            lock (this)
            {
                if (_writer == null)
                    return;
                _writer.WriteLine("RCV/" + e.TimeStamp.ToString("HH:mm:ss.ff") + "/\t" + ByteUtility.ToString(e.Data, e.Data.Length, " "));
                _writer.Flush();
            }
        }

        public void Close()
        {
            lock (this)
            {
                _writer.Close();
                _writer = null;
            }
        }
    }
}
