namespace TalbeNia.Service.EEPROM
{
	/// <summary>
	/// The user's answer to a task notification. Initial means nobody answered; RESEND and Yes
	/// ask for the write again, CANCEL and No drop the task.
	/// </summary>
	public enum UserChoiceInException
	{
		Initial,
		Yes,
		No,
		RESEND,
		CANCEL
	}
}
