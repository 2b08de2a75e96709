using System.Collections;
using UnityEngine;

public class EffectSound : MonoBehaviour
{
    public AudioClip source;
    public float startDelayTime;

        
    // Start is called before the first frame update
    void Start()
    {
        // Start runs only once, so re-enabling the object never replays it.
        StartCoroutine(StartSound());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator StartSound()
    {
        // Uses scaled time; disabling or destroying the object during the delay cancels the sound.
        yield return new WaitForSeconds(startDelayTime);
        SingletonMono<Managers>.I.Sound.EffectSoundPlay(source);
    }

}
