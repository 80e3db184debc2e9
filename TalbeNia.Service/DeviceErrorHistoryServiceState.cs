namespace TalbeNia.Service
{
	/// <summary>
	/// The state that DeviceErrorHistoryStateEventArgs carries. No state is named:
	/// OutdoorEepromHistoryService declares StateChanged but does not raise it.
	/// </summary>
	public enum DeviceErrorHistoryServiceState
	{
	}
}
