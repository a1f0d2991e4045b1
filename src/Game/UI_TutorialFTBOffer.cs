/*
 * Exclusion subtype with two callbacks, each defaulting to a no-op.
 */
using System;

namespace Game
{
public class UI_TutorialFTBOffer : Exclusion
{
	public System.Action onOfferOpened = () => {};
	public System.Action onBikeEquipped = () => {};
}

}
