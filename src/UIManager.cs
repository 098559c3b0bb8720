/*
 * Runs the main game screen's UI on top of PlayFab client calls. On load it reads the stored login
 * date to decide whether to show a login bonus, fetches the inventory and spawns a prefab for each
 * owned Pet-class item, then wires every button in Start. Most panels open and close with DOTween
 * scale animations, guarded by the shared panelOpen flag, and most close paths call Main, which
 * reloads money, level and spawned pets from the server. Friend, party and inventory panels are
 * filled with card prefabs built from PlayFab results and destroyed on close. Buying a pet takes
 * two steps: a shop button stores a pending pet and price, and a confirm button buys it and writes
 * that pet's starting stats to user data.
 */
using System.Collections.Generic;
using DG.Tweening;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using PlayFab.SharedModels;
using UnityEngine.Serialization;

public class UIManager : MonoBehaviour
{
    [Header("General")]
    [SerializeField] private Canvas canvas;
    /// <summary>
    /// Parent for the friend cards that UpdateFriend builds; FriendListQuit destroys its children
    /// so reopening the list does not stack duplicates.
    /// </summary>
    [SerializeField] private GameObject friendContent;
    [SerializeField] private GameObject teamContent;
    [SerializeField] private GameObject inventoryContent;

    [Header("Main")]
    [SerializeField] private TextMeshProUGUI playerMoney;
    [SerializeField] private TextMeshProUGUI playerLev;
    /// <summary>
    /// Full inventory from the last UpdateScreen call; ThingsUpdate copies only the Pet-class
    /// entries of it into thingsIOwnNew.
    /// </summary>
    [SerializeField] private List<ItemInstance> thingsIOwn;
    [SerializeField] private List<ItemInstance> thingsIOwnNew;
    /// <summary>
    /// itemCount is the size of thingsIOwn, and itemCounted is reused as a loop cursor first by
    /// ThingsUpdate and then by ThingsInstance.
    /// </summary>
    public int itemCount;
    public int itemCounted;

    [Header("Pet Info")] 
    public int instanceItem;
    [SerializeField] private GameObject petInfoPanel;
    /// <summary>
    /// Parallel to petPos: the index of a pet's ItemId in petPosName picks the transform in petPos
    /// where that pet is spawned, so both lists must keep the same order.
    /// </summary>
    [SerializeField] private List<string> petPosName;
    [SerializeField] private List<GameObject> petPos;
    /// <summary>
    /// Collects the button on each spawned pet; ThingsInstance rewires every entry on each refresh.
    /// </summary>
    [SerializeField] private List<Button> petButton;
    [SerializeField] private Button closePetInfoPanel;
    [SerializeField] private GameObject hungerBar;
    [SerializeField] private GameObject boredBar;
    [SerializeField] private GameObject sleepBar;

    [Header("Login Bonus")]
    [SerializeField]private GameObject loginBonusPanel;
    [SerializeField] private Button loginBonusClose;
    bool isLoginBonus;
    bool isFirstLogin;

    [Header("Pause")]
    [SerializeField] private GameObject pausePanel;
    [SerializeField] private Button pauseButton;
    [SerializeField] private Button resumeButton;

    [Header("Setting")] 
    [SerializeField] private GameObject settingPanel;
    [SerializeField] private Button settingButton;
    [SerializeField] private Button settingQuitButton;

    [SerializeField] private TextMeshProUGUI playerName;
    [SerializeField] private TextMeshProUGUI playerLevMain;
    [SerializeField] private TextMeshProUGUI playerExp;
    [SerializeField] private Button nameChangeButton;
    [SerializeField] private TMP_InputField nameChange;

    [Header("Back to Menu")]
    [SerializeField] private Button backToMenuButton;

    [Header("Money")]
    [SerializeField] private GameObject moneyPanel;
    [SerializeField] private Button moneyButton;
    [SerializeField] private Button rewardAdButton;
    [SerializeField] private Button moneyQuitButton;

    [Header("Multiplayer")]
    [SerializeField] private GameObject multiplayerPanel;
    [SerializeField] private Button multiplayerButton;
    [SerializeField] private Button multiplayerQuitButton;
    public List<FriendInfo> teammates { get; private set; }

    [Header("Friend List")]
    [SerializeField] private GameObject friendListPanel;
    [SerializeField] private List<FriendInfo> Follows;
    private int cardCount;
    private int friendsCount;
    [SerializeField] private Button friendListButton;
    [SerializeField] private Button friendListQuitButton;

    [Header("Mini Game")]
    [SerializeField] private Button miniGameButton;

    [Header("Party")]
    [SerializeField] private GameObject partyPanel;
    [SerializeField] private TMP_InputField addTeammate;
    private List<string> tags;
    private int teamnumCount;
    private int teamCount;
    [SerializeField]private Button partyButton;
    [SerializeField] private Button partyQuitButton;

    [Header("Add Friend")]
    [SerializeField] private GameObject friendPanel;
    [SerializeField] private Button friendButton;
    [SerializeField] private TMP_InputField friendPlayerID;
    [SerializeField] private Button friendCheckButton;
    [SerializeField] private TextMeshProUGUI friendName;
    [SerializeField] private Button friendAddButton;
    [SerializeField] private Button friendQuitButton;

    [Header("Map")]
    [SerializeField] private GameObject mapPanel;
    [SerializeField] private Button mapButton;
    [SerializeField] private Button petshopButton;
    [SerializeField] private Button mapQuitButton;

    [Header("Inventory")]
    [SerializeField] private GameObject inventoryPanel;
    [SerializeField] private Button inventoryButton;
    [SerializeField] private List<ItemInstance> userInventory;
    int inventoryCount;
    int panelCount;
    [SerializeField] private Button inventoryQuitButton;

    [Header("Store")]
    [SerializeField] private GameObject petshopPanel;
    [SerializeField] private Button dogButton;
    [SerializeField] private Button catButton;
    [SerializeField] private Button bunnyButton;
    [SerializeField] private Button hamsterButton;
    [SerializeField] private Button foodButton;
    [SerializeField] private Button food3Button;
    [SerializeField] private Button petshopQuit;

    /// <summary>
    /// Shared guard for the scaled panels: OpenPanel, Pause, Map and Inventory open nothing while
    /// it is true, and close paths and Main set it back to false.
    /// </summary>
    private bool panelOpen;
    Vector3 menuScale;
    private Vector3 scale = new Vector3(0f, 0f, 0f);
    [SerializeField] private GameObject petSettingPanel;
    [SerializeField] private TMP_InputField petNameInput; //ペット名
    [SerializeField] private Button petSettingButton;

    [Header("Scripts")] 
    public GameController GameController;

    [Header("Loading")]
    [SerializeField] private GameObject loadingPanel;

    /// <summary>
    /// Set only while the pet shop is open; PurchasePet ignores clicks while it is false.
    /// </summary>
    bool isAbleToBuy = false;
    /// <summary>
    /// Set by FinishedName once an acceptable name is entered; IsFinished will not buy before then.
    /// </summary>
    public bool finishedPetName = false;
    /// <summary>
    /// Pending purchase held between PurchasePet and IsFinished; PetNameSet clears these after the
    /// stats are saved.
    /// </summary>
    private string petName = null;
    private int petPrice = 0;
    private string petSetName = null;
    private bool didPurchase = false;
    
    private void Awake()
    {
        // Assigned only inside the callback, after the server returns the stored value.
        int lastLoginDate;
        // Starts the inventory fetch and pet spawning at the same time as the login check, without
        // waiting for it.
        UpdateScreen();
        System.DateTime dt = System.DateTime.Now;
        // Packs the date as Y*10000 + M*100 + D so integer order matches calendar order; for
        // example month 3 day 7 adds 307 and month 12 day 1 adds 1201, which compares as later
        // within the same year.
        int todate = dt.Year * 10000 + dt.Month * 100 + dt.Day;
        PlayFabClientAPI.GetUserData(new GetUserDataRequest(), result =>
        {
            // Expects a "LoginDate" entry in user data stored in the same packed form; a missing
            // key or a non-numeric value throws inside the callback.
            lastLoginDate = int.Parse(result.Data["LoginDate"].Value);
            // A stored date earlier than today means this is the first visit of the day, so the
            // bonus panel is shown.
            if (todate > lastLoginDate)
            {
                isFirstLogin = false;
                isLoginBonus = true;
                // Shown from the callback itself because the reply can arrive after Start has
                // already checked isLoginBonus.
                loginBonusPanel.SetActive(true);
            }

            if (lastLoginDate == todate)
            {
                isLoginBonus = false;
                isFirstLogin = true;
            }
        }, error =>
        {
            Debug.LogError(error.GenerateErrorReport());
        });
    }

    private void UpdateScreen()
    {
        // Asynchronous: spawning happens in the callback, so callers such as Main and
        // ClosePetPanel return before the pets are refreshed.
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result =>
        {
            thingsIOwn = result.Inventory;
            itemCount = thingsIOwn.Count;
            ThingsUpdate();
        }, error =>
        {
            Debug.LogError(error.GenerateErrorReport());
        });
    }

    void ThingsUpdate()
    {
        // The cursor and filtered list are reset on every call, so thingsIOwnNew always reflects
        // only the latest fetch.
        itemCounted = 0;
        thingsIOwnNew.Clear();
        // Walks thingsIOwn by index and stops when the cursor reaches itemCount; with an empty
        // inventory it goes straight to ThingsInstance.
        while (true)
        {
            if (itemCounted < itemCount)
            {
                
                // Only items whose ItemClass is "Pet" get a scene object; food and other items are
                // left out.
                if (thingsIOwn[itemCounted].ItemClass == "Pet")
                {
                    thingsIOwnNew.Add(thingsIOwn[itemCounted]);
                }
                itemCounted++;
            }
            else if (itemCounted == itemCount)
            {
                ThingsInstance();
                break;
            }
        }
    }

    void ThingsInstance()
    {
        // Reuses itemCounted as the number of owned pets. For example, with 2 pets already spawned
        // (instanceItem 2) and 3 now owned, only index 2 is spawned.
        itemCounted = thingsIOwnNew.Count;
        while (true)
        {
            if (instanceItem == itemCounted)
            {
                break;
            }

            if (instanceItem < itemCounted)
            {
                // The ItemId serves as the key into petPosName and as the Resources path of the
                // prefab, so a pet id missing from petPosName gives index -1 and petPos throws.
                string petId = thingsIOwnNew[instanceItem].ItemId;
                int petNum = petPosName.IndexOf(petId);
                Vector3 pos = petPos[petNum].transform.position;
                GameObject petClone = Instantiate(Resources.Load(petId),pos,Quaternion.identity) as GameObject;
                // Each pet prefab must contain a child at "Canvas/Button" with a Button component.
                Button cloneButton = petClone.transform.Find("Canvas/Button").gameObject.GetComponent<Button>();
                petButton.Add(cloneButton);
                
                instanceItem++;
            }
        }

        // Every refresh rewires all collected buttons, so listeners are cleared first to keep each
        // click from firing once per earlier refresh.
        foreach (Button button in petButton)
        {
            button.onClick.RemoveAllListeners();
            // Matches on the root's name, which Unity sets to the prefab name plus "(Clone)" when
            // instantiating, so "Dog" loads as "Dog(Clone)".
            if (button.transform.root.gameObject.name == "Dog(Clone)")
            {
                button.onClick.AddListener(Dog);
            }
            if (button.transform.root.gameObject.name == "Cat(Clone)")
            {
                button.onClick.AddListener(Cat);
            }
            if (button.transform.root.gameObject.name == "Bunny(Clone)")
            {
                button.onClick.AddListener(Bunny);
            }
            if (button.transform.root.gameObject.name == "Hamster(Clone)")
            {
                button.onClick.AddListener(Hamster);
            }
        }
    }
    
    private enum FriendIdType
    {
        PlayFabID, Username, DisplayName
    }

    private void Start()
    {
        // Hides every popup at startup with zero-duration tweens: scale 0 for the panels and y
        // -116 for the pet info panel, the same position ClosePetPanel animates back to.
        DOTween.Sequence()
            .Append(pausePanel.transform.DOScale(0f, 0f))
            .Append(settingPanel.transform.DOScale(0f, 0f))
            .Append(moneyPanel.transform.DOScale(0f, 0f))
            .Append(multiplayerPanel.transform.DOScale(0f, 0f))
            .Append(friendListPanel.transform.DOScale(0f, 0f))
            .Append(partyPanel.transform.DOScale(0f, 0f))
            .Append(friendPanel.transform.DOScale(0f, 0f))
            .Append(inventoryPanel.transform.DOScale(0f, 0f))
            .Append(petInfoPanel.transform.DOMoveY(-116f, 0f))
            .Append(petSettingPanel.transform.DOScale(0f, 0f))
            .Play();
        
        // Usually still false here, because the Awake request has not answered yet; the callback
        // then shows the panel itself.
        if (isLoginBonus == true)
        {
            loginBonusPanel.SetActive(true);
        }

        loginBonusClose.onClick.AddListener(LoginBonus);
        
        pauseButton.onClick.AddListener(Pause);
        resumeButton.onClick.AddListener(Resume);
        closePetInfoPanel.onClick.AddListener(ClosePetPanel);

        // The map and pet shop are hidden with SetActive rather than scale, and their open and
        // close handlers toggle them the same way.
        mapPanel.SetActive(false);
        
        settingButton.onClick.AddListener(Setting);
        settingQuitButton.onClick.AddListener(SettingQuit);
        nameChangeButton.onClick.AddListener(NameChange);

        backToMenuButton.onClick.AddListener(BackToMenu);

        moneyButton.onClick.AddListener(Money);
        moneyQuitButton.onClick.AddListener(MoneyQuit);

        multiplayerButton.onClick.AddListener(Multiplayer);
        friendListButton.onClick.AddListener(FriendList);
        friendListQuitButton.onClick.AddListener(FriendListQuit);
        friendButton.onClick.AddListener(FriendOpen);
        multiplayerQuitButton.onClick.AddListener(MultiplayerQuit);
        miniGameButton.onClick.AddListener(MiniGame);

        partyButton.onClick.AddListener(Party);
        partyQuitButton.onClick.AddListener(PartyQuit);

        friendCheckButton.onClick.AddListener(FriendCheck);
        friendAddButton.onClick.AddListener(FriendAdd);
        friendQuitButton.onClick.AddListener(FriendQuit);

        mapButton.onClick.AddListener(Map);
        petshopButton.onClick.AddListener(PetShop);
        petshopPanel.SetActive(false);
        
        dogButton.onClick.AddListener(PurchaseDog);
        catButton.onClick.AddListener(PurchaseCat);
        bunnyButton.onClick.AddListener(PurchaseBunny);
        hamsterButton.onClick.AddListener(PurchaseHamster);
        petSettingButton.onClick.AddListener(IsFinished);
        petshopQuit.onClick.AddListener(PetshopQuit);

        
        mapQuitButton.onClick.AddListener(MapQuit);
        inventoryButton.onClick.AddListener(Inventory);
        inventoryQuitButton.onClick.AddListener(InventoryQuit);

        // Hidden on entry; BackToMenu and MiniGame show it again just before loading another
        // scene.
        loadingPanel.SetActive(false);

        // Loads money, level and pets, and resets panelOpen to false.
        Main();
    }

    void Update()
    {
    }

    void LoginBonus()
    {
        // Grants 15000 of the "MN" currency. The panel only hides on success, so after a failure
        // the close button stays available to try again.
        PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest()
            {
                // ゲットするVC
                Amount = 15000,
                VirtualCurrency = "MN"
            }, result =>
            {
                Debug.Log("ログインボーナス設定完了");
                loginBonusPanel.SetActive(false);
            },
            error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            }
        );
    }

    /// <summary>
    /// Every pet type opens the same info panel; the species only decides which handler is wired in
    /// ThingsInstance.
    /// </summary>
    void Dog()
    {
        OpenPetPanel();
    }

    void Bunny()
    {
        OpenPetPanel();
        Debug.Log("Bunny!");
    }

    void Hamster()
    {
        OpenPetPanel();
        Debug.Log("Hamster!");
    }

    void Cat()
    {
        OpenPetPanel();
        Debug.Log("Cat!");
    }

    void OpenPetPanel()
    {
        // Slides the panel up to world y 116 over 1.8 seconds with an overshooting ease.
        DOTween.Sequence()
            .Append(
                petInfoPanel.transform.DOMoveY(116f, 1.8f)
                    .SetEase(Ease.OutBack)
            )
            .Play();
    }
    
    void ClosePetPanel()
    {
        // Refreshes the pets while the panel slides back down to y -116.
        UpdateScreen();
        DOTween.Sequence()
            .Append(
                petInfoPanel.transform.DOMoveY(-116f, 1.8f)
                    .SetEase(Ease.OutBack)
            )
            .Play();
    }

    void Pause()
    {
        if (panelOpen == false)
        {
            SE.Instance.Play("ButtonClick");
            panelOpen = true;
            // The time scale is zeroed only after the open animation completes, because with
            // DOTween's default scaled-time update a tween stops advancing at time scale 0.
            DOTween.Sequence()
                .Append(
                    pausePanel.transform
                        .DOScale(1f, 0.2f)
                        .SetEase(Ease.OutElastic)
                )
                .OnComplete(() => { Time.timeScale = 0f; })
                .Play();
        }
    }

    void Resume()
    {
        UpdateScreen();
        // Restored before the close tween starts so that the tween can run; otherwise the panel
        // would stay visible.
        Time.timeScale = 1f;
        DOTween.Sequence()
            .Append(
                pausePanel.transform
                    .DOScale(0f, 0.2f)
            )
            .OnComplete(() => { pausePanel.transform.DOKill(); })
            .Play();
        
        if (panelOpen == true)
        {
            panelOpen = false;
        }

        Main();
    }

    void Setting()
    {
        SE.Instance.Play("ButtonClick");
        // Sets panelOpen without checking it first, unlike OpenPanel, so this panel opens even
        // while another is showing.
        panelOpen = true;

        DOTween.Sequence()
            .Append(
                settingPanel.transform.DOScale(1f, 0.2f)
                .SetEase(Ease.OutElastic)
            )
            .Play();
        
        Debug.Log("Open");
        // Two independent requests fill the name and the Exp/Level labels, and they can finish in
        // either order.
        PlayFabClientAPI.GetPlayerProfile(
            new GetPlayerProfileRequest()
            {
                ProfileConstraints = new PlayerProfileViewConstraints()
                {
                    ShowDisplayName = true
                }
            },
            result =>
            {
                playerName.text = "プレイヤー名:" + result.PlayerProfile.DisplayName;
            },
            error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            }
        );

        PlayFabClientAPI.GetUserData(
            new GetUserDataRequest(),
            result =>
            {
                // Reads the "Exp" and "Level" keys of user data; if either is missing, indexing
                // throws inside the callback.
                playerExp.text = "Exp" + result.Data["Exp"].Value;
                playerLevMain.text = "Lv." + result.Data["Level"].Value;
            },
            error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            }
        );
    }

    void NameChange()
    {
        // Sends the input text as is; the label updates only from the name the server returns on
        // success.
        PlayFabClientAPI.UpdateUserTitleDisplayName(
            new UpdateUserTitleDisplayNameRequest()
            {
                DisplayName = nameChange.text
            },
            result =>
            {
                playerName.text = "プレイヤー名:" + result.DisplayName;
            },
            error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            }
        );
    }

    void SettingQuit()
    {
        ClosePanel(settingPanel);
    }

    void BackToMenu()
    {
        loadingPanel.SetActive(true);
        // Clears the stored PlayFab login before returning to the title scene, so the next session
        // has to log in again.
        PlayFabClientAPI.ForgetAllCredentials();
        SceneManager.LoadScene("Title");
    }

    void Money()
    {
        OpenPanel(moneyPanel);
    }

    void MoneyQuit()
    {
        ClosePanel(moneyPanel);
    }

    void Multiplayer()
    {
        OpenPanel(multiplayerPanel);
    }
    
    void FriendOpen()
    {
        SE.Instance.Play("ButtonClick");
        panelOpen = true;
        DOTween.Sequence()
            .Append(
                friendPanel.transform.DOScale(1f, 0.2f)
                    .SetEase(Ease.OutElastic)
            )
            .Play();
    }

    void MultiplayerQuit()
    {
        // Closes the panel inline with the same steps as ClosePanel, including the Main refresh.
        DOTween.Sequence()
            .Append(
                multiplayerPanel.transform.DOScale(0f, 0.2f)
                    )
            .OnComplete(() => { multiplayerPanel.transform.DOKill(); })
            .Play();
        
        if (panelOpen == true)
        {
            panelOpen = false;
        }

        Main();
    }

    void FriendList()
    {
        SE.Instance.Play("ButtonClick");
        panelOpen = true;
        // The friends list is requested only once the open animation completes.
        DOTween.Sequence()
            .Append(
                friendListPanel.transform.DOScale(1f, 0.2f)
                    .SetEase(Ease.OutElastic)
            )
            .OnComplete(() => { GetFriend();})
            .Play();
    }

    void FriendListQuit()
    {
        // Destroys the cards built by UpdateFriend so the next open starts from an empty
        // container.
        foreach (Transform cards in friendContent.transform)
        {
            Destroy(cards.gameObject);
        }
        
        DOTween.Sequence()
            .Append(
                friendListPanel.transform.DOScale(0f, 0.2f)
            )
            .OnComplete(() => { friendListPanel.transform.DOKill(); })
            .Play();
    }

    void GetFriend()
    {
        // Requests display name and last login for each friend, which UpdateFriend writes onto the
        // cards.
        PlayFabClientAPI.GetFriendsList(
            new GetFriendsListRequest()
            {
                ProfileConstraints = new PlayerProfileViewConstraints()
                {
                    ShowDisplayName = true,
                    ShowLastLogin = true
                }

            },
            result =>
            {
                Follows = result.Friends;
                cardCount = Follows.Count;
                // Resets the cursor so each fetch builds cards from the first friend; with no
                // friends the loop exits at once.
                friendsCount = 0;
                UpdateFriend();
            },
            error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            }
        );
    }

    void UpdateFriend()
    {
        while (true)
        {
            if (friendsCount < cardCount)
            {
                // Builds one "Panel 1" card per friend, reading its "Name" and "Money" children;
                // the "Money" label shows the last login time.
                GameObject card = Instantiate(Resources.Load("Panel 1"), Vector3.zero, Quaternion.identity) as GameObject;

                TextMeshProUGUI name = card.transform.Find("Name").gameObject.GetComponent<TextMeshProUGUI>();
                Debug.Log(Follows[friendsCount].Profile.DisplayName);
                name.text = "名前:" + Follows[friendsCount].Profile.DisplayName;
        
                TextMeshProUGUI amount = card.transform.Find("Money").gameObject.GetComponent<TextMeshProUGUI>();
                Debug.Log(Follows[friendsCount].Profile.LastLogin);
                amount.text = "ラストログイン:" + Follows[friendsCount].Profile.LastLogin;

                // Uses SetParent's default, which keeps the card's world position.
                card.transform.SetParent(friendContent.transform);

                friendsCount++;
            }
            else if (friendsCount == cardCount)
            {
                break;
            }
        }
    }

    void FriendCheck()
    {
        // Searches only when the entered ID is exactly 16 characters long; any other length does
        // nothing.
        if (friendPlayerID.text.Length == 16)
        {
            SearchFriend(friendPlayerID.text);
        }
    }

    void SearchFriend(string friendPlayerID)
    {
        PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest()
            {
                PlayFabId = friendPlayerID,
                ProfileConstraints = new PlayerProfileViewConstraints
                {
                    ShowDisplayName = true
                }
            }, result =>
            {
                friendName.text = "プレイヤー名:" + result.PlayerProfile.DisplayName;
            },
            error =>
            {
                // A player who does not exist and an invalid ID are both just logged as not found,
                // while other errors get the full report.
                if (error.Error == PlayFabErrorCode.PlayerNotInGame)
                {
                    Debug.Log("Can't find IT!");
                }
                else if (error.Error == PlayFabErrorCode.InvalidParams)
                {
                    Debug.Log("Can't find IT!");
                }
                else
                {
                    Debug.LogError(error.GenerateErrorReport());
                }
            }
        );
    }

    void FriendAdd()
    {
        // Uses the text field directly, so a friend can be added without running the check first.
        PlayFabClientAPI.AddFriend(
            new AddFriendRequest()
            {
                FriendPlayFabId = friendPlayerID.text
            }, result =>
            {
                Debug.Log("Added Friend!");
            },
            error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            }
        );
    }

    void MiniGame()
    {
        loadingPanel.SetActive(true);
        SceneManager.LoadScene("MiniGame");
    }

    void Party()
    {
        OpenPanel(partyPanel);

        PlayFabClientAPI.GetFriendsList(
            new GetFriendsListRequest()
            {
                IncludeSteamFriends = false,
                IncludeFacebookFriends = false,
                XboxToken = null,
                ProfileConstraints = new PlayerProfileViewConstraints()
                {
                    ShowDisplayName = true,
                    ShowLastLogin = true,
                    ShowTags = true
                }

            },
            result =>
            {
                // Keeps only friends whose tag list contains "teammate"; friends with null Tags
                // are dropped before Any is called.
                teammates = result.Friends.Where(x => x.Tags != null && x.Tags.Any(y => y == "teammate")).ToList();
                teamnumCount = teammates.Count;
                teamCount = 0;
                UpdateTeam();
            },
            error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            }
        );
    }

    void UpdateTeam()
    {
        // Same card-building loop as UpdateFriend, writing into teamContent from the filtered
        // teammates.
        while (true)
        {
            if (teamCount < teamnumCount)
            {
                GameObject card = Instantiate(Resources.Load("Panel 1"), Vector3.zero, Quaternion.identity) as GameObject;
        
                TextMeshProUGUI name = card.transform.Find("Name").gameObject.GetComponent<TextMeshProUGUI>();
                name.text = "名前:" + teammates[teamCount].Profile.DisplayName;
        
                TextMeshProUGUI amount = card.transform.Find("Money").gameObject.GetComponent<TextMeshProUGUI>();
                amount.text = "ラストログイン:" + teammates[teamCount].Profile.LastLogin;

                card.transform.SetParent(teamContent.transform);

                teamCount++;
            }
            else if (teamCount == teamnumCount)
            {
                break;
            }
        }
    }
    
    void PartyQuit()
    {
        // Clears the teammate cards before closing so the next open does not duplicate them.
        foreach (Transform cards in teamContent.transform)
        {
            Destroy(cards.gameObject);
        }
        
        ClosePanel(partyPanel);
    }

    void FriendQuit()
    {
        // Closes the add-friend panel without calling Main, so money and pets are not refreshed
        // here.
        DOTween.Sequence()
            .Append(
                friendPanel.transform.DOScale(0f, 0.2f)
            )
            .OnComplete(() => { friendPanel.transform.DOKill(); })
            .Play();
        
        if (panelOpen == true)
        {
            panelOpen = false;
        }
    }

    void Map()
    {
        SE.Instance.Play("ButtonClick");
        if (panelOpen == false)
        {
            panelOpen = true;
            mapPanel.SetActive(true);
        }
    }

    void PetShop()
    {
        SE.Instance.Play("ButtonClick");
        petshopPanel.SetActive(true);
        // Opens the purchase window; PurchasePet does nothing until this is set.
        isAbleToBuy = true;
    }

    void MapQuit()
    {
        mapPanel.SetActive(false);
        if (panelOpen == true)
        {
            panelOpen = false;
        }

        // Closing the map refreshes the main screen like the other close paths.
        Main();
    }

    public void PurchaseDog()
    {
        // Prices passed here become the Price of the PurchaseItem request in the "MN" currency.
        PurchasePet("Dog", 300000);
    }
    public void PurchaseCat()
    {
        PurchasePet("Cat", 200000);
    }
    public void PurchaseBunny()
    {
        PurchasePet("Bunny", 40000);
    }
    public void PurchaseHamster()
    {
        PurchasePet("Hamster", 4000);
    }
    public void PetshopQuit()
    {
        petshopPanel.SetActive(false);
        isAbleToBuy = false;
    }
    public void PurchaseFood()
    {
        PurchasePet("Food", 1200);
    }
    public void PurchaseFood3()
    {
        // Passes "food_small" as the item id, which goes through the same naming and stat-writing
        // path as a pet.
        PurchasePet("food_small", 3500);
    }

    private void PurchasePet(string petName, int petPrice)
    {
        if (isAbleToBuy)
        {
            // Shows the naming panel and remembers the choice; the purchase itself waits for the
            // confirm button.
            DOTween.Sequence()
                .Append(petSettingPanel.transform.DOScale(1f, 0.2f))
                .OnComplete(() =>
                {
                    petSettingPanel.transform.DOKill();
                })
                .Play();
            
            this.petName = petName;
            this.petPrice = petPrice;
        }
    }

    public void FinishedName()
    {
        // Accepts names of at most 3 characters, including an empty one; a 4-character name is
        // rejected and the flag keeps its previous value.
        if (petNameInput.text.Length <= 3)
        {
            finishedPetName = true;
            petSetName = petNameInput.text;
        }
    }

    private void IsFinished()
    {
        if (finishedPetName)
        {
            // Buys from catalog "Main" and store "PetShop" in "MN", using the pending pet, price
            // and name set earlier.
            PurchaseItem("Main", "PetShop", petName, "MN", petPrice, petSetName);
        }
    }
    
    public void PurchaseItem(string catalogVersion, string storeId, string itemId, string virtualCurrency, int price, string name)
     {
         PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest()
                 {
                     CatalogVersion = catalogVersion,
                     StoreId = storeId,
                     ItemId = itemId,
                     VirtualCurrency = virtualCurrency,
                     Price = price
                 },
                 purchaseResult =>
                 {
                     // Logs the display name of the first granted item and then saves the pet's
                     // starting data under the chosen name.
                     Debug.Log(purchaseResult.Items[0].DisplayName + "購入成功！");
                     didPurchase = true;
                     PetNameSet(name);
                 }, 
                 error =>
                 {
                     // Insufficient funds also set didPurchase, but only a successful purchase
                     // goes on to PetNameSet.
                     if (error.Error == PlayFabErrorCode.InsufficientFunds)
                     {
                         didPurchase = true;
                     }

                     Debug.LogError(error.GenerateErrorReport());
                 }
             );
     }

    void PetNameSet(string name)
    {
        // Writes the pet's name and three stats starting at zero, keyed by the name; for example
        // the name "Mo" creates "Mo_hunger", "Mo_bored" and "Mo_sleep". "PetName" and "PetNumber"
        // are overwritten on each purchase.
        PlayFabClientAPI.UpdateUserData(
            new UpdateUserDataRequest()
            {
                Data = new Dictionary<string, string>()
                {
                    {"PetName", name},
                    {name + "_hunger", "0"},
                    {name + "_bored", "0"},
                    {name + "_sleep", "0"},
                    {"PetNumber", "1"}
                }
            },
            result =>
            {
                // The pending purchase is cleared only after the save succeeds; on failure it is
                // kept.
                petName = null;
                petPrice = 0;
                petSetName = null;
            }, 
            error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            }
        );
    }

    void Inventory()
    {
        if (panelOpen == false)
        {
            SE.Instance.Play("ButtonClick");
            panelOpen = true;
            DOTween.Sequence()
                .Append(
                    inventoryPanel.transform.DOScale(1f, 0.2f)
                        .SetEase(Ease.OutElastic)
                )
                .Play();
            
            // The inventory is fetched each time the panel opens, and the cards are built in the
            // callback.
            PlayFabClientAPI.GetUserInventory(
                new GetUserInventoryRequest(),
                result =>
                {
                    userInventory = result.Inventory;
                    panelCount = 0;
                    inventoryCount = userInventory.Count;
                    UpdateInventory();
                },
                error =>
                {
                    Debug.LogError(error.GenerateErrorReport());
                }
            );
        }
    }

    void UpdateInventory()
    {
        while (true)
        {
            if (panelCount < inventoryCount)
            {
                // Uses the "Panel" prefab with "Name" and "Amount" children, which is a different
                // prefab from the "Panel 1" friend cards.
                GameObject card = Instantiate(Resources.Load("Panel"), Vector3.zero, Quaternion.identity) as GameObject;

                TextMeshProUGUI name = card.transform.Find("Name").gameObject.GetComponent<TextMeshProUGUI>();
                name.text = userInventory[panelCount].DisplayName;
        
                TextMeshProUGUI amount = card.transform.Find("Amount").gameObject.GetComponent<TextMeshProUGUI>();
                
                // Items without a use count are labelled as a single animal, while items that have
                // one show the count followed by a counter word; for example 3 remaining uses
                // shows "3個".
                if (userInventory[panelCount].RemainingUses == null)
                {
                    amount.text = "一匹";
                }
                else
                {
                    amount.text = userInventory[panelCount].RemainingUses + "個";
                }

                card.transform.SetParent(inventoryContent.transform);

                panelCount++;
            }
            else if (panelCount == inventoryCount)
            {
                break;
            }
        }
    }

    void InventoryQuit()
    {
        // Removes this session's cards so reopening the inventory rebuilds them from a fresh
        // fetch.
        foreach (Transform cards in inventoryContent.transform)
        {
            Destroy(cards.gameObject);
        }
        
        DOTween.Sequence()
            .Append(
                inventoryPanel.transform.DOScale(0f, 0.2f)
            )
            .OnComplete(() => { inventoryPanel.transform.DOKill(); })
            .Play();
        
        if (panelOpen == true)
        {
            panelOpen = false;
        }

        Main();
    }

    void Main()
    {
        // Nested requests: the inventory, which holds the currency balances, is only fetched after
        // user data arrives, and the level label is set in the outer callback.
        PlayFabClientAPI.GetUserData(
            new GetUserDataRequest(),
            result =>
            {
                PlayFabClientAPI.GetUserInventory(
                    new GetUserInventoryRequest(),
                    userinventory =>
                    {
                        // Shows the "MN" balance with a dollar prefix; the key must exist in
                        // VirtualCurrency or indexing throws.
                        playerMoney.text = "$" + userinventory.VirtualCurrency["MN"].ToString();
                    },
                    error =>
                    {
                        Debug.LogError(error.GenerateErrorReport());
                    }
                );

                playerLev.text = "Lv." + result.Data["Level"].Value;
            },
            error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            }
        );

        // Also refreshes the spawned pets, so any pet bought since the last refresh appears when a
        // panel closes.
        UpdateScreen();

        // Reset right away, before either request answers, so a new panel can open at once.
        panelOpen = false;
    }

    void OpenPanel(GameObject panelName)
    {
        if (panelOpen == false)
        {
            SE.Instance.Play("ButtonClick");
            panelOpen = true;
            // Scales the panel from 0 to 1 over 0.2 seconds with an elastic ease; calls made while
            // another panel is open are ignored.
            DOTween.Sequence()
                .Append(
                    panelName.transform.DOScale(1f, 0.2f)
                        .SetEase(Ease.OutElastic)
                )
                .Play();
        }
    }

    void ClosePanel(GameObject panelName)
    {
        DOTween.Sequence()
            .Append(
                panelName.transform.DOScale(0f, 0.2f)
            )
            .OnComplete(() => { panelName.transform.DOKill(); })
            .Play();
        
        if (panelOpen == true)
        {
            panelOpen = false;
        }

        // Each close through here refreshes money, level and pets from the server.
        Main();
    }
}
