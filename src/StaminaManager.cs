/*
 * Loads the player's Pets data from PlayFab and runs a stamina-recovery clock. Start creates an
 * empty PlayerData and requests user data. Init is called right after the request is sent, not in
 * its callback, so the clock starts before any data arrives. Update then adds one to addStaminaNum
 * for each full recovTimePerStamina seconds since recovStartTime.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking.Types;
using TMPro;

using Kogane;
using static Editor_StageIndicator;
using Newtonsoft.Json;

public class Pet
{
    public string name;
    public int level;
    public int hunger;
    public int sleepiness;
    public int boredom;
}
public class StaminaManager : MonoBehaviour
{

    private System.DateTime recovStartTime;
    private int recovTimePerStamina;

    private bool isInitialized = false;
    private int addStaminaNum;

    Dictionary<string, string> PlayerData;

    void Start()
    {

        PlayerData = new Dictionary<string, string>();
        GetPlayerData();




    }

    void GetPlayerData()
    {
        PlayFabClientAPI.GetUserData(new GetUserDataRequest(),
            result =>
            {
                // Pets is stored as JSON text. JsonDictionary is used because JsonUtility cannot
                // read a plain Dictionary. A player with no Pets keeps the empty PlayerData.
                if (!result.Data.ContainsKey("Pets"))
                {
                    return;
                }
                var pets = JsonUtility.FromJson<JsonDictionary<string, string>>(result.Data["Pets"].Value);
                PlayerData = pets.Dictionary;

            },
            error =>
            {
                Debug.Log(error.GenerateErrorReport());
            });

        // 60 * 300 = 18000 seconds, which is one point every five hours.
        Init(DateTime.Now, 60 * 300); //テスト用に設定した

    }


    //初期化
    private void Init(DateTime recovStartTime, int recovTimePerStamina)
    {
        this.recovStartTime = recovStartTime;
        this.recovTimePerStamina = recovTimePerStamina;
        isInitialized = true;

        // Counting restarts at zero on each Init.
        addStaminaNum = 0;
    }

    //スタミナの更新
    void Update()
    {
        if (isInitialized)
        {
            UpdateStamina();
        }
    }


    DateTime GetNowTime()
    {
        return System.DateTime.Now;
    }

    //スタミナ回復
    private void UpdateStamina()
    {
        DateTime nowTime = GetNowTime();
        TimeSpan timeSpan = nowTime - recovStartTime;
        double timeOffset = timeSpan.TotalSeconds;
        // Because the test is a strict >, exactly one interval does not count yet. Moving
        // recovStartTime forward by whole intervals carries the leftover seconds over, so 40000 s
        // at 18000 s per point adds 2 and leaves 4000 s.
        while (timeOffset > recovTimePerStamina)
        {
            timeOffset -= recovTimePerStamina;
            recovStartTime = recovStartTime.Add(TimeSpan.FromSeconds(recovTimePerStamina));

            addStaminaNum++;




        }
    }

    #region プレイエブル側処理


    void SavePlayerData()
    {
        // This sends PlayerData as flat key-value user data. Entries read from the Pets JSON are
        // written back as separate top-level keys.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest()
        {
            Data = PlayerData
        },
        result => Debug.Log("Successfully changed"),
        error => Debug.Log(error.GenerateErrorReport()));
    }

    #endregion
}
