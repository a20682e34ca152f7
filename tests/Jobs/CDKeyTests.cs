using UnityEngine;
using Xunit;

// The CD key screen (scene 0), through enterCDKey as the start joins it. No test makes or uses the real key.
public class CDKeyTests : HostTest
{
	[Fact]
	public void WrongKeyPlaysTheWarningAndLoadsNoLevel()
	{
		CDKeyScene.Register();
		Load("cdkey");
		enterCDKey screen = Find<enterCDKey>();

		screen.cdkeylabel.text = "123";
		screen.SendMessage("OnClick");
		Player.RunFrames(2);

		Assert.True(screen.wrongAnswer.animation.isPlaying);
		Assert.Equal(0, Application.loadedLevel);
		Assert.Equal(new[] { "cdkey" }, Player.LoadedLevels);
		Assert.False(PlayerPrefs.HasKey("CDKey"));
	}

	[Fact]
	public void StoredKeyIsShownMaskedAndAWrongOneLoadsNothing()
	{
		PlayerPrefs.SetString("CDKey", "ABCDEFGH1234");
		CDKeyScene.Register();
		Load("cdkey");

		Assert.Equal("********1234", Find<enterCDKey>().cdkeylabel.text);
		Assert.Equal(0, Application.loadedLevel);
	}
}
