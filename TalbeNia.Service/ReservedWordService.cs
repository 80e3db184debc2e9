/*
 * Keeps, for each tracked entity ID, the latest numeric value from every sender. Each update
 * publishes the total as a new "#SUM_"-prefixed entity on the communication stream. IDs are
 * tracked when registered, either by ReportDataService or by Initialize, which scans display
 * gadgets for "#SUM_" IDs. On each device-added event it also publishes the number of indoor or
 * outdoor units as "#IndoorUnit" or "#OutdoorUnit".
 */
using System;
using System.Collections.Generic;

using TalbeNia.Shared;
using TalbeNia.Shared.NASA;
using TalbeNia.Shared.Utility;
using TalbeNia.Shared.Gadget;

namespace TalbeNia.Service
{
    public class ReservedWordService
    {
        /// <summary>
        /// Entity ID without the "#SUM_" prefix, mapped to sender address key and then to that
        /// sender's latest value.
        /// </summary>
        private Dictionary<string, Dictionary<int, double>> _sumOfEntityValuesDictionary;

        public ReservedWordService()
        {
            _sumOfEntityValuesDictionary = new Dictionary<string, Dictionary<int, double>>();
            ServiceManager.DeviceUnitService.DeviceAdded += new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
        }

        /// <summary>
        /// Clears every tracked ID, so totals start again from zero for the IDs found in the
        /// current gadgets.
        /// </summary>
        public void Initialize()
        {
            _sumOfEntityValuesDictionary.Clear();
            foreach (GadgetFrame gadFrame in ServiceManager.DisplayService.Frames)
            {
                foreach (GadgetBase gadget in gadFrame.ChildGadgets)
                {
                    foreach (GadgetEntity entity in gadget.GadgetEntities)
                    {
                        if (entity.ProtocolID.ProtocolID.Contains("#SUM_"))
                        {
                            RegisterEntity(entity.ProtocolID.ProtocolID);

                            string entityID = entity.ProtocolID.ProtocolID.Replace("#SUM_", string.Empty);

                            if (!_sumOfEntityValuesDictionary.ContainsKey(entityID) && !entityID.Contains("#"))
                            {
                                _sumOfEntityValuesDictionary.Add(entityID, new Dictionary<int, double>());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the "#SUM_" prefix and tracks the rest only if it holds no other "#". "#SUM_X"
        /// tracks "X", while "#CurrentDate" stays unchanged, still holds "#", and is ignored.
        /// Registering an ID twice keeps its existing values.
        /// </summary>
        public void RegisterEntity(string id)
        {
            string entityID = id.Replace("#SUM_", string.Empty);

            if (!_sumOfEntityValuesDictionary.ContainsKey(entityID) && !entityID.Contains("#"))
            {
                _sumOfEntityValuesDictionary.Add(entityID, new Dictionary<int, double>());
            }
        }

        private void DeviceUnitService_DeviceAdded(object sender, DeviceAddedEventArgs e)
        {
            UpdateDeviceTotalNum(e.Device.Address, e.TimeStamp);
        }

        /// <summary>
        /// Untracked IDs are ignored. Each sender's value replaces its previous one rather than
        /// adding to it. Example: A sends 3 and B sends 4, giving 7; A then sends 5, giving 9. The
        /// total carries the address of the sender that triggered it.
        /// </summary>
        public void UpdateSumOfEntity(DataEntity dataEntity)
        {
            if (_sumOfEntityValuesDictionary.ContainsKey(dataEntity.ID))
            {
                if (!_sumOfEntityValuesDictionary[dataEntity.ID].ContainsKey(dataEntity.NSenderAddress.Key))
                {
                    _sumOfEntityValuesDictionary[dataEntity.ID].Add(dataEntity.NSenderAddress.Key, 0);
                }

                _sumOfEntityValuesDictionary[dataEntity.ID][dataEntity.NSenderAddress.Key] = dataEntity.NumericValue;

                double sumValue = 0;
                foreach (double value in _sumOfEntityValuesDictionary[dataEntity.ID].Values)
                {
                    sumValue += value;
                }

                DataEntity sumEntity = new DataEntity();
                sumEntity.ID = "#SUM_" + dataEntity.ID;
                sumEntity.NumericValue = sumValue;
                sumEntity.NSenderAddress = dataEntity.NSenderAddress;
                sumEntity.NDestAddress = NAddress.Parse("80.FF.00");

                ServiceManager.CommunicationService.FlowEntityStream(sumEntity);
            }
        }

        /// <summary>
        /// Counts the registered units of the sender's class. Classes other than indoor and outdoor
        /// publish nothing.
        /// </summary>
        public void UpdateDeviceTotalNum(NAddress senderAddress, DateTime timeStamp)
        {
            DataEntity entity = new DataEntity();
            entity.NumericValue = ServiceManager.DeviceUnitService.FindDeviceUnits(senderAddress.Class).Count;
            entity.NSenderAddress = senderAddress;
            entity.NDestAddress = NAddress.Parse("80.FF.00");
            entity.TimeStamp = timeStamp;

            switch(senderAddress.Class)
            {
                case NAddress.AddressClass.Indoor:
                    entity.ID = "#IndoorUnit";
                    break;
                case NAddress.AddressClass.Outdoor:
                    entity.ID = "#OutdoorUnit";
                    break;
                default:
                    return;
            }
            ServiceManager.CommunicationService.FlowEntityStream(entity);
        }

    }
}
