/*
 * Runs the storyline cutscene sequence picked by TypeOfStory, then moves the game on. On the first
 * Update after being shown it fetches the steps. Each step goes to one of three presenters with
 * StartNextDialogue as its callback, so the presenters chain until the list is empty. Each
 * hand-over passes through black, and at the end it fades back and either starts the race or opens
 * the PVP or garage screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class StorylineScreen : GUIScreen {
	/// <summary>
	/// Static, so it must be set before this screen is shown; the first Update reads it.
	/// </summary>
	public static StorylineDialogueWrapper.StoryType TypeOfStory { get; set; }

	public StorylineBossPresentationScr BossPresentation;
	public StorylineMultiPersonePresentationScr MultiPersonePresentation;
	public StorylineSpeechPresentationScr SpeechPresentationScr;

	private bool _firstUpdate = true;
	private List<StorylineDialogue> _dialogues;


	protected override void OnAwake() {
		DefBackwardScreen = null;
		BossPresentation.Hide();
	}

	protected override void OnStart() {
	}

	protected override void OnShow() {
		UIManager.GUIManager.Background3D.SetBackgroundType(Background3D.BackType.None);
		UIManager.GUIManager.Background2D.SetBackground(Background2D.BackgroundType.Plaid);
		BossPresentation.Hide();
		MultiPersonePresentation.Hide();
		SpeechPresentationScr.Hide();
		_firstUpdate = true;
	}

	void Update() {
		if (!_firstUpdate) {
			return;
		}
		_firstUpdate = false;

		// Copied because StartNextDialogue removes steps from its front. With no steps the screen
		// goes straight to ContinueFlow without any fade.
		_dialogues = new List<StorylineDialogue>(StorylineDialogueWrapper.GetDialogueList(TypeOfStory));
		if (_dialogues.Count == 0) {
			ContinueFlow();
			return;
		}
		PrepareToShowNextDialogue();
	}

	protected override void OnHide() {
		BossPresentation.Hide();
		MultiPersonePresentation.Hide();
		SpeechPresentationScr.Hide();
	}

	private void PrepareToShowNextDialogue() {
		UIManager.CameraEffects.SetBaseColor(Color.black).Fade(0, 1, 0.2f, false, StartNextDialogue);
	}

	private void StartNextDialogue() {
		if (_dialogues == null || _dialogues.Count == 0) {
			OnAllDialoguesFinished();
			return;
		}
		// Takes and removes the first step; the presenter's finish calls this method again for the
		// next one.
		StorylineDialogue curDialogue = _dialogues[0];
		_dialogues.RemoveRange(0, 1);
		if (curDialogue is StorylinePersonePresentation) {
			BossPresentation.Show(curDialogue as StorylinePersonePresentation, StartNextDialogue);
			return;
		}

		if (curDialogue is StorylineMultiPersonePresentation) {
			MultiPersonePresentation.Show(curDialogue as StorylineMultiPersonePresentation, StartNextDialogue);
			return;
		}

		if (curDialogue is StorylineSpeech) {
			SpeechPresentationScr.Show(curDialogue as StorylineSpeech, StartNextDialogue);
			return;
		}
	}

	private void OnAllDialoguesFinished() {
		UIManager.CameraEffects.SetBaseColor(Color.black).Fade(1, 0, 1, false, null);
		ContinueFlow();
	}

	private void ContinueFlow() {
		// Before a race the event is started and the queued network operations are flushed with a
		// maintenance check; only after that does the track load.
		if (TypeOfStory == StorylineDialogueWrapper.StoryType.PreRace) {
			Env.play.StartEvent(Env.play.currentEvent.evt);
			Env.netflow.FlushOperationsQueue(() => {
				Env.netflow.DisableExceptionsHandling();
				Racing.TrackLoader.LoadTrack(Env.play.currentEvent.evt.track.trackPrefab);
			}, Services.Netflow.FlushOptions.CheckMaintenanceStatus);
		} else {
			// After a race, PVP events return to the PVP screen unless PVP is locked by
			// throttling; everything else returns to the garage.
			if (Env.play.currentEvent.evtType == Game.EventProfile.Type.PVP && !Env.play.info.IsPVPLockedByThrottle()) {
				UIManager.GUIManager.PVPMainScreen.Show();
			} else {
				UIManager.GUIManager.GarageScreen.Show();
			}
		}
	}
}
