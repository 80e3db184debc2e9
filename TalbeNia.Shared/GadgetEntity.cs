/*
 * Identifies shown values and holds them. DisplayKEY pairs an address with a protocol ID and
 * compares by value, so equal pairs match as dictionary keys. GadgetEntity builds its DisplayKEY
 * from its own address. It takes its value from the DataEntity assigned to HoldingDataEntity: that
 * setter chooses between number and text, stores the result and raises ValueChanged. The event
 * argument classes carry one entity, or a cell's selection state with its selected entities.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace TalbeNia.Shared
{
    /// <summary>
    /// Key of a shown value: the sender's address key and the protocol ID.
    /// </summary>
    public class DisplayKEY
    {
        public int Address { get; private set; }
        public string ProtocolID { get; private set; }

        public DisplayKEY(int address, string protocolID)
        {
            Address = address;
            ProtocolID = protocolID;
        }

        public override bool Equals(object obj)
        {
            DisplayKEY other = obj as DisplayKEY;
            // Compares the strings ordinally, so two null ProtocolIDs are equal.
            return other != null && other.Address == Address && other.ProtocolID == ProtocolID;
        }

        public override int GetHashCode()
        {
            // A null ProtocolID hashes as "". This keeps the hash consistent with Equals, which
            // treats two nulls as equal.
            return Address ^ (ProtocolID ?? "").GetHashCode();
        }
    }

    /// <summary>
    /// One shown value of a gadget. Value is a double for a number, else the entity's text.
    /// </summary>
    public class GadgetEntity
    {
        private DataEntity _holdingDataEntity;

        public event EventHandler<GagetEntityEventArgs> ValueChanged;

        public int Address { get; private set; }
        public string Name { get; private set; }
        public DisplayKEY ProtocolID { get; private set; }
        public object Value { get; private set; }

        public string FullName
        {
            // Address 0x200001 with "4203" gives "200001:4203". X6 pads to six hex digits, and
            // larger addresses simply use more.
            get { return Address.ToString("X6") + ":" + ProtocolID.ProtocolID; }
        }

        public GadgetEntity(int address, string protocolID, string name)
        {
            Address = address;
            ProtocolID = new DisplayKEY(address, protocolID);
            Name = name;
        }

        public DataEntity HoldingDataEntity
        {
            get { return _holdingDataEntity; }
            set
            {
                _holdingDataEntity = value;
                // Formatting uses the invariant culture, so 25.5 becomes "25.5". TextValue "25.5"
                // or "" keeps the number 25.5. TextValue "On" stores "On". A NaN number always
                // stores the text, even when it is empty.
                string numberText = value.NumericValue.ToString(CultureInfo.InvariantCulture);
                if (double.IsNaN(value.NumericValue) || (value.TextValue != "" && value.TextValue != numberText))
                    Value = value.TextValue;
                else
                    Value = value.NumericValue;
                // Fires on every assignment, even when the value is unchanged.
                if (ValueChanged != null)
                    ValueChanged(this, new GagetEntityEventArgs(this));
            }
        }

        public override string ToString()
        {
            // 25.456 shows as "25.46", and 3.0 shows as "3".
            if (Value is double)
                return ((double)Value).ToString("0.##", CultureInfo.InvariantCulture);
            return Value == null ? "" : Value.ToString();
        }
    }

    public class GagetEntityEventArgs : EventArgs
    {
        public GadgetEntity Value { get; private set; }

        public GagetEntityEventArgs(GadgetEntity value)
        {
            Value = value;
        }
    }

    public class CellSelectableEventArgs : EventArgs
    {
        public int SecurityClass { get; private set; }
        public string Key { get; private set; }
        public bool IsSelectable { get; private set; }
        public List<GadgetEntity> SelectedList { get; private set; }

        public CellSelectableEventArgs(int securityClass, string key, bool isSelectable, List<GadgetEntity> selectedList)
        {
            SecurityClass = securityClass;
            Key = key;
            IsSelectable = isSelectable;
            SelectedList = selectedList;
        }
    }
}
