using System;
using System.Collections.Generic;
using System.Threading;
using TalbeNia.Communicator.NASA;
using TalbeNia.Service.EEPROM;
using TalbeNia.Shared;
using TalbeNia.Shared.NASA;

namespace TalbeNia.Service
{
	/// <summary>
	/// Writes new unit addresses, one queued task at a time, on a worker thread. A write that gets
	/// no ack is reported through the task's NotifyMessageSending, whose answer resends it or drops
	/// the task. AddressChangeFinished is raised once the queue is empty.
	/// </summary>
	public class EEPROMWriteService
	{
		public const ushort AddressMainMessage = 0x0401;
		public const ushort AddressRmcMessage = 0x0402;

		private Queue<AddressChangeTask> _addressChangeTasks = new Queue<AddressChangeTask>();
		private bool _isWorking = false;

		/// <summary>
		/// The context of the thread that pushed the last task (the UI thread in the program).
		/// The notifications and AddressChangeFinished are raised through it, because their
		/// handlers show message boxes and close forms; without one they are raised on the
		/// worker thread.
		/// </summary>
		private SynchronizationContext _context;

		public event EventHandler AddressChangeFinished;

		/// <summary>
		/// Queues the task. When no worker runs, one is started; with a context it starts only
		/// after the caller's current handler has returned, so tasks pushed in one loop are written
		/// as one batch that ends with one AddressChangeFinished.
		/// </summary>
		public void PushTask(AddressChangeTask task)
		{
			_context = SynchronizationContext.Current;

			lock (_addressChangeTasks)
			{
				_addressChangeTasks.Enqueue(task);
				if (_isWorking)
					return;
				_isWorking = true;
			}

			if (_context != null)
			{
				_context.Post(delegate { StartWorker(); }, null);
			}
			else
			{
				StartWorker();
			}
		}

		/// <summary>
		/// Restarts the unit normally (reset type Undefined).
		/// </summary>
		public void ResetUnit(NAddress address)
		{
			ServiceManager.CommunicationService.ResetDevice(address, ResetType.Undefined);
		}

		private void StartWorker()
		{
			Thread workThread = new Thread(WorkThread_DoWork);
			workThread.IsBackground = true;
			workThread.Start();
		}

		private void WorkThread_DoWork()
		{
			while (true)
			{
				AddressChangeTask task;
				lock (_addressChangeTasks)
				{
					if (_addressChangeTasks.Count == 0)
					{
						_isWorking = false;
						break;
					}
					task = _addressChangeTasks.Dequeue();
				}

				WriteAddress(task);
			}

			RaiseOnContext(delegate
			{
				if (AddressChangeFinished != null)
				{
					AddressChangeFinished(this, EventArgs.Empty);
				}
			});
		}

		/// <summary>
		/// Writes the new main address (0x0401), or the RMC address (0x0402) for an RMC task, to
		/// the task's unit. Without an ack the task's handler is asked: RESEND or Yes sends the
		/// write again, any other answer (also no answer) drops the task.
		/// </summary>
		private void WriteAddress(AddressChangeTask task)
		{
			ushort messageNumber = task.IsRMCAddressChangeTask ? AddressRmcMessage : AddressMainMessage;

			while (true)
			{
				NPacket packet = NPacket.Create(task.Destination, NPacketType.Request, NDataType.DataWrite, messageNumber, task.AddressToChange);
				CrpResult result = ServiceManager.CommunicationService.NSend(packet);

				if (result.State == CrpState.Success && result.ResponsePacket.Command.DataType == NDataType.Ack)
					return;

				string message = String.Format(LocalText.GetInstance().GetAppText("AddressChange_NoAck"), task.Destination.ToString());
				task.NotifyMessage = new NotifyMessageEventArgs(TaskStatus.Failed, true, message);
				RaiseOnContext(delegate { task.SendNotify(); });

				UserChoiceInException choice = task.NotifyMessage.UserChoice;
				if (choice != UserChoiceInException.RESEND && choice != UserChoiceInException.Yes)
					return;
			}
		}

		/// <summary>
		/// Runs the handler call on the pushing thread's context and waits for it, or runs it here
		/// when there is no context.
		/// </summary>
		private void RaiseOnContext(Action raise)
		{
			if (_context != null)
			{
				_context.Send(delegate { raise(); }, null);
			}
			else
			{
				raise();
			}
		}
	}
}
