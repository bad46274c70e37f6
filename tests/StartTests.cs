using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartReachesTheMainMenuWithANewSavedProfile()
	{
		Play.NewDevice();

		Assert.Equal("$500", Play.Label("Welcome/Panel/Funds"));
		Assert.True(UnityEngine.PlayerPrefs.HasKey("save"));
	}
}
