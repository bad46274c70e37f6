using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SaveTests
{
	[Fact]
	public void EncryptedSaveDecryptsWithItsPasswordAndSalt()
	{
		byte[] salt = Encoding.UTF8.GetBytes("saltsalt");
		string secret = SSTools.Encrypt("{\"funds\":1200}", "key", salt);

		Assert.NotEqual("{\"funds\":1200}", secret);
		Assert.Equal("{\"funds\":1200}", SSTools.Decrypt(secret, "key", salt));
	}
}
