using System;
using Text = System.Text;
using UnityEngine;


//Status is a set of binary flags
//They record all states operation undergoes
//The following states are recorded:
//EXECUTING - we are executing operation (either network or local)
//SOLVING_PROBLEM - we do not comply with current criteria for accepting operation results, thus we either try to solve the problem (say download new config) or bother user
//SUCCEEDED - we succeeded executing operation. This does not disqualify idea of solving the problem.
//FAILED - we failed executing operation or did not succeed solving the problem
namespace Services
{
	public class Operation : GameAction
	{
		[Flags]
		public enum Status
		{
			EXECUTING			= 1,
			SUCCEEDED			= 2,
			SOLVING_PROBLEM		= 4,
			FAILED				= 8,
		}

		public FlagsWrapper<Status>	status = new FlagsWrapper<Status>();

		//we will pop up this message box on time run out
		private MessageBox			modalMessageBox = null;
		protected UILabel			operationStatusLabel;

		private DateTime			timeStarted = new DateTime();

		public Action				OnSucceed;

		public Operation()
		{
		}

		//re-initializes opp to repeat it
		public virtual void Retry()
		{
			// A fresh flags wrapper drops every earlier state, so a retried operation starts with
			// no EXECUTING, SUCCEEDED or FAILED bits left over.
			status 		= new FlagsWrapper<Status>();
			actionState = ActionState.Created;
		}

		public virtual string GetPrintout()
		{
			return this.GetType().Name;
		}

		protected void EnterModalMode(string message)
		{
			// While the netflow defers exception handling, no blocking message box is shown and
			// the label is not touched.
			if (Env.netflow.status.Has(Netflow.Status.DefferExceptionHandling))
			{
				return;
			}

			// The message box is created once and reused, so repeated calls only replace the label
			// text.
			if (modalMessageBox == null)
			{
				modalMessageBox = UIMessages.CreateTimeBlockMessage(out operationStatusLabel);
			}
			operationStatusLabel.text = message;
		}

		public virtual string GetDebugInfo()
		{
			return this.GetType().Name;
		}

		public virtual void Close()
		{
			LeaveModalMode();
		}

		protected void LeaveModalMode()
		{
			if (modalMessageBox != null)
			{
				modalMessageBox.Close();
				// Cleared so a later EnterModalMode builds a new box instead of writing to a
				// closed one.
				modalMessageBox = null;
			}
		}

		public override void Start()
		{
			base.Start();
			timeStarted = DateTime.UtcNow;
		}
		
		/// <summary>
		/// Measured from Start; before Start it counts from DateTime's default value and is huge.
		/// </summary>
		public int GetTimeSinceStartMs()
		{
			return Mathf.RoundToInt((float)(DateTime.UtcNow - timeStarted).TotalMilliseconds);
		}
	}
}
