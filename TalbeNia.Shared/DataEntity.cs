/*
 * Defines DataEntity, which holds an ID, a numeric value, sender and destination addresses, a unit
 * and a timestamp. It also defines small EventArgs classes that each carry one payload for
 * EventHandler<T> events.
 */
using System;
using System.Globalization;
using TalbeNia.Shared.NASA;

namespace TalbeNia.Shared
{
    /// <summary>
    /// One decoded value from a unit.
    /// </summary>
    public class DataEntity
    {
        private string _textValue;

        public string ID;
        /// <summary>
        /// NaN marks "no number". If no text is set either, TextValue returns "NaN".
        /// </summary>
        public double NumericValue = double.NaN;
        public NAddress NSenderAddress;
        public NAddress NDestAddress;
        public MeasureType Unit = MeasureType.No;
        /// <summary>
        /// This is evaluated in local time when the object is constructed, not when a value
        /// arrives.
        /// </summary>
        public DateTime TimeStamp = DateTime.Now;

        /// <summary>
        /// The text that was set, or else the number as text.
        /// </summary>
        public string TextValue
        {
            // The invariant culture makes 12.5 read "12.5" under any system locale. Setting
            // TextValue to null falls back to the number again.
            get { return _textValue ?? NumericValue.ToString(CultureInfo.InvariantCulture); }
            set { _textValue = value; }
        }

        public DataEntity Clone()
        {
            // MemberwiseClone copies each field as is, so the clone keeps the source's ID and
            // TimeStamp. Changing NumericValue on the clone leaves the original untouched.
            return (DataEntity)MemberwiseClone();
        }
    }

    public class DataEntityEventArgs : EventArgs
    {
        public DataEntity DataEntity { get; private set; }

        public DataEntityEventArgs(DataEntity dataEntity)
        {
            DataEntity = dataEntity;
        }
    }

    public class BytesReceiveEventArgs : EventArgs
    {
        public byte[] Data { get; private set; }
        public DateTime TimeStamp { get; private set; }

        public BytesReceiveEventArgs(byte[] data, DateTime timeStamp)
        {
            Data = data;
            TimeStamp = timeStamp;
        }
    }

    public class BoolEventArgs : EventArgs
    {
        public bool Value { get; private set; }

        public BoolEventArgs(bool value)
        {
            Value = value;
        }
    }

    public class StringEventArgs : EventArgs
    {
        public string Message { get; private set; }

        public StringEventArgs(string message)
        {
            Message = message;
        }
    }

    public class DeviceAddedEventArgs : EventArgs
    {
        public DeviceUnit Device { get; private set; }
        public DateTime TimeStamp { get; private set; }

        public DeviceAddedEventArgs(DeviceUnit device, DateTime timeStamp)
        {
            Device = device;
            TimeStamp = timeStamp;
        }
    }
}
