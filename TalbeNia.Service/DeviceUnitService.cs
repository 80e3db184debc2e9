/*
 * Keeps a registry of device units keyed by address key, filled from entities that the
 * communication service receives, and sends the requests that discover and probe those devices.
 * When an entity comes from an unknown sender and no device update is running, a DeviceUnit is
 * created, handed to the display service and announced through DeviceAdded. A burst of read
 * requests is then queued for it, chosen by whether the sender is Indoor or Outdoor, and every
 * entity for a registered sender is finally stored on its unit. Initialize starts a background
 * worker that broadcasts two gathering requests, waits three seconds after each and reports its
 * stages through InstallTreeProgressChanged. The registry is cleared whenever the service manager
 * reports Ready, and FindDeviceUnits filters it by class and, for Indoor units, by the model
 * information value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using System.Threading;

using TalbeNia.Communicator;
using TalbeNia.Communicator.NASA;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;

namespace TalbeNia.Service
{
    public class DeviceUnitService
    {
        /// <summary>
        /// Treats two addresses as equal when their Key values match and hashes by Key, the same
        /// identity that _devices uses for its keys.
        /// </summary>
        class NAddressComparer : IEqualityComparer<NAddress>
        {
            public bool Equals(NAddress x, NAddress y)
            {
                return x.Key == y.Key;
            }

            public int GetHashCode(NAddress address)
            {
                return address.Key;
            }
        }

        /// <summary>
        /// Created and started by Initialize, so it is null until Initialize has run.
        /// </summary>
        private BackgroundWorker _installInfoWorkThread;
        /// <summary>
        /// Raised from the worker's ProgressChanged, which BackgroundWorker raises through the
        /// synchronization context that was current when RunWorkerAsync was called.
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> InstallTreeProgressChanged;
        public event EventHandler<DeviceAddedEventArgs> DeviceAdded;

        /// <summary>
        /// One unit per NAddress.Key of a sender; entries are added by CreateDeviceUnit and removed
        /// only by the Clear on the Ready state.
        /// </summary>
        private Dictionary<int, DeviceUnit> _devices;
        /// <summary>
        /// Returns the live dictionary rather than a copy, so callers see units added by the
        /// receive handler as they arrive.
        /// </summary>
        public Dictionary<int, DeviceUnit> Devices
        {
            get { return _devices; }
        }

        /// <summary>
        /// In this class only CreateDeviceUnit takes this lock; the other members read _devices
        /// without it.
        /// </summary>
        internal object DevicesLock = new object();


        /// <summary>
        /// Subscribes to static ServiceManager events, so ServiceManager.CommunicationService must
        /// already be set when the service is constructed; otherwise the subscription throws
        /// NullReferenceException.
        /// </summary>
        public DeviceUnitService()
        {
            _devices = new Dictionary<int, DeviceUnit>();

            ServiceManager.ServiceStateChanged += new EventHandler<ServiceStateEventArgs>(ServiceManager_ServiceStateChanged);
            ServiceManager.CommunicationService.EntityReceived += new EventHandler<DataEntityEventArgs>(CommunicationService_EntityReceived);
        }

        private void ServiceManager_ServiceStateChanged(object sender, ServiceStateEventArgs e)
        {
            // Reaching Ready drops every unit known so far, so the registry is rebuilt from the
            // entities received afterwards.
            if (e.State == ServiceState.Ready)
            {
                _devices.Clear();
            }
        }

        /// <summary>
        /// Each call builds a new worker and starts the whole collection sequence again, replacing
        /// the reference to any earlier worker.
        /// </summary>
        public void Initialize()
        {
            _installInfoWorkThread = new BackgroundWorker();
            _installInfoWorkThread.WorkerReportsProgress = true;
            _installInfoWorkThread.DoWork += new DoWorkEventHandler(_installInfoWorkThread_DoWork);
            _installInfoWorkThread.ProgressChanged += new ProgressChangedEventHandler(_installInfoWorkThread_ProgressChanged);
            // Returns at once; DoWork runs on a thread-pool thread, so the sleeps and blocking
            // sends in it do not hold up the caller.
            _installInfoWorkThread.RunWorkerAsync();
        }

        /// <summary>
        /// Passes the worker's arguments on unchanged with this service as sender; listeners read
        /// the stage text from UserState and the percentage, which is 0 for a stage and -1 at the
        /// end.
        /// </summary>
        private void _installInfoWorkThread_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (InstallTreeProgressChanged != null)
            {
                InstallTreeProgressChanged(this, e);
            }
        }

        /// <summary>
        /// Runs the collection in a fixed order: a Set layer gathering broadcast, a pause, a Module
        /// layer broadcast, another pause, the end signal and finally an enumeration request. The
        /// pauses give replies time to come back through CommunicationService_EntityReceived, which
        /// fills _devices and the tracking-state entities that FindTrackingStatusFromRecord reads.
        /// </summary>
        private void _installInfoWorkThread_DoWork(object sender, DoWorkEventArgs e)
        {
            int workFinished = 0;
            _installInfoWorkThread.ReportProgress(0, "Collecting Set layer information");
            workFinished++;

            // Gathering data-read broadcast addressed through SelfBroadCast, carrying one message
            // set whose value is set to 255 just below.
            NPacket packet = NPacket.Create(NAddress.SelfBroadCast, NPacketType.Gathering, NDataType.DataRead, EEPROMWriteService.AddressMainMessage, 16777215);
            NMessageSet msgSet = new NMessageSet(8208);
            msgSet.MsgValue = 255;
            packet.MessageSetList.Add(msgSet);
            packet.Command.IsTryOnce = true;
            // NSend blocks this worker thread until the send completes, unlike the NSendAsync
            // calls used elsewhere in this class.
            CrpResult result = ServiceManager.CommunicationService.NSend(packet);
            // Replies arrive on the receive path during this wait, so units that answer late are
            // still registered before the tracking state is read.
            Thread.Sleep(3000);

            TrackingStatus trackingStatus = FindTrackingStatusFromRecord();

            if (trackingStatus != TrackingStatus.TrackingFinished)
            {

            }

            _installInfoWorkThread.ReportProgress(0, "Collecting Module layer information");
            workFinished++;

            // Same request as the Set layer one, but addressed through ModuleBroadCast.
            NPacket packetModule = NPacket.Create(NAddress.ModuleBroadCast, NPacketType.Gathering, NDataType.DataRead, EEPROMWriteService.AddressMainMessage, 16777215);
            NMessageSet msgSetModule = new NMessageSet(8208);
            msgSetModule.MsgValue = 255;
            packetModule.MessageSetList.Add(msgSetModule);
            packetModule.Command.IsTryOnce = true;
            CrpResult resultModule = ServiceManager.CommunicationService.NSend(packetModule);
            Thread.Sleep(3000);

            trackingStatus = FindTrackingStatusFromRecord();


            // A percentage of -1 with empty text marks the end of collection, distinct from the 0
            // reported with each stage text.
            _installInfoWorkThread.ReportProgress(-1, "");

            // Sent after both gathering stages and their pauses; the result of NSend is not kept.
            NPacket packetNodeStatus = NPacket.Create(NAddress.SelfBroadCast, NPacketType.Request, NDataType.Enumeration, 8202, 0);
            ServiceManager.CommunicationService.NSend(packetNodeStatus);
        }

        
        /// <summary>
        /// Scans units in dictionary order and lets the first unit that holds a tracking-state
        /// entity with a recognised value decide the result. Checks run in priority order: zero,
        /// then bit 64, bit 16 and bit 4. For example, 80 (64+16) gives ControlLayerOnTracking and
        /// 20 (16+4) gives SetLayerOnTracking. A nonzero value with none of those bits, such as 1,
        /// makes that unit give no answer, so the scan moves on. TrackingFinished is returned when
        /// no unit decides, including when the registry is empty.
        /// </summary>
        private TrackingStatus FindTrackingStatusFromRecord()
        {
            int trackingStatus;
            foreach (var dev in _devices.Values)
            {
                if (dev.DataEntities.ContainsKey("ENUM_NM_network_tracking_state"))
                {
                    trackingStatus = Convert.ToInt32(dev.DataEntities["ENUM_NM_network_tracking_state"].NumericValue);
                    if(trackingStatus == 0) return TrackingStatus.TrackingEvenNotStarted;
                    if ((trackingStatus & 64) == 64) return TrackingStatus.ControlLayerOnTracking;
                    if ((trackingStatus & 16) == 16) return TrackingStatus.SetLayerOnTracking;
                    if ((trackingStatus & 4) == 4) return TrackingStatus.ModuleLayerOnTracking;
                }
            }

            return TrackingStatus.TrackingFinished;
        }

        /// <summary>
        /// Returns the SetAddress of whichever Outdoor unit the dictionary enumerates first, or -1
        /// when no Outdoor unit is registered.
        /// </summary>
        public int GetSetLayerChannel()
        {
            var mainCtrls = FindDeviceUnits(NAddress.AddressClass.Outdoor);

            if (mainCtrls.Count == 0)
            {
                return -1;
            }

            return mainCtrls[0].Address.SetAddress;
        }

        /// <summary>
        /// Each call adds another subscription, so registering the same gadget twice makes
        /// newGadget_ValueChanged run twice for each change.
        /// </summary>
        public void RegisterGadgetEntity(GadgetEntity newGadget)
        {
            newGadget.ValueChanged += new EventHandler<GagetEntityEventArgs>(newGadget_ValueChanged);
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for an unregistered address, so callers that are
        /// unsure should check HasDevice first.
        /// </summary>
        public DeviceUnit GetDeviceUnit(NAddress address)
        {
            return _devices[address.Key];
        }

        /// <summary>
        /// Picks the first Outdoor unit with SetAddress 0, the same test the "Main" filter of
        /// FindDeviceUnits uses, and returns null when there is none.
        /// </summary>
        public DeviceUnit GetOutdoorMain()
        {
            foreach (DeviceUnit dev in _devices.Values)
            {
                if (dev.Address.Class == NAddress.AddressClass.Outdoor)
                {
                    if (dev.Address.SetAddress == 0)
                    {
                        return dev;
                    }
                }
            }

            return null;
        }

        public bool HasDevice(NAddress address)
        {
            return _devices.ContainsKey(address.Key);
        }


        /// <summary>
        /// Covers only Indoor units whose model information is already stored and lies in 120–129,
        /// as selected by the "EhsHT" filter. For each unit it queues five read requests without
        /// waiting; each names one message number in Create and more through MessageSetList. Units
        /// whose model information has not arrived yet are skipped without notice.
        /// </summary>
        internal void UpdateAllHtFsv()
        {
            List<DeviceUnit> htUnits = FindDeviceUnits(NAddress.AddressClass.Indoor, "EhsHT");
            foreach (DeviceUnit dev in htUnits)
            {
                NPacket packet0 = NPacket.Create(dev.Address, NPacketType.Request, NDataType.DataRead, 16974, 0);
                packet0.MessageSetList.Add(new NMessageSet(16975));
                packet0.MessageSetList.Add(new NMessageSet(16976));
                packet0.MessageSetList.Add(new NMessageSet(16977));
                packet0.MessageSetList.Add(new NMessageSet(16978));
                packet0.MessageSetList.Add(new NMessageSet(16979));
                packet0.MessageSetList.Add(new NMessageSet(16980));
                packet0.MessageSetList.Add(new NMessageSet(16981));
                packet0.MessageSetList.Add(new NMessageSet(16982));
                packet0.MessageSetList.Add(new NMessageSet(16983));
                packet0.MessageSetList.Add(new NMessageSet(16984));
                ServiceManager.CommunicationService.NSendAsync(packet0);

                NPacket packet1 = NPacket.Create(dev.Address, NPacketType.Request, NDataType.DataRead, 16985, 0);
                packet1.MessageSetList.Add(new NMessageSet(16531));
                packet1.MessageSetList.Add(new NMessageSet(16533));
                packet1.MessageSetList.Add(new NMessageSet(16534));
                packet1.MessageSetList.Add(new NMessageSet(16535));
                packet1.MessageSetList.Add(new NMessageSet(16992));
                packet1.MessageSetList.Add(new NMessageSet(16993));
                packet1.MessageSetList.Add(new NMessageSet(16994));
                packet1.MessageSetList.Add(new NMessageSet(16995));
                packet1.MessageSetList.Add(new NMessageSet(16996));
                packet1.MessageSetList.Add(new NMessageSet(16997));
                packet1.MessageSetList.Add(new NMessageSet(16536));
                ServiceManager.CommunicationService.NSendAsync(packet1);

                NPacket packet2 = NPacket.Create(dev.Address, NPacketType.Request, NDataType.DataRead, 16998, 0);
                packet2.MessageSetList.Add(new NMessageSet(16999));
                packet2.MessageSetList.Add(new NMessageSet(17000));
                packet2.MessageSetList.Add(new NMessageSet(16537));
                packet2.MessageSetList.Add(new NMessageSet(16538));
                packet2.MessageSetList.Add(new NMessageSet(17001));
                packet2.MessageSetList.Add(new NMessageSet(17002));
                packet2.MessageSetList.Add(new NMessageSet(17003));
                packet2.MessageSetList.Add(new NMessageSet(16539));
                packet2.MessageSetList.Add(new NMessageSet(17004));
                packet2.MessageSetList.Add(new NMessageSet(16540));
                packet2.MessageSetList.Add(new NMessageSet(16541));
                ServiceManager.CommunicationService.NSendAsync(packet2);

                NPacket packet3 = NPacket.Create(dev.Address, NPacketType.Request, NDataType.DataRead, 16542, 0);
                packet3.MessageSetList.Add(new NMessageSet(17005));
                packet3.MessageSetList.Add(new NMessageSet(17006));
                packet3.MessageSetList.Add(new NMessageSet(17007));
                packet3.MessageSetList.Add(new NMessageSet(17013));
                packet3.MessageSetList.Add(new NMessageSet(17014));
                packet3.MessageSetList.Add(new NMessageSet(17017));
                packet3.MessageSetList.Add(new NMessageSet(17018));
                packet3.MessageSetList.Add(new NMessageSet(17019));
                ServiceManager.CommunicationService.NSendAsync(packet3);

                NPacket packet4 = NPacket.Create(dev.Address, NPacketType.Request, NDataType.DataRead, 17020, 0);
                packet4.MessageSetList.Add(new NMessageSet(16548));
                packet4.MessageSetList.Add(new NMessageSet(16549));
                packet4.MessageSetList.Add(new NMessageSet(16550));
                packet4.MessageSetList.Add(new NMessageSet(16564));
                ServiceManager.CommunicationService.NSendAsync(packet4);
            }
        }

        /// <summary>
        /// Does the same for Indoor units in the "EhsLT" range 110–119, with its own message lists.
        /// As with the 120–129 version, a unit is covered only once its model information entity is
        /// stored.
        /// </summary>
        internal void UpdateAllHLtFsv()
        {
            List<DeviceUnit> ltUnits = FindDeviceUnits(NAddress.AddressClass.Indoor, "EhsLT");
            foreach (DeviceUnit dev in ltUnits)
            {
                NPacket packet0 = NPacket.Create(dev.Address, NPacketType.Request, NDataType.DataRead, 16970, 0);
                packet0.MessageSetList.Add(new NMessageSet(16971));
                packet0.MessageSetList.Add(new NMessageSet(16972));
                packet0.MessageSetList.Add(new NMessageSet(16973));
                packet0.MessageSetList.Add(new NMessageSet(16974));
                packet0.MessageSetList.Add(new NMessageSet(16975));
                packet0.MessageSetList.Add(new NMessageSet(16976));
                packet0.MessageSetList.Add(new NMessageSet(16977));
                packet0.MessageSetList.Add(new NMessageSet(16978));
                packet0.MessageSetList.Add(new NMessageSet(16979));
                packet0.MessageSetList.Add(new NMessageSet(16980));
                ServiceManager.CommunicationService.NSendAsync(packet0);

                NPacket packet1 = NPacket.Create(dev.Address, NPacketType.Request, NDataType.DataRead, 16981, 0);
                packet1.MessageSetList.Add(new NMessageSet(16982));
                packet1.MessageSetList.Add(new NMessageSet(16983));
                packet1.MessageSetList.Add(new NMessageSet(16984));
                packet1.MessageSetList.Add(new NMessageSet(16985));
                packet1.MessageSetList.Add(new NMessageSet(16531));
                packet1.MessageSetList.Add(new NMessageSet(16533));
                packet1.MessageSetList.Add(new NMessageSet(16534));
                packet1.MessageSetList.Add(new NMessageSet(16535));
                packet1.MessageSetList.Add(new NMessageSet(16992));
                packet1.MessageSetList.Add(new NMessageSet(16993));
                packet1.MessageSetList.Add(new NMessageSet(16994));
                packet1.MessageSetList.Add(new NMessageSet(16995));
                ServiceManager.CommunicationService.NSendAsync(packet1);

                NPacket packet2 = NPacket.Create(dev.Address, NPacketType.Request, NDataType.DataRead, 16996, 0);
                packet2.MessageSetList.Add(new NMessageSet(16997));
                packet2.MessageSetList.Add(new NMessageSet(16536));
                packet2.MessageSetList.Add(new NMessageSet(16998));
                packet2.MessageSetList.Add(new NMessageSet(16999));
                packet2.MessageSetList.Add(new NMessageSet(17000));
                packet2.MessageSetList.Add(new NMessageSet(16537));
                packet2.MessageSetList.Add(new NMessageSet(16538));
                packet2.MessageSetList.Add(new NMessageSet(17001));
                packet2.MessageSetList.Add(new NMessageSet(17002));
                packet2.MessageSetList.Add(new NMessageSet(17003));
                packet2.MessageSetList.Add(new NMessageSet(16540));
                ServiceManager.CommunicationService.NSendAsync(packet2);

                NPacket packet3 = NPacket.Create(dev.Address, NPacketType.Request, NDataType.DataRead, 16542, 0);
                packet3.MessageSetList.Add(new NMessageSet(17005));
                packet3.MessageSetList.Add(new NMessageSet(17006));
                packet3.MessageSetList.Add(new NMessageSet(17007));
                packet3.MessageSetList.Add(new NMessageSet(17011));
                packet3.MessageSetList.Add(new NMessageSet(17012));
                packet3.MessageSetList.Add(new NMessageSet(17013));
                packet3.MessageSetList.Add(new NMessageSet(17014));
                packet3.MessageSetList.Add(new NMessageSet(17017));
                ServiceManager.CommunicationService.NSendAsync(packet3);

                NPacket packet4 = NPacket.Create(dev.Address, NPacketType.Request, NDataType.DataRead, 17018, 0);
                packet4.MessageSetList.Add(new NMessageSet(17019));
                packet4.MessageSetList.Add(new NMessageSet(17020));
                packet4.MessageSetList.Add(new NMessageSet(16548));
                packet4.MessageSetList.Add(new NMessageSet(16549));
                packet4.MessageSetList.Add(new NMessageSet(16550));
                packet4.MessageSetList.Add(new NMessageSet(16564));
                ServiceManager.CommunicationService.NSendAsync(packet4);
            }
        }

        /// <summary>
        /// Under DevicesLock it builds the unit, adds it to _devices, registers it with the display
        /// service, attaches its gadget entities and raises DeviceAdded with the entity's time
        /// stamp. Dictionary.Add throws ArgumentException when the key is already present, so the
        /// caller checks HasDevice first. DeviceAdded handlers run on the receiving thread while
        /// the lock is still held.
        /// </summary>
        private DeviceUnit CreateDeviceUnit(DataEntity dataEntity)
        {
            DeviceUnit newUnitDevice;

            lock(DevicesLock)
            {
                newUnitDevice = new DeviceUnit(dataEntity.NSenderAddress);

                _devices.Add(dataEntity.NSenderAddress.Key, newUnitDevice);

                ServiceManager.DisplayService.AddContent(newUnitDevice);

                // Fetched after AddContent has registered the unit with the display service, using
                // the same address key.
                newUnitDevice.GadgetEntities = ServiceManager.DisplayService.GetGadgetEntities(newUnitDevice.Address.Key);


                if (DeviceAdded != null)
                {
                    DeviceAdded(this, new DeviceAddedEventArgs(newUnitDevice, dataEntity.TimeStamp));
                }

                return newUnitDevice;
            }

        }

        private void newGadget_ValueChanged(object sender, GagetEntityEventArgs e)
        {
        }

        /// <summary>
        /// Registers and probes unknown senders, asks once for a model name when model information
        /// first arrives, and uses the main outdoor unit's serial number as the data file names. It
        /// then stores the entity on its unit. Replies to the probes come back through this same
        /// handler and, because the unit already exists, go straight to the update path.
        /// </summary>
        private void CommunicationService_EntityReceived(object sender, DataEntityEventArgs e)
        {
            #region
            // A sender is registered only while no device update is running. If an update is
            // running and the sender is unknown, its entity is dropped after this block.
            if (!HasDevice(e.DataEntity.NSenderAddress) && !ServiceManager.DeviceUpdateService.IsDeviceUpdating)
            {
                // Registered before any probe is queued, so the replies to those probes find the
                // sender known and are stored instead of creating a second unit.
                CreateDeviceUnit(e.DataEntity);

                // Indoor senders get an RMC address read with one extra message set, followed by
                // five reads that each carry a 10-byte payload.
                if (e.DataEntity.NSenderAddress.Class == NAddress.AddressClass.Indoor)
                {
                    NPacket rmcAddressRead = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataRead, EEPROMWriteService.AddressRmcMessage, 0);
                    rmcAddressRead.MessageSetList.Add(new NMessageSet(16937));
                    ServiceManager.CommunicationService.NSendAsync(rmcAddressRead);

                    NPacket serialNumberRead = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataRead, 1543, new byte[10]);
                    ServiceManager.CommunicationService.NSendAsync(serialNumberRead);

                    NPacket basicOptionRead = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataRead, 1536, new byte[10]);
                    ServiceManager.CommunicationService.NSendAsync(basicOptionRead);

                    NPacket installOptionRead = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataRead, 1537, new byte[10]);
                    ServiceManager.CommunicationService.NSendAsync(installOptionRead);

                    NPacket installOption2Read = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataRead, 1538, new byte[10]);
                    ServiceManager.CommunicationService.NSendAsync(installOption2Read);

                    NPacket cycleOptionRead = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataRead, 1539, new byte[10]);
                    ServiceManager.CommunicationService.NSendAsync(cycleOptionRead);
                }
                else if (e.DataEntity.NSenderAddress.Class == NAddress.AddressClass.Outdoor)
                {
                    NPacket serialNumberRead = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataRead, 1543, new byte[10]);
                    ServiceManager.CommunicationService.NSendAsync(serialNumberRead);

                    NPacket inverterBootloaderInfoRead = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataRead, 34305, new byte[1]);
                    ServiceManager.CommunicationService.NSendAsync(inverterBootloaderInfoRead);

                    NPacket baseOptionRead = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataRead, 34314, new byte[1]);
                    ServiceManager.CommunicationService.NSendAsync(baseOptionRead);

                    // Only the outdoor unit at SetAddress 0, the one GetOutdoorMain returns, gets
                    // this data write with the value 1.
                    if (e.DataEntity.NSenderAddress.SetAddress == 0)
                    {
                        NPacket serviceToolConnectedWrite = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataWrite, 32914, 1);
                        ServiceManager.CommunicationService.NSendAsync(serviceToolConnectedWrite);
                    }

                    NPacket projectCodeRead = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataRead, 33282, 0);
                    projectCodeRead.MessageSetList.Add(new NMessageSet(33803));
                    projectCodeRead.MessageSetList.Add(new NMessageSet(33804));
                    ServiceManager.CommunicationService.NSendAsync(projectCodeRead);
                }


                // Sent for every newly registered sender, whatever its class, including classes
                // that are neither Indoor nor Outdoor.
                NPacket equipPositionRead = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataRead, 1541, new byte[10]);
                ServiceManager.CommunicationService.NSendAsync(equipPositionRead);

                NPacket mainMicomDbCodeRead = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataRead, 1544, new byte[10]);
                ServiceManager.CommunicationService.NSendAsync(mainMicomDbCodeRead);

                // Only Outdoor senders get this third common read.
                if (e.DataEntity.NSenderAddress.Class == NAddress.AddressClass.Outdoor)
                {
                    NPacket eepromDbCodeRead = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataRead, 1548, new byte[10]);
                    ServiceManager.CommunicationService.NSendAsync(eepromDbCodeRead);
                }

            }
            #endregion
            // A sender seen during a device update and never registered has no entry here.
            DeviceUnit unit;
            if (!_devices.TryGetValue(e.DataEntity.NSenderAddress.Key, out unit))
                return;


            // The ContainsKey test runs before UpdateDataEntity stores this entity at the end, so
            // the model-name request goes out only on the first arrival. For example, a first
            // value of 115 triggers it and later repeats do not. The range 110–130 spans both the
            // 110–119 and 120–129 filters, plus 130.
            if(e.DataEntity.ID == "VAR_in_model_information" && !unit.DataEntities.ContainsKey("VAR_in_model_information"))
            {
                if(e.DataEntity.NumericValue >= 110 && e.DataEntity.NumericValue <= 130)
                {
                    NPacket pEhsModelName = NPacket.Create(e.DataEntity.NSenderAddress, NPacketType.Request, NDataType.DataRead, 16495, 0);
                    ServiceManager.CommunicationService.NSendAsync(pEhsModelName);
                }
            }

            // Applies only to entities from the main outdoor unit, and only when both the record
            // service and the saved-data instance exist.
            if (ServiceManager.ExcelRecordService != null && ServiceManager.CommunicationService.getSavedDataInstance != null && e.DataEntity.NSenderAddress.Class == NAddress.AddressClass.Outdoor && e.DataEntity.NSenderAddress.SetAddress == 0)
            {
                // Compares the serial with NUL characters stripped, so "AB12\0\0" is tested as
                // "AB12". Once the file name has been set to that serial, the Contains test holds
                // for later repeats and the renaming is skipped.
                if(e.DataEntity.ID == "STR_ad_id_serial_number" && !ServiceManager.CommunicationService.getSavedDataInstance.RawDataFileName.Contains(e.DataEntity.TextValue.ToString().Replace("\0", string.Empty)))
                {
                    // The pattern only requires the first character to be an ASCII letter or
                    // digit. It is matched against the raw text, while the invalid-file-name check
                    // below runs on the text with NULs removed.
                    System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"^[A-Za-z0-9]");
                    if(re.IsMatch(e.DataEntity.TextValue) && e.DataEntity.TextValue.ToString() != null
                        && e.DataEntity.TextValue.ToString().Replace("\0", string.Empty).IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0)
                    {
                        // Both the raw data file and the trend data file take the same stripped
                        // serial as their name.
                        ServiceManager.CommunicationService.getSavedDataInstance.RawDataFileName = e.DataEntity.TextValue.ToString().Replace("\0", string.Empty);

                        ServiceManager.ExcelRecordService.TrendDataFileName = e.DataEntity.TextValue.ToString().Replace("\0", string.Empty);
                    }
                }
            }


            // Stored last, so the checks above see the unit's entities as they were before this
            // entity arrived.
            unit.UpdateDataEntity(e.DataEntity);
        }



        /// <summary>
        /// TrackingFinished is also the result when no unit reports a tracking state at all.
        /// </summary>
        private enum TrackingStatus
        {
            TrackingEvenNotStarted, ControlLayerOnTracking, SetLayerOnTracking, ModuleLayerOnTracking, TrackingFinished,
        }


        /// <summary>
        /// Builds a new list on every call, in dictionary enumeration order, and returns an empty
        /// list when no unit matches.
        /// </summary>
        public List<DeviceUnit> FindDeviceUnits(NAddress.AddressClass addressClass)
        {
            List<DeviceUnit> result = new List<DeviceUnit>();

            foreach (var device in _devices.Values)
            {
                if (device.Address.Class == addressClass)
                {
                    result.Add(device);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns an empty list rather than the unfiltered one when the filter is unknown or null,
        /// or when it does not fit the class. For example, ("Main", Indoor) yields nothing, and
        /// Indoor units without a model information entity are never included.
        /// </summary>
        public List<DeviceUnit> FindDeviceUnits(NAddress.AddressClass addressClass, string filter)
        {
            List<DeviceUnit> allDevices = FindDeviceUnits(addressClass);

            List<DeviceUnit> filteredList = new List<DeviceUnit>();

            switch (filter)
            {
                case "Main":
                    if (addressClass == NAddress.AddressClass.Outdoor)
                    {
                        foreach (var device in allDevices)
                        {
                            if (device.Address.SetAddress == 0)
                            {
                                filteredList.Add(device);
                            }
                        }
                    }
                    break;
                case "EhsHT":
                    if (addressClass == NAddress.AddressClass.Indoor)
                    {
                        foreach (var device in allDevices)
                        {
                            if (device.DataEntities.ContainsKey("VAR_in_model_information"))
                            {
                                double modelInformation = device.DataEntities["VAR_in_model_information"].NumericValue;
                                // Inclusive bounds: 120 and 129 count as "EhsHT", while 130
                                // belongs to neither filter even though the receive handler
                                // requests a model name for it.
                                if (modelInformation >= 120 && modelInformation <= 129)
                                {
                                    filteredList.Add(device);
                                }
                            }
                        }
                    }
                    break;
                case "EhsLT":
                    if (addressClass == NAddress.AddressClass.Indoor)
                    {
                        foreach (var device in allDevices)
                        {
                            if (device.DataEntities.ContainsKey("VAR_in_model_information"))
                            {
                                double modelInformation = device.DataEntities["VAR_in_model_information"].NumericValue;
                                // Inclusive bounds 110–119, kept apart from the 120–129 range of
                                // "EhsHT", so a unit falls into at most one of the two filters.
                                if (modelInformation >= 110 && modelInformation <= 119)
                                {
                                    filteredList.Add(device);
                                }
                            }
                        }
                    }
                    break;

            }

            return filteredList;
        }
    }
}
