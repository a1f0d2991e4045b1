using UnityEngine;
using Game;

namespace Racing
{
	/// <summary>
	/// The AI opponent of a race. Its taps follow the opponent's precision sets (early, normal,
	/// perfect, normal, late weights): the start set at the start, the stunt set in stunts, the
	/// step-up set at step-ups, and elsewhere a set by the gap to the player: quite behind, closing
	/// in, toe to toe, right behind me (the opponent a little ahead) or quite ahead. A pilot that
	/// has been told to be nice (after the player's poor start) uses the quite-ahead set.
	/// </summary>
	public class ChallengerAI : AI
	{
		public bool beNice;

		private Vehicle _self;
		private Vehicle _player;
		private OpponentRef _opponent;
		private string _currentSetId;

		public void Configure(Vehicle player, OpponentRef opponent)
		{
			_player = player;
			_opponent = opponent;
			_currentSetId = null;
			UpdatePrecisionSet();
		}

		private void LateUpdate()
		{
			UpdatePrecisionSet();
		}

		private void UpdatePrecisionSet()
		{
			if (_opponent == null)
			{
				return;
			}

			if (_self == null)
			{
				_self = GetComponent<Vehicle>();
			}

			string setId = ChooseSetId();
			if (string.IsNullOrEmpty(setId) || setId == _currentSetId)
			{
				return;
			}

			RacePrecissionRef precision = Env.play.reference.Get<RacePrecissionRef>(setId);
			if (precision == null || precision.GetSum() <= 0f)
			{
				return;
			}

			_currentSetId = setId;
			Configure(BuildCurve(precision));
		}

		private string ChooseSetId()
		{
			Phase phase = _self != null ? _self.GetPhase() : Phase.START;
			switch (phase)
			{
				case Phase.UNDEFINED:
				case Phase.START:
					return _opponent.ai_startId;
				case Phase.STUNT:
					return _opponent.ai_stuntId;
				case Phase.STEP_UP:
					return _opponent.ai_stepUpId;
			}

			if (beNice)
			{
				return _opponent.ai_quiteaheadId;
			}

			if (_self == null || _player == null)
			{
				return _opponent.ai_toetotoeId;
			}

			// Positive when the opponent is ahead of the player.
			float gap = _self.GetTrackProgress() - _player.GetTrackProgress();
			if (gap < -_opponent.ai_closingin_range)
			{
				return _opponent.ai_quitebehindId;
			}
			if (gap < -_opponent.ai_toetotoe_range)
			{
				return _opponent.ai_closinginId;
			}
			if (gap <= _opponent.ai_toetotoe_range)
			{
				return _opponent.ai_toetotoeId;
			}
			if (gap <= _opponent.ai_rightbehindme_range)
			{
				return _opponent.ai_rightbehindmeId;
			}
			return _opponent.ai_quiteaheadId;
		}

		/// <summary>
		/// A step curve for AI.Configure, whose value bands 0-0.2, 0.2-0.6, 0.6-0.8 and 0.8-1 are
		/// the tap zones NORMAL2, NORMAL3, PERFECT and LATE: each band's height is its weight over
		/// its width, so the bands are drawn in proportion to the weights. The early weight has no
		/// band and is not drawn.
		/// </summary>
		private static AnimationCurve BuildCurve(RacePrecissionRef precision)
		{
			float[] starts = new float[] { 0f, 0.2f, 0.6f, 0.8f };
			float[] ends = new float[] { 0.2f, 0.6f, 0.8f, 1f };
			float[] weights = new float[] { precision.normal1Ratio, precision.normal2Ratio, precision.perfectRatio, precision.lateRatio };

			AnimationCurve curve = new AnimationCurve();
			for (int i = 0; i < starts.Length; ++i)
			{
				float height = Mathf.Max(0f, weights[i]) / (ends[i] - starts[i]);
				curve.AddKey(new Keyframe(starts[i] + 0.001f, height));
				curve.AddKey(new Keyframe(ends[i] - 0.001f, height));
			}

			return curve;
		}
	}
}
