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
        // A missing key or non-numeric value throws inside the callback, leaving the start values
        // at 0.
        PlayFabClientAPI.GetUserData(new GetUserDataRequest { },
            result =>
            {
                // PetName holds a pet number, and its stats are stored under keys such as
                // "3_hunger".
                int currentPet = int.Parse(result.Data["PetName"].Value);
                startHunger = int.Parse(result.Data[currentPet.ToString() + "_hunger"].Value);
                startBored = int.Parse(result.Data[currentPet.ToString() + "_bored"].Value);
                startSleep = int.Parse(result.Data[currentPet.ToString() + "_sleep"].Value);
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
