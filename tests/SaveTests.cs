using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
	[Fact]
	public void AnAlteredSaveIsRefusedAndANewProfileIsMade()
	{
		Play.NewDevice();
		Play.Do("click Ok", "click Depot", "frames 60", "click Burner", "frames 5", "click Buy", "frames 30");
		// The save is changed under its own key and serial: it decrypts, but its MD5 no longer matches.
		string key = "SS" + PlayerPrefs.GetString("uniqueid");
		byte[] salt = SSTools.GetBytes(PlayerPrefs.GetString("serial"));
		string save = SSTools.Decrypt(PlayerPrefs.GetString("save"), key, salt);
		Assert.Contains("\"Version\"", save);
		PlayerPrefs.SetString("save", SSTools.Encrypt(save.Replace("\"Version\"", "\"Version\" "), key, salt));
		PlayerPrefs.Save();

		Play.Restart();

		Assert.Equal("$500", Play.Label("Welcome/Panel/Funds"));
		Assert.Null(GameObject.Find("Depot/Burner"));
	}
}
