/*
 * Moves a Cinemachine virtual camera between follow targets, saves screenshots, and loads PlayFab
 * catalog and store item lists at start. The left and right buttons cycle activeScene through 0 to
 * 2, and Update copies the matching target to the camera every frame. The PlayFab lists fill in
 * asynchronously and stay null until their callbacks succeed.
 */
using Cinemachine;
using PlayFab;
using PlayFab.ClientModels;
using ScreenShotMethods;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// This is one camera target, picked from scene by activeScene.
    /// </summary>
    [Serializable]
    private struct TargetInfo
    {
        public Transform follow;
    }

    [SerializeField]
    private TargetInfo[] scene;

    [SerializeField]
    private Cinemachine.CinemachineVirtualCamera _virtualCamera;

    private int activeScene = 0;

    /// <summary>
    /// This counter numbers the screenshot files as ScreenShot0.png, ScreenShot1.png and so on; it
    /// restarts at 0 each run.
    /// </summary>
    private int screenShotTimes = 0;

    [SerializeField]
    private List<PetButton.petButtons> PetButtons;
    /// <summary>
    /// ストアに表示する商品一覧
    /// </summary>
    public List<CatalogItem> CatalogItems { get; private set; }

    /// <summary>
    /// ストアの商品一覧
    /// </summary>
    public List<StoreItem> StoreItems { get; private set; }

    /// <summary>
    /// 商品が購入できたかどうかを判断するフラグ
    /// </summary>
    private bool didPurchase = false;

    private string howPurchase;

    /// <summary>
    /// ストアが開いているかどうかを判断するフラグ
    /// </summary>
    private bool isStoreOpen = false;
    private void Start()
    {
        GetCatalogData("Main");

        GetStoreData("Main", "PetShop");
    }

    private void Update()
    {
        if (scene == null ||
            scene.Length == 0)
        {
            return;
        }
        // Because this is assigned every frame, a button press takes effect on the next Update
        // with no other call.
        _virtualCamera.Follow = scene[activeScene].follow;

    }

    public void SceneMoveRight()
    {
        // From 2, moving right wraps back to 0.
        if (activeScene == 2)
        {
            activeScene = 0;
            return;
        }
        activeScene++;
    }
    public void SceneMoveLeft()
    {
        // Any value of 0 or below wraps to 2.
        if (activeScene <= 0)
        {
            activeScene = 2;
            return;
        }
        activeScene--;
    }
    private void CaptureScreenshot(string filePath)
    {
        UnityEngine.ScreenCapture.CaptureScreenshot(filePath);
    }

    public void ScreenshotButtonDown()
    {
        // Only the array's length is used here; it sets how many captures this press requests.
        int[] uniqRand = ScreenShot.uniqRandAry(50, 5);
        for (int i = 0; i < uniqRand.Length; i++)
        {
            // Each capture gets a fresh name from the counter, so files from earlier presses in
            // the same run are not overwritten.
            CaptureScreenshot("ScreenShot" + screenShotTimes.ToString() + ".png");
            screenShotTimes++;
        }
    }

    #region プレイヤー操作

    #region プレイアブルファイル
    //
    // PlayFab 関連の処理
    //
    #region PlayFabClientAPI

    /// <summary>
    /// 商品リストを取得
    /// </summary>
    /// <param name="catalogVersion"></param>
    public void GetCatalogData(string catalogVersion)
    {
        var request = new GetCatalogItemsRequest() { CatalogVersion = catalogVersion };
        // The result arrives later in the callback. CatalogItems keeps its old value until then,
        // and a failure only logs an error.
        PlayFabClientAPI.GetCatalogItems(
            request,
            result =>
            {
                CatalogItems = result.Catalog;
            },
            error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            });
    }

    /// <summary>
    /// ストアの商品リストを取得
    /// </summary>
    /// <param name="catalogVersion"></param>
    public void GetStoreData(string catalogVersion, string storeId)
    {
        var request = new GetStoreItemsRequest()
        {
            CatalogVersion = catalogVersion,
            StoreId = storeId
        };

        // Like the catalog request, StoreItems is replaced only on success and stays null if every
        // request fails.
        PlayFabClientAPI.GetStoreItems(
            request,
            result =>
            {
                StoreItems = result.Store;
            },
            error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            });
    }
    #endregion
    #endregion
    #endregion
}
