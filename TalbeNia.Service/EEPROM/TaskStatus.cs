namespace TalbeNia.Service.EEPROM
{
	/// <summary>
	/// The state of an EEPROM task. A new task is Initial; Failed is the state a notification
	/// carries when a write got no ack.
	/// </summary>
	public enum TaskStatus
	{
		Initial,
		Failed
	}
}
