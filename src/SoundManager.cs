/*
 * Plays background music and sound effects through Unity AudioSource fields, and forwards other
 * calls to AudioController by category or by CM_SOUND name. Clips come from GetAudioClip, which
 * turns a CM_SOUND value into an index into _audioClipNames, loads the clip from the sounds asset
 * bundle and caches it. Effects go to five numbered channels plus one looping source, and music
 * goes to audio_music_main, with audio_music and audio_music2 as the two sources FadeBgm
 * alternates between. IsSound and IsMusic start false, so Initialize must run before Play_Sound
 * will play anything.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour {
	private float _effectVolume = 1f;

	/// <summary>
	/// The setter stores the value and also pushes it to AudioController's "SFX" category, while
	/// Play_Sound reads the stored value as each AudioSource's volume.
	/// </summary>
	public float EffectVolume {
		get{
			return _effectVolume;
		}
		set {
		    _effectVolume = value;
			AudioController.SetCategoryVolume ("SFX", _effectVolume);

		}
	}

	/// <summary>
	/// Next channel for EffectSoundPlay(AudioClip), which cycles it through 0 to 4.
	/// </summary>
	int s_waitEffectSoundChannel = 0;
    public bool IsSound;
    public bool IsMusic;
    public AudioSource loop_audio_effect;
    public AudioSource audio_effect;
    public AudioSource audio_effect2;
    public AudioSource audio_effect3;
    public AudioSource audio_effect4;
    public AudioSource audio_effect5;
    public AudioSource audio_music;
    public AudioSource audio_music2;
    public AudioSource audio_music_main;
    
    /// <summary>
    /// Each field records the last CM_SOUND requested on its channel, starting at SOUND_MAX.
    /// </summary>
    CM_SOUND loop_audio_effectindex = CM_SOUND.SOUND_MAX;
    CM_SOUND audio_effectindex = CM_SOUND.SOUND_MAX;
    CM_SOUND audio_effectindex2 = CM_SOUND.SOUND_MAX;
    CM_SOUND audio_effectindex3 = CM_SOUND.SOUND_MAX;
    CM_SOUND audio_effectindex4 = CM_SOUND.SOUND_MAX;
    CM_SOUND audio_effectindex5 = CM_SOUND.SOUND_MAX;
    /// <summary>
    /// Cache parallel to _audioClipNames, allocated on the first GetAudioClip call.
    /// </summary>
    AudioClip[] audio_clips;

    float _fadeTime;
    float _fadeDeltaTime;
    bool _fadeBgm;
    public bool _testSoundList = false;

	/// <summary>
	/// GetAudioClip indexes this array by the integer value of CM_SOUND, so each path's position
	/// pairs it with one enum value.
	/// </summary>
	string[] _audioClipNames = new string[]
	{
		"Sound/BGM/title",
		"Sound/BGM/BGM_02_Run_Theme",
		"Sound/BGM/BGM_03_Battle_Theme",
		"Sound/BGM/village",
		"Sound/BGM/opening",
		"Sound/BGM/pvpbattle",
		"Sound/BGM/bossraid",
		"Sound/BGM/win",
		
		"Sound/M_Hit",
		
		"Sound/CardRatingUp",
		"Sound/CardLevelUp",
		"Sound/CardTranscendence",
		"Sound/CardCompose",
		
		"Sound/MaxLevel",	
		"Sound/Master_Start",
		"Sound/Master_Basic_Buff",
		"Sound/Master_Plus_Buff",
		"Sound/Trophy",
		"Sound/Reward_Effect",
		"Sound/Popup",
		"Sound/Quick_Win",

		"Sound/BuyGoldJalsanix",
		"Sound/Gachya_Card",
		"Sound/Gachya_Effect",
		"Sound/Gachya_Effect_UP",
		"Sound/Gachya_Good",
		"Sound/Raid_Cry",
		"Sound/skill_s_effect",
	};

	float _MusicVolume = 1f;
		
	public float MusicVolume {
		get{
			return _MusicVolume;
		}
		
		set {
		    _MusicVolume = value;
			AudioController.SetCategoryVolume ("Music", _MusicVolume);

		}
	}

	public void Delete()
	{
	}

    public virtual void Initialize()
    {        
        IsMusic = true;
        IsSound = true;
    }

    void LateUpdate()
    {
    }

    /// <summary>
    /// For example, the first call with index 3 loads "Sound/BGM/village" and later calls return
    /// the cached clip. If the load returns null, nothing is cached and the next call loads again.
    /// An index outside the array throws.
    /// </summary>
    public AudioClip GetAudioClip(int index)
    {
        if (audio_clips == null)
            audio_clips = new AudioClip[_audioClipNames.Length];

        AudioClip clip = audio_clips [index];
        if(clip == null) {
			clip = (AudioClip)SingletonMono<Managers>.I.ResLoad.ResourceLoadAssetBundleClip (EUtil.AssetBundleData.sounds, _audioClipNames [index]);
		    audio_clips[index] = clip;
        }
        return clip;
    }

    #region fade
    /// <summary>
    /// Resets the fade timer and starts the next track at volume 0 on whichever source is not
    /// audio_music_main, leaving audio_music_main unchanged.
    /// </summary>
    public void FadeBgm(float fadeTime, CM_SOUND nextBgm)
    {
        _fadeTime = fadeTime;
        _fadeDeltaTime = 0;
        _fadeBgm = true;

        if (audio_music_main == audio_music)
        {
            audio_music2.volume = 0;

            Play_Music(nextBgm, true, audio_music2);
        }
        else
        {
            audio_music.volume = 0;

            Play_Music(nextBgm, true, audio_music);
        }
    }

    #endregion

    /// <summary>
    /// Uses the dedicated loop source and, unlike Play_Sound, sets neither volume nor pitch.
    /// </summary>
    public void Loop_Play_Sound(CM_SOUND _index)
    {
        if (IsSound == false)
            return;

        loop_audio_effectindex = _index;

        AudioClip clip = GetAudioClip((int)_index);
        loop_audio_effect.loop = true;
        loop_audio_effect.clip = clip;
        loop_audio_effect.Play();
    }

    /// <summary>
    /// A channel outside 0 to 4 records no index, and the overload then finds no speaker, so
    /// nothing plays.
    /// </summary>
    void Play_Sound(int channel, CM_SOUND sIndex, bool _isloop)
    {
        if (IsSound == false)
            return;

        AudioClip clip = GetAudioClip((int)sIndex);

        switch (channel)
        {
            case 0:
                {
                    audio_effectindex = sIndex;
                }
                break;

            case 1:
                {
                    audio_effectindex2 = sIndex;
                }
                break;

            case 2:
                {
                    audio_effectindex3 = sIndex;
                }
                break;

            case 3:
                {
                    audio_effectindex4 = sIndex;
                }
                break;

            case 4:
                {
                    audio_effectindex5 = sIndex;
                }
                break;
        }

        Play_Sound(channel, clip, _isloop);
    }
    /// <summary>
    /// Pitch follows Time.timeScale, so with timeScale 0.5 an effect plays at half pitch.
    /// </summary>
    void Play_Sound(int channel, AudioClip _sound, bool _isloop)
    {
        if (IsSound == false)
            return;

        AudioSource speaker = null;

        switch (channel)
        {
            case 0:
                {
                    speaker = audio_effect;
                }
                break;

            case 1:
                {
                    speaker = audio_effect2;
                }
                break;

            case 2:
                {
                    speaker = audio_effect3;
                }
                break;

            case 3:
                {
                    speaker = audio_effect4;
                }
                break;

            case 4:
                {
                    speaker = audio_effect5;
                }
                break;
        }

        if (speaker != null)
        {
            speaker.volume = EffectVolume;
            speaker.loop = _isloop;
            speaker.clip = _sound;
            speaker.pitch = Time.timeScale;
            speaker.Play();
        }
    }
    /// <summary>
    /// When music is off the source is muted but still started, so a later volume change makes it
    /// audible mid-track.
    /// </summary>
    void Play_Music(CM_SOUND _index, bool _isloop, AudioSource source)
    {
        AudioClip clip = GetAudioClip((int)_index);

        if (IsMusic == false)
            source.volume = 0f;

        source.loop = _isloop;
        source.clip = clip;
        source.Play();
    }

    public void Play_Music(CM_SOUND _index, bool _isloop)
    {
        Play_Music(_index, _isloop, audio_music_main);
    }

    /// <summary>
    /// Clips are compared by reference, which works because GetAudioClip hands back the same cached
    /// object for an index.
    /// </summary>
    public bool Play_MusicIsPlaying(CM_SOUND _index)
    {
        AudioClip clip = GetAudioClip((int)_index);
        if (audio_music_main.isPlaying == true)
        {            
            if (audio_music_main.clip == clip)
            {
                return true;
            }    
        }
        return false;
    }

    /// <summary>
    /// Returns the seconds left on the main music track: a 120-second clip at time 45 gives 75.
    /// Returns 0 if it is not playing or holds another clip.
    /// </summary>
    public float GetLifeTime(CM_SOUND _index)
    {
        AudioClip clip = GetAudioClip((int)_index);
        if(audio_music_main.isPlaying == true)
        {
            if (audio_music_main.clip == clip)
            {
                return audio_music_main.clip.length - audio_music_main.time;
            }    
        }
        return 0;
    }


    public void Play_MusicOn()
    {
        audio_music_main.volume = 1f;
        IsMusic = true;
    }

    /// <summary>
    /// Mutes rather than stops, so the track keeps advancing while silent.
    /// </summary>
    public void Play_MusicOff()
    {
        audio_music_main.volume = 0f;
        IsMusic = false;
    }

    public void Play_SoundOn()
    {
        IsSound = true;
    }

    /// <summary>
    /// Only channel 0 is stopped before the flag is cleared, so sounds already playing on other
    /// channels continue.
    /// </summary>
    public void Play_SoundOff()
    {
        Stop_Sound();

        IsSound = false;
    }

    public void Stop_Sound()
    {
        audio_effect.Stop();
    }

    public void Stop_Sound2()
    {
        audio_effect2.Stop();
    }

    public void Stop_Music()
    {
        audio_music_main.Stop();
    }

    /// <summary>
    /// Pauses only effect channel 0 and the main music source.
    /// </summary>
    public void Pause_Play()
    {
        audio_effect.Pause();
        audio_music_main.Pause();
    }

    public void Stop_ALLPlay()
    {
		AudioController.StopAll ();
    }

    /// <summary>
    /// Goes through AudioController by enum name, stopping the Music category with a 0.5-second
    /// fade, and does not check IsMusic.
    /// </summary>
    public void BgmSoundPlay(CM_SOUND index)
    {
        AudioController.StopCategory("Music", 0.5f);
        AudioController.Play(index.ToString());
    }

    public void EffectSoundPlay(CM_SOUND index)
    {
        AudioController.StopCategory("SFX", 0.5f);
        AudioController.Play(index.ToString());
    }

    /// <summary>
    /// Successive calls use channels 0, 1, 2, 3, 4 and then wrap to 0. The counter advances even
    /// when IsSound is false and nothing plays.
    /// </summary>
    public void EffectSoundPlay(AudioClip sound)
    {
        Play_Sound(s_waitEffectSoundChannel, sound, false);
        s_waitEffectSoundChannel++;

        if (s_waitEffectSoundChannel == 5)
            s_waitEffectSoundChannel = 0;
    }
    public void StopEffectSound(CM_SOUND index)
    {
        AudioController.Stop(index.ToString());
    }

    
    /// <summary>
    /// Loads the clip if it is not cached and returns its length in seconds.
    /// </summary>
    public float SoundLength(CM_SOUND _index)
    {
        AudioClip clip = GetAudioClip((int)_index);
        return clip.length;
    }

}
