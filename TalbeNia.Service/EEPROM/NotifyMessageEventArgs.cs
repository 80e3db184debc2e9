/*
 * Carries a task's status, whether it may be cancelled and a message text to NotifyMessageSending
 * handlers. UserChoice is the only member a handler can change, and it starts at Initial, so a
 * handler can write its choice back on the same instance it was given.
 */
using System;

namespace TalbeNia.Service.EEPROM
{
	public class NotifyMessageEventArgs : EventArgs
	{
		private TaskStatus _taskStatus;
		private UserChoiceInException _userChoice;
		private bool _isCancelable;
		private string _userMessage;

		public TaskStatus TaskStatus
		{
			get { return _taskStatus; }
		}

		public UserChoiceInException UserChoice
		{
			get { return _userChoice; }
			set { _userChoice = value; }
		}

		public bool IsCancelable
		{
			get { return _isCancelable; }
		}

		public string UserMessage
		{
			get { return _userMessage; }
		}

		public NotifyMessageEventArgs(TaskStatus thisStatus, bool isCancelable, string userMessage)
		{
			_taskStatus = thisStatus;
			_isCancelable = isCancelable;
			_userMessage = userMessage;
			_userChoice = UserChoiceInException.Initial;
		}
	}
}
