/*
 * Holds a list of Replic entries, each with a character reference, a duration in seconds and
 * localized text.
 */
using System.Collections.Generic;

namespace Game
{
public class Dialogue
{
	public List<Replic> replics = new List<Replic>();

	public struct Replic
	{
		public
			StoryCharacterRef character;
		public
			float durationSec;
		public
			string textLocalized;
	}
}

}
