/*
 * Drives the Title scene through clicks, typed text and direct method calls, and checks the
 * results. The checks read the first account's stored data, the scene name and the active panels.
 * Several tests run in two stages: the first stage sets up account state, and the second expects
 * that state. For example, a returning account skips setup and goes to Main.
 */
using System;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TitleTests : GameTest
{
    [Fact]
    public void StartOpensSettingsForANewAccountAndLoadsMainForAReturningOne()
    {
        // On a fresh account, start disables and enlarges the button and opens the initial
        // settings instead of leaving the scene.
        Run("click startButton");
        Assert.False(Find("startButton").GetComponent<Button>().interactable);
        Assert.Equal(1.05f, Find("startButton").transform.localScale.x, 3);
        Assert.True(Find("initialSettingPanel").activeSelf);
        Assert.Equal("Title", Engine.sceneName);

        Run("call TitleManager.StartGame");
        Run("click backToMenuButton");
        // Setting a LoginDate makes the account look like a returning one for the next start.
        Account("first").Data["LoginDate"] = "20000101";
        Player.Find<Button>("startButton").onClick.Invoke();
        var slider = Player.Find<Slider>("loadingSlider");
        var loadPanel = Find("loadPanel");
        var shown = 0f;
        // Loading runs over several frames, so it steps at most 60 frames while still on Title. It
        // records the highest slider value seen while the load panel was visible, which shows that
        // progress was displayed before Main loaded.
        for (var i = 0; i < 60 && Engine.sceneName == "Title"; i++)
        {
            Player.Frames(1);
            shown = loadPanel.activeSelf ? Math.Max(shown, slider.value) : shown;
        }
        Assert.InRange(shown, 0.1f, 1f);
        Assert.Equal("Main", Engine.sceneName);
        // A returning login overwrites LoginDate with today's date in yyyyMMdd form.
        Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), Account("first").Data["LoginDate"]);
    }

    [Fact]
    public void SettingsSaveNothingUntilNameAndBirthdayAreValid()
    {
        Run("click startButton");
        Run("type nameInputField Al");
        Run("type birthmonthInputField 5");
        Run("click settingButton");
        // With a two-letter name and no birth day, both caution texts show and nothing is written
        // to the account.
        Assert.True(Find("cautionTexts0").activeSelf);
        Assert.True(Find("cautionTexts1").activeSelf);
        Assert.Empty(Account("first").Data);

        Run("type nameInputField Alice");
        Run("type birthdayInputField 3");
        Run("click settingButton");
        var account = Account("first");
        // A valid submission writes the starting level and experience and the birthday fields,
        // sets the display name, and grants 250000 of currency MN.
        Assert.Equal("1", account.Data["Level"]);
        Assert.Equal("0", account.Data["Exp"]);
        Assert.Equal("5", account.Data["Birth Month"]);
        Assert.Equal("3", account.Data["Birth Day"]);
        Assert.Equal("Alice", account.DisplayName);
        Assert.Equal(250000, account.VirtualCurrency["MN"]);
        Assert.False(Find("initialSettingPanel").activeSelf);
        Assert.True(Find("initialSettingPanel2").activeSelf);
    }

    [Fact]
    public void PetChoiceAndShortcutsLoadMain()
    {
        Run("call TitleManager.StartSetting");
        Assert.True(Find("initialSettingPanel").activeSelf);

        Run("click startButton");
        // Choosing pet two stores it as the string "2" and moves straight to Main.
        Run("call TitleManager.PetNumberTwo");
        Assert.Equal("2", Account("first").Data["PetNum"]);
        Assert.Equal("Main", Engine.sceneName);

        Run("click backToMenuButton");
        Run("call TitleManager.StartGame");
        Assert.Equal("Main", Engine.sceneName);
    }

    [Fact]
    public void DebugLogIsOnOnlyInTheEditor()
    {
        Player.Start(true);
        Assert.True(Debug.unityLogger.logEnabled);
        Player.Start(false);
        Assert.False(Debug.unityLogger.logEnabled);
    }

    [Fact]
    public void PlayFabControllerLogsInAndInitializesThePlayer()
    {
        var title = Live<TitleManager>();
        // A nonzero start value shows that login resets enterInt to 0 for an account with no data.
        title.enterInt = 5;
        Run("call PlayFabController.Login");
        Assert.Equal(0, title.enterInt);

        Run("type nameInputField Alice");
        Run("call PlayFabController.InitPlayer");
        var account = Account("first");
        Assert.Equal(new[] { "0", "0", "0" }, new[] { account.Data["Money"], account.Data["Rank"], account.Data["Exp"] });
        Assert.Equal("Alice", account.DisplayName);

        // After InitPlayer has written Money, Rank and Exp, a second login sets enterInt to 1.
        Run("call PlayFabController.Login");
        Assert.Equal(1, title.enterInt);
    }

    [Fact]
    public void SoundPlaysOnButtonsAndOneSoundObjectOutlivesTheScenes()
    {
        Run("click startButton");
        // Reads the private audioSource field of the SE singleton to check that the click sound
        // started.
        var source = Field<AudioSource>(SE.Instance, "audioSource");
        Assert.Equal("ButtonClick", source.clip.name);
        Assert.True(source.isPlaying);

        Run("call TitleManager.StartGame");
        Assert.Contains(Engine.objects, o => o.name == "BGM");
        Run("click backToMenuButton");
        // After a round trip through Main, exactly one SE object exists, so the sound object is
        // not duplicated when Title loads again.
        Assert.Single(Engine.objects, o => o.name == "SE");
        Run("click startButton");
        Assert.Equal("Main", Engine.sceneName);
    }
}
