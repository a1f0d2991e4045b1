using System.Collections.Generic;
using Game;
using UnityEngine;
using Xunit;

public class DialogsTests
{
	[Fact]
	public void A_yes_no_message_box_calls_the_handler_of_the_button_pressed_and_closes()
	{
		GameRun.Start(GameRun.NewDataFolder());
		DialogBuilder.Root();
		List<string> calls = new List<string>();

		UIMessages.CreateYesNoQuestionMessage("Sure?", "QUESTION", () => calls.Add("yes"), () => calls.Add("no"));
		YesNoContent first = DialogBuilder.Content<YesNoContent>();
		UIMessages.CreateYesNoQuestionMessage("Really?", "QUESTION", () => calls.Add("yes"), () => calls.Add("no"));
		YesNoContent second = DialogBuilder.Content<YesNoContent>();
		Assert.Equal("Really?", second.LabelText.text);

		second.ButtonNo.OnClick();
		Assert.Same(first, DialogBuilder.Content<YesNoContent>());
		first.ButtonYes.OnClick();

		Assert.Equal(new[] { "no", "yes" }, calls);
		Assert.Equal(0, UIMessages.GetMessageBoxesStackLength());
		Assert.Null(DialogBuilder.ShownBox());
		Assert.Empty(DialogBuilder.Errors);
	}
}
