using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static GameFixture;

[Collection("Game")]
public class SharedTests
{
    [Fact]
    public void ModalShowsMessagesOptionsMenuErrorsAndTheChainWorkPanel()
    {
        StartGame();
        var modal = Static.modal;
        int closed = 0;
        modal.ShowMessage("Head", "Body", "Fine", () => closed++);
        Assert.True(modal.gameObject.activeSelf);
        Assert.Equal("Fine", Scenes.Field<Button>(modal, "okay").transform.Find("text").GetComponent<TextMeshProUGUI>().text);
        Scenes.Field<Button>(modal, "okay").onClick.Invoke();
        Assert.Equal(1, closed);
        Assert.False(modal.gameObject.activeSelf);

        int picked = 0;
        var option = new Option("One", "Two");
        Static.routines.StartCoroutine(modal.OptionResponse("Pick", "Which?", option, () => picked = 1, () => picked = 2));
        Assert.Equal("Two", Scenes.Text(modal, "option2Text"));
        Scenes.Choose(2);
        Assert.False(modal.gameObject.activeSelf);
        RunUntil(() => picked == 2);

        modal.ShowMenu();
        Assert.True(Scenes.Field<GameObject>(modal, "Menu").activeSelf);
        modal.Close();
        Assert.Equal(1, closed);

        var process = Scenes.Field<BlockchainProcess>(modal, "blockchainProcess");
        modal.ShowBlockchainProcess("Working");
        Assert.Equal("Working", Scenes.Text(process, "message"));
        RunUntil(() => Scenes.Field<Image>(process, "blocks").fillAmount > 0.05f);
        modal.EndBlockchainProcess();
        Assert.False(process.gameObject.activeSelf);

        var error = Scenes.Field<TextMeshProUGUI>(modal, "errorMessage");
        Main.Error("Broken");
        Assert.Equal("Broken", error.text);
        Assert.True(error.gameObject.activeInHierarchy);
        RunFor(4);
        Assert.True(error.gameObject.activeSelf);
        RunUntil(() => !error.gameObject.activeSelf, 3);
    }

    [Fact]
    public void WidgetsSpinFadeCountStarsAndRemoveThemselves()
    {
        StartGame();
        var root = GameHost.Inactive("Widgets");
        var spinner = Scenes.Add<Spinner>(root, "Spinner");
        var message = GameHost.Child(root, "Message");
        var animator = message.AddComponent<Animator>();
        message.AddComponent<TextMeshProUGUI>();
        var gameMessage = message.AddComponent<GameMessage>();
        var stars = Scenes.Add<StarArc>(root, "Stars");
        var icon = Scenes.Add<ReturnIcon>(root, "Return");
        var fog = Scenes.Add<FogFloating>(root, "Fog");
        Scenes.Finish(root);
        var notice = UnityEngine.Object.Instantiate(Scenes.ClipboardNotice(), root.transform).GetComponent<SpriteRenderer>();
        RunFor(0.1);

        Assert.False(spinner.gameObject.activeSelf);
        spinner.Spin();
        RunFor(0.2);
        Assert.NotEqual(0, spinner.transform.localEulerAngles.z);
        spinner.Stop();
        Assert.False(spinner.gameObject.activeSelf);

        gameMessage.ShowMessage("Hello");
        Assert.Equal("Hello", message.GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("FadeIn", animator.triggers.Last());
        RunUntil(() => animator.triggers.Last() == "FadeOut", 4);

        stars.SetStarCount(8);
        Assert.Equal(6, Scenes.Stars(stars));
        Assert.Equal("+2", Scenes.Text(stars, "extraCounter"));
        stars.decrease();
        stars.decrease();
        Assert.Equal("", Scenes.Text(stars, "extraCounter"));

        icon.SetCompletionPercent(0.5f);
        Assert.Equal(new Vector3(1.5f, 1.5f, 1), icon.transform.localScale);
        Assert.True(notice.color.a < 1);
        RunUntil(() => notice == null, 3, "notice removed");
        Assert.True(Scenes.Field<Transform>(fog, "fog1").localPosition.x > 0);
        Assert.True(Scenes.Field<Transform>(fog, "fog2").localPosition.x < 0);
    }

    [Fact]
    public void StorageKeepsUserMovesAndBurnListsAcrossARestartAndHidesThem()
    {
        var user = NewPlayer(Unique("sto"), savePassword: true);
        Storage.saveLastMove("game42", RSBE.TYPE.PAPER, 17);
        Static.BurnLists["game42"] = new() { 17, 18 };
        Storage.saveBurnCards();
        Restart();
        Storage.Init();
        Storage.LoadUserData();
        Assert.Equal(user.username, Static.username);
        Assert.Equal(user.publickey, Static.walletAddress);
        Assert.True(Storage.SavePW);
        Assert.Equal(RSBE.TYPE.PAPER, Storage.getLastMoveType("game42"));
        Assert.Equal(17, Storage.getLastMoveID("game42"));
        Assert.Equal(new[] { 17, 18 }, Static.BurnLists["game42"]);
        Storage.clearLastMove("game42");
        Assert.Equal(RSBE.TYPE.NONE, Storage.getLastMoveType("game42"));
        Assert.Equal(-1, Storage.getLastMoveID("game42"));

        var file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "prefs.json"));
        foreach (var secret in new[] { user.username, user.email, user.publickey, Static.PrivateKey.Substring(2), "secret" + user.username, "game42" })
            Assert.DoesNotContain(secret, file);
    }

    [Fact]
    public void EveryKeyTheScriptsSayHasEnglishTextAndAnUnknownKeyComesBack()
    {
        Lang.Initialize();
        var src = Path.Combine(AppContext.BaseDirectory, "../../../../src");
        var keys = Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories)
            .SelectMany(f => Regex.Matches(File.ReadAllText(f), "Lang\\.Say\\(\"([^\"]+)\"\\)").Select(m => m.Groups[1].Value))
            .Concat(RSBE.CardStringTypes).Distinct().ToList();
        Assert.True(keys.Count > 80);
        Assert.Equal("", Logged(() => keys.ForEach(key => Assert.False(string.IsNullOrWhiteSpace(Lang.Say(key))))));
        Assert.Equal("Scissors", Lang.Say(RSBE.TypeToName(RSBE.TYPE.SCISSORS)));
        Assert.Equal("Wrong Wallet", Lang.Say("wrong_wallet_header"));
        string unknown = null;
        Assert.Contains("Invalid language key: [no_such_key]", Logged(() => unknown = Lang.Say("no_such_key")));
        Assert.Equal("no_such_key", unknown);
    }

    [Fact]
    public void DebugPanelTogglesSelfChecksPassTimerCountsDownAndDropdownSampleShowsValues()
    {
        StartGame();
        Static.BurnLists["x"] = new() { 1 };
        DebugPanel.Watch("answer", 42);
        var panel = DebugPanel.shared;
        Input.PressKey(KeyCode.BackQuote);
        RunFor(0.05);
        Assert.True(Scenes.Field<GameObject>(panel, "panel").activeSelf);
        Assert.Contains("BurnList Count: 1", Scenes.Field<Text>(panel, "textBox").text);
        Assert.Contains("[answer, 42]", Scenes.Field<Text>(panel, "textBox").text);
        Input.PressKey(KeyCode.BackQuote);
        RunFor(0.05);
        Assert.False(panel.active);

        var log = Logged(() => Scenes.Build<Tests>("SelfChecks").SendMessage("Start"));
        Assert.Equal(4, Regex.Matches(log, "Test \\w+ passed\\.").Count);
        Assert.DoesNotContain("failed.", log);

        var root = GameHost.Inactive("TimerScene");
        var testTimer = Scenes.Add<TestTimer>(root, "TestTimer");
        testTimer.text = Scenes.Add<Text>(root, "Text");
        var timer = Scenes.Add<UTimer>(testTimer.gameObject, "UTimer");
        Scenes.Wire(timer, "duration", 1.5f);
        timer.onTimeUp.AddListener(testTimer.TestTimeup);
        Scenes.Finish(root);
        RunFor(0.1);
        Assert.Equal("0:02", testTimer.text.text);
        RunUntil(() => testTimer.text.text == "TIMES UP", 3);

        var sample = Scenes.Build<DropdownSample>("Dropdowns");
        Scenes.Field<TMP_Dropdown>(sample, "dropdownWithPlaceholder").AddOptions(new() { "a", "b", "c" });
        Scenes.Field<TMP_Dropdown>(sample, "dropdownWithPlaceholder").value = 2;
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n0 - 2", Scenes.Text(sample, "text"));
    }
}
