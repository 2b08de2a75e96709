/*
 * Runs a tap-for-coins game on the loading screen. Each mouse press plays the "Win" animation and
 * adds coins, which are saved in PlayerPrefs and capped at 2000. Start reads the saved total and
 * shows it. Update starts a tap on press and, after 0.8 s without one, returns the character to
 * standing and replays the text particles. SetMoney picks a bonus from the tap count, and
 * SetAdditionalCoin applies it and switches which text particle object is active as the total
 * crosses 1000 and 2000.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MiniGame : MonoBehaviour 
{
    public List<AudioClip> audioClips;
    AudioSource audioSrc;

    public ParticleSystem textTapParticle;
    public ParticleSystem textTapParticle2;
    public ParticleSystem textTapParticle3;
    public ParticleSystem coinTapParticle;

    public Text goldText;
    public Animator anim;

    RaycastHit hit;
    Ray ray;
    Transform select;

    /// <summary>
    /// Holds the last CFunc.CheckMiniGame() result; while false, Update ignores all input.
    /// </summary>
    bool isEnabled;

    float tapDuration;
    bool isTapping;

    int taps;
    int coin;
    int additionalCoin = 1;
    bool isMaxCoins;

	// Use this for initialization
	void Start () 
    {
        isEnabled = CFunc.CheckMiniGame();
        anim.SetBool("Stand", true);
        textTapParticle.gameObject.SetActive(true);
        textTapParticle2.gameObject.SetActive(false);
        textTapParticle3.gameObject.SetActive(false);

        coin = PlayerPrefs.GetInt("RBMINIGAME_GOLD", 0);
        UITitleLoading.GetInst().SetAdditionalCoinText(coin.ToString("n0") + (coin < 2000 ? string.Empty : " MAX"));
    }

    //Tap Test
    void Update()
    {
        if (!isEnabled)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            PlayAnimation();
            tapDuration = 0;
            isTapping = true;
        }
        else
        {
            tapDuration += Time.deltaTime;
            // isTapping is cleared here, so a long idle stretch after a burst of taps replays the
            // particles and resets the pose only once.
            if (tapDuration > .8f  && isTapping)
            {
                if (coin <= 2000)
                {
                    textTapParticle.Play();
                    textTapParticle2.Play();
                    textTapParticle3.Play();
                }
                anim.SetBool("Stand", true);
                isTapping = false;
            }
        }
    }

    void Awake()
    {
    }

    void PlayAnimation()
    {
        // Rechecked on every press, so the game can be turned off while the scene runs; Update's
        // gate uses the value from Start or the last press.
        isEnabled = CFunc.CheckMiniGame();
        if (!isEnabled)
            return;

        anim.Play("Win");

        SetMoney();
    }

    void PlaySound()
    {
        //play sounds
        if (audioSrc.isPlaying == false)
        {
            audioSrc.clip = audioClips[UnityEngine.Random.Range(0, 1)];
            audioSrc.Play();
        }
    }

    string GetRandAnimation()
    {
        int x = UnityEngine.Random.Range(0, 3);
        string anim = "Stand";

        switch (x)//total 100%
        {
            case 0://Win
                anim = "Win";
                break;
            case 1://Stand
                anim = "Stand";
                break;
            case 2://Attack01
                anim = "Skill01";
                break;
        }

        return anim;
    }

    public void SetMoney()
    {
        // Random.Range with ints excludes the upper bound, so the bonus is 1–2 at taps 5, 1–3 at
        // taps 10 (which restarts the count), otherwise 1. Trace: taps goes 0 to 10, resets to 0
        // and is incremented to 1, so the 6th, 16th, 26th presses get the 1–2 bonus and the 11th,
        // 21st, 31st get the 1–3 bonus.
        if (taps == 5)
        {
            additionalCoin = UnityEngine.Random.Range(0, 2) + 1;
        }
        else if (taps == 10)
        {
            additionalCoin = UnityEngine.Random.Range(0, 3) + 1;
            taps = 0;
        }
        else
        {
            additionalCoin = 1;
        }

        //only for vfx
        AnimateCoin();

        //real set coin
        if (coin < 2000)
        {
            // AnimateCoin above runs even at the cap, so taps keep their visual feedback though no
            // coins are added.
            SetAdditionalCoin(additionalCoin);
        }

        taps++;
    }

    public void SetAdditionalCoin(int value)
    {
        // The check comes before adding, so the switch to the second text particle happens on the
        // first tap once the total is already 1000 or more.
        if (coin >= 1000)
        {
            textTapParticle.gameObject.SetActive(false);
            textTapParticle2.gameObject.SetActive(true);
        }

        coin += value;
        // With a total of 1999 and a bonus of 3 the clamp gives 2000, not 2002.
        coin = Mathf.Clamp(coin, 0, 2000);
        CFunc.coinRewardAtPatch = coin;

        // Same PlayerPrefs key Start reads, so the total carries across sessions.
        PlayerPrefs.SetInt("RBMINIGAME_GOLD", coin);
        isMaxCoins = (coin < 2000 ? false : true);
        UITitleLoading.GetInst().SetAdditionalCoinText(coin.ToString("n0") + (isMaxCoins == false ? string.Empty : " MAX"));

        if (isMaxCoins == true)
        {
            textTapParticle.gameObject.SetActive(false);
            textTapParticle2.gameObject.SetActive(false);
            textTapParticle3.gameObject.SetActive(true);
        }
    }

    public void AnimateCoin()
    {
        textTapParticle.Stop();
        textTapParticle2.Stop();
        textTapParticle3.Stop();
        coinTapParticle.Play();
    }
}
