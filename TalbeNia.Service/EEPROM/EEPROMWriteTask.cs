using TalbeNia.Shared.NASA;
using System;

namespace TalbeNia.Service.EEPROM
{
	/// <summary>
	/// EEPROM Write를 위한 태스크 정의.
	/// Queue 에 저장되는 항목
	/// </summary>
	public class EEPROMWriteTask
	{
		/// <summary>
		/// A new task's status is Initial; it can only be set from inside this class.
		/// </summary>
		private TaskStatus _status;
		private NAddress _destination;
		private EepromContentType _contentType;
		/// <summary>
		/// This holds the byte array it was given, without copying it, so changes the caller makes
		/// later also change what gets written.
		/// </summary>
		private byte[] _data;

		private NotifyMessageEventArgs _notifyEventArgs;
		public event EventHandler<NotifyMessageEventArgs> NotifyMessageSending;

		public bool IsDirectComm;

		public bool IsFirstDirectRequest;	// 첫번째 다이렉트 요청은 접속하기 전 항목이므로 Result에도 이를 명확히 알려줌

		public TaskStatus Status
		{
			get { return _status; }
		}

		public NAddress Destination
		{
			get { return _destination; }
			set { _destination = value; }
		}

		public EepromContentType ContentType
		{
			get { return _contentType; }
		}

		public byte[] Data
		{
			get { return _data; }
			set { _data = value; }
		}

		public bool ShouldReset = false;	// Write가 성공 했을때 RESET CMD를 날릴지 말지의 선택

		/// <summary>
		/// RS-232에서 Asy에서 NAddress로 통신할 수 있다. 이 경우는 NAddress = Asy 이다.
		/// </summary>
		public EEPROMWriteTask(NAddress destination, EepromContentType contentType, byte[] data)
		{
			this._destination = destination;
			_contentType = contentType;
			_data = data;

			_status = TaskStatus.Initial;
		}

		internal NotifyMessageEventArgs NotifyMessage
		{
			get { return _notifyEventArgs; }
			set { _notifyEventArgs = value; }
		}

		/// <summary>
		/// The event argument is whatever NotifyMessage currently holds, and it may be null if it
		/// has not been set.
		/// </summary>
		internal void SendNotify()
		{
			if (NotifyMessageSending != null)
			{
				NotifyMessageSending(this, _notifyEventArgs);
			}
		}

	}
}
