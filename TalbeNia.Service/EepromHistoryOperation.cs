namespace TalbeNia.Service
{
	/// <summary>
	/// The history the outdoor unit is asked for. The value is sent as byte 1 of the 0x860B
	/// request.
	/// </summary>
	public enum EepromHistoryOperation
	{
		Initial = 0,
		ErrorCycle = 1,
		TestRunCycle = 2,
		RefrigerantCycle = 3
	}
}
