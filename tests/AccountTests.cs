/*
 * Drives the account screens end to end against the in-process game server: deleting the stored
 * user, registering, entering a private key, logging in, resetting a password, quick login and
 * logging out. Each test prepares device and server state through GameFixture helpers such as
 * NewPlayer, ClearDevice and SignIn, then starts a scene and calls controller methods directly.
 * Server replies arrive asynchronously, so after each step the test waits with RunUntil for a
 * modal header, a message or a scene change. Assertions then compare the client's Static and
 * Storage state with the user records in GameServer, taking GameServer.Lock wherever a server
 * record is read or changed.
 */
using System;
using System.Linq;
using Nethereum.Hex.HexConvertors.Extensions;
using Nethereum.Signer;
using ServerStandIn;
using UnityEngine;
using Xunit;
using static GameFixture;

/// <summary>
/// Tests in the same xUnit collection never run in parallel, which these tests need because they
/// share static state such as Static fields, stored prefs and the active scene.
/// </summary>
[Collection("Game")]
public class AccountTests
{
    [Fact]
    public void MainMenuShowsVersionQuickLoginWithSavedPasswordAndDeletesAfterTwoConfirmations()
    {
        // With the password saved on the device, the main menu is expected to offer the quick
        // login button.
        NewPlayer(Unique("mira"), savePassword: true);
        var menu = Scenes.StartAtMainMenu();
        Assert.EndsWith("Version 0.1.5", Scenes.Text(menu.controller, "version"));
        var quickLogin = Scenes.Field<GameObject>(menu.controller, "QuickLoginButton");
        Assert.True(quickLogin.activeSelf);

        // Deleting needs two confirmations: the first choice only leads to a second modal warning
        // that keys will be replaced, and only the second choice removes the user and hides quick
        // login.
        menu.controller.DeleteUserPressed();
        Scenes.Choose(2);
        RunUntil(() => Scenes.ModalHeader == "Keys Will Be Replaced");
        Scenes.Choose(2);
        RunUntil(() => !quickLogin.activeSelf);
        Assert.False(Scenes.ModalOpen);
        // Restarting and reloading through Storage.Init and LoadUserData shows that the deletion
        // reached stored data, not just the in-memory fields: the username comes back empty and no
        // wallet data is left.
        Restart();
        Storage.Init();
        Storage.LoadUserData();
        Assert.Equal("", Static.username);
        Assert.False(Storage.WalletDataExists());

        // With no wallet left on the device, opening login is expected to ask about the missing
        // private key, and the second choice there leads to registration.
        menu = Scenes.StartAtMainMenu();
        Assert.False(Scenes.Field<GameObject>(menu.controller, "QuickLoginButton").activeSelf);
        menu.controller.OpenLogin();
        RunUntil(() => Scenes.ModalHeader == Lang.Say("no_private_key_on_device_header"));
        Scenes.Choose(2);
        RunUntil(() => Scenes.ModalHeader == Lang.Say("REGISTRATION"));
    }

    /// <summary>The main menu with the login form open, a wallet being stored on the device.</summary>
    static Scenes.MainMenu OpenLoginForm()
    {
        var menu = Scenes.StartAtMainMenu();
        menu.controller.OpenLogin();
        // The device must already hold a wallet, as NewPlayer provides; otherwise OpenLogin raises
        // the missing-key modal and the login panel never becomes active.
        RunUntil(() => menu.loginMenu.gameObject.activeSelf);
        return menu;
    }

    static void OpenRegisterForm(Scenes.MainMenu menu)
    {
        // OpenRegistration(false) first raises a modal, and the panel only becomes active after
        // its second choice; RunFor then advances the game a little more before callers type into
        // the form.
        menu.controller.OpenRegistration(false);
        Scenes.Choose(2);
        RunUntil(() => menu.registerMenu.gameObject.activeSelf);
        RunFor(0.05);
    }

    [Fact]
    public void RegisterChecksEachFieldThenMakesWalletSignsUpAndEntersGameMenu()
    {
        ClearDevice();
        var menu = Scenes.StartAtMainMenu();
        var reg = menu.register;
        OpenRegisterForm(menu);
        string name = Unique("neo");
        // Each Fill call below corrects one more field than the one before, so the message shows
        // the first rule the form finds broken, in the order username length, empty e-mail,
        // malformed e-mail, password length, mismatch.
        string Message() => Scenes.Text(reg, "validationMessage");
        void Fill(string user, string email, string pw, string repeat)
        {
            Scenes.Type(reg, "username", user); Scenes.Type(reg, "email", email);
            Scenes.Type(reg, "password", pw); Scenes.Type(reg, "passwordRepeat", repeat);
            reg.Register();
        }
        Fill("ab", "", "", ""); Assert.Equal(Lang.Say("username_length_error"), Message());
        Fill(name, "", "", ""); Assert.Equal(Lang.Say("email_empty"), Message());
        Fill(name, "neo@", "", ""); Assert.Equal(Lang.Say("email_invalid"), Message());
        Fill(name, name + "@example.com", "abc", ""); Assert.Equal(Lang.Say("password_length_error"), Message());
        Fill(name, name + "@example.com", "secret1", "secret2"); Assert.Equal(Lang.Say("password_mismatch"), Message());

        // Clearing the address first lets the later check show that registration itself set it to
        // the address sent to the server.
        Static.walletAddress = null;
        Fill(name, name + "@example.com", "secret1", "secret1");
        // Sign-up goes through the server, so the wait covers both the scene switch and the loaded
        // player data.
        RunUntil(() => ActiveScene == "GameMenu" && Static.playerData != null, 15, "GameMenu");
        // The server record must hold the client's 0x-prefixed wallet address, the hash of the
        // password rather than the text, and the starting number of cards for a type.
        var user = GameServer.Users.Single(u => u.username == name);
        Assert.StartsWith("0x", user.publickey);
        Assert.Equal(Static.walletAddress, user.publickey);
        Assert.Equal(Hasher.Hash("secret1"), user.passwordHash);
        Assert.Equal(GameServer.StartingCardsPerType, Static.playerData.stock[RSBE.TYPE.PAPER].Count);

        // A fresh device registering another username with the same e-mail must be refused; the
        // server's text is shown as it comes, not through Lang.
        ClearDevice();
        menu = Scenes.StartAtMainMenu();
        reg = menu.register;
        OpenRegisterForm(menu);
        Fill(Unique("other"), name + "@example.com", "secret1", "secret1");
        RunUntil(() => Message() == "E-mail already registered");
    }

    [Fact]
    public void PrivateKeyGivesItsAddressAndGoesOnToLoginWhileABadKeyIsRefused()
    {
        ClearDevice();
        var menu = Scenes.StartAtMainMenu();
        menu.controller.OpenLogin();
        // With ClearDevice leaving no wallet, OpenLogin raises a modal whose first choice opens
        // the private key form.
        RunUntil(() => Scenes.ModalOpen);
        Scenes.Choose(1);
        RunUntil(() => menu.cryptoMenu.gameObject.activeSelf);

        // A key with non-hex characters is refused at once, with no server round trip to wait for.
        Scenes.Type(menu.crypto, "privateKey", "0x12zz");
        menu.crypto.OnSubmitPressed();
        Assert.Equal(Lang.Say("invalid_private_key"), Scenes.Text(menu.crypto, "validationMessage"));

        // A freshly generated key, written as hex with its 0x prefix, must give the same address
        // that Nethereum derives for it, after which the key form closes and the login form opens.
        var key = EthECKey.GenerateKey();
        Scenes.Type(menu.crypto, "privateKey", key.GetPrivateKeyAsBytes().ToHex(true));
        menu.crypto.OnSubmitPressed();
        Assert.Equal(key.GetPublicAddress(), Static.walletAddress);
        RunUntil(() => menu.loginMenu.gameObject.activeSelf);
        Assert.False(menu.cryptoMenu.gameObject.activeSelf);
    }

    [Fact]
    public void LoginChecksFieldsRefusesWrongPasswordThenSavesPasswordAndLoadsPlayer()
    {
        var user = NewPlayer(Unique("lia"));
        var menu = OpenLoginForm();
        string Message() => Scenes.Text(menu.login, "validationMessage");
        // NewPlayer leaves the e-mail on the device, so the login form comes up with it filled in.
        Assert.Equal(user.email, Scenes.Field<TMPro.TMP_InputField>(menu.login, "email").text);

        // A short password is refused locally at once; a wrong one of valid length goes to the
        // server, so login_failed only appears after a wait.
        Scenes.Type(menu.login, "password", "abc");
        menu.login.LoginPressed();
        Assert.Equal(Lang.Say("password_length_error"), Message());
        Scenes.Type(menu.login, "password", "wrong-password");
        menu.login.LoginPressed();
        RunUntil(() => Message() == Lang.Say("login_failed"));

        // The password these fixtures' users log in with is "secret" plus the username; the first
        // choice on the Save Password question is expected to turn Storage.SavePW on.
        Scenes.Type(menu.login, "password", "secret" + user.username);
        menu.login.LoginPressed();
        RunUntil(() => Scenes.ModalHeader == Lang.Say("Save Password"));
        Scenes.Choose(1);
        RunUntil(() => ActiveScene == "GameMenu" && Static.playerData != null, 10, "GameMenu");
        Assert.False(Scenes.ModalOpen);
        Assert.True(Storage.SavePW);
        Assert.Equal(user.stars, Static.playerData.stars);
        // The loaded stock is expected to hold nine cards over all types.
        Assert.Equal(9, Static.playerData.stock.Values.Sum(list => list.Count));
    }

    [Fact]
    public void ServerKeyUnlikeTheDevicesWalletLogsOut()
    {
        var user = NewPlayer(Unique("eve"));
        // Under the server lock the user's server address is swapped for a fresh one, so it no
        // longer matches the wallet NewPlayer stored on the device.
        lock (GameServer.Lock) user.publickey = EthECKey.GenerateKey().GetPublicAddress();
        StartGame();
        // automateLogin is a coroutine, so it is posted to the engine and started on
        // Static.routines; the client must then warn about the wrong wallet, end the session so
        // the server holds no tokens for the user, clear the player data and return to MainMenu.
        Engine.Post(() => Static.routines.StartCoroutine(Roshambo.Networking.ServerManager.automateLogin(user.email, "secret" + user.username)));
        RunUntil(() => Scenes.ModalHeader == Lang.Say("wrong_wallet_header"));
        RunUntil(() => user.tokens.Count == 0);
        Assert.Null(Static.playerData);
        Assert.Equal("MainMenu", ActiveScene);
    }

    [Fact]
    public void QuickLoginWithSavedPasswordReachesGameMenu()
    {
        NewPlayer(Unique("quin"), savePassword: true);
        var menu = Scenes.StartAtMainMenu();
        menu.controller.QuickLogin();
        // The saved password alone must get the player from the main menu into GameMenu with
        // player data loaded.
        RunUntil(() => ActiveScene == "GameMenu" && Static.playerData != null, 10, "GameMenu");
    }

    [Fact]
    public void ForgottenPasswordIsResetWithTheIssuedCode()
    {
        var user = NewPlayer(Unique("rex"));
        var menu = OpenLoginForm();
        // Clearing Static.email and typing the address in upper case makes the reset use the
        // field's text, which differs in case from the stored address; the server must still file
        // the code under the stored address, as the lookup below expects.
        Static.email = "";
        Scenes.Type(menu.login, "email", user.email.ToUpper());
        menu.login.ResetPressed();
        RunUntil(() => Scenes.ModalHeader == Lang.Say("reset_header"));
        Scenes.Choose(2);
        RunUntil(() => Scenes.ModalMessage == Lang.Say("reset_confirmation"));
        string code;
        lock (GameServer.Lock) code = GameServer.ResetCodes[user.email];

        // A wrong code must fail before the issued one is tried with the same new password fields.
        Scenes.Type(menu.reset, "verifyCode", "000");
        Scenes.Type(menu.reset, "newPassword", "fresh-pass");
        Scenes.Type(menu.reset, "passwordRepeat", "fresh-pass");
        menu.reset.submitPressed();
        RunUntil(() => Scenes.Text(menu.reset, "validationMessage") == Lang.Say("reset_failed"));
        Scenes.Type(menu.reset, "verifyCode", code);
        menu.reset.submitPressed();
        RunUntil(() => Scenes.Text(menu.reset, "validationMessage") == Lang.Say("reset_success"));

        // After the reset the old password is refused and the new one reaches the Save Password
        // question, showing that the server's password changed.
        Scenes.Type(menu.login, "password", "secret" + user.username);
        menu.login.LoginPressed();
        RunUntil(() => Scenes.Text(menu.login, "validationMessage") == Lang.Say("login_failed"));
        Scenes.Type(menu.login, "password", "fresh-pass");
        menu.login.LoginPressed();
        RunUntil(() => Scenes.ModalHeader == Lang.Say("Save Password"));
    }

    [Fact]
    public void LogOutEndsSessionAndTutorialGoesHome()
    {
        var user = NewPlayer(Unique("tom"));
        SignIn(user);
        TutorialController tutorial = null;
        // The builder registered in OnLoad runs when the Tutorial scene loads and captures its
        // controller so the test can press Home; it must be set before TutorialPressed.
        OnLoad["Tutorial"] = () => tutorial = Scenes.Add<TutorialController>(Scenes.Finish(GameHost.Inactive("Tutorial")), "Controller");
        // Passing true lets Unity find the ModalMenu even while it sits on an inactive object.
        var modalMenu = Static.modal.GetComponentInChildren<ModalMenu>(true);
        modalMenu.TutorialPressed();
        RunUntil(() => ActiveScene == "Tutorial");
        tutorial.HomePressed();
        RunUntil(() => ActiveScene == "GameMenu");

        // Logging out must bring the player back to MainMenu and leave the server with no tokens
        // for the user.
        modalMenu.LogOutPressed();
        RunUntil(() => ActiveScene == "MainMenu" && user.tokens.Count == 0);
    }
}
