// Stand-in for PlayFab's client, its silent login and the game's title server, none of which can be had
// here. The server keeps accounts in memory, or between runs in the JSON file that PLAYFAB_DATA names;
// PLAYFAB_DEVICE_ID names this device (default: the machine's name). Answers come on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        NotAuthenticated,
        InvalidParams,
        PlayerNotInGame,
        ItemNotFound,
        WrongPrice,
        InsufficientFunds
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport() => Error + ": " + ErrorMessage;
    }

    public static class PlayFabServer
    {
        public class Account
        {
            public string PlayFabId;
            public string DeviceId;
            public string DisplayName;
            public DateTime? LastLogin;
            public Dictionary<string, string> Data = new Dictionary<string, string>();
            public Dictionary<string, int> VirtualCurrency = new Dictionary<string, int> { { "MN", 0 } };
            public List<ItemInstance> Inventory = new List<ItemInstance>();
            public List<FriendInfo> Friends = new List<FriendInfo>();
        }

        // Catalog "Main", all of which the store "PetShop" sells at the same prices.
        internal static readonly List<CatalogItem> Catalog = new List<CatalogItem>
        {
            Item("Dog", "Pet", 300000, null),
            Item("Cat", "Pet", 200000, null),
            Item("Bunny", "Pet", 40000, null),
            Item("Hamster", "Pet", 4000, null),
            Item("Food", "Food", 1200, 1),
            Item("food_small", "Food", 3500, 3)
        };

        public static readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
        internal static Account current;
        static readonly System.Random random = new System.Random();

        static PlayFabServer()
        {
            Reset();
        }

        static CatalogItem Item(string id, string itemClass, int price, int? uses)
        {
            return new CatalogItem
            {
                ItemId = id,
                ItemClass = itemClass,
                DisplayName = id,
                VirtualCurrencyPrices = new Dictionary<string, int> { { "MN", price } },
                Consumable = new CatalogItemConsumableInfo { UsageCount = uses }
            };
        }

        // Forgets the session and the login listeners, and reads the accounts afresh from PLAYFAB_DATA.
        public static void Reset()
        {
            Accounts.Clear();
            current = null;
            PlayFabAuthService.Reset();
            var file = Environment.GetEnvironmentVariable("PLAYFAB_DATA");
            if (File.Exists(file))
            {
                JsonConvert.PopulateObject(File.ReadAllText(file), Accounts);
            }
        }

        static void Save()
        {
            var file = Environment.GetEnvironmentVariable("PLAYFAB_DATA");
            if (!string.IsNullOrEmpty(file))
            {
                File.WriteAllText(file, JsonConvert.SerializeObject(Accounts, Formatting.Indented));
            }
        }

        internal static LoginResult Login(string deviceId)
        {
            current = Accounts.Values.FirstOrDefault(a => a.DeviceId == deviceId);
            var created = current == null;
            if (created)
            {
                current = new Account { PlayFabId = NewId(), DeviceId = deviceId };
                Accounts[current.PlayFabId] = current;
            }
            current.LastLogin = DateTime.UtcNow;
            Save();
            return new LoginResult { NewlyCreated = created };
        }

        static string NewId() => random.Next().ToString("X8") + random.Next().ToString("X8");

        internal static PlayFabError Error(PlayFabErrorCode code, string message)
        {
            return new PlayFabError { Error = code, ErrorMessage = message };
        }

        // The other player an id names, or the error that the id earns.
        internal static object Player(string id)
        {
            if (id == null || id.Length != 16 || !id.All(Uri.IsHexDigit))
            {
                return Error(PlayFabErrorCode.InvalidParams, "Invalid PlayFab id " + id);
            }
            return Accounts.TryGetValue(id.ToUpperInvariant(), out var account) ? account : Error(PlayFabErrorCode.PlayerNotInGame, "No player " + id);
        }

        internal static PlayerProfileModel Profile(Account account)
        {
            return new PlayerProfileModel { DisplayName = account.DisplayName, LastLogin = account.LastLogin };
        }

        // Does a logged-in player's request now and answers it on a later frame; work returns the result or a PlayFabError.
        internal static void Call<TResult>(Func<Account, object> work, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            var answer = current == null ? Error(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method") : work(current);
            Save();
            Later(() =>
            {
                if (answer is PlayFabError error)
                {
                    errorCallback?.Invoke(error);
                }
                else
                {
                    resultCallback?.Invoke((TResult)answer);
                }
            });
        }

        internal static void Later(Action action)
        {
            Engine.Run(Answer(action));
        }

        static IEnumerator Answer(Action action)
        {
            yield return null;
            action();
        }
    }

    public static class PlayFabClientAPI
    {
        public static void ForgetAllCredentials()
        {
            PlayFabServer.current = null;
        }

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // Only the catalog named Main is found here; PlayFab takes a null CatalogVersion as
            // the title's primary catalog, which this stub answers with ItemNotFound.
            PlayFabServer.Call(account => request.CatalogVersion == "Main"
                ? new GetCatalogItemsResult { Catalog = PlayFabServer.Catalog.ToList() }
                : PlayFabServer.Error(PlayFabErrorCode.ItemNotFound, "No catalog " + request.CatalogVersion), resultCallback, errorCallback);
        }

        public static void GetStoreItems(GetStoreItemsRequest request, Action<GetStoreItemsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // A null CatalogVersion likewise fails here instead of meaning the primary catalog.
            PlayFabServer.Call(account => request.CatalogVersion == "Main" && request.StoreId == "PetShop"
                ? new GetStoreItemsResult { Store = PlayFabServer.Catalog.Select(i => new StoreItem { ItemId = i.ItemId, VirtualCurrencyPrices = i.VirtualCurrencyPrices }).ToList() }
                : PlayFabServer.Error(PlayFabErrorCode.ItemNotFound, "No store " + request.StoreId), resultCallback, errorCallback);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call(account =>
            {
                // Only the length is checked here; PlayFab also refuses a name another player
                // already holds, with NameNotAvailable.
                if (request.DisplayName == null || request.DisplayName.Length < 3 || request.DisplayName.Length > 25)
                {
                    return PlayFabServer.Error(PlayFabErrorCode.InvalidParams, "A display name has 3 to 25 characters");
                }
                account.DisplayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult { DisplayName = account.DisplayName };
            }, resultCallback, errorCallback);
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call(account =>
            {
                foreach (var pair in request.Data)
                {
                    account.Data[pair.Key] = pair.Value;
                }
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call(account => new GetUserDataResult
            {
                Data = account.Data.ToDictionary(pair => pair.Key, pair => new UserDataRecord { Value = pair.Value })
            }, resultCallback, errorCallback);
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // Here any logged-in player may add currency; PlayFab's client call succeeds only
            // where the title's settings allow clients to add virtual currency.
            PlayFabServer.Call(account =>
            {
                if (!account.VirtualCurrency.ContainsKey(request.VirtualCurrency ?? ""))
                {
                    return PlayFabServer.Error(PlayFabErrorCode.InvalidParams, "No currency " + request.VirtualCurrency);
                }
                account.VirtualCurrency[request.VirtualCurrency] += request.Amount;
                return new ModifyUserVirtualCurrencyResult();
            }, resultCallback, errorCallback);
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call(account => new GetUserInventoryResult
            {
                Inventory = account.Inventory.ToList(),
                VirtualCurrency = new Dictionary<string, int>(account.VirtualCurrency)
            }, resultCallback, errorCallback);
        }

        // Without a PlayFabId, the logged-in player's own profile.
        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // ProfileConstraints is ignored here, so the profile always carries the name and last
            // login; PlayFab returns only the fields the constraints ask for.
            PlayFabServer.Call(account =>
            {
                var player = request.PlayFabId == null ? account : PlayFabServer.Player(request.PlayFabId);
                return player is PlayFabServer.Account found ? new GetPlayerProfileResult { PlayerProfile = PlayFabServer.Profile(found) } : player;
            }, resultCallback, errorCallback);
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // ProfileConstraints and the Steam, Facebook and Xbox options are ignored here, and
            // every friend comes with name and last login.
            PlayFabServer.Call(account => new GetFriendsListResult
            {
                Friends = account.Friends.Select(f => new FriendInfo
                {
                    FriendPlayFabId = f.FriendPlayFabId,
                    Tags = f.Tags.ToList(),
                    Profile = PlayFabServer.Profile(PlayFabServer.Accounts[f.FriendPlayFabId])
                }).ToList()
            }, resultCallback, errorCallback);
        }

        public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call(account =>
            {
                var player = PlayFabServer.Player(request.FriendPlayFabId);
                if (player is PlayFabServer.Account friend)
                {
                    // The same player can be added again here; PlayFab answers UsersAlreadyFriends
                    // for a player already on the list.
                    account.Friends.Add(new FriendInfo { FriendPlayFabId = friend.PlayFabId });
                    return new AddFriendResult();
                }
                return player;
            }, resultCallback, errorCallback);
        }

        // Checks the store, the price and the funds, then takes the price and adds the item to the inventory.
        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call(account =>
            {
                // A null CatalogVersion fails here too, as ItemNotFound, rather than picking the
                // primary catalog.
                var item = PlayFabServer.Catalog.FirstOrDefault(i => i.ItemId == request.ItemId && request.CatalogVersion == "Main" && request.StoreId == "PetShop");
                if (item == null)
                {
                    return PlayFabServer.Error(PlayFabErrorCode.ItemNotFound, "No item " + request.ItemId);
                }
                if (!item.VirtualCurrencyPrices.TryGetValue(request.VirtualCurrency ?? "", out var price) || price != request.Price)
                {
                    return PlayFabServer.Error(PlayFabErrorCode.WrongPrice, "Wrong price for " + request.ItemId);
                }
                if (account.VirtualCurrency[request.VirtualCurrency] < price)
                {
                    return PlayFabServer.Error(PlayFabErrorCode.InsufficientFunds, "Not enough " + request.VirtualCurrency);
                }
                account.VirtualCurrency[request.VirtualCurrency] -= price;
                var instance = new ItemInstance
                {
                    ItemId = item.ItemId,
                    ItemClass = item.ItemClass,
                    DisplayName = item.DisplayName,
                    RemainingUses = item.Consumable.UsageCount
                };
                account.Inventory.Add(instance);
                return new PurchaseItemResult { Items = new List<ItemInstance> { instance } };
            }, resultCallback, errorCallback);
        }
    }
}

public enum Authtypes
{
    Silent
}

// Stand-in for the game's PlayFab login service: a silent login with this device's id, which creates the
// account on first use.
public class PlayFabAuthService
{
    public delegate void LoginSuccessEvent(LoginResult success);

    public static event LoginSuccessEvent OnLoginSuccess;

    public static PlayFabAuthService Instance { get; } = new PlayFabAuthService();

    public void Authenticate(Authtypes authType)
    {
        var result = PlayFabServer.Login(Environment.GetEnvironmentVariable("PLAYFAB_DEVICE_ID") ?? Environment.MachineName);
        PlayFabServer.Later(() => OnLoginSuccess?.Invoke(result));
    }

    internal static void Reset()
    {
        OnLoginSuccess = null;
    }
}
