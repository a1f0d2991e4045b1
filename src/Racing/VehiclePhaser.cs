using System;
using System.Collections.Generic;
using UnityEngine;
using Racing.Events;

namespace Racing
{
	/// <summary>
	/// Runs a vehicle's race as a sequence of phases read from its racing line: START and a
	/// STRAIGHT, then for every action node (a turn's SLOWDOWN, JUMP_UP, STUNT_UP, MOGUL_START,
	/// STEP_UP_JUMP) the action's phase followed by a STRAIGHT. START gives way to its STRAIGHT
	/// when the vehicle starts; an action phase is switched on LeadDistance metres before its node,
	/// once the vehicle is on a STRAIGHT; it ends itself by calling SwitchToNextPhase. CRASH is
	/// entered only through ChangePhase. On every lap after the first the same phases run again,
	/// shifted by the lap length.
	/// </summary>
	public class VehiclePhaser : MonoBehaviour
	{
		private class Entry
		{
			public Phase phase;
			public float activation;
			public AbstractPhase component;
		}

		/// <summary>
		/// How far before its node an action phase starts, in metres; it must cover the phase's
		/// tap zones.
		/// </summary>
		public float LeadDistance = 40f;

		private readonly List<Entry> _entries = new List<Entry>();
		private CrashPhase _crashPhase;
		private AbstractPhase _current;
		private Phase _currentPhase = Phase.UNDEFINED;
		private int _index = -1;
		private bool _built;
		private bool _started;

		private Vehicle _vehicle;
		private VehicleNavigator _navigator;

		private void Awake()
		{
			_vehicle = GetComponent<Vehicle>();
			_navigator = GetComponent<VehicleNavigator>();
		}

		private void Start()
		{
			if (!_built)
			{
				Build();
			}
		}

		public Phase GetPhase()
		{
			return _currentPhase;
		}

		/// <summary>
		/// The phases of one lap in order, START and the STRAIGHTs included.
		/// </summary>
		public Phase[] GetPhaseSequence()
		{
			Phase[] sequence = new Phase[_entries.Count];
			for (int i = 0; i < _entries.Count; ++i)
			{
				sequence[i] = _entries[i].phase;
			}

			return sequence;
		}

		/// <summary>
		/// Taps one lap asks for: one each for the start, jumps, moguls and step-ups, and one per
		/// turn, or two with tap-and-hold turns (brake and accelerate). Stunts are not counted.
		/// </summary>
		public int GetActionsCount()
		{
			int count = 0;
			foreach (Entry entry in _entries)
			{
				switch (entry.phase)
				{
					case Phase.START:
					case Phase.JUMP:
					case Phase.MOGUL:
					case Phase.STEP_UP:
						count++;
						break;
					case Phase.TURN:
						count += Env.play.config.useTapAndHoldTurns ? 2 : 1;
						break;
				}
			}

			return count;
		}

		/// <summary>
		/// Ends the current phase and starts the next one of the sequence. After the last one the
		/// vehicle has no phase. A crash is not left this way: a phase that asks to finish after
		/// sending its vehicle into CRASH leaves it there, until a restart rebuilds the phases.
		/// </summary>
		public void SwitchToNextPhase()
		{
			if (_currentPhase == Phase.CRASH)
			{
				return;
			}

			if (_index + 1 >= _entries.Count)
			{
				Enter(null, Phase.UNDEFINED);
				_index = _entries.Count;
				return;
			}

			_index++;
			Enter(_entries[_index].component, _entries[_index].phase);
		}

		/// <summary>
		/// Leaves the sequence for the given phase. Only CRASH stands outside the sequence; any
		/// other phase goes to the next entry of that phase.
		/// </summary>
		public void ChangePhase(Phase phase)
		{
			if (phase == Phase.CRASH)
			{
				Enter(_crashPhase, Phase.CRASH);
				return;
			}

			for (int i = Mathf.Max(_index + 1, 0); i < _entries.Count; ++i)
			{
				if (_entries[i].phase == phase)
				{
					_index = i;
					Enter(_entries[i].component, phase);
					return;
				}
			}
		}

		private void Enter(AbstractPhase component, Phase phase)
		{
			if (_current != null)
			{
				_current.Finish();
			}

			_current = component;
			_currentPhase = phase;

			if (phase != Phase.UNDEFINED)
			{
				Messager.BroadcastGlobalMessage(new OnPilotChangesPhase { vehicle = _vehicle, phase = phase });
			}

			if (_current != null)
			{
				_current.StartPhase();
			}
		}

		private void Update()
		{
			if (!_built || _currentPhase == Phase.CRASH)
			{
				return;
			}

			if (_currentPhase == Phase.START && _started)
			{
				_started = false;
				SwitchToNextPhase();
			}

			// Only a vehicle on a straight is moved into its next action.
			if (_currentPhase != Phase.STRAIGHT)
			{
				return;
			}

			int next = _index + 1;
			if (next < _entries.Count && _navigator.GetDistanceTraveled() >= _entries[next].activation)
			{
				SwitchToNextPhase();
			}
		}

		/// <summary>
		/// A new lap (the finish node passed with laps left) runs the phases again, one lap length
		/// further.
		/// </summary>
		private void OnVehicleNavPassedTrajectoryNode(OnVehicleNavPassedTrajectoryNode msg)
		{
			if (msg.vehicle != _vehicle || !_built || !msg.node.HasFlag(PathFlag.FINISH) || _navigator.IsLastLap())
			{
				return;
			}

			float lap = _navigator.GetLapLength();
			for (int i = 1; i < _entries.Count; ++i)
			{
				_entries[i].activation += lap;
				// A straight has no tap zones to move.
				if (_entries[i].phase != Phase.STRAIGHT)
				{
					_entries[i].component.ShiftPhase(lap);
				}
			}

			_index = 0;
		}

		/// <summary>
		/// The vehicle has left the start line: START ends on the next update, once every
		/// listener of the start has seen it still running.
		/// </summary>
		private void OnPilotPerformStart(OnPilotPerformStart msg)
		{
			if (msg.vehicle == _vehicle && _currentPhase == Phase.START)
			{
				_started = true;
			}
		}

		/// <summary>
		/// A restart (a new attempt or a respawn) rebuilds the phases on the reassigned line.
		/// </summary>
		private void OnArbiterClaimReadyCheck(OnArbiterClaimReadyCheck msg)
		{
			if (msg.isRestart)
			{
				Build();
			}
		}

		private void Clear()
		{
			foreach (Entry entry in _entries)
			{
				if (entry.component != null)
				{
					DestroyImmediate(entry.component);
				}
			}
			_entries.Clear();

			if (_crashPhase != null)
			{
				DestroyImmediate(_crashPhase);
				_crashPhase = null;
			}

			MogulPhaseArbiter mogulArbiter = GetComponent<MogulPhaseArbiter>();
			if (mogulArbiter != null)
			{
				DestroyImmediate(mogulArbiter);
			}

			_current = null;
			_currentPhase = Phase.UNDEFINED;
			_index = -1;
			_started = false;
		}

		private void Build()
		{
			Clear();
			_built = true;

			Trajectory trajectory = _navigator != null ? _navigator.GetTrajectory() : null;
			if (trajectory == null)
			{
				return;
			}

			Add(Phase.START, typeof(StartPhase), 0f, 0f);
			Add(Phase.STRAIGHT, typeof(StraightPhase), 0f, 0f);

			Type turnPhase = Env.play.config.useTapAndHoldTurns ? typeof(TurnPhase_TH) : typeof(TurnPhase_T);
			float last = 0f;
			foreach (TrajectoryNode node in trajectory.nodes)
			{
				Phase phase = Phase.UNDEFINED;
				Type type = null;
				if (node.HasFlag(PathFlag.SLOWDOWN)) { phase = Phase.TURN; type = turnPhase; }
				else if (node.HasFlag(PathFlag.JUMP_UP)) { phase = Phase.JUMP; type = typeof(JumpPhase_T); }
				else if (node.HasFlag(PathFlag.STUNT_UP)) { phase = Phase.STUNT; type = typeof(StuntPhase_TH); }
				else if (node.HasFlag(PathFlag.MOGUL_START)) { phase = Phase.MOGUL; type = typeof(MogulPhase); }
				else if (node.HasFlag(PathFlag.STEP_UP_JUMP)) { phase = Phase.STEP_UP; type = typeof(StepUpPhase_T); }

				if (type == null)
				{
					continue;
				}

				float distance = node.milestone;
				Add(phase, type, Mathf.Max(last, distance - LeadDistance), distance);
				Add(Phase.STRAIGHT, typeof(StraightPhase), distance, distance);
				last = distance;
			}

			// Built with the others, after them: a crash entered while its vehicle's landing is being
			// delivered (a stunt held through it) still gets that landing.
			_crashPhase = gameObject.AddComponent<CrashPhase>();
			_crashPhase.Init(0f);

			// The player's HUD gets the taps of every lap on its tricks line.
			if (GetComponent<VehicleHUD>() != null)
			{
				List<PhaseInputProfile> tricks = new List<PhaseInputProfile>();
				for (int lap = 0; lap < _navigator.GetLapsCount(); ++lap)
				{
					foreach (Entry entry in _entries)
					{
						if (entry.component.GetInputProfile() != null)
						{
							tricks.Add(entry.component.CloneInputProfileWithOffset(lap * _navigator.GetLapLength()));
						}
					}
				}
				UIManager.HUDManager.SetAllTricks(tricks);
			}

			_index = 0;
			Enter(_entries[0].component, Phase.START);
		}

		private void Add(Phase phase, Type type, float activation, float startDistance)
		{
			AbstractPhase component = (AbstractPhase)gameObject.AddComponent(type);
			component.Init(startDistance);
			_entries.Add(new Entry { phase = phase, activation = activation, component = component });
		}
	}
}
