/*
 * A singleton sound-effect player that survives scene loads and plays clips by name from those
 * loaded under Resources/AudioClips.
 */
using System.Collections.Generic;
using UnityEngine;

public class SE : MonoBehaviour
{
    static SE instance;
    public static SE Instance => instance;

    // AudioClipのリスト
    private readonly Dictionary<string, AudioClip> audioList = new Dictionary<string, AudioClip>();

    //再生に使うAudioSource
    [SerializeField]
    AudioSource audioSource;

    // Start is called before the first frame update
    private void Start()
    {
        // すでにインスタンスがある場合は、重複しないように破棄
        if (instance != null)
        {
            // Instance stays null until the first copy's Start has run.
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
        instance = this;
        // 指定したフォルダからすべてAudioClipを取得して、リストに追加しておく
        foreach (var clip in Resources.LoadAll<AudioClip>("AudioClips"))
        {
            // Two clips with the same name would make Add throw here.
            audioList.Add(clip.name, clip);
        }
    }

    public void Play(string clipName)
    {
        // A name that was not loaded throws KeyNotFoundException. A new clip cuts off whatever the
        // shared source was playing.
        audioSource.clip = audioList[clipName];
        audioSource.Play();
    }

}
