/*
 * Gives the game one place to load and play audio from Resources. A lazily created singleton owns
 * one shared AudioSource for one-shot sounds, an indexed list of background-music sources, and a
 * dictionary of keyed effect sources. Effect sources are created either as children of the manager
 * or attached to a given transform. BGM and SFX mute flags are kept in PlayerPrefs. SFX muting
 * works through the global AudioListener volume, which BGM sources ignore. Clips must be
 * registered through an Add method before they are played by index or key. The static collections
 * are created only in GetSharedInstance, so it must run before other members are used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    private static AudioManager _audioManager;
    /// <summary>
    /// Positions follow registration order, and PlayBGM and PlayBgmWithFadeIn address sources by
    /// that position.
    /// </summary>
    private static List<AudioSource> _bgmAudioSourceList;
    /// <summary>
    /// Keys must be unique, because every Add method uses Dictionary.Add, which throws
    /// ArgumentException on a duplicate key.
    /// </summary>
    private static Dictionary<string, AudioSource> _audioSourceDictionary;

    /// <summary>
    /// Target level applied by PlayBGM and reached at the end of a fade-in. AdMobManager sets it to
    /// 0 or 1.
    /// </summary>
    public float _bgmVolume = 1f;

    /// <summary>
    /// Runs setup only when no instance exists. Each new instance also replaces both static
    /// collections, so sources registered earlier can no longer be reached by key or index.
    /// </summary>
    public static AudioManager GetSharedInstance()
    {
        if (_audioManager == null)
        {
            GameObject audioMangerObject = new GameObject();
            audioMangerObject.name = "AudioManager";

            audioMangerObject.AddComponent<AudioManager>();
            _audioManager = audioMangerObject.GetComponent<AudioManager>();

            _audioSourceDictionary = new Dictionary<string, AudioSource>();
            _bgmAudioSourceList = new List<AudioSource>();

            // This source on the manager itself is the one PlaySimpleSound reuses for every
            // one-shot clip.
            audioMangerObject.AddComponent<AudioSource>();
        }

        return _audioManager;

    }

    private void Start()
    {
        // Re-applies the stored SFX mute to AudioListener.volume at startup, so the setting
        // carries over between sessions.
        SetSfxMute(IsSfxMute());
    }

    /// <summary>
    /// A spatialBlend of 0 makes the source fully 2D. The source is parented to the manager, and
    /// the loaded clip is returned, which is null if the resource path is not found.
    /// </summary>
    public AudioClip Add2DAudioClip(string audioClipName, string key, float volume, bool isLoop = false)
    {
        AudioClip audioClip = null;
        audioClip = (AudioClip)Resources.Load(audioClipName);
        GameObject go = new GameObject("AudioSource_" + key);
        go.AddComponent<AudioSource>();
        go.GetComponent<AudioSource>().clip = audioClip;
        go.GetComponent<AudioSource>().loop = isLoop;
        go.name = key;
        go.GetComponent<AudioSource>().spatialBlend = 0;
        go.GetComponent<AudioSource>().volume = volume;
        go.transform.parent = transform;
        _audioSourceDictionary.Add(key, go.GetComponent<AudioSource>());

        return audioClip;
    }

    /// <summary>
    /// Works on a keyed source from the dictionary, not the BGM list, and throws
    /// KeyNotFoundException for an unregistered key. Setting the source's name renames its
    /// GameObject.
    /// </summary>
    public AudioClip ChangeBGM(string audioClipName, string key, bool isLoop = false)
    {
        AudioSource audioSrc = GetAudioSource(key);

        audioSrc.clip = (AudioClip)Resources.Load(audioClipName);
        audioSrc.loop = isLoop;
        audioSrc.name = key;
        audioSrc.spatialBlend = 0;

        return audioSrc.clip;
    }

    /// <summary>
    /// ignoreListenerPause and ignoreListenerVolume keep music running and audible when
    /// AudioListener is paused or zeroed. That is why SFX mute and SetPauseListener affect only
    /// non-BGM sources.
    /// </summary>
    public AudioSource AddBgmAudioClip(string audioClipName, bool isLoop = false)
    {
        AudioClip audioClip = null;
        audioClip = (AudioClip)Resources.Load(audioClipName);
        GameObject go = new GameObject();
        go.AddComponent<AudioSource>();
        go.GetComponent<AudioSource>().clip = audioClip;
        go.GetComponent<AudioSource>().loop = isLoop;
        go.GetComponent<AudioSource>().ignoreListenerPause = true;
        go.GetComponent<AudioSource>().ignoreListenerVolume = true;
        go.GetComponent<AudioSource>().spatialBlend = 0;
        go.transform.parent = transform;

        _bgmAudioSourceList.Add(go.GetComponent<AudioSource>());

        return go.GetComponent<AudioSource>();
    }

    public void RemoveBgmAudioClip()
    {
        // Walks backwards so that RemoveAt does not shift entries that are still to be visited.
        for (int i = _bgmAudioSourceList.Count - 1; i >= 0; i--)
        {
            Destroy(_bgmAudioSourceList[i].gameObject);
            _bgmAudioSourceList.RemoveAt(i);
        }
    }

    /// <summary>
    /// Changes only sources already registered. The stored level is also used by later PlayBGM
    /// calls and fades.
    /// </summary>
    public void SetBgmVolume(float volume)
    {
        _bgmVolume = volume;
        foreach (AudioSource a in _bgmAudioSourceList)
        {
            a.volume = volume;
        }
    }

    /// <summary>
    /// Persists the flag. PlayBGM and FadeInBgm read the stored value again whenever playback
    /// starts.
    /// </summary>
    public void SetMute(bool isMute)
    {
        PlayerPrefs.SetInt("IsBgmMute", isMute ? 1 : 0);
        foreach (AudioSource a in _bgmAudioSourceList)
        {
            a.mute = isMute;
        }
    }

    public void SetSfxMute(bool isMute)
    {
        PlayerPrefs.SetInt("IsSfxMute", isMute ? 1 : 0);
        // Zeroing the global listener volume silences effects. BGM sources are unaffected because
        // they ignore listener volume.
        AudioListener.volume = isMute ? 0 : 1;
    }

    /// <summary>
    /// Does not change the stored mute flag, so Start later re-applies whatever IsSfxMute holds.
    /// </summary>
    public void SetSfxVolume(float volume)
    {
        AudioListener.volume = volume;
    }

    public bool IsBgmMute()
    {
        // Any stored non-zero value counts as muted. A missing key defaults to unmuted.
        return PlayerPrefs.GetInt("IsBgmMute", 0) == 0 ? false : true;
    }

    public bool IsSfxMute()
    {
        return PlayerPrefs.GetInt("IsSfxMute", 0) == 0 ? false : true;
    }

    /// <summary>
    /// Unlike the Transform overload, this leaves spatialBlend, rolloff and doppler at their
    /// defaults, keeps the source under the manager at a fixed world position, and returns nothing.
    /// </summary>
    public void Add3DAudioClip(string audioClipName, string key, Vector3 position, float volume, bool isLoop = false)
    {
        AudioClip audioClip = null;
        audioClip = (AudioClip)Resources.Load(audioClipName);
        GameObject go = new GameObject();
        go.AddComponent<AudioSource>();
        go.GetComponent<AudioSource>().clip = audioClip;
        go.GetComponent<AudioSource>().loop = isLoop;
        go.name = key;
        go.GetComponent<AudioSource>().volume = volume;
        go.transform.parent = transform;
        go.transform.position = position;
        _audioSourceDictionary.Add(key, go.GetComponent<AudioSource>());
    }

    /// <summary>
    /// The source sits at the parent's origin and follows it, with doppler off and linear rolloff
    /// from 5 to fadeOutDistance units. Its dictionary entry stays until Remove3DAudioClip is
    /// called.
    /// </summary>
    public AudioSource Add3DAudioClip(string audioClipName, string key, Transform parent, float volume, float fadeOutDistance = 100, bool isLoop = false)
    {
        AudioClip audioClip = null;
        audioClip = (AudioClip)Resources.Load(audioClipName);
        GameObject go = new GameObject();
        go.AddComponent<AudioSource>();
        go.GetComponent<AudioSource>().clip = audioClip;
        go.GetComponent<AudioSource>().loop = isLoop;
        go.GetComponent<AudioSource>().dopplerLevel = 0;
        go.GetComponent<AudioSource>().volume = volume;
        go.name = key;
        go.GetComponent<AudioSource>().minDistance = 5;
        go.GetComponent<AudioSource>().maxDistance = fadeOutDistance;
        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.GetComponent<AudioSource>().rolloffMode = AudioRolloffMode.Linear;
        _audioSourceDictionary.Add(key, go.GetComponent<AudioSource>());

        return go.GetComponent<AudioSource>();
    }

    public void PlaySimpleSound(string path, float vol, bool ignoreListenerVolume = false)
    {
        AudioClip clip = (AudioClip)Resources.Load(path);
        PlaySimpleSound(clip, vol, ignoreListenerVolume);
    }

    /// <summary>
    /// Each call resets the shared source's settings before PlayOneShot. Passing
    /// ignoreListenerVolume true keeps the sound audible even while SFX mute has zeroed the
    /// listener volume.
    /// </summary>
    public void PlaySimpleSound(AudioClip audioClip, float vol, bool ignoreListenerVolume = false)
    {
        AudioSource audioSrc = _audioManager.GetComponent<AudioSource>();
        audioSrc.volume = vol;
        audioSrc.spatialBlend = 0;
        audioSrc.minDistance = 100000;
        audioSrc.maxDistance = 100000;
        audioSrc.pitch = 1.0f;

        audioSrc.ignoreListenerVolume = ignoreListenerVolume;
        audioSrc.PlayOneShot(audioClip);
    }

    public void PlaySimple3DSound(string path, Vector3 pos)
    {
        AudioClip clip = (AudioClip)Resources.Load(path);

        // The temporary object is not parented to the manager. It is destroyed one second after
        // the clip length, so a 2.5 s clip is removed after 3.5 s.
        GameObject go = new GameObject();
        go.AddComponent<AudioSource>();
        go.GetComponent<AudioSource>().clip = clip;
        go.GetComponent<AudioSource>().loop = false;
        go.transform.position = pos;

        go.GetComponent<AudioSource>().Play();
        StartCoroutine(Remove3DSountObject(go, clip.length + 1));
    }

    IEnumerator Remove3DSountObject(GameObject go, float delay)
    {
        yield return new WaitForSeconds(delay);
        Destroy(go);
    }

    public AudioClip PlayAudioSource(string key)
    {
        // Indexing throws KeyNotFoundException for an unknown key. A registered source with no
        // clip only logs and returns null.
        AudioSource audioSrc = _audioSourceDictionary[key];

        if (audioSrc.clip == null)
        {
            Debug.Log("key : " + key + "\tAudioClip is null");
            return null;
        }

        audioSrc.Play();

        return audioSrc.clip;
    }

    public void PauseAudioSource(string key)
    {
        AudioSource audioSrc = _audioSourceDictionary[key];

        if (audioSrc.clip == null)
        {
            Debug.Log("key : " + key + "\tAudioClip is null");
            return;
        }

        audioSrc.Pause();
    }

    public void PlayBGM(int index, float pitch)
    {
        // index is a position in registration order, and an out-of-range value throws
        // ArgumentOutOfRangeException.
        AudioSource audioSrc = _bgmAudioSourceList[index];
        audioSrc.pitch = pitch;
        audioSrc.volume = _bgmVolume;

        // Mute is read from PlayerPrefs on each play, so a changed setting takes effect at the
        // next start.
        audioSrc.mute = IsBgmMute();
        
        audioSrc.Play();
    }

    public AudioSource PlayBgmWithFadeIn(int index, float duration)
    {
        BgmFadeInfo bgmFadeInfo = new BgmFadeInfo();
        bgmFadeInfo._bgmIndex = index;
        bgmFadeInfo._duration = duration;

        if (_bgmAudioSourceList[index] != null)
        {
            // StartCoroutine with a method name passes a single argument, which is why index and
            // duration are packed into one object.
            StartCoroutine("FadeInBgm", bgmFadeInfo);   
        }

        return _bgmAudioSourceList[index];
    }

    IEnumerator FadeInBgm(BgmFadeInfo info)
    {
        float currTime = 0.0f;
        AudioSource audioSrc = _bgmAudioSourceList[info._bgmIndex];
        audioSrc.volume = 0;

        audioSrc.Play();
        audioSrc.mute = PlayerPrefs.GetInt("IsBgmMute", 0) == 1 ? true : false;

        while (currTime < info._duration)
        {
            if (audioSrc != null)
            {
                // Volume rises linearly with elapsed time. With a duration of 2 and _bgmVolume of
                // 1, the volume is 0.25 after 0.5 s.
                audioSrc.volume = Mathf.Lerp(0, _bgmVolume, currTime / info._duration);
            }

            currTime = currTime + Time.deltaTime;
            yield return null;
        }

        // The loop can exit just below the target level, so the final volume is set explicitly.
        if (audioSrc != null)
        {
            audioSrc.volume = _bgmVolume;
        }
    }

    /// <summary>
    /// Pitch 0 freezes playback while the sources still count as playing. ResumeBGM sets pitch back
    /// to 1, not to any pitch passed to PlayBGM.
    /// </summary>
    public void PauseBGM()
    {
        foreach (AudioSource a in _bgmAudioSourceList)
        {
            a.pitch = 0;
        }
    }

    public void ResumeBGM()
    {
        foreach (AudioSource a in _bgmAudioSourceList)
        {
            a.pitch = 1;
        }
    }

    public void StopBGM()
    {
        foreach (AudioSource a in _bgmAudioSourceList)
        {
            a.Stop();
        }
    }

    public void StopAudioSource(string key)
    {
        AudioSource audioSrc = _audioSourceDictionary[key];

        if (audioSrc.clip == null)
        {
            Debug.Log("key : " + key + "\tAudioClip is null");
            return;
        }

        audioSrc.Stop();
    }

    public bool GetIsAudioSourcePlaying(string key)
    {
        AudioSource audioSrc = _audioSourceDictionary[key];

        if (audioSrc.clip == null)
        {
            Debug.Log("key : " + key + "\tAudioClip is null");
            return false;
        }

        return audioSrc.isPlaying;
    }

    public void SetVolume(string key, float volume)
    {
        AudioSource audioSrc = _audioSourceDictionary[key];

        if (audioSrc.clip == null)
        {
            Debug.Log("key : " + key + "\tAudioClip is null");
            return;
        }

        audioSrc.volume = volume;
    }

    public void SetPitch(string key, float pitch)
    {
        AudioSource audioSrc = _audioSourceDictionary[key];

        if (audioSrc.clip == null)
        {
            Debug.Log("key : " + key + "\tAudioClip is null");
            return;
        }

        audioSrc.pitch = pitch;
    }

    public void SetLoop(string key, bool isLooping)
    {
        AudioSource audioSrc = _audioSourceDictionary[key];

        if (audioSrc.clip == null)
        {
            Debug.Log("key : " + key + "\tAudioClip is null");
            return;
        }

        audioSrc.loop = isLooping;
    }

    public void SetListenerVolume(float volume)
    {
        AudioListener.volume = volume;
    }

    /// <summary>
    /// Pauses every source except the BGM ones, which ignore listener pause.
    /// </summary>
    public void SetPauseListener(bool isPause)
    {
        AudioListener.pause = isPause;
    }

    public AudioSource GetAudioSource(string key)
    {
        return _audioSourceDictionary[key];
    }

    /// <summary>
    /// Only forgets the key: the GameObject and AudioSource are left in place, and a missing key is
    /// ignored.
    /// </summary>
    public void Remove3DAudioClip(string keyname)
    {
        if (_audioSourceDictionary.ContainsKey(keyname))
        {
            _audioSourceDictionary.Remove(keyname);
        }
    }

    private void OnDestroy()
    {
        // Clearing the static reference makes the next GetSharedInstance call build a new manager.
        _audioManager = null;
    }
}

/// <summary>
/// Carries both fade parameters through the one-argument, name-based StartCoroutine call.
/// </summary>
class BgmFadeInfo
{
    public int _bgmIndex;
    public float _duration;
}
