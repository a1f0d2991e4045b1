using System;
using System.Collections.Generic;
using UnityEngine;

namespace Racing
{
	/// <summary>
	/// The HUD's race messages ("Perfect start!", "Late jump" ...). Each message is a widget of the
	/// prefab, set up in Messages with its group; showing one hides the others of its group, and a
	/// message with a duration hides itself after it.
	/// </summary>
	public class HUDMessages : MonoBehaviour
	{
		public enum MessageGroup
		{
			Status,
			Countdown
		}

		public enum MessageName
		{
			PREPARE_FOR_RACE,
			PREPARE_FOR_JUMP,
			PREPARE_FOR_TURN,

			WHEELSPIN_START,
			SLOW_START,
			GOOD_START,
			PERFECT_START,

			EARLY_JUMP,
			GOOD_JUMP,
			PERFECT_JUMP,
			LATE_JUMP,
			MISSED_JUMP,

			EARLY_BREAKING,
			GOOD_BREAKING,
			PERFECT_BREAKING,
			LATE_BREAKING,
			MISSED_BREAKING,

			EARLY_ACCELERATION,
			GOOD_ACCELERATION,
			PERFECT_ACCELERATION,
			LATE_ACCELERATION,
			MISSED_ACCELERATION,

			EARLY_MOGUL,
			GOOD_MOGUL,
			PERFECT_MOGUL,
			LATE_MOGUL,
			MISSED_MOGUL
		}

		[Serializable]
		public class Message
		{
			public MessageName name;
			public MessageGroup group = MessageGroup.Status;
			public GameObject widget;
			/// <summary>
			/// Seconds the message stays; 0 keeps it until hidden.
			/// </summary>
			public float duration = 1.5f;

			[NonSerialized]
			public float hideAt;
		}

		public List<Message> Messages = new List<Message>();

		private void Awake()
		{
			foreach (Message message in Messages)
			{
				if (message.widget != null)
				{
					message.widget.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Shows the message and hides the others of its group. A name without a widget shows
		/// nothing.
		/// </summary>
		public void ShowMessage(MessageName name)
		{
			Message shown = Messages.Find(m => m.name == name);
			if (shown == null)
			{
				return;
			}

			HideMessages(shown.group);
			if (shown.widget != null)
			{
				shown.widget.SetActive(true);
			}
			shown.hideAt = shown.duration > 0f ? Time.time + shown.duration : 0f;
		}

		public void HideMessages(MessageGroup group)
		{
			foreach (Message message in Messages)
			{
				if (message.group == group)
				{
					Hide(message);
				}
			}
		}

		private void Hide(Message message)
		{
			message.hideAt = 0f;
			if (message.widget != null)
			{
				message.widget.SetActive(false);
			}
		}

		private void Update()
		{
			foreach (Message message in Messages)
			{
				if (message.hideAt > 0f && Time.time >= message.hideAt)
				{
					Hide(message);
				}
			}
		}
	}
}
