// Stand-in for PlayFab's client models: the requests, results and models that the scripts touch.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class LoginResult
    {
        public bool NewlyCreated;
    }

    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        /// <summary>
        /// Prices are int in this stub, while the PlayFab SDK types catalog and store prices as
        /// uint.
        /// </summary>
        public Dictionary<string, int> VirtualCurrencyPrices;
        public CatalogItemConsumableInfo Consumable;
    }

    public class CatalogItemConsumableInfo
    {
        /// <summary>
        /// UsageCount is uint? in the PlayFab SDK, int? here.
        /// </summary>
        public int? UsageCount;
    }

    public class StoreItem
    {
        public string ItemId;
        public Dictionary<string, int> VirtualCurrencyPrices;
    }

    public class ItemInstance
    {
        public string ItemId;
        public string ItemClass;
        public string DisplayName;
        public int? RemainingUses;
    }

    public class GetCatalogItemsRequest
    {
        public string CatalogVersion;
    }

    public class GetCatalogItemsResult
    {
        public List<CatalogItem> Catalog;
    }

    public class GetStoreItemsRequest
    {
        public string CatalogVersion;
        public string StoreId;
    }

    public class GetStoreItemsResult
    {
        public List<StoreItem> Store;
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult
    {
        public string DisplayName;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult
    {
    }

    public class GetUserDataRequest
    {
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class AddUserVirtualCurrencyRequest
    {
        public int Amount;
        public string VirtualCurrency;
    }

    public class ModifyUserVirtualCurrencyResult
    {
    }

    public class GetUserInventoryRequest
    {
    }

    public class GetUserInventoryResult
    {
        public List<ItemInstance> Inventory;
        public Dictionary<string, int> VirtualCurrency;
    }

    public class PlayerProfileViewConstraints
    {
        public bool ShowDisplayName;
        public bool ShowLastLogin;
        public bool ShowTags;
    }

    public class PlayerProfileModel
    {
        public string DisplayName;
        public DateTime? LastLogin;
    }

    public class GetPlayerProfileRequest
    {
        public string PlayFabId;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetPlayerProfileResult
    {
        public PlayerProfileModel PlayerProfile;
    }

    public class FriendInfo
    {
        public string FriendPlayFabId;
        public PlayerProfileModel Profile;
        /// <summary>
        /// Tags starts as an empty list here; in the PlayFab SDK it is null unless a response fills
        /// it.
        /// </summary>
        public List<string> Tags = new List<string>();
    }

    public class GetFriendsListRequest
    {
        public bool? IncludeSteamFriends;
        public bool? IncludeFacebookFriends;
        public string XboxToken;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetFriendsListResult
    {
        public List<FriendInfo> Friends;
    }

    public class AddFriendRequest
    {
        public string FriendPlayFabId;
    }

    public class AddFriendResult
    {
    }

    public class PurchaseItemRequest
    {
        public string CatalogVersion;
        public string StoreId;
        public string ItemId;
        public string VirtualCurrency;
        public int Price;
    }

    public class PurchaseItemResult
    {
        public List<ItemInstance> Items;
    }
}

namespace PlayFab.SharedModels { }
