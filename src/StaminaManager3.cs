using UnityEngine;
using TMPro;
using PlayFab;
using PlayFab.ClientModels;
using System;
using Kogane;

public class StaminaManager3 : MonoBehaviour
{
    private int maxStamina = 0;
    private int hunger = 0;
    private int sleep = 0;
    private int bored = 0;

    private int startHunger = 0;
    private int startBored = 0;
    private int startSleep = 0;
    void Start()
    {
        // A player with no pet yet keeps the start values at 0. A missing stat or a non-numeric
        // value throws inside the callback, leaving them at 0 too.
        PlayFabClientAPI.GetUserData(new GetUserDataRequest { },
            result =>
            {
                // PetName holds the current pet's name, and its stats are stored under keys such as
                // "Tom_hunger".
                if (!result.Data.ContainsKey("PetName"))
                {
                    return;
                }
                string currentPet = result.Data["PetName"].Value;
                startHunger = int.Parse(result.Data[currentPet + "_hunger"].Value);
                startBored = int.Parse(result.Data[currentPet + "_bored"].Value);
                startSleep = int.Parse(result.Data[currentPet + "_sleep"].Value);
            },
            error =>
            {
                Debug.LogError(error.GenerateErrorReport());
            });
    }

    DateTime GetTimeNow()
    {
        return DateTime.Now;
    }

    void Update()
    {
        // Stops as soon as any one stat equals maxStamina. With everything at 0, that holds from
        // the first frame.
        if (hunger == maxStamina ||
            bored == maxStamina ||
            sleep == maxStamina)
        {
            return;
        }
        DateTime nowTime = GetTimeNow();
    }
}
