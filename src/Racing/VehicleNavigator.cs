using System.Collections.Generic;
using UnityEngine;
using Racing.Events;

namespace Racing
{
	/// <summary>
	/// Keeps a vehicle on its racing line. VehiclePh reports every physics substep through
	/// PositionChanged; the navigator projects the position on the line, announces each node it
	/// passes (turns, laps and the finish among them), measures the distance travelled, and turns
	/// the vehicle towards a point a little ahead on the line.
	/// Distances are cumulative over laps: a node's distance on lap n is its milestone plus n lap
	/// lengths, which is where phases shifted by VehiclePhaser put their nodes.
	/// </summary>
	public class VehicleNavigator : MonoBehaviour
	{
		public enum TurnDirection
		{
			NONE,
			LEFT,
			RIGHT
		}

		/// <summary>
		/// The turn's slowdown node and the share of its speed a vehicle keeps through the turn,
		/// the node's drossel value (1 when it has none).
		/// </summary>
		public class SlowdownPointInfo
		{
			public TrajectoryNode node;
			public float speedCoef = 1f;
		}

		/// <summary>
		/// How far ahead on the line the vehicle aims, in metres.
		/// </summary>
		public float LookAheadDistance = 4f;

		/// <summary>
		/// How far before an action node the vehicle is told to prepare for its phase, in metres.
		/// </summary>
		public float PrepareDistance = 30f;

		private static readonly PathFlag[] ACTION_FLAGS = new PathFlag[] {
			PathFlag.TURN_START, PathFlag.STUNT_UP, PathFlag.JUMP_UP, PathFlag.STEP_UP_JUMP, PathFlag.MOGUL_START, PathFlag.FINISH
		};

		private Vehicle _vehicle;
		private VehiclePh _vehiclePh;

		private Trajectory _trajectory;
		private float[] _milestones;
		private float[] _unifiedMilestones;
		private float _lapLength;
		private float _unifiedLapLength;
		private int _laps = 1;
		private int _lap;
		private int _segment;
		private float _segmentPart;
		private bool _finished;
		private TurnDirection _turnDirection = TurnDirection.NONE;
		private TrajectoryNode _claimedNode;

		private void Awake()
		{
			_vehicle = GetComponent<Vehicle>();
			_vehiclePh = GetComponent<VehiclePh>();
		}

		private void Start()
		{
			if (_trajectory != null)
			{
				Messager.BroadcastGlobalMessage(new OnVehicleNavClaimPrepareToPhase { vehicle = _vehicle, phase = Phase.START });
			}
		}

		/// <summary>
		/// Puts the vehicle at the line's first node, facing along it, ready for the given number of
		/// laps.
		/// </summary>
		public void AssignTrajectory(Trajectory trajectory, int lapsCount)
		{
			_trajectory = trajectory;
			_laps = Mathf.Max(1, lapsCount);
			_lap = 0;
			_segment = 0;
			_segmentPart = 0f;
			_finished = false;
			_turnDirection = TurnDirection.NONE;
			_claimedNode = null;

			int count = trajectory.nodes.Count;
			_milestones = new float[count];
			_unifiedMilestones = new float[count];
			for (int i = 0; i < count; ++i)
			{
				_milestones[i] = trajectory.nodes[i].milestone;
				_unifiedMilestones[i] = trajectory.nodes[i].unifiedMilestone;
			}

			TrajectoryNode finish = trajectory.FindNode(PathFlag.FINISH);
			int lapEnd = finish != null ? finish.index : count - 1;
			_lapLength = count > 0 ? _milestones[lapEnd] : 0f;
			_unifiedLapLength = count > 0 ? _unifiedMilestones[lapEnd] : 0f;

			if (count > 0)
			{
				Vector3 dir = count > 1 ? Flat(trajectory.nodes[1].position - trajectory.nodes[0].position) : Vector3.forward;
				transform.position = trajectory.nodes[0].position;
				if (dir != Vector3.zero)
				{
					transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
					if (_vehiclePh != null)
					{
						_vehiclePh.SetDirection(dir);
					}
				}
			}
		}

		/// <summary>
		/// Called by VehiclePh for each physics substep with the pose being worked on.
		/// </summary>
		public void PositionChanged(DummyTransform dummyTransform)
		{
			if (_trajectory == null || _trajectory.nodes.Count < 2)
			{
				return;
			}

			List<TrajectoryNode> nodes = _trajectory.nodes;
			Vector3 pos = dummyTransform.position;

			// Passes every node the vehicle has gone beyond since the last substep.
			while (true)
			{
				if (_segment >= nodes.Count - 1)
				{
					_segmentPart = 0f;
					break;
				}

				_segmentPart = Project(pos, nodes[_segment].position, nodes[_segment + 1].position);
				if (_segmentPart < 1f)
				{
					break;
				}

				_segment++;
				PassNode(nodes[_segment]);
			}

			if (_vehiclePh != null)
			{
				_vehiclePh.SetTimeScale(nodes[Mathf.Min(_segment, nodes.Count - 1)].timeScale);

				Vector3 dir = Flat(GetPointAhead(LookAheadDistance) - pos);
				if (dir.sqrMagnitude > 1e-6f)
				{
					_vehiclePh.SetDirection(dir);
					_vehiclePh.SetForward(dir);
				}
			}

			ClaimPrepareToPhase();
		}

		private void PassNode(TrajectoryNode node)
		{
			Messager.BroadcastGlobalMessage(new OnVehicleNavPassedTrajectoryNode { vehicle = _vehicle, node = node });

			if (node.HasFlag(PathFlag.TURN_START))
			{
				_turnDirection = GetTurnDirection(node);
				Messager.BroadcastGlobalMessage(new OnVehicleNavPassedTurnNode {
					vehicle = _vehicle, node = node, turnDirection = _turnDirection, turnPhase = OnVehicleNavPassedTurnNode.Phase.Start
				});
			}

			if (node.HasFlag(PathFlag.TURN_END))
			{
				Messager.BroadcastGlobalMessage(new OnVehicleNavPassedTurnNode {
					vehicle = _vehicle, node = node, turnDirection = _turnDirection, turnPhase = OnVehicleNavPassedTurnNode.Phase.End
				});
				_turnDirection = TurnDirection.NONE;
			}

			if (node.HasFlag(PathFlag.FINISH) && !_finished)
			{
				if (IsLastLap())
				{
					_finished = true;
					Messager.BroadcastGlobalMessage(new OnVehicleNavPerformFinish { vehicle = _vehicle });
				}
				else
				{
					// The next lap starts over from the line's start.
					_lap++;
					_segment = 0;
					_claimedNode = null;
				}
			}
		}

		/// <summary>
		/// Left or right by the turn of the line between the turn's start and its end node.
		/// </summary>
		private TurnDirection GetTurnDirection(TrajectoryNode turnStart)
		{
			List<TrajectoryNode> nodes = _trajectory.nodes;
			int start = turnStart.index;
			int end = start;
			while (end < nodes.Count - 1 && !nodes[end].HasFlag(PathFlag.TURN_END))
			{
				end++;
			}

			if (start >= nodes.Count - 1 || end <= start)
			{
				return TurnDirection.NONE;
			}

			Vector3 dirIn = nodes[start + 1].position - nodes[start].position;
			Vector3 dirOut = end < nodes.Count - 1 ? nodes[end + 1].position - nodes[end].position : nodes[end].position - nodes[end - 1].position;
			float angle = Utils.Angle2DXZ(dirIn, dirOut);
			if (Mathf.Abs(angle) < 1f)
			{
				return TurnDirection.NONE;
			}

			return angle > 0f ? TurnDirection.RIGHT : TurnDirection.LEFT;
		}

		private void ClaimPrepareToPhase()
		{
			TrajectoryNode next = GetNextActionNode();
			if (next == null || next == _claimedNode || GetDistanceToNode(next) > PrepareDistance)
			{
				return;
			}

			_claimedNode = next;
			Phase phase = Phase.UNDEFINED;
			if (next.HasFlag(PathFlag.TURN_START)) phase = Phase.TURN;
			else if (next.HasFlag(PathFlag.JUMP_UP)) phase = Phase.JUMP;
			else if (next.HasFlag(PathFlag.STUNT_UP)) phase = Phase.STUNT;
			else if (next.HasFlag(PathFlag.MOGUL_START)) phase = Phase.MOGUL;
			else if (next.HasFlag(PathFlag.STEP_UP_JUMP)) phase = Phase.STEP_UP;

			if (phase != Phase.UNDEFINED)
			{
				Messager.BroadcastGlobalMessage(new OnVehicleNavClaimPrepareToPhase { vehicle = _vehicle, phase = phase });
			}
		}

		/// <summary>
		/// The point the given distance further along the line; past the last node, the line goes
		/// on straight.
		/// </summary>
		private Vector3 GetPointAhead(float distance)
		{
			List<TrajectoryNode> nodes = _trajectory.nodes;
			int seg = Mathf.Min(_segment, nodes.Count - 2);
			Vector3 a = nodes[seg].position;
			Vector3 b = nodes[seg + 1].position;
			float segLength = Utils.GetDistanceXZ(a, b);
			float left = distance + _segmentPart * segLength;

			while (left > segLength && seg < nodes.Count - 2)
			{
				left -= segLength;
				seg++;
				a = nodes[seg].position;
				b = nodes[seg + 1].position;
				segLength = Utils.GetDistanceXZ(a, b);
			}

			if (segLength <= 0f)
			{
				return b;
			}

			return a + (b - a) * (left / segLength);
		}

		/// <summary>
		/// Share of the way from a to b, in the XZ plane, of the point's projection on the line.
		/// </summary>
		private static float Project(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = Flat(b - a);
			float len2 = ab.sqrMagnitude;
			if (len2 <= 1e-8f)
			{
				return 1f;
			}

			return Vector3.Dot(Flat(p - a), ab) / len2;
		}

		private static Vector3 Flat(Vector3 v)
		{
			return new Vector3(v.x, 0f, v.z);
		}

		private float Interpolate(float[] milestones)
		{
			int last = milestones.Length - 1;
			if (_segment >= last)
			{
				return milestones[last];
			}

			float part = Mathf.Clamp01(_segmentPart);
			return milestones[_segment] + (milestones[_segment + 1] - milestones[_segment]) * part;
		}

		/// <summary>
		/// Metres along the own line since the start, over all laps.
		/// </summary>
		public float GetDistanceTraveled()
		{
			if (_milestones == null || _milestones.Length == 0)
			{
				return 0f;
			}

			return _lap * _lapLength + Interpolate(_milestones);
		}

		/// <summary>
		/// Progress along the centre between the lines, over all laps, the same scale for every
		/// vehicle.
		/// </summary>
		public float GetUnifiedDistanceTraveled()
		{
			if (_unifiedMilestones == null || _unifiedMilestones.Length == 0)
			{
				return 0f;
			}

			return _lap * _unifiedLapLength + Interpolate(_unifiedMilestones);
		}

		/// <summary>
		/// Share of the whole race done, 0 to 1.
		/// </summary>
		public float GetTrackProgress()
		{
			float total = _unifiedLapLength * _laps;
			return total > 0f ? Mathf.Clamp01(GetUnifiedDistanceTraveled() / total) : 0f;
		}

		/// <summary>
		/// Metres from the vehicle to the node on the current lap; negative once it is passed.
		/// </summary>
		public float GetDistanceToNode(TrajectoryNode node)
		{
			return GetNodeDistance(node) - GetDistanceTraveled();
		}

		private float GetNodeDistance(TrajectoryNode node)
		{
			float milestone = (_milestones != null && node.index >= 0 && node.index < _milestones.Length && _trajectory.nodes[node.index] == node)
				? _milestones[node.index] : node.milestone;
			return _lap * _lapLength + milestone;
		}

		/// <summary>
		/// The first node with the flag at or after the given distance, or null.
		/// </summary>
		public TrajectoryNode FindNextNodeWithFlag(PathFlag flag, float startDistance)
		{
			if (_trajectory == null)
			{
				return null;
			}

			foreach (TrajectoryNode node in _trajectory.nodes)
			{
				if (node.HasFlag(flag) && GetNodeDistance(node) >= startDistance)
				{
					return node;
				}
			}

			return null;
		}

		/// <summary>
		/// The first node with the flag ahead of the vehicle on this lap, or null.
		/// </summary>
		public TrajectoryNode FindNextNodeWithFlag(PathFlag flag)
		{
			if (_trajectory == null)
			{
				return null;
			}

			for (int i = _segment + 1; i < _trajectory.nodes.Count; ++i)
			{
				if (_trajectory.nodes[i].HasFlag(flag))
				{
					return _trajectory.nodes[i];
				}
			}

			return null;
		}

		/// <summary>
		/// The first node of the line with the flag, or null.
		/// </summary>
		public TrajectoryNode GetTrajectoryNode(PathFlag flag)
		{
			return _trajectory != null ? _trajectory.FindNode(flag) : null;
		}

		/// <summary>
		/// The next node ahead that starts an action (turn, jump, stunt, moguls, step-up) or is the
		/// finish, or null.
		/// </summary>
		public TrajectoryNode GetNextActionNode()
		{
			if (_trajectory == null)
			{
				return null;
			}

			for (int i = _segment + 1; i < _trajectory.nodes.Count; ++i)
			{
				TrajectoryNode node = _trajectory.nodes[i];
				foreach (PathFlag flag in ACTION_FLAGS)
				{
					if (node.HasFlag(flag))
					{
						return node;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The SLOWDOWN node nearest to the vehicle, ahead or just passed, with its drossel value.
		/// </summary>
		public SlowdownPointInfo GetSlowdownPointInfo()
		{
			SlowdownPointInfo info = new SlowdownPointInfo();
			if (_trajectory == null)
			{
				return info;
			}

			float best = float.MaxValue;
			foreach (TrajectoryNode node in _trajectory.nodes)
			{
				if (!node.HasFlag(PathFlag.SLOWDOWN))
				{
					continue;
				}

				float d = Mathf.Abs(GetDistanceToNode(node));
				if (d < best)
				{
					best = d;
					info.node = node;
				}
			}

			if (info.node != null)
			{
				DrosselValueAttribute drossel = info.node.GetAttribute<DrosselValueAttribute>();
				if (drossel != null)
				{
					info.speedCoef = drossel.drosselValue;
				}
			}

			return info;
		}

		public TurnDirection GetCurrentTurnDirection()
		{
			return _turnDirection;
		}

		/// <summary>
		/// Metres of the own line from the start to the finish node: one lap.
		/// </summary>
		public float GetLapLength()
		{
			return _lapLength;
		}

		public Trajectory GetTrajectory()
		{
			return _trajectory;
		}

		public int GetLapsCount()
		{
			return _laps;
		}

		public bool IsLastLap()
		{
			return _lap >= _laps - 1;
		}

		public bool IsFinished()
		{
			return _finished;
		}
	}
}
