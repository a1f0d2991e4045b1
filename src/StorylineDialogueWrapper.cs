/*
 * Turns the current event's cutscene sequence for the chosen moment (before a race, after a win or
 * after a loss) into storyline steps, keeping their order.
 */
using System.Collections.Generic;
using UnityEngine;

public class StorylineDialogueWrapper {
	public enum StoryType {
		PreRace,
		PostRaceWin,
		PostRaceLose,
	}

	public static List<StorylineDialogue> GetDialogueList(StoryType TypeOfStory) {
		List<Game.StoryCutsceneRef> cuts = null;
		switch (TypeOfStory) {
			case StoryType.PreRace:
				cuts = Env.play.info.GetEventIntroSequence(Env.play.currentEvent.evt);
				break;

			case StoryType.PostRaceWin:
				cuts = Env.play.info.GetEventWinSequence(Env.play.currentEvent.evt);
				break;

			case StoryType.PostRaceLose:
				cuts = Env.play.info.GetEventLoseSequence(Env.play.currentEvent.evt);
				break;
		}

		List<StorylineDialogue> dialogues = new List<StorylineDialogue>();
		// Dialogue cuts become speeches. Presentation cuts with exactly one character become
		// single presentations, and all other presentation cuts become multi-person ones. Cuts of
		// any other type are skipped.
		for (int i = 0; i < cuts.Count; i++) {
			if (cuts[i] is Game.StoryDialogueRef) {
				dialogues.Add(new StorylineSpeech(cuts[i] as Game.StoryDialogueRef));
			} else if (cuts[i] is Game.StoryPresentationRef) {
				Game.StoryPresentationRef ob = cuts[i] as Game.StoryPresentationRef;
				if (ob.characters.Count == 1) {
					dialogues.Add(new StorylinePersonePresentation(cuts[i] as Game.StoryPresentationRef));
				} else {
					dialogues.Add(new StorylineMultiPersonePresentation(cuts[i] as Game.StoryPresentationRef));
				}
			}
		}
		return dialogues;
	}
}
