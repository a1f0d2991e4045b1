/*
 * Plain data copied from reference records for the storyline screen: a character's texts and image
 * paths, a team colour set, and three kinds of cutscene step. The steps share StorylineDialogue as
 * their base, which lets them sit in one list, and they share its image path prefix. Each
 * constructor reads its reference record once and keeps only what a presenter shows.
 */
using Game;
using System.Collections.Generic;
using UnityEngine;

public class StorylineDialoguePersonage {
	public string Name;
	public string Description;
	public string FullImagePath;
	public string FullImageShadowPath;
	public string HeadImagePath;
	public float HorizontalOffset;

	public StorylineDialoguePersonage(StoryCharacterRef charRef) {
		Name = charRef.name;
		Description = charRef.description;
		FullImagePath = charRef.fullImage;
		FullImageShadowPath = charRef.fullImageShadow;
		HeadImagePath = charRef.headImage;
		HorizontalOffset = charRef.horizontalOffset;
	}
}

public class StorylineColors {
	public Color[] Colors;

	public StorylineColors(params Color[] colors) {
		Colors = colors;
	}

	/// <summary>
	/// Takes exactly the first four team colours; a list with fewer than four entries throws, and
	/// extra entries are ignored.
	/// </summary>
	public StorylineColors(List<ColorRef> teamColors) {
		Colors = new Color[] {
		   teamColors[0].RGB(),
		   teamColors[1].RGB(),
		   teamColors[2].RGB(),
		   teamColors[3].RGB()
		};
	}
}

public class StorylineSpeechElement {
	public WhoTold Who;
	public string Text;
	public float Duration;

	public StorylineSpeechElement(WhoTold who, string text, float duration) {
		Who = who;
		Text = text;
		Duration = duration;
	}
}

public class StorylineDialogue {
	/// <summary>
	/// Prefix for every storyline Resources path; presenters prepend it to the relative paths held
	/// in StorylineDialoguePersonage.
	/// </summary>
	public static string STORYLINE_ImagesPrePath = "Images/Storyline/";
}

// Кастомное представление о чём-либо в общем (игра с игроком, фактически). Просто одна голова.
public class StorylinePersonePresentation : StorylineDialogue {
	public StorylineDialoguePersonage Persone;
	public StorylineColors TeamColors;

	public StorylinePersonePresentation(StoryPresentationRef cutRef) {
		// Only the first character is read; the wrapper picks this class when there is exactly
		// one.
		Persone = new StorylineDialoguePersonage(cutRef.characters[0]);
		TeamColors = new StorylineColors(cutRef.teamColors);
	}
}

// Кастомное представление о чём-либо в общем (команда и 2-3 бойца). Много голов.
public class StorylineMultiPersonePresentation : StorylineDialogue {
	public List<StorylineDialoguePersonage> Persones;
	public string TierName;
	public string TeamName;

	// Чтоб не было отличия, в конце концов просто будем использовать разные Front-end, делая вид, что данные одни и те же.
	public StorylineMultiPersonePresentation(StoryPresentationRef cutRef) {
		TeamName = cutRef.teamName;
		// The tier label comes from the first character alone, so the list must not be empty.
		TierName = UIUtils.GetTierName(cutRef.characters[0].tier, true);
		Persones = new List<StorylineDialoguePersonage>();
		for (int i = 0; i < cutRef.characters.Count; i++) {
			Persones.Add(new StorylineDialoguePersonage(cutRef.characters[i]));
		}
	}
}

// Кастомная речь. Один или два (в конце диалога) человека. Есть текст.
public class StorylineSpeech : StorylineDialogue {
	public StorylineDialoguePersonage LeftPersone;
	public StorylineDialoguePersonage RightPersone;
	public List<StorylineSpeechElement> Texts;
	public StorylineColors TeamColors;

	public StorylineSpeech(StoryDialogueRef cutRef) {
		Dialogue diag = cutRef.GetDialogue(Env.play.reference);
		List<Dialogue.Replic> replics = diag.replics;
		Texts = new List<StorylineSpeechElement>();
		TeamColors = new StorylineColors(cutRef.teamColors);

		LeftPersone = null;
		RightPersone = null;

		// Holds the first speaker only; it is set once, and every later replic is compared against
		// it.
		StoryCharacterRef curChar = null;
		// Sorts replics by speaker: the first speaker goes left and anyone else goes right, with
		// RightPersone set to the first speaker who is not the left one. E.g. speakers A, B, A, C
		// give Left A, Right B and sides L, R, L, R, so C's lines show on the right but C gets no
		// personage. With no replics both sides stay null and Texts stays empty.
		for (int i = 0; i < replics.Count; i++) {
			Dialogue.Replic curReplic = replics[i];
			if (LeftPersone == null) {
				curChar = curReplic.character;
				LeftPersone = new StorylineDialoguePersonage(curChar);
				Texts.Add(new StorylineSpeechElement(WhoTold.LeftPersonage, curReplic.textLocalized, curReplic.durationSec));
			} else if (curChar.Equals(curReplic.character)) {
				Texts.Add(new StorylineSpeechElement(WhoTold.LeftPersonage, curReplic.textLocalized, curReplic.durationSec));
			} else {
				if (RightPersone == null) {
					RightPersone = new StorylineDialoguePersonage(curReplic.character);
				}
				Texts.Add(new StorylineSpeechElement(WhoTold.RightPersonage, curReplic.textLocalized, curReplic.durationSec));
			}
		}
	}
}
