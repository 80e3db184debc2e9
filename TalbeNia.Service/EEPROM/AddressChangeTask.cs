/*
 * Holds one device address change request: the device's current NAddress and the new address
 * number it should get, plus a flag for the RMC variant. The internal code stores a
 * NotifyMessageEventArgs in NotifyMessage and then calls SendNotify, which raises
 * NotifyMessageSending with that stored instance, so NotifyMessage must be set first or handlers
 * receive null.
 */
using System;
using TalbeNia.Shared.NASA;

namespace TalbeNia.Service.EEPROM
{
	/// <summary>
	/// EEPROM AddressChange
	/// </summary>
	public class AddressChangeTask
	{
		private NAddress _destination;
		private int _addressToChange;
		private NotifyMessageEventArgs _notifyEventArgs;
		public event EventHandler<NotifyMessageEventArgs> NotifyMessageSending;

		bool _isRMCAddressChangeTask = false;

		/// <summary>
		/// AddressChangeTask 생성자
		/// </summary>
		/// <param name="destination">원주소</param>
        /// <param name="addressToChange">바꿀주소</param> 
        public AddressChangeTask(NAddress destination, int addressToChange)
		{
			_destination = destination;
			_addressToChange = addressToChange;
		}


		public bool IsRMCAddressChangeTask
		{
			get { return _isRMCAddressChangeTask; }
			set { _isRMCAddressChangeTask = value; }
		}

		public int AddressToChange
		{
			get { return _addressToChange; }
			set { _addressToChange = value; }
		}

		public NAddress Destination
		{
			get { return _destination; }
		}

		internal NotifyMessageEventArgs NotifyMessage
		{
			get { return _notifyEventArgs; }
			set { _notifyEventArgs = value; }
		}

		/// <summary>
		/// 메시지 센드를 준비시킨다.
		/// </summary>
		internal void SendNotify()
		{
			// With no subscribers the event is null, so this check keeps SendNotify a no-op
			// instead of a NullReferenceException.
			if (NotifyMessageSending != null)
			{
				NotifyMessageSending(this, _notifyEventArgs);
			}
		}
	}
}
