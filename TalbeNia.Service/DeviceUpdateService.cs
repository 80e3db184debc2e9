/*
 * Runs a firmware download to a list of target devices on a background worker and reports each
 * stage through progress events. The list and file path are stored by Update, and the worker reads
 * them in UpdateProc. UpdateProc stops the network layers and resets the targets into erase-data
 * mode, with gateway mode first when needed. It then converts the hex file to binary, broadcasts
 * the data in fixed-size blocks, and checks a CRC on each device. Last, it resets the devices to
 * silent mode and starts the network again. Devices are marked Failed on the shared item array
 * along the way, and later steps act only on items still in Processing.
 */
using System;
using System.Linq;
using System.IO;
using System.Threading;
using System.Windows;
using System.ComponentModel;

using TalbeNia.Shared;
using TalbeNia.Shared.NASA;
using TalbeNia.Service;
using TalbeNia.Shared.IO;
using TalbeNia.Communicator.NASA;
using Communicator.Service;

namespace TalbeNia.Service
{
    public class DeviceUpdateService
    {

        /// <summary>
        /// Raised with this as sender and null event args each time IsDeviceUpdating is set,
        /// whether or not the value changed, so handlers must accept null args.
        /// </summary>
        public event System.EventHandler updateAsyncSendStatus;

        /// <summary>
        /// Count of leading bytes in the converted binary file that GetDataBuffer skips; only the
        /// bytes after this offset are sent and checksummed.
        /// </summary>
        private const Int32 APP_DATA_OFFSET = 0x4000;
        /// <summary>
        /// Largest number of data bytes carried by one download packet; the final block holds
        /// whatever is left over.
        /// </summary>
        private const Int32 DATA_PAYLOAD_SIZE = 0x400;

        private BackgroundWorker _updateWorker;
        /// <summary>
        /// Shared by every step of UpdateProc; steps change each item's Status and Message in
        /// place, and index 0 decides whether the outdoor-specific paths run.
        /// </summary>
        private DeviceUpdateItemInfo[] _targetAddressList;

        /// <summary>
        /// The CRC object is seeded with zeros and computes the checksum that is written to each
        /// device after the data blocks are sent.
        /// </summary>
        private Crc16Ccitt _crcCalculator = new Crc16Ccitt(InitialCrcValue.Zeros);

        private string _filePath;

        private bool isDeviceUpdating = false;
        public bool IsDeviceUpdating
        {
            get { return isDeviceUpdating; }
            set
            {
                isDeviceUpdating = value;
                if (updateAsyncSendStatus != null) updateAsyncSendStatus(this, null);
            }
        }

        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Wires the worker so its progress events are raised again as this service's
        /// ProgressChanged, with this service as the sender.
        /// </summary>
        public DeviceUpdateService()
        {
            _updateWorker = new BackgroundWorker();
            _updateWorker.WorkerSupportsCancellation = true;
            _updateWorker.DoWork += new DoWorkEventHandler(UpdateProc);
            _updateWorker.ProgressChanged += new ProgressChangedEventHandler((sender, e) =>
            {
                if (ProgressChanged != null)
                    ProgressChanged(this, e);
            });

            // Progress value conventions used throughout: 0 to 100 is a percentage, while -1 and
            // -2 mark messages that carry no percentage. The user state is either a localized
            // string or the whole target item array after device statuses change.
            _updateWorker.WorkerReportsProgress = true;

            // A worker that throws ends the update here: the network is started again and the
            // failure is shown as a failed download.
            _updateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender, e) =>
            {
                if (e.Error == null)
                    return;
                NetworkStartAll();
                IsDeviceUpdating = false;
                if (ProgressChanged != null)
                    ProgressChanged(this, new ProgressChangedEventArgs(-1, LocalText.GetInstance().GetAppText("DlgSWUpdate_FailDownload")));
            });
        }

        /// <summary>
        /// RunWorkerAsync throws InvalidOperationException if a previous update is still running,
        /// so callers must wait for completion before calling again. The list and path are stored
        /// before the start because the worker reads them from the fields.
        /// </summary>
        public void Update(DeviceUpdateItemInfo[] targetAddressList, string filePath)
        {
            _targetAddressList = targetAddressList;
            _filePath = filePath;
            _updateWorker.RunWorkerAsync();
        }

        private void UpdateProc(object sender, DoWorkEventArgs e)
        {
            // A pool thread keeps the name of an earlier update, and a name can be set only once.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "F/W update Proc";
            // Every exit path below restarts the network and clears this flag, because
            // TryNetworkStop may already have stopped the layers.
            IsDeviceUpdating = true;
            String errorMessage;

            #region TryNetworkStop
            if (!TryNetworkStop(out errorMessage))
            {
                NetworkStartAll();
                _updateWorker.ReportProgress(-2, errorMessage);
                IsDeviceUpdating = false;
                return;
            }
            #endregion

            #region TryResetWithRoleAssign
            if (!TryResetWithRoleAssign(out errorMessage))
            {
                NetworkStartAll();
                IsDeviceUpdating = false;
                _updateWorker.ReportProgress(-2, errorMessage);
                return;
            }
            #endregion

            #region CheckPreProcessingError
            // TryResetWithRoleAssign returns true even when every device failed to enter download
            // mode, so this scan is what stops the update when no item is still Processing.
            Boolean noUnitProcessing = true;
            foreach (DeviceUpdateItemInfo item in _targetAddressList)
            {
                if (item.Status == DeviceUpdateItemInfo.DownloadStatus.Processing)
                {
                    noUnitProcessing = false;
                    break;
                }
            }

            if (noUnitProcessing)
            {
                NetworkStartAll();
                _updateWorker.ReportProgress(-1, LocalText.GetInstance().GetAppText("DlgSWUpdate_FailDownload"));
                IsDeviceUpdating = false;
                return;
            }
            #endregion

            #region TryAssignDirection
            // Called with false before the transfer and with true after the CRC check, so the
            // outdoor main unit receives a different value at each point.
            if (!TryAssignDirection(false, out errorMessage))
            {
                NetworkStartAll();
                _updateWorker.ReportProgress(-2, LocalText.GetInstance().GetAppText("DlgSWUpdate_FailDownload"));
                IsDeviceUpdating = false;
                return;
            }
            #endregion

            #region CreateBinFile
            _updateWorker.ReportProgress(5, LocalText.GetInstance().GetAppText("Dlg_Update_HexConvert"));
            // HexToBin works through a static field: the input path is set first, the conversion
            // runs, and then the same field is read back to get the path of the binary file.
            HexToBin.downloadFile = _filePath;
            HexToBin.Hex2BinIntel();
            _filePath = HexToBin.downloadFile;
            _updateWorker.ReportProgress(10, "");
            #endregion

            #region Create Loop Array
            Byte[] bufferArrary = GetDataBuffer(_filePath);

            // Example: a 2500-byte buffer gives 2500 / 1024 = 2 full blocks and a remainder of
            // 452, so packageCount becomes 3.
            Int32 remainderBytes = bufferArrary.Length % DATA_PAYLOAD_SIZE;
            Int32 packageCount = bufferArrary.Length / DATA_PAYLOAD_SIZE;

            if (remainderBytes != 0)
                packageCount++;
            #endregion

            #region DataBlock Transmition
            for (var p = 0; p < packageCount; p++)
            {
                // A new message set is built for every block. GenerateDataMsg slices block p out
                // of the buffer, so the last block can be shorter than the payload size.
                var messageSet = new NMessageSet(0x2600);
                messageSet.Structure = GenerateDataMsg(p, DATA_PAYLOAD_SIZE, bufferArrary);

                NPacket packet = null;
                // Outdoor targets are reached by module broadcast, and all other targets by set
                // broadcast. Each block goes out once, and no reply is checked here.
                if (_targetAddressList[0].Address.Class == NAddress.AddressClass.Outdoor)
                {
                    packet = NPacket.Create(NAddress.ModuleBroadCast, NPacketType.Download, NDataType.Notification, messageSet);
                }
                else
                {
                    packet = NPacket.Create(NAddress.SetBoradCast, NPacketType.Download, NDataType.Notification, messageSet);
                }

                packet.SkipPreamble = true;
                packet.Command.IsTryOnce = true;

                ServiceManager.CommunicationService.NSend(packet);

                // Percent runs from 10 to about 99 in integer steps. For 3 blocks: p=0 gives 10,
                // p=1 gives 10+(int)(33*0.9)=39, and p=2 gives 10+(int)(66*0.9)=69. The clamp
                // keeps large block counts below the 100 reserved for completion.
                var completedPercentage = 10 + (Int32)(((p * 100) / packageCount) * 0.9);
                if (completedPercentage >= 95)
                    completedPercentage = 95;

                _updateWorker.ReportProgress(completedPercentage, "");
            }
            #endregion

            #region TryAssignDirection
            if (!TryAssignDirection(true, out errorMessage))
            {
                NetworkStartAll();
                _updateWorker.ReportProgress(-2, LocalText.GetInstance().GetAppText("DlgSWUpdate_FailDownload"));
                IsDeviceUpdating = false;
                return;
            }
            #endregion

            #region CheckCRC
            // Only devices still Processing are asked to compare the checksum of the whole data
            // buffer, which excludes the skipped header bytes.
            foreach (DeviceUpdateItemInfo device in _targetAddressList)
            {
                if (device.Status != DeviceUpdateItemInfo.DownloadStatus.Processing) continue;

                var packet = NPacket.Create(device.Address, NPacketType.Download, NDataType.Write, 0x2200, _crcCalculator.ComputeChecksum(bufferArrary));

                packet.TimeOut = 1000;
                packet.SkipPreamble = true;

                CrpResult result = ServiceManager.CommunicationService.NSend(packet);
                // A timeout or an empty reply is treated the same as a mismatch. The device is
                // marked Failed and skipped, and the other devices are still checked.
                if (result.State == CrpState.Timeout || result.ResponsePacket.MessageSetList == null || result.ResponsePacket.MessageSetList.Count == 0)
                {
                    device.Message = LocalText.GetInstance().GetAppText("DlgSWUpdate_CRCError");
                    device.Status = DeviceUpdateItemInfo.DownloadStatus.Failed;

                    _updateWorker.ReportProgress(95, _targetAddressList);
                    continue;
                }

                // A reply value of 1 is the only value accepted as a CRC match.
                if (result.ResponsePacket.MessageSetList[0].MsgValue != 1)
                {
                    device.Message = LocalText.GetInstance().GetAppText("DlgSWUpdate_CRCError");
                    device.Status = DeviceUpdateItemInfo.DownloadStatus.Failed;
                    _updateWorker.ReportProgress(95, _targetAddressList);

                    continue;
                }

                device.Message = LocalText.GetInstance().GetAppText("Dlg_Update_ConfirmCRC");
                // A device that passes stays Processing so that TryResetDownloadEnd will reset it.
                device.Status = DeviceUpdateItemInfo.DownloadStatus.Processing;
                _updateWorker.ReportProgress(95, _targetAddressList);
            }
            #endregion

            #region TryResetDownloadEnd
            if (!TryResetDownloadEnd(out errorMessage))
            {
                NetworkStartAll();
                _updateWorker.ReportProgress(-2, LocalText.GetInstance().GetAppText("DlgSWUpdate_FailDownload"));
                IsDeviceUpdating = false;
                return;
            }
            #endregion

            #region TryNetworkStart
            // Waits after the final resets before the network layers are started again.
            Thread.Sleep(3000);
            NetworkStartAll();
            IsDeviceUpdating = false;
            _updateWorker.ReportProgress(100, LocalText.GetInstance().GetAppText("DlgSWUpdate_NetworkRestart"));
            #endregion
        }

        /// <summary>
        /// Starts every network layer again, after an update that stopped it ends or is abandoned.
        /// </summary>
        private void NetworkStartAll()
        {
            ServiceManager.CommunicationService.NetworkStart(NetworkLayer.LocalLayer);
            ServiceManager.CommunicationService.NetworkStart(NetworkLayer.ModuleLayer);
            ServiceManager.CommunicationService.NetworkStart(NetworkLayer.SetLayer);
            ServiceManager.CommunicationService.NetworkStart(NetworkLayer.ControlLayer);
        }

        /// <summary>
        /// The four layers are stopped in a fixed order: Control, Module, Local, Set. A layer that
        /// does not reply is only reported and does not stop the update. Success is judged
        /// afterwards, from received-packet traffic.
        /// </summary>
        private Boolean TryNetworkStop(out String errorMessage)
        {
            errorMessage = String.Empty;

            _updateWorker.ReportProgress(1, LocalText.GetInstance().GetAppText("DlgSWUpdate_NetworkHaltTrying"));

            if (ServiceManager.CommunicationService.NNetworkStop(NetworkLayer.ControlLayer))
                _updateWorker.ReportProgress(1, LocalText.GetInstance().GetAppText("DlgSWUpdate_ReplyMsgControl"));
            else
                _updateWorker.ReportProgress(1, LocalText.GetInstance().GetAppText("DlgSWUpdate_NoReplyMsgControl"));

            if (ServiceManager.CommunicationService.NNetworkStop(NetworkLayer.ModuleLayer))
                _updateWorker.ReportProgress(1, LocalText.GetInstance().GetAppText("DlgSWUpdate_ReplyMsgModule"));
            else
                _updateWorker.ReportProgress(1, LocalText.GetInstance().GetAppText("DlgSWUpdate_NoReplyMsgModule"));

            if (ServiceManager.CommunicationService.NNetworkStop(NetworkLayer.LocalLayer))
                _updateWorker.ReportProgress(1, LocalText.GetInstance().GetAppText("DlgSWUpdate_ReplyMsgLocal"));
            else
                _updateWorker.ReportProgress(1, LocalText.GetInstance().GetAppText("DlgSWUpdate_NoReplyMsgLocal"));

            if (ServiceManager.CommunicationService.NNetworkStop(NetworkLayer.SetLayer))
                _updateWorker.ReportProgress(1, LocalText.GetInstance().GetAppText("DlgSWUpdate_ReplyMsgSet"));
            else
                _updateWorker.ReportProgress(1, LocalText.GetInstance().GetAppText("DlgSWUpdate_NoReplyMsgSet"));

            Thread.Sleep(1000);

            // The received-packet counter is sampled after a one-second settle, then compared
            // again after ten seconds. Any difference between the two counts means traffic is
            // still arriving, so every target is marked Failed and the update stops.
            UInt32 countNow = ServiceManager.CommunicationService.NReceivedPacketCount;

            Thread.Sleep(10000);

            if (countNow - ServiceManager.CommunicationService.NReceivedPacketCount != 0)
            {
                _updateWorker.ReportProgress(-1, LocalText.GetInstance().GetAppText("DlgSWUpdate_FailHalt"));

                foreach (DeviceUpdateItemInfo device in _targetAddressList)
                {
                    device.Message = LocalText.GetInstance().GetAppText("DlgSWUpdate_FailStop");
                    device.Status = DeviceUpdateItemInfo.DownloadStatus.Failed;
                }

                _updateWorker.ReportProgress(-1, _targetAddressList);
                return false;
            }
            else
            {
                _updateWorker.ReportProgress(-1, LocalText.GetInstance().GetAppText("DlgSWUpdate_SuccessHalt"));
                return true;
            }
        }

        /// <summary>
        /// Resets each Processing device into normal silent mode, waits three seconds, and reads
        /// the mode back to confirm it. A device that fails here is marked Failed, but the method
        /// still returns true.
        /// </summary>
        private Boolean TryResetDownloadEnd(out String errorMessage)
        {
            foreach (DeviceUpdateItemInfo device in _targetAddressList)
            {
                if (device.Status != DeviceUpdateItemInfo.DownloadStatus.Processing) continue;

                ServiceManager.CommunicationService.ResetDevice(device.Address, ResetType.SystemResetNormalSilentMode);
                Thread.Sleep(500);
            }

            Thread.Sleep(3000);
            ResetType type;
            foreach (DeviceUpdateItemInfo device in _targetAddressList)
            {
                if (device.Status != DeviceUpdateItemInfo.DownloadStatus.Processing) continue;

                // No valid reply to the mode read is reported with a different message than a
                // reply showing the wrong mode.
                if (!TryReadDownloadMode(device.Address, out type))
                {
                    device.Status = DeviceUpdateItemInfo.DownloadStatus.Failed;
                    device.Message = LocalText.GetInstance().GetAppText("DlgSWUpdate_NoAckCheckMode");
                    continue;
                }

                if (type != ResetType.SystemResetNormalSilentMode)
                {
                    device.Status = DeviceUpdateItemInfo.DownloadStatus.Failed;
                    device.Message = LocalText.GetInstance().GetAppText("DlgSWUpdate_NoSilentMode");
                    continue;
                }

                // Status stays Processing; only the message changes to report a successful
                // download.
                device.Message = LocalText.GetInstance().GetAppText("Dlg_Update_SuccessDownload");
            }

            _updateWorker.ReportProgress(-1, _targetAddressList);

            errorMessage = String.Empty;

            NAddress gatewayMainAddress = null;
            // When the targets are outdoor sub-units, the main unit at set address 0 is reset to
            // silent mode as well. TryResetWithRoleAssign may have placed that unit in gateway
            // mode earlier.
            if ((_targetAddressList[0].Address.Class == NAddress.AddressClass.Outdoor) &&
                (_targetAddressList[0].Address.SetAddress != 0) )
            {
                gatewayMainAddress = _targetAddressList[0].Address.Clone();
                gatewayMainAddress.SetAddress = 0x00;

                ServiceManager.CommunicationService.ResetDevice(gatewayMainAddress, ResetType.SystemResetNormalSilentMode);
                Thread.Sleep(1000);
            }

            return true;
        }

        /// <summary>
        /// Does nothing when the only target is at set address 0. For outdoor targets, it sends one
        /// notification to the main unit at set address 0: value 2 before the transfer and 0 after.
        /// The reply is not examined, and every path returns true.
        /// </summary>
        private Boolean TryAssignDirection(Boolean isDirectReset, out String errorMessage)
        {
            errorMessage = String.Empty;

            NAddress outdoorUnit = null;
            NPacket packet = null;

            if ((_targetAddressList.Length == 1 && _targetAddressList[0].Address.SetAddress == 0))
                return true;

            if (_targetAddressList[0].Address.Class == NAddress.AddressClass.Outdoor)
            {
                NAddress adr = _targetAddressList[0].Address.Clone();
                adr.SetAddress = 0x00;
                ServiceManager.DeviceUnitService.GetOutdoorMain();
                
                if (isDirectReset)
                    packet = NPacket.Create(adr, NPacketType.Download, NDataType.Notification, 0x200E, 0);
                else
                    packet = NPacket.Create(adr, NPacketType.Download, NDataType.Notification, 0x200E, 2);
                
                packet.TimeOut = 1000;
                packet.Command.IsTryOnce = true;
                CrpResult result = ServiceManager.CommunicationService.NSend(packet);
            }
            return true;
        }

        /// <summary>
        /// Has two phases. First, if the targets are outdoor units and none of them is at set
        /// address 0, the main unit at set address 0 is reset into gateway mode and must confirm
        /// it. Second, each Processing device is reset into erase-data mode and read back to
        /// confirm the new mode.
        /// </summary>
        private Boolean TryResetWithRoleAssign(out String errorMessage)
        {
            errorMessage = String.Empty;
            NAddress outdoorUnit = null;
            Boolean existOutdoorMain = false;

            // If the main unit is itself in the list, it is updated like any other target and is
            // not switched to gateway mode.
            foreach (DeviceUpdateItemInfo device in _targetAddressList)
            {
                if (device.Address.Class == NAddress.AddressClass.Outdoor
                    && device.Address.SetAddress == 0)
                {
                    existOutdoorMain = true;
                    break;
                }
            }
            if (_targetAddressList[0].Address.Class == NAddress.AddressClass.Outdoor && !existOutdoorMain)
            {
                outdoorUnit = _targetAddressList[0].Address.Clone();
                outdoorUnit.SetAddress = 0x00;

                // A main unit missing from the known devices only sets the error text; the gateway
                // reset is still sent, and the read-back below decides whether to continue.
                if (!ServiceManager.DeviceUnitService.Devices.ContainsKey(outdoorUnit.Key))
                {
                    errorMessage = LocalText.GetInstance().GetAppText("DlgSWUpdate_NoGatewayDevice") + outdoorUnit.ToString();
                }

                // 1. write gateway mode for master address
                ServiceManager.CommunicationService.ResetDevice(outdoorUnit, ResetType.SystemResetGatewayMode);
                Thread.Sleep(1000);

                // 2. read gateway mode address from master
                ResetType type;
                // Both a wrong mode and a missing reply return false, which makes UpdateProc
                // restart the network and stop before anything is erased.
                if (TryReadDownloadMode(outdoorUnit, out type))
                {
                    if (type != ResetType.SystemResetGatewayMode)
                    {
                        errorMessage = LocalText.GetInstance().GetAppText("DlgSWUpdate_FailAssignRoll") + outdoorUnit.ToString();
                        return false;
                    }
                }
                else
                {
                    errorMessage = LocalText.GetInstance().GetAppText("DlgSWUpdate_NoAckGateway") + outdoorUnit.ToString();
                    return false;
                }
            }

            foreach (DeviceUpdateItemInfo device in _targetAddressList)
            {
                if (device.Status != DeviceUpdateItemInfo.DownloadStatus.Processing) continue;

                // Resets are spaced 500 ms apart, followed by one more 500 ms wait before any mode
                // is read back.
                ServiceManager.CommunicationService.ResetDevice(device.Address, ResetType.SystemResetEraseData);
                Thread.Sleep(500);
            }

            Thread.Sleep(500);
            ResetType readBackMode;
            foreach (DeviceUpdateItemInfo device in _targetAddressList)
            {
                if (device.Status != DeviceUpdateItemInfo.DownloadStatus.Processing)
                    continue;

                // Devices that do not reach erase-data mode are marked Failed, and later steps
                // skip them.
                if (!TryReadDownloadMode(device.Address, out readBackMode))
                {
                    device.Status = DeviceUpdateItemInfo.DownloadStatus.Failed;
                    device.Message = LocalText.GetInstance().GetAppText("DlgSWUpdate_NoAckDownloadMode");
                    continue;
                }

                if (readBackMode != ResetType.SystemResetEraseData)
                {
                    device.Status = DeviceUpdateItemInfo.DownloadStatus.Failed;
                    device.Message = LocalText.GetInstance().GetAppText("DlgSWUpdate_FailChangeDownloadMode");
                    continue;
                }
                device.Message = LocalText.GetInstance().GetAppText("DlgSWUpdate_SuccessChangeDownloadMode");
            }

            _updateWorker.ReportProgress(-1, _targetAddressList);
            return true;
        }

        /// <summary>
        /// Reads the reset-mode message from one device, with a one-second timeout. The read
        /// succeeds only if the reply holds exactly one message set and that set has the reset-mode
        /// number. Its value is then cast to ResetType; on any failure the out value stays
        /// Undefined.
        /// </summary>
        private Boolean TryReadDownloadMode(NAddress target, out ResetType resetType)
        {
            resetType = ResetType.Undefined;
            NPacket packet = NPacket.Create(target, NPacketType.Download, NDataType.Read, CommunicationService.ResetModeMessage, 0);
            packet.TimeOut = 1000;
            packet.SkipPreamble = true;

            CrpResult result = ServiceManager.CommunicationService.NSend(packet);
            if (result.State == CrpState.Timeout)
                return false;

            if (result.ResponsePacket.MessageSetList == null || result.ResponsePacket.MessageSetList.Count != 1)
                return false;

            if (result.ResponsePacket.MessageSetList[0].MessageNumber != CommunicationService.ResetModeMessage)
                return false;

            resetType = (ResetType)result.ResponsePacket.MessageSetList[0].MsgValue;
            return true;
        }

        /// <summary>
        /// Drops the first APP_DATA_OFFSET bytes of the file. A file shorter than that gives a
        /// negative array size, which throws. The exception ends the worker and is handled as a
        /// failed download in the RunWorkerCompleted handler.
        /// </summary>
        private Byte[] GetDataBuffer(String filePath)
        {
            Byte[] fileBuffer = File.ReadAllBytes(filePath);
            Byte[] dataBuffer = new Byte[fileBuffer.Length - APP_DATA_OFFSET];

            System.Buffer.BlockCopy(fileBuffer, APP_DATA_OFFSET, dataBuffer, 0, dataBuffer.Length);

            return dataBuffer;
        }


        /// <summary>
        /// Returns a copy of block number segment. Example with a 2500-byte buffer and a size of
        /// 1024: segment 2 starts at offset 2048 and holds 2500-2048=452 bytes.
        /// </summary>
        private Byte[] GenerateDataMsg(Int32 segment, Int32 defaultSegmentSize, Byte[] data)
        {
            Int32 offset = segment * defaultSegmentSize;
            Int32 sendBufferSize;

            if ((data.Length - offset) >= defaultSegmentSize)
                sendBufferSize = defaultSegmentSize;
            else
                sendBufferSize = data.Length - offset;

            Byte[] sendBuffer = new Byte[sendBufferSize];

            System.Buffer.BlockCopy(data, segment * defaultSegmentSize, sendBuffer, 0, sendBufferSize);

            return sendBuffer;
        }
    }
}
