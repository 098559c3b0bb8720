using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using Xunit;

// The engine and the server are static, as Unity's are: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game afresh on the title screen, with an empty server, as the player starts it.
public abstract class GameTest
{
    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYFAB_DATA", null);
        Environment.SetEnvironmentVariable("PLAYFAB_DEVICE_ID", "first");
        PlayFabServer.Reset();
        typeof(SE).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        Input.axes.Clear();
        Input.keys.Clear();
        Application.isMobilePlatform = false;
        Screen.width = 1920;
        Screen.height = 1080;
        Player.Start(false);
    }

    protected static string Run(string command) => Player.Run(command);

    // A new player from the title screen through the settings and pet choice to the main screen.
    protected static void NewPlayer(string device, string name)
    {
        Environment.SetEnvironmentVariable("PLAYFAB_DEVICE_ID", device);
        Run("click startButton");
        Run("type nameInputField " + name);
        Run("type birthdayInputField 3");
        Run("type birthmonthInputField 5");
        Run("click settingButton");
        Run("call TitleManager.PetNumberOne");
        Assert.Equal("Main", Engine.sceneName);
    }

    protected static string Text(string name) => Player.Find<TextMeshProUGUI>(name).text;

    protected static GameObject Find(string name) => Engine.objects.Last(o => o.name == name);

    protected static T Live<T>() where T : Component => Engine.objects.Select(o => o.GetComponent<T>()).First(c => c != null);

    protected static T Field<T>(object owner, string field)
    {
        return (T)owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
    }

    protected static PlayFabServer.Account Account(string device) => PlayFabServer.Accounts.Values.Single(a => a.DeviceId == device);

    // Another player that the server knows, and a friend of the first player's with these tags.
    protected static string OtherPlayer(string name, bool friend, params string[] tags)
    {
        var id = (PlayFabServer.Accounts.Count + 1).ToString("X16");
        PlayFabServer.Accounts[id] = new PlayFabServer.Account { PlayFabId = id, DeviceId = name, DisplayName = name };
        if (friend)
        {
            Account("first").Friends.Add(new FriendInfo { FriendPlayFabId = id, Tags = tags.ToList() });
        }
        return id;
    }

    protected static void Give(string itemId, string itemClass, int? uses)
    {
        Account("first").Inventory.Add(new ItemInstance { ItemId = itemId, ItemClass = itemClass, DisplayName = itemId, RemainingUses = uses });
    }
}
