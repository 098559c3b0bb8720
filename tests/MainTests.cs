/*
 * Main-screen tests. Each test starts from the fresh title screen set up by the GameTest
 * constructor and usually creates a player with NewPlayer. It then drives the UI through
 * Player.Run commands and checks the results in three places: scene objects found by name, their
 * TextMeshPro texts, and the account records held by the static PlayFabServer. Panels count as
 * open or closed by their x scale (1 or 0) in some tests and by activeSelf in others. ReturnWith
 * writes user data to the server while the player is back on the title screen, so the next start
 * of the main screen reads it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cinemachine;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using Unity.Collections;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainTests : GameTest
{
    /// <summary>
    /// Find takes the last-created object with this name, so after a scene reload the newest copy
    /// is measured; only the x component is read.
    /// </summary>
    static float Scale(string name) => Find(name).transform.localScale.x;

    static List<string> Cards(string content)
    {
        // Each direct child of the content object is a card, and each child of a card must carry a
        // TextMeshProUGUI, or this throws. The texts come out card by card in child order, so one
        // friend card gives two strings: name, then last login.
        return Find(content).transform.Cast<Transform>().SelectMany(card => card.Cast<Transform>()).Select(t => t.GetComponent<TextMeshProUGUI>().text).ToList();
    }

    // The game's Debug output while the action runs.
    static string Logged(Action action)
    {
        // Debug.Log in this setup writes to Console, so swapping Console.Out captures it; the
        // original writer is put back after the action.
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        // Logging is forced on before the action and stays on afterwards.
        Debug.unityLogger.logEnabled = true;
        action();
        Console.SetOut(console);
        return output.ToString();
    }

    // Leaves the main screen and comes back as a returning player, with this user data saved meanwhile.
    static void ReturnWith(Dictionary<string, string> data)
    {
        // The device id is still the one NewPlayer set, so the start below logs the same account
        // back in. The data is written between leaving and starting, so the main screen reads it
        // on load.
        Run("click backToMenuButton");
        foreach (var pair in data)
        {
            Account("first").Data[pair.Key] = pair.Value;
        }
        Run("click startButton");
        Assert.Equal("Main", Engine.sceneName);
    }

    [Fact]
    public void StatusShowsAndEachOwnedPetStandsOnceAtItsPlace()
    {
        NewPlayer("first", "Alice");
        // A new account starts with 250000 of the MN currency at level 1.
        Assert.Equal("$250000", Text("playerMoney"));
        Assert.Equal("Lv.1", Text("playerLev"));

        Give("Cat", "Pet", null);
        Give("Food", "Food", 1);
        Run("click moneyButton");
        Run("click moneyQuitButton");
        // The items are added on the server after the main screen has loaded. After the money
        // panel closes, the one (Clone) object is the cat, and the food item adds no object.
        var cat = Assert.Single(Engine.objects, o => o.name.EndsWith("(Clone)"));
        Assert.Equal("Cat(Clone)", cat.name);
        Assert.Equal(Find("petPos1").transform.position, cat.transform.position);

        Run("click Cat(Clone)/Canvas/Button");
        // The info panel moves over time: after one second it rests at y 116, and one second after
        // closing it is back at -116.
        Run("wait 1");
        Assert.Equal(116f, Find("petInfoPanel").transform.position.y, 3);
        Run("click closePetInfoPanel");
        Run("wait 1");
        Assert.Equal(-116f, Find("petInfoPanel").transform.position.y, 3);
        // Opening and closing the info panel does not spawn a second cat.
        Assert.Single(Engine.objects, o => o.name == "Cat(Clone)");
    }

    [Fact]
    public void LoginBonusAddsMoneyAndCloses()
    {
        NewPlayer("first", "Alice");
        // isFirstLogin is not public, so it is read by reflection.
        Assert.True(Field<bool>(Live<UIManager>(), "isFirstLogin"));
        Assert.True(Find("loginBonusPanel").activeSelf);
        Run("click loginBonusClose");
        // 265000 is the starting 250000 plus the 15000 that closing the bonus panel adds.
        Assert.Equal(265000, Account("first").VirtualCurrency["MN"]);
        Assert.False(Find("loginBonusPanel").activeSelf);
    }

    [Fact]
    public void PauseStopsTimeAndResumeRestartsIt()
    {
        NewPlayer("first", "Alice");
        Run("click pauseButton");
        Assert.Equal(1f, Scale("pausePanel"), 3);
        // Time.deltaTime is timeScale / 60 in this setup, so while paused it is 0 and waits on
        // WaitForSeconds do not run down.
        Assert.Equal(0f, Time.timeScale);
        Run("click resumeButton");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0f, Scale("pausePanel"), 3);
    }

    [Fact]
    public void SettingsShowThePlayerAndRenameIt()
    {
        NewPlayer("first", "Alice");
        Run("click settingButton");
        Assert.Equal(1f, Scale("settingPanel"), 3);
        Assert.Equal("プレイヤー名:Alice", Text("playerName"));
        Assert.Equal("Exp0", Text("playerExp"));
        Assert.Equal("Lv.1", Text("playerLevMain"));

        Run("type nameChange Bob");
        Run("click nameChangeButton");
        Assert.Equal("プレイヤー名:Bob", Text("playerName"));
        // "Bo" is rejected: the label and the server's DisplayName both keep Bob.
        Run("type nameChange Bo");
        Run("click nameChangeButton");
        Assert.Equal("プレイヤー名:Bob", Text("playerName"));
        Assert.Equal("Bob", Account("first").DisplayName);

        Run("click settingQuitButton");
        Assert.Equal(0f, Scale("settingPanel"), 3);
    }

    [Fact]
    public void BackToMenuForgetsTheLoginAndLoadsTitle()
    {
        NewPlayer("first", "Alice");
        // Invoking the listener directly, rather than through Run, checks the state right after
        // the click. The loading panel is shown and the login is cleared, and the title scene
        // loads only once a frame has run.
        Player.Find<Button>("backToMenuButton").onClick.Invoke();
        Assert.True(Find("loadingPanel").activeSelf);
        Assert.Null(PlayFabServer.current);
        Player.Frames(1);
        Assert.Equal("Title", Engine.sceneName);
    }

    [Fact]
    public void MoneyAndMultiplayerPanelsOpenAndClose()
    {
        NewPlayer("first", "Alice");
        foreach (var panel in new[] { "money", "multiplayer" })
        {
            // The names are built from the prefix, for example moneyButton, moneyPanel and
            // moneyQuitButton.
            Run("click " + panel + "Button");
            Assert.Equal(1f, Scale(panel + "Panel"), 3);
            Run("click " + panel + "QuitButton");
            Assert.Equal(0f, Scale(panel + "Panel"), 3);
        }
    }

    [Fact]
    public void FriendListShowsACardAFriendAndClosingClearsThem()
    {
        NewPlayer("first", "Alice");
        OtherPlayer("Bob", true);
        Account("Bob").LastLogin = new DateTime(2026, 12, 1);
        Run("click friendListButton");
        // The expected last-login text uses DateTime's default formatting, the same call the
        // label's text is compared against.
        Assert.Equal(new[] { "名前:Bob", "ラストログイン:" + new DateTime(2026, 12, 1) }, Cards("friendContent"));
        Run("click friendListQuitButton");
        Assert.Empty(Cards("friendContent"));
    }

    [Fact]
    public void AddFriendLooksUpAWholeIdAndAddsIt()
    {
        NewPlayer("first", "Alice");
        var bob = OtherPlayer("Bob", false);
        Run("click friendButton");
        // Dropping the first character leaves 15 hex digits, for example 0000000000000002 becomes
        // 000000000000002. That matches no account, so the name label stays empty.
        Run("type friendPlayerID " + bob.Substring(1));
        Run("click friendCheckButton");
        Assert.Equal("", Text("friendName"));

        string log = Logged(() =>
        {
            // A full-length id that no account has logs this message instead of showing a name.
            Run("type friendPlayerID FFFFFFFFFFFFFFFF");
            Run("click friendCheckButton");
        });
        Assert.Contains("Can't find IT!", log);

        Run("type friendPlayerID " + bob);
        Run("click friendCheckButton");
        Assert.Equal("プレイヤー名:Bob", Text("friendName"));
        Run("click friendAddButton");
        // The friend is added to the first account exactly once.
        Assert.Equal(bob, Assert.Single(Account("first").Friends).FriendPlayFabId);
    }

    [Fact]
    public void PartyShowsOnlyTeammates()
    {
        NewPlayer("first", "Alice");
        OtherPlayer("Bob", true, "teammate");
        OtherPlayer("Carol", true);
        Run("click partyButton");
        Assert.Equal(1f, Scale("partyPanel"), 3);
        Assert.Equal("名前:Bob", Cards("teamContent")[0]);
        // Bob is tagged teammate and Carol is not, so the count of 2 is just Bob's card: name plus
        // one more text.
        Assert.Equal(2, Cards("teamContent").Count);
        Run("click partyQuitButton");
        Assert.Empty(Cards("teamContent"));
    }

    [Fact]
    public void MiniGameLoads()
    {
        NewPlayer("first", "Alice");
        Run("click miniGameButton");
        Assert.Equal("MiniGame", Engine.sceneName);
    }

    [Fact]
    public void MapAndPetShopOpenAndClose()
    {
        NewPlayer("first", "Alice");
        Run("click mapButton");
        Assert.True(Find("mapPanel").activeSelf);
        Run("click petshopButton");
        Assert.True(Find("petshopPanel").activeSelf);
        Run("click petshopQuit");
        Assert.False(Find("petshopPanel").activeSelf);
        Run("click mapQuitButton");
        Assert.False(Find("mapPanel").activeSelf);
    }

    [Fact]
    public void BuyingTakesTheNameAndThePriceAndNeedsTheFunds()
    {
        NewPlayer("first", "Alice");
        var account = Account("first");
        Run("click catButton");
        // Before the shop is opened, catButton does not open the setting panel.
        Assert.Equal(0f, Scale("petSettingPanel"), 3);

        Run("click mapButton");
        Run("click petshopButton");
        Run("click dogButton");
        Assert.Equal(1f, Scale("petSettingPanel"), 3);
        Run("type petNameInput Pochi");
        Run("click petSettingButton");
        Run("type petNameInput Tom");
        Run("click petSettingButton");
        // Neither name buys the dog, which costs 300000 (see StartReadsTheCatalogAndTheStore)
        // against 250000, so no money is spent and nothing is added.
        Assert.Equal(250000, account.VirtualCurrency["MN"]);
        Assert.Empty(account.Inventory);

        Run("click food3Button");
        Run("click petSettingButton");
        Run("click catButton");
        Run("type petNameInput Tom");
        Run("click petSettingButton");
        // The food costs 3500 and the cat 200000: 250000 - 200000 - 3500 = 46500 left. The food is
        // bought first, so it comes first in the inventory.
        Assert.Equal(250000 - 200000 - 3500, account.VirtualCurrency["MN"]);
        Assert.Equal(new[] { "food_small", "Cat" }, account.Inventory.Select(i => i.ItemId));
        Assert.Equal(3, account.Inventory[0].RemainingUses);
        Assert.Equal("Tom", account.Data["PetName"]);
        // Buying the cat saves its name and starts its hunger at 0 in the user data.
        Assert.Equal("0", account.Data["Tom_hunger"]);
    }

    [Fact]
    public void InventoryShowsACardAnItemAndClosingClearsThem()
    {
        NewPlayer("first", "Alice");
        Give("Cat", "Pet", null);
        Give("food_small", "Food", 3);
        Run("click inventoryButton");
        // A pet card shows its name and 一匹, and a food card shows its name and its remaining uses
        // with 個.
        Assert.Equal(new[] { "Cat", "一匹", "food_small", "3個" }, Cards("inventoryContent"));
        Run("click inventoryQuitButton");
        Assert.Empty(Cards("inventoryContent"));
    }

    [Fact]
    public void CameraCyclesOverThreeTargets()
    {
        NewPlayer("first", "Alice");
        var camera = Live<CinemachineVirtualCamera>();
        Assert.Equal("scene0.follow", camera.Follow.name);
        Run("call GameController.SceneMoveRight");
        Assert.Equal("scene1.follow", camera.Follow.name);
        Run("call GameController.SceneMoveLeft");
        Run("call GameController.SceneMoveLeft");
        // The targets wrap in both directions: right from 0 gives 1, left twice gives 0 and then
        // 2, and right from 2 gives 0.
        Assert.Equal("scene2.follow", camera.Follow.name);
        Run("call GameController.SceneMoveRight");
        Assert.Equal("scene0.follow", camera.Follow.name);
    }

    [Fact]
    public void ScreenshotWritesAPng()
    {
        NewPlayer("first", "Alice");
        // The old files are deleted first, so their presence afterwards proves this call wrote
        // them; 0x89 is the first byte of any PNG.
        File.Delete("ScreenShot0.png");
        File.Delete("ScreenShot4.png");
        Run("call GameController.ScreenshotButtonDown");
        Assert.Equal(0x89, File.ReadAllBytes("ScreenShot0.png")[0]);
        Assert.True(File.Exists("ScreenShot4.png"));
    }

    [Fact]
    public void StartReadsTheCatalogAndTheStore()
    {
        NewPlayer("first", "Alice");
        var game = Live<GameController>();
        Assert.Equal(6, game.CatalogItems.Count);
        // The Dog's store price is 300000 MN, which the buying test relies on.
        Assert.Equal(300000, game.StoreItems.Single(i => i.ItemId == "Dog").VirtualCurrencyPrices["MN"]);
    }

    [Fact]
    public void StaminaReadsThePetsAndRecoversAPointPer18000Seconds()
    {
        NewPlayer("first", "Alice");
        // Pets is saved as a JSON list of key/value pairs that the stamina manager reads into a
        // name-to-kind dictionary.
        ReturnWith(new Dictionary<string, string> { { "Pets", "{\"list\":[{\"key\":\"Tom\",\"value\":\"Cat\"}]}" } });
        var stamina = Live<StaminaManager>();
        Assert.Equal("Cat", Field<Dictionary<string, string>>(stamina, "PlayerData")["Tom"]);

        // With the recovery start 40000 seconds back, one frame gives 40000 / 18000 = 2.2, so 2
        // points are added.
        stamina.GetType().GetField("recovStartTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(stamina, DateTime.Now.AddSeconds(-40000));
        Player.Frames(1);
        Assert.Equal(2, Field<int>(stamina, "addStaminaNum"));
    }

    [Fact]
    public void PetStatsAreReadForTheCurrentPet()
    {
        // A new player has neither Pets nor a pet yet: the main screen starts without an error.
        Assert.DoesNotContain("Exception", Logged(() => NewPlayer("first", "Alice")));

        // PetName picks the pet, and its stats come from the keys prefixed with that name.
        ReturnWith(new Dictionary<string, string> { { "PetName", "Tom" }, { "Tom_hunger", "5" }, { "Tom_bored", "6" }, { "Tom_sleep", "7" } });
        var stats = Live<StaminaManager3>();
        Assert.Equal(new[] { 5, 6, 7 }, new[] { "startHunger", "startBored", "startSleep" }.Select(f => Field<int>(stats, f)));
    }

    [Fact]
    public void CameraKeepsSixteenToNine()
    {
        Run("call TitleManager.StartGame");
        var camera = Find("Main Camera").GetComponent<Camera>();
        Run("screen 1440 1080");
        // 1440 x 1080 is narrower than 16:9. A 16:9 picture 1440 wide is 810 high, 810 / 1080 =
        // 0.75 of the screen, with (1 - 0.75) / 2 = 0.125 above and below.
        Assert.Equal(0.75f, camera.rect.height, 3);
        Assert.Equal(0.125f, camera.rect.y, 3);
        Run("screen 2560 1080");
        // 2560 x 1080 is wider than 16:9. A 16:9 picture 1080 high is 1920 wide, 1920 / 2560 =
        // 0.75, leaving 0.125 on each side.
        Assert.Equal(0.75f, camera.rect.width, 3);
        Assert.Equal(0.125f, camera.rect.x, 3);
    }

    [Fact]
    public void LeakDetectionModeIsSetAtStart()
    {
        // The mode is static and the GameTest constructor does not reset it, so it is set to
        // Enabled first to show that StartGame changes it.
        NativeLeakDetection.Mode = NativeLeakDetectionMode.Enabled;
        Run("call TitleManager.StartGame");
        Assert.Equal(NativeLeakDetectionMode.EnabledWithStackTrace, NativeLeakDetection.Mode);
    }
}
