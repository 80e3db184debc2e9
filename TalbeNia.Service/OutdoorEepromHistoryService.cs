/*
 * Requests EEPROM history pages from the outdoor main unit and puts the fragmented replies back
 * together. RequestAdbormalDataHistory allocates 488-byte pages filled with 0xff, sets the
 * receiving flag and sends message 0x860b. While the flag is set, each raw frame is written to
 * text and each 0x860b reply is copied into its page. On the last fragment the flag is cleared and
 * the result is delivered by operation: tables through ProgressChanged with -1, or an Excel file
 * that is opened and reported with 100.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using TalbeNia.Communicator.NASA;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;

namespace TalbeNia.Service
{
	/// <summary>
	/// Carries a DeviceErrorHistoryServiceState and an untyped parameter as public fields.
	/// </summary>
	public class DeviceErrorHistoryStateEventArgs : EventArgs
	{
		public DeviceErrorHistoryServiceState State;
		public object Parameter;

		public DeviceErrorHistoryStateEventArgs(DeviceErrorHistoryServiceState state, object parameter)
		{
			State = state;
			Parameter = parameter;
		}
	}

	public class OutdoorEepromHistoryService
	{
		BackgroundWorker _workThread;
		
		public event EventHandler<DeviceErrorHistoryStateEventArgs> StateChanged;
		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

		/// <summary>
		/// Gates both communication handlers: it is set just before the request is sent and cleared
		/// on the last fragment or on a failed send.
		/// </summary>
		private bool _isOnEepromReceiving = false;
		private EepromHistoryOperation _currentOperation = EepromHistoryOperation.Initial;
		private List<byte[]> _eepromData = new List<byte[]>();
		private int _eepromDataOffset = 0;
		private int _prevFragCount = 0;
		private int _thisFrag = 0;
		private ErrorHistoryBackup _errorHistoryFileBackup;

		public OutdoorEepromHistoryService()
		{
			_workThread = new BackgroundWorker();
			_workThread.WorkerSupportsCancellation = true;
			_workThread.WorkerReportsProgress = true;
			_errorHistoryFileBackup = new ErrorHistoryBackup();

			// Both handlers run for every packet and frame from here on; the receiving flag
			// filters them.
			ServiceManager.CommunicationService.NasaPacketReceived +=new EventHandler<NPacketReceivedEventArgs>(CommunicationService_NasaPacketReceived);
			ServiceManager.CommunicationService.BytesReceived += new EventHandler<BytesReceiveEventArgs>(CommunicationService_BytesReceived);
		}

		/// <summary>
		/// Each frame comes before its packet, so the frame of the last fragment is written before
		/// SaveEEPROMToExcel closes the files.
		/// </summary>
		private void CommunicationService_BytesReceived(object sender, BytesReceiveEventArgs e)
		{
			if (_isOnEepromReceiving)
				_errorHistoryFileBackup.SaveRawdataToTxt(e);
		}

		private void CommunicationService_NasaPacketReceived(object sender, NPacketReceivedEventArgs e)
		{
			if (!_isOnEepromReceiving)	return;

			// Bytes 2 to 5 of the structure are the page index, last page index, fragment index
			// and last fragment index, and data starts at byte 6.
			if (e.Packet.MessageSetList[0].MessageNumber != 0x860b)	return;
			
			byte[] EepromDataFrag = e.Packet.MessageSetList[0].Structure;

			if (EepromDataFrag.GetLength(0) < 6)
			    return;

			int pageIndex = EepromDataFrag[2];
			// Fragments fill 40-byte slots: a 46-byte structure with fragment index 3 copies 40
			// bytes to offsets 120 to 159.
			int fragOffset = EepromDataFrag[4] * 40;
			int fragLength = EepromDataFrag.GetLength(0) - 6;

			// A fragment naming an unallocated page, or running past the page end, is dropped.
			if (pageIndex >= _eepromData.Count || fragOffset + fragLength > _eepromData[pageIndex].Length)
			    return;

			Buffer.BlockCopy(EepromDataFrag, 6, _eepromData[pageIndex], fragOffset, fragLength);

			// The transfer ends on the fragment whose page and fragment indices both equal their
			// last values, even if earlier fragments were lost.
			if (EepromDataFrag[2] == EepromDataFrag[3] && EepromDataFrag[4] == EepromDataFrag[5])
			{
				_isOnEepromReceiving = false;

				if (_currentOperation == EepromHistoryOperation.TestRunCycle )
				{
					// When a refrigerant result exists, page 0 is dropped and the stored
					// refrigerant averages are appended as the last page.
					if (ServiceManager.ReportDataService.getRefrigerantResult() != "N/A")
					{
						_eepromData.RemoveAt(0);
						_eepromData.Add(ServiceManager.ReportDataService.RefAvgResult);
					}
					
					List<TalbeNia.Shared.EepromHistoryDataSet.EepromOutdoorDataTable> _outTable;
					_outTable = _errorHistoryFileBackup.ExtractOutdoorTables(_eepromData);

					List<DeviceUnit> _devUnitList = ServiceManager.DeviceUnitService.FindDeviceUnits(NAddress.AddressClass.Outdoor);

					// Keeps one outdoor table per outdoor unit: 8 tables with 3 units removes the
					// last 5.
					int _remainCount = _outTable.Count - _devUnitList.Count;

					if (_remainCount > 0)
					    _outTable.RemoveRange(_outTable.Count - _remainCount, _remainCount);

					if (ProgressChanged != null) ProgressChanged(this, new ProgressChangedEventArgs(-1, _outTable));
				}
				else if (_currentOperation == EepromHistoryOperation.RefrigerantCycle)
				{
					List<TalbeNia.Shared.EepromHistoryDataSet.EepromOutdoorDataTable> _outTable;
					List<TalbeNia.Shared.EepromHistoryDataSet.EepromIndoorDataTable> _inTable;

					_outTable = _errorHistoryFileBackup.ExtractOutdoorTables(_eepromData);

					_inTable = _errorHistoryFileBackup.ExtractIndoorTables(_eepromData);

					// Stores the averages that a later TestRunCycle request appends.
					ServiceManager.ReportDataService.RefAvgResult = _errorHistoryFileBackup.CalculateRefAvgEepromData(_eepromData);

					ArrayList _outIn = new ArrayList();
					_outIn.Add(_outTable);
					_outIn.Add(_inTable);

					if (ProgressChanged != null) ProgressChanged(this, new ProgressChangedEventArgs(-1, _outIn));

				}
				else
				{
					_errorHistoryFileBackup.SaveEEPROMToExcel(_eepromData);
					Process.Start(_errorHistoryFileBackup.fullPath);

					if (ProgressChanged != null) ProgressChanged(this, new ProgressChangedEventArgs(100, null));
				}
			}
			else
			{
				Debug.WriteLine("Page "+EepromDataFrag[2].ToString()+"/"+EepromDataFrag[3].ToString()+"  , Frag "+EepromDataFrag[4].ToString()+"/"+EepromDataFrag[5].ToString());
				// For page 1 of 0–5 and fragment 2 of 0–12: (13+2+1)/(6·13)·100 ≈ 20.5, reported
				// as 21.
				double overallfrag = ((double)(EepromDataFrag[2] * (EepromDataFrag[5] + 1) + EepromDataFrag[4] + 1) / ((EepromDataFrag[3] + 1) * (EepromDataFrag[5] + 1))) * 100.0;

				if (ProgressChanged != null) ProgressChanged(this, new ProgressChangedEventArgs(Convert.ToInt32(overallfrag), null));
			}
		}

		public void RequestAdbormalDataHistory(EepromHistoryOperation operation)
		{
			_currentOperation = operation;
			// A new request discards any earlier partial transfer.
			_eepromData.Clear();

			DeviceUnit _ODU = ServiceManager.DeviceUnitService.GetOutdoorMain();
			Debug.Assert(_ODU != null);

			// This runs before the flag is set, so it precedes every raw-frame write of this
			// transfer.
			_errorHistoryFileBackup.Initialize();

			byte[] buffer = null;
			buffer = new byte[6] { 0x00, (byte)operation, 0x00, 0x00, 0x00, 0x00 };

			// 30 pages for ErrorCycle, 60 for TestRunCycle and 6 for RefrigerantCycle; any other
			// operation allocates none, so the bounds check drops every fragment.
			switch (operation)
			{
				case EepromHistoryOperation.ErrorCycle:
					for (int i = 0; i < 30; i++)
					{
						byte[] inputData = new byte[488];
						for (int j = 0; j < inputData.Length; j++)
							inputData[j] = 0xff;
						_eepromData.Add(inputData);
					}
					break;
				case EepromHistoryOperation.TestRunCycle:
					for (int i = 0; i < 60; i++)
					{
						byte[] inputData = new byte[488];
						for (int j = 0; j < inputData.Length; j++)
							inputData[j] = 0xff;
						_eepromData.Add(inputData);
					}
					break;
				case EepromHistoryOperation.RefrigerantCycle:
					for (int i = 0; i < 6; i++)
					{
						byte[] inputData = new byte[488];
						for (int j = 0; j < inputData.Length; j++)
							inputData[j] = 0xff;
						_eepromData.Add(inputData);
					}
					break;
				default:
					Debug.Assert(false, "Should not occur");
					break;
			}

			NPacket eepromRequestPacket = NPacket.Create(
				_ODU.Address,
				NPacketType.Normal,
				NDataType.GetRequestStructure,
				0x860b,
				buffer);

			// The flag is set before NSend so that fragments arriving as soon as the request is
			// out are accepted.
			_isOnEepromReceiving = true;

			CrpResult result = ServiceManager.CommunicationService.NSend(eepromRequestPacket);
			if (result.State == CrpState.Fail)//보내기 실패
			{
				_isOnEepromReceiving = false;
				Debug.WriteLine("failed");
			}
		}
	}

	public class ServiceStateEventArgs : EventArgs
	{
		private ServiceState _state;

		public ServiceStateEventArgs(ServiceState state)
		{
			_state = state;
		}

		public ServiceState State
		{
			get { return _state; }
		}
	}
	/// <summary>
	/// Per-device record of an address, a download status starting at Initial and a message
	/// starting empty.
	/// </summary>
	public class DeviceUpdateItemInfo
	{
		public enum DownloadStatus
		{
			Initial,
			Failed,
			Processing,
		}

		public NAddress Address;
		public DownloadStatus Status = DownloadStatus.Initial;
		public string Message = String.Empty;
	}
}
