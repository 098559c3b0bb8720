/*
 * Runs the title screen. On start it clears any stored PlayFab login, hides the loading and setup
 * panels, and wires the two buttons. Pressing start plays a short scale tween and then logs in
 * silently through PlayFabAuthService. A new account goes to the setup panel, where input handlers
 * record name, birthday and month. The continue button then chains three PlayFab calls (user data,
 * display name, currency), each started from the previous success callback, before the pet panel
 * appears. Picking a pet, or logging into an existing account, starts the coroutine that loads
 * Main with a progress bar.
 */
using Cinemachine;
using DG.Tweening;
using PlayFab;
using PlayFab.ClientModels;//PlayFab通信を行うのに必要なもの
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleManager : MonoBehaviour
{
    [SerializeField]
    Button startButton;
    [SerializeField]
    Button settingButton;
    [SerializeField]
    GameObject loadPanel;
    [SerializeField]
    Slider loadingSlider;

    [SerializeField]
    GameObject initialSettingPanel;
    [SerializeField]
    TMPro.TMP_InputField nameInputField;
    [SerializeField]
    TMPro.TMP_InputField birthdayInputField;
    [SerializeField]
    TMPro.TMP_InputField birthmonthInputField;
    [SerializeField]
    GameObject initialSettingPanel2;

    /// <summary>
    /// Index 0 is the name warning and index 1 the birthday/month warning, so the array needs at
    /// least two elements or Start throws.
    /// </summary>
    [SerializeField]
    GameObject[] cautionTexts;
    AsyncOperation mainScene;
    int loadStatus;

    public int enterInt;
    bool settingNow;

    public bool nameEntered;
    public string playerName;
    public bool birthdayEntered;
    private string playerbirthday;
    public bool birthmonthEntered;
    private string playerbirthmonth;
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]//デバッグログの有効/無効
    static void UsingDebug()
    {
        // Logging stays on only in the Windows or macOS editor; in builds every Debug call,
        // including PlayFab error reports, is silenced.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            //デバッグ実行を有効にする
            Debug.unityLogger.logEnabled = true;//Debugログ出力
            Debug.Log("Debug Enabled!");
            
        }
        else
        {
            //デバッグ実行を無効にする
            Debug.unityLogger.logEnabled = false;//Debugログ出力
        }
    }


    // Start is called before the first frame update
    void Start()
    {
        //ログイン情報リセット
        PlayFabClientAPI.ForgetAllCredentials();

        // Both setup panels and the load panel start hidden; the login result decides which one
        // appears.
        loadPanel.SetActive(false);
        initialSettingPanel.SetActive(false);
        initialSettingPanel2.SetActive(false);

        startButton.onClick.AddListener(StartButtonDown);
        settingButton.onClick.AddListener(SettingContinueButtonDown);

        settingNow = false;
        nameEntered = false;
        birthdayEntered = false;
        birthmonthEntered = false;

        cautionTexts[1].SetActive(false);
        cautionTexts[0].SetActive(false);

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //STARTボタンを押したときの処理

    public void StartButtonDown()
    {

        // Disabling the button before the tween stops a second click from starting another tween
        // and another login.
        startButton.interactable = false;
        SE.Instance.Play("ButtonClick");

        //拡大してログイン
        DOTween.Sequence().
                Append(startButton.transform.DOScale(1.05f,0.2f).
                SetEase(Ease.InOutCirc)).
                OnComplete(() => { Login(); }).
                Play();
       
    }


    //シリアルログイン
    public void Login()
    {
        // The handler is removed only when LoadMain runs, so a new account stays subscribed
        // through setup until a pet is chosen.
        PlayFabAuthService.OnLoginSuccess += PlayFabAuthService_OnLoginSuccess;
        PlayFabAuthService.Instance.Authenticate(Authtypes.Silent);
    }

    //シリアルログインが成功したときの処理
    private void PlayFabAuthService_OnLoginSuccess(PlayFab.ClientModels.LoginResult success)
    {
        //初めてログインしたとき
        if (success.NewlyCreated)
        {
            //プレイヤー設定画面を表示
            initialSettingPanel.SetActive(true);
            
        }
        else
        {
            // Accounts that already existed skip setup and go straight to loading.
            loadStatus = 1;
            StartCoroutine("LoadMain");
        }
    }

    //Sceneロード処理
    IEnumerator LoadMain()
    {
        //日付をPlayfabに送信

        var date = DateTime.Now;
        // Packs the local date into one yyyymmdd integer, so month 3 and day 7 end in ...0307.
        var todate = date.Year*10000 + date.Month * 100 + date.Day;

        // The result of this call is not awaited; the scene load below starts at once, whether or
        // not the save succeeds.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
        {
            Data = new Dictionary<string, string>()
                {
                    {"LoginDate",todate.ToString() },
                }
        },
        result => {
            Debug.Log(todate);
        },
        error => {
            Debug.LogError(error.GenerateErrorReport());
        });



        PlayFabAuthService.OnLoginSuccess -= PlayFabAuthService_OnLoginSuccess;

        Debug.Log("Loading");

        //ロード画面表示
        loadPanel.SetActive(true);

        //読み込みの開始
        mainScene = SceneManager.LoadSceneAsync("Main");

        //読み込みが完了するまで繰り返します
        while (!mainScene.isDone)
        {
            //読込の進行度をLoadingSliderに表示する
            float progressVal = Mathf.Clamp01(mainScene.progress / 0.9f);
            // The async load reports at most 0.9 until scene activation, so dividing by 0.9 fills
            // the bar; a progress of 0.45 shows as 0.5.
            loadingSlider.value = progressVal;
            yield return new WaitForSeconds(0.1f);
        }
    }

    //SETTING CONTINUEボタンを押したら
    public void SettingContinueButtonDown()
    {
        Debug.Log("push");
        // The name must be 3 to 25 characters long. Because nameEntered is checked first, the
        // length test never runs on a null name. settingNow rejects presses while the save chain
        // is in flight.
        if (!settingNow && nameEntered && birthdayEntered && birthmonthEntered && 3 <= playerName.Length && playerName.Length <= 25)
        {
            Debug.Log("good to go");
            settingNow = true;

            // On success this starts the chain: display name, then currency, then the panel swap.
            // Any failure along it clears settingNow so the player can press again.
            PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
            {
                Data = new Dictionary<string, string>() {
            {"Level", "1"},
            {"Exp", "0" },
            {"Birth Month",playerbirthmonth },
            {"Birth Day", playerbirthday}
        }
            },
            result => {
                Debug.Log("プレイヤー初期化");
                UpdateUserTitleDisplayName();

            },
            error => {
                settingNow = false;
                Debug.LogError(error.GenerateErrorReport());
            });

        }
        else
        {
            // Several checks can show the same warning. Warnings are never hidden again here, so
            // one stays visible after the input is corrected.
            if (!nameEntered)
            {
                cautionTexts[0].SetActive(true);
            }
            // A name that is too short or too long also triggers warning 0, even when the field
            // has been filled in.
            if(playerName == null || 3 > playerName.Length)
            {
                cautionTexts[0].SetActive(true);
            }
            if (playerName != null && playerName.Length >= 26)
            {
                cautionTexts[0].SetActive(true);
            }

            if (!birthdayEntered)
            {
                cautionTexts[1].SetActive(true);
            }
            if (!birthmonthEntered)
            {
                cautionTexts[1].SetActive(true);
            }
        }
    }


    //PlayFabに名前を送信

    

    void UpdateUserTitleDisplayName()
    {
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest()
        {
            DisplayName = playerName
        },
        result =>
        {
            Debug.Log("プレイヤー名:" + result.DisplayName);
            SetUserVirtualCurrency();
        }, 
        error => 
        { 
            settingNow = false;
            Debug.LogError(error.GenerateErrorReport()); 
        });
    }

    //最初の所持金（とりあえず２５万円）をあげる
    void SetUserVirtualCurrency()
    {
        // Grants 250000 of the currency with code MN as the starting balance; it runs only after
        // the display name is saved.
        PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest() { Amount = 250000, VirtualCurrency = "MN" },
         result =>
         {
             Debug.Log("仮想通貨設定完了");
             // Swaps to the second panel, whose pet buttons finish setup.
             initialSettingPanel.SetActive(false);
             initialSettingPanel2.SetActive(true);
             
         },
        error => { settingNow = false; Debug.LogError(error.GenerateErrorReport()); });
    }


    //以下設定画面

    //名前終了
    public void EndedName()
    {
        nameEntered = true;
        // Values are captured only when editing ends, so text changed without ending the edit is
        // not stored. All three are kept exactly as typed.
        playerName = nameInputField.text;
    }

    //誕生日(半角数字のみ入力可能)
    public void EndedBirthday()
    {
        birthdayEntered = true;
        playerbirthday = birthdayInputField.text;

    }

    //誕生月(半角数字のみ入力可能)
    public void EndedBirthmonth()
    {
        birthmonthEntered = true;
        playerbirthmonth = birthmonthInputField.text;
    }

    //ペット選択
    public void PetNumberOne()
    {
        PetNumber("1");
    }

    public void PetNumberTwo()
    {
        PetNumber("2");
    }

    /// <summary>
    /// Saves the chosen pet and loads Main only if the save succeeds; on failure the player stays
    /// on the pet panel.
    /// </summary>
    void PetNumber(string petNum)
    {
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
        {
            Data = new Dictionary<string, string>() {
            {"PetNum", petNum}
        }
        },
        result =>
        {
            StartCoroutine("LoadMain");
        },
        error => {

            Debug.LogError(error.GenerateErrorReport());

        });

    }


    //設定画面を表示
    public void StartSetting()
    {
        // Shows the setup panel without any login check.
        initialSettingPanel.SetActive(true);
    }

    //ゲーム開始
    public void StartGame()
    {
        // Starts the scene load directly, which also sends the date and removes the login handler.
        StartCoroutine("LoadMain");
    }
}
