/*
 * Handles PlayFab client calls for the title screen. Login authenticates silently and tells
 * titleManager whether the account is new. InitPlayer writes default Money, Rank and Exp values.
 * Only when that write succeeds does it set the display name from titleManager.playerName.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using static PlayFabAuthService;
using UnityEngine.Android;
using UnityEngine.Networking;

public class PlayFabController : MonoBehaviour
{
    [SerializeField]
    private TitleManager titleManager;

    private string playerName;
    public void Login()
    {
        // ログインシステムで成功した際に呼び出されるイベントに、PlayFabAuthService_OnLoginSuccessメソッドを登録する
        PlayFabAuthService.OnLoginSuccess += PlayFabAuthService_OnLoginSuccess;
        // The handler is registered before Authenticate so it is in place when success is
        // reported.
        PlayFabAuthService.Instance.Authenticate(Authtypes.Silent);



    }

    private void PlayFabAuthService_OnLoginSuccess(LoginResult success)
    {
        // Unsubscribing first makes the handler run once per subscription, so repeated Login calls
        // don't leave it attached.
        PlayFabAuthService.OnLoginSuccess -= PlayFabAuthService_OnLoginSuccess;

        // enterInt becomes 0 for a newly created account and 1 for an existing one.
        if (success.NewlyCreated == true)
        {
            //新規作成成功

            titleManager.enterInt = 0;
        }
        else
        {
            //ログイン成功
            titleManager.enterInt = 1;
        }
    }

    public void UpdateUserTitleDisplayName()
    {
        // The name is read at call time, so titleManager.playerName must be set before this runs.
        playerName = titleManager.playerName;

        UpdateUserTitleDisplayNameRequest updateUserTitleDisplayNameRequest = new UpdateUserTitleDisplayNameRequest();

        updateUserTitleDisplayNameRequest.DisplayName = playerName;


        PlayFabClientAPI.UpdateUserTitleDisplayName(updateUserTitleDisplayNameRequest,
        result =>
        {
            Debug.Log("プレイヤー名:" + result.DisplayName);



        },
        error =>
        {
            Debug.LogError(error.GenerateErrorReport());
        });
    }

    public void InitPlayer()
    {

        UpdateUserDataRequest request = new UpdateUserDataRequest();

        // ユーザーデータに紐付けて、所持金、ランク、経験値を初期化
        request.Data = new Dictionary<string, string>() { { "Money", "0" }, { "Rank", "0" }, { "Exp", "0" } };



        PlayFabClientAPI.UpdateUserData(request,
          result =>

          {
              Debug.Log("プレイヤー初期化");
              // Running the rename only inside the success callback orders the two writes and
              // skips the rename if the data write fails.
              UpdateUserTitleDisplayName();
          },
          error =>
          {
              Debug.LogError(error.GenerateErrorReport());
          });
    }

    
}
