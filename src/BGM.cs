/*
 * Keeps its GameObject alive across scene loads from Start onward.
 */
using UnityEngine;
using UnityEngine.PlayerLoop;

public class BGM : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(this.gameObject);
    }
}
