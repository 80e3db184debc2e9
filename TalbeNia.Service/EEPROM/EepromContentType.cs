namespace TalbeNia.Service.EEPROM
{
	/// <summary>
	/// The kind of content an EEPROMWriteTask writes. No kind is named: the task only stores
	/// the value it is given.
	/// </summary>
	public enum EepromContentType
	{
	}
}
