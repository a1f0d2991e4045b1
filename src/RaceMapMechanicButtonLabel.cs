/*
 * Keeps the mechanic button's caption in step with PvE mechanic assistance. It polls every frame
 * for ongoing time- or count-based assistance and rewrites the label only when the derived state
 * changes. Time-based assistance hands the text over to a countdown that ends at the assistance's
 * finish time.
 */
using UnityEngine;
using Game;

public class RaceMapMechanicButtonLabel : MonoBehaviour {
	
    private UILabel _ownLabel;
	private SelfCountdownLabel _scLabel;
	private AssistState _state = AssistState.Unknown;
	
	private void Awake()
	{
		_ownLabel = gameObject.GetComponent<UILabel>();
		_scLabel = gameObject.GetComponent<SelfCountdownLabel>();
		
		_scLabel.enabled = false;
	}


	private void Update()
	{
		// Count assistance is checked second, so it wins when both kinds are ongoing.
		AssistState state = AssistState.No;
		MechanicTimeAssistance mta = Env.play.info.GetOngoingMechanicTimeAssistance(PvMode.PvE);
		if (null != mta) state = AssistState.ByTime;
		
		MechanicCountAssistance mca = Env.play.info.GetOngoingMechanicCountAssistance(PvMode.PvE);
		if (null != mca) state = AssistState.ByRace;
		
		
		// Because _state starts as Unknown, the first Update always applies a state.
		if (_state != state)
		{
			_state = state;			
			switch(_state)
			{
			case AssistState.Unknown:
			// ByRace shares the Unknown text.
			case AssistState.ByRace:
				_scLabel.enabled = false;
				_ownLabel.text = "UNKNOWN STATE";
				break;
			case AssistState.No:
				_scLabel.enabled = false;
				_ownLabel.text = Zenmetor.Localization.Strings.GetParticularString("MechanicButtonDesccription", "TAP TO ACTIVATE");
				break;
			case AssistState.ByTime:
				_scLabel.Show(mta.durableToBeFinished);
				break;
			}
			
		}
	}
	
	private enum AssistState
	{
		Unknown,
		No,
		ByTime,
		ByRace
	}
}
