/*
 * Records device values into Excel workbooks on a timer. Start makes a dated folder and a file
 * name, gives each known device its own sheet and starts the timer; devices added later get sheets
 * through DeviceAdded. Each tick appends one row to every device sheet, and every fifth tick saves
 * the workbook and keeps the file open for writing, with others allowed only to read. A saved file
 * over 3 MiB ends the recording and starts a new file. Stop saves, removes the timer and handlers,
 * and renames the file with any TrendDataFileName suffix.
 */
using C1.C1Excel;
using TalbeNia.Shared;
using TalbeNia.Shared.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace TalbeNia.Service
{
	/// <summary>
	/// Excel 데이터 저장을 지원한다.
	/// </summary>
	public class ExcelRecordService
	{
		#region fields

		private C1XLBook _workBook;
		private BackupInfo _backupInfo;
		private SortedList<string, XLSheet> _sortedSheets;
		
		// 파일이름을 처리하기 위한 필드들
        private string _filePath;
        private string _origFilePath;
        private string _updatedFilePath;
        private FileStream _readOnlyFileLock;
		/// <summary>
		/// Setting inserts "_" and the value before the last extension, so X.xls set to "A" becomes
		/// X_A.xls. It builds on the current name, so setting "B" next gives X_A_B.xls. The path
		/// must already exist from StartRecord.
		/// </summary>
		public string TrendDataFileName
		{
			get { return _updatedFilePath; }
			set
			{
                string[] names = _updatedFilePath.Split('.');
				int dotIndex = _updatedFilePath.LastIndexOf(".");
                _updatedFilePath = _updatedFilePath.Substring(0, dotIndex); 
				_updatedFilePath = _updatedFilePath + "_" + value + "." +  names[names.Length-1];
			}
		}

		private bool _isStarted = false;

		bool Print = true;
		private Timer _timer = new Timer();
		private int _timerLoopCount = 0;
		/// <summary>
		/// Number of ticks between saves; with 5 ticks and a 2 s interval the file is written every
		/// 10 s.
		/// </summary>
		private int _saveCount = 5;
		private int _newFileCount = 5;
		/// <summary>
		/// Interval in seconds; 0 means StartRecord takes the configured interval instead.
		/// </summary>
		private int _interval = 0;
		#endregion

		#region Constructor

		/// <summary>
		/// One row index is shared by all sheets, and row 0 holds the headers, so every sheet gets
		/// its data on the same row each tick.
		/// </summary>
		private int _rowCount = 1; //행번호(1부터)
		private bool isStarted = false;

		public ExcelRecordService()
		{

		}
		#endregion
		#region Private Methods

		#region Start and Finish
		private void StartRecord(BackupInfo info)
		{
			string baseDir = info.BackupDirectory + "\\" + DateTime.Now.ToString("yyyy-MM-dd");

			// 해당 일자의 폴더가 없는 경우 폴더를 생성한다.
			if (!Directory.Exists(baseDir))
			{
				Directory.CreateDirectory(baseDir);
			}

			// 파일 이름 정보에 대한 필드를 별도로 가지게 수정
			string fileName = IOPath.GenerateFileName(info.ModelName, "xls", "Trend", false);
			_filePath = baseDir + "\\" + fileName;
            _origFilePath = _filePath;
            _updatedFilePath = _filePath;

			// 문맥 배포 정보에 따라서 정렬하기 위한 필드의 생성
			_sortedSheets = new SortedList<string, XLSheet>( new SheetCompare() );

			// Each sheet built below is added to this workbook and also kept in _sortedSheets,
			// whose SheetCompare order ExportToFile uses when it rebuilds the workbook.
			_workBook = new C1XLBook();
			_workBook.Author = "Trend Data Recorder";

			// Devices present now get their sheets here; later ones arrive through DeviceAdded.
			foreach (var item in ServiceManager.DeviceUnitService.Devices.Values)
			{
				 ApplyNewDevice(item);
			}

			// 이벤트를 핸들링 한다.
			ServiceManager.ServiceStateChanged += new EventHandler<ServiceStateEventArgs>(ServiceManager_ServiceStateChanged);
            ServiceManager.DeviceUnitService.DeviceAdded += new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
			
			// 타이머 이벤트
			_timer = new Timer();
            // The interval is configured in seconds and converted to milliseconds, so 2.5 becomes
            // 2500; one set through Interval stands instead.
            _timer.Interval = _interval > 0 ? _interval * 1000 : (int)(ServiceManager.ConfigService.GetExcelRecordInterval() * 1000);
			_timer.Tick += new EventHandler(_timer_Tick);
			_timer.Start();
		}

		private void _timer_Tick(object sender, EventArgs e)
		{
			// Returning before _rowCount moves means empty ticks add no blank rows and do not
			// count toward a save.
			if (ServiceManager.DeviceUnitService.Devices.Values.Count == 0)
			{
				return;
			}

			lock (ServiceManager.DeviceUnitService.DevicesLock) //Static이 함수에 다이렉트로 lock을 걸으면 Deadlock
				foreach (DeviceUnit device in ServiceManager.DeviceUnitService.Devices.Values)
				{
					// The key must match the one ApplyNewDevice builds; a device without a sheet
					// is skipped.
					string sheetKey = device.Address.Class.ToString() + " " + device.Address.ToString();
						
					if (!_sortedSheets.ContainsKey(sheetKey))
					{
						continue;
					}

					XLSheet thisSheet = _sortedSheets[sheetKey];
					
					int col = 1;
					// Columns from 1 follow GadgetEntities order, the same order ApplyNewDevice
					// used for the headers.
					foreach (var item in device.GadgetEntities)
					{
						if (item.Value != null && item.Value.GetType() == typeof(double))
						{
							double val = (double)item.Value;
							// One decimal place: 23.46 is written as 23.5.
							val = Math.Round(val, 1);
							thisSheet[_rowCount, col++].Value = val;
						}
						else
						{
							// Null and non-double values are written as the entity's own ToString
							// text.
							thisSheet[_rowCount, col++].Value = item.ToString();
						}
					}

					// Time
					XLStyle timeStyle = new XLStyle(_workBook);
					timeStyle.BorderRight = XLLineStyleEnum.Double;
					timeStyle.BorderBottom = XLLineStyleEnum.Thin;
					timeStyle.AlignHorz = XLAlignHorzEnum.Center;
					timeStyle.Format = "HH:mm:ss";
					timeStyle.BackColor = System.Drawing.Color.LightGray;
					// Column 0 of each row gets the time with its own style.
					thisSheet[_rowCount, 0].Style = timeStyle;
					thisSheet[_rowCount, 0].Value = DateTime.Now;
				}

			// Moves once per tick, not once per sheet.
			_rowCount++;
			_timerLoopCount++;

			if (_timerLoopCount == _saveCount)
			{
				try
				{
					ExportToFile();
				}
				catch (Exception ex)
				{
					Debug.WriteLine(ex.Message);
				}
				finally
				{
					// The count is reset even if the export throws, so the next attempt comes five
					// ticks later.
					_timerLoopCount = 0;
				}
			}
		}

		// 기기가 처음 통신으로 연결되줄때 Excel Sheet 를 생성한다.
		private void ApplyNewDevice(DeviceUnit thisDeviceUnit)
		{
			Debug.WriteLineIf(Print, "Excel Device Added : " + thisDeviceUnit.Address.ToString());

		
			// Key is "Class Address"; adding the same key twice makes SortedList.Add throw
			// ArgumentException.
			string sheetKey = thisDeviceUnit.Address.Class.ToString() + " " + thisDeviceUnit.Address.ToString();
			XLSheet thisSheet = _workBook.Sheets.Add(sheetKey);
			_sortedSheets.Add(sheetKey, thisSheet);

			// 첫번째 열의 크기
			XLColumn firstColumn = new XLColumn();
			firstColumn.Width = 70;

		

			// Excel Head를 찍는다.
			XLStyle headerStyle = new XLStyle(_workBook);
			headerStyle.BackColor = System.Drawing.Color.Orange;
            headerStyle.Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Bold);
            headerStyle.AlignHorz = XLAlignHorzEnum.Center;
            headerStyle.AlignVert = XLAlignVertEnum.Center;
            headerStyle.BorderBottom = XLLineStyleEnum.Double;
            headerStyle.BorderRight = XLLineStyleEnum.Thin;
            headerStyle.Rotation = 180;

			thisSheet.Columns.Add(firstColumn);

			// Header row: "Time" in column 0, then gadget names from column 1 in the order the
			// tick writes values.
			thisSheet[0, 0].SetValue("Time", headerStyle);
			
			int col = 1;
			foreach (var gadget in thisDeviceUnit.GadgetEntities)
			{
				XLColumn newColumn = new XLColumn();
				newColumn.Style = GetContentStyle();
				newColumn.Width = 40;
				thisSheet.Columns.Add(newColumn);
				thisSheet[0, col].Value = gadget.Name;
				thisSheet[0, col].Style = GetHeaderStyle();
				col++;
			}
		}

		private XLStyle GetHeaderStyle()
		{
			XLStyle headerStyle = new XLStyle(_workBook);
			headerStyle.BackColor = System.Drawing.Color.Yellow;
            headerStyle.Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Bold);
            headerStyle.AlignHorz = XLAlignHorzEnum.Center;
            headerStyle.AlignVert = XLAlignVertEnum.Center;
            headerStyle.BorderBottom = XLLineStyleEnum.Double;
            headerStyle.BorderRight = XLLineStyleEnum.Thin;
            headerStyle.Rotation = 180;
			return headerStyle;
		}

		private XLStyle GetContentStyle()
		{
			XLStyle contentStyle = new XLStyle(_workBook);
			contentStyle.AlignHorz = XLAlignHorzEnum.Center;
            contentStyle.AlignVert = XLAlignVertEnum.Center;
			return contentStyle;
		}

		/// <summary>
		/// Excel 데이터 수집을 멈춘다.
		/// </summary>
		private void FinishRecord()
		{
			// Event Unsubscribe
			ServiceManager.ServiceStateChanged -= new EventHandler<ServiceStateEventArgs>(ServiceManager_ServiceStateChanged);
			ServiceManager.DeviceUnitService.DeviceAdded -= new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);

			_isStarted = false;

			// Counters go back to their start values so a later Start begins at row 1 with a fresh
			// save count.
			_rowCount = 1;
			_timerLoopCount = 0;
			_saveCount = 5;
			_newFileCount = 5;

			// 타이머 이벤트 제거
			_timer.Stop();
			// StartRecord creates a new timer, so this one is only stopped and detached.
			_timer.Tick -= new EventHandler(_timer_Tick);

			// Releases the file handle so MoveFile can rename the file.
			if (_readOnlyFileLock != null)
			{
				_readOnlyFileLock.Close();
				_readOnlyFileLock = null;
			}
		}

		// C1XLsheet to .xls
		private void ExportToFile()
		{
			if (_sortedSheets.Count == 0)
			{
				return;
			}

            // Rebuilds the workbook's sheet list from the same XLSheet objects, in sorted order.
            _workBook.Sheets.Clear();

            // Create xls
			foreach (var thisSheet in _sortedSheets.Values)
			{
				_workBook.Sheets.Add(thisSheet);
			}

			// Close read-only file
			if (_readOnlyFileLock != null)
			{
				// Our own write handle is closed before saving to the same path, then reopened
				// below.
				_readOnlyFileLock.Close();
				_readOnlyFileLock = null;
			}

			_workBook.Save(_filePath);
			// While recording, other processes can read the file but not write it, until the next
			// save or FinishRecord.
			_readOnlyFileLock = File.Open(_filePath, FileMode.Open, FileAccess.Write, FileShare.Read);

			// 파일 크기에 따른 재시작
            FileInfo thisInfo = new FileInfo(_filePath);
            // 3 * 1024 * 1024 = 3,145,728 bytes. Beyond that a fresh workbook, new sheets starting
            // at row 1 and a new file name are made, and _filePath and _origFilePath then point to
            // the new file.
            if (thisInfo.Length > 3 * 1024 * 1024)
			{
				_isStarted = false;

				FinishRecord();
				// Restarts with the backup info kept from the first Start.
				Start(this._backupInfo);
			}
		}
		#endregion
		#region Events

		private void DeviceUnitService_DeviceAdded(object sender, DeviceAddedEventArgs e)
		{
			// A new device's sheet starts receiving values at the current _rowCount; the rows
			// above it stay empty.
			ApplyNewDevice(e.Device);
		}

		private void ServiceManager_ServiceStateChanged(object sender, ServiceStateEventArgs e)
		{
			Debug.WriteLine("Status Changed : " + e.State.ToString());

			if (e.State == ServiceState.Run)
			{
			}
			else if (e.State == ServiceState.Ready)
			{
			}
		}
		#endregion

		#endregion

		#region Public methods


        /// <summary>
        /// Excel 데이터 수집을 시작한다.
        /// </summary>
        /// <param name="info">백업 관련 정보</param>
		public void Start(BackupInfo info)
		{
			this._backupInfo = info;
			StartRecord(info);
            _isStarted = true;
		}

		public void Stop()
		{
			if (_isStarted)
			{
				// Saves the last rows first, then releases the handle, so MoveFile can rename the
				// file.
				ExportToFile();
				FinishRecord();
                MoveFile();
			}

			_isStarted = false;
		}

        public void MoveFile()
        {
            // Renames the current file to _updatedFilePath; after a size restart, that is the
            // newest file.
            FileInfo origInfo = new FileInfo(_origFilePath);
            if (File.Exists(_origFilePath))
            {
                origInfo.MoveTo(_updatedFilePath);
            }
        }

		public int Interval
		{
			set
			{
				// The value is in seconds, converted here to timer milliseconds; it is kept for the
				// timer that a later start makes.
				_interval = value;
				_timer.Interval = value * 1000;
			}
		}
		#endregion
	}
}
