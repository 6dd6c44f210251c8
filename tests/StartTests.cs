using UnityEngine;
using Xunit;

[Collection("Game")]
public class StartTests
{
    [Fact]
    public void SplashLoadsMainWhichReadsLanguageAndStoredUserThenMainMenu()
    {
        GameFixture.Restart();
        // Storage is initialized before the Static fields are set and saved, so that starting the
        // game has a stored user to read back.
        Storage.Init();
        Static.username = "ada";
        Static.email = "ada@example.com";
        Static.walletAddress = "0xabc";
        Static.PrivateKey = "0x123";
        Storage.SaveUserData();

        GameFixture.StartGame();

        // Starting the game should end on the main menu with the saved user restored, the language
        // strings loaded, and the modal created but hidden.
        Assert.Equal("MainMenu", GameFixture.ActiveScene);
        Assert.Equal("ada", Static.username);
        Assert.Equal("0xabc", Static.walletAddress);
        Assert.True(Storage.UserDataExists());
        Assert.Equal("Wrong Wallet", Lang.Say("wrong_wallet_header"));
        Assert.NotNull(Static.modal);
        Assert.False(Static.modal.gameObject.activeSelf);
    }
}
