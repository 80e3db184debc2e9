using System;
using System.Collections.Generic;
using TalbeNia.Shared.NASA;

namespace TalbeNia.Shared
{
    /// <summary>
    /// One unit heard on the bus, with the latest entity of each ID it sent.
    /// </summary>
    public class DeviceUnit
    {
        public event EventHandler<DataEntityEventArgs> EntityUpdated;

        public NAddress Address { get; private set; }
        public Dictionary<string, DataEntity> DataEntities { get; private set; }
        public List<GadgetEntity> GadgetEntities { get; set; }

        public DeviceUnit(NAddress address)
        {
            Address = address;
            DataEntities = new Dictionary<string, DataEntity>();
            GadgetEntities = new List<GadgetEntity>();
        }

        public void UpdateDataEntity(DataEntity entity)
        {
            DataEntities[entity.ID] = entity;
            if (EntityUpdated != null)
                EntityUpdated(this, new DataEntityEventArgs(entity));
        }

        public override string ToString()
        {
            return Address.Class.ToString() + " " + Address.ToString();
        }
    }

    /// <summary>
    /// An indoor unit picked in a service view.
    /// </summary>
    public class SelectedIndoor
    {
        public NAddress Addr { get; private set; }

        public SelectedIndoor(NAddress address)
        {
            Addr = address;
        }
    }
}
