/*
 * Keeps one persistent audio player for the whole game. A static hook creates its GameObject
 * before the first scene loads, and Awake destroys duplicates, loads the sound settings asset and
 * builds name-to-clip tables. BGM plays on a looping source and SE plays as one-shots on a second
 * source. Each volume is a product: the source volume is the group level times master, and each
 * clip's own volume multiplies on top. The volume setters write into the shared settings asset and
 * then push the new levels to the sources.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.Linq;

public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    public enum VolumeMode
    {
        MASTER,
        BGM,
        SE
    }

    /// <summary>
    /// Pairs a clip with its individual volume, which defaults to 1 when the settings list has no
    /// entry of that name.
    /// </summary>
    public class ExpansionAudio
    {
        public AudioClip clip;
        public float volume;
        public ExpansionAudio(AudioClip clip, float volume)
        {
            this.clip = clip;
            this.volume = volume;
        }
    }

    #region INSPECT_PROPERTY

    /// <summary> 音声の設定データ </summary>
    [SerializeField, Tooltip("音声の設定")]
    private SoundScriptableObject soundSetting;

    #endregion

    /// <summary> Key:Bgmの名前 Value:AudioClip </summary>
    private Dictionary<string, ExpansionAudio> bgmDic = new Dictionary<string, ExpansionAudio>();
    /// <summary> Key:Seの名前 Value:AudioClip </summary>
    private Dictionary<string, ExpansionAudio> seDic = new Dictionary<string, ExpansionAudio>();

    /// <summary> Key:音声の名前 Value:個別音量 </summary>
    private Dictionary<string, float> indivVolume = new Dictionary<string, float>();

    /// <summary> 今流れているBGMの名前 </summary>
    private string nowPlayingBgmName = "";

    /// <summary> 再生用のAudioSource </summary>
    private AudioSource bgmAudioSource;
    private AudioSource seAudioSource;

    private void Awake()
    {
        // Any copy that is not the resolved Instance is destroyed and returns here before touching
        // audio.
        if (this != Instance)
        {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        if (!soundSetting)
        {
            // The fallback loads an asset named SoundSetting from a Resources folder.
            soundSetting = Resources.Load<SoundScriptableObject>("SoundSetting");
        }

        // The sources are created before the name check below, so they exist even when that check
        // returns early.
        InitAudioSource();

        // Each pair of entries is compared once. A repeated name logs an error and returns before
        // any table is built, so lookups then report every name as missing. An empty list skips
        // the loop, since Count() - 1 is -1.
        for (int i = 0; i < soundSetting.IndivVolume.Count() -1; i++)
        {
            for (int j = i + 1; j < soundSetting.IndivVolume.Count(); j++)
            {
                if (soundSetting.IndivVolume[i].name == soundSetting.IndivVolume[j].name)
                {
                    Debug.LogError("個別音量設定に同じ名前は設定できません");
                    return;
                }
            }
        }

        // Keys are entry names, which the check above has made unique.
        indivVolume = soundSetting.IndivVolume.ToDictionary(a => a.name, a => a.volume);

        // Keys are clip names, and ToDictionary throws if two clips share one. For example, a clip
        // with a list entry of 0.4 gets 0.4, and a clip with no entry gets 1.
        if (soundSetting.bgmClips.Length >= 1) bgmDic = soundSetting.bgmClips.ToDictionary(a => a.name, a => new ExpansionAudio(a, indivVolume.ContainsKey(a.name) ? indivVolume[a.name] : 1));
        if (soundSetting.seClips.Length >= 1) seDic = soundSetting.seClips.ToDictionary(a => a.name, a => new ExpansionAudio(a, indivVolume.ContainsKey(a.name) ? indivVolume[a.name] : 1));
    }

    /// <summary>
    /// AudioSource の初期設定を行う
    /// </summary>
    private void InitAudioSource()
    {
        // AudioSource 初期化
        bgmAudioSource = gameObject.AddComponent<AudioSource>();
        seAudioSource = gameObject.AddComponent<AudioSource>();

        // Only BGM loops; SE goes through PlayOneShot and never sets the source clip.
        bgmAudioSource.loop = true;
        bgmAudioSource.playOnAwake = false;
        seAudioSource.playOnAwake = false;

        // 音量を初期値に設定
        bgmAudioSource.volume = soundSetting.BgmVolume * soundSetting.MasterVolume;
        // Starting levels leave out each clip's own volume, which PlayBgm applies later; e.g. BGM
        // 0.8 and master 0.5 give 0.4.
        seAudioSource.volume = soundSetting.SeVolume * soundSetting.MasterVolume;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static private void Initialize()
    {
        // インスタンス生成
        new GameObject("SoundManager", typeof(SoundManager));
    }

    /// <summary>
    /// 指定したBGMを再生する
    /// </summary>
    /// <param name="name">BGMの名前</param>
    public void PlayBgm(string name, float fadetime = 0.0f)
    {
        if (!bgmDic.ContainsKey(name))
        {
            Debug.LogError("指定したBGM[" + name + "]は存在しません");
            return;
        }

        // A fade still running from an earlier call would go on setting the volume, so it stops.
        StopAllCoroutines();
        // Only an exact zero means no fade; e.g. clip volume 0.5, BGM 0.8 and master 0.5 give 0.2.
        if (fadetime == 0) bgmAudioSource.volume = bgmDic[name].volume * (soundSetting.BgmVolume * soundSetting.MasterVolume);
        else StartCoroutine(FadeInVolume(fadetime, bgmDic[name].volume));

        // The clip is swapped and restarted even if the same BGM was already playing.
        bgmAudioSource.clip = bgmDic[name].clip;
        bgmAudioSource.Play();

        nowPlayingBgmName = name;
    }

    /// <summary>
    /// 徐々に音量を上げる
    /// </summary>
    /// <param name="fadetime">1が1秒</param>
    /// <param name="individualVolume"></param>
    /// <returns></returns>
    IEnumerator FadeInVolume(float fadetime, float individualVolume)
    {
        // rate is elapsed time over fadetime, and Lerp clamps it, so the volume climbs from 0 to
        // full; with fadetime 2, one second in gives half. The loop ends after the frame where
        // rate reaches 1, and that frame has set full volume. The settings are reread each frame,
        // so a volume change made during the fade takes effect.
        float startTime = Time.time;
        float rate = 0;

        while (rate < 1)
        {
            float time = Time.time - startTime;
            rate = time / fadetime;
            float volume = Mathf.Lerp(0, 1, rate) ;
            bgmAudioSource.volume = individualVolume * (soundSetting.BgmVolume * soundSetting.MasterVolume) * volume;
            yield return null;
        }
    }

    /// <summary>
    /// 再生しているBGMを止める
    /// </summary>
    /// <param name="fadetime">引数にfadetimeを加えた場合、trueで止める</param>
    /// <param name="isTry">bgmが流れていなくてもエラーを出さないか疑問系で投げかけるため無視する</param>
    public void StopBgm(float fadetime = 0.0f, bool isTry = true)
    {
        // With the default isTry = true nothing is logged when no BGM is playing; the call then
        // just stops the source.
        if (nowPlayingBgmName == "" && !isTry)
        {
            Debug.LogError("BGMは流れていません。");
            return;
        }
        
        if (fadetime == 0.0f)
        {
            // This immediate path leaves nowPlayingBgmName set; only FadeOutVolume clears it.
            bgmAudioSource.Stop();
            bgmAudioSource.clip = null;
        }
        else
        {
            // A fade needs the recorded name to look up the clip's own volume, so with no name the
            // source is stopped at once.
            if (nowPlayingBgmName != "") StartCoroutine(FadeOutVolume(fadetime, bgmDic[nowPlayingBgmName].volume));
            else
            {
                bgmAudioSource.Stop();
                bgmAudioSource.clip = null;
            }
        }
    }

    /// <summary>
    /// 徐々に音量を下げる
    /// </summary>
    /// <param name="fadetime">1が1秒</param>
    /// <param name="individualVolume"></param>
    /// <returns></returns>
    IEnumerator FadeOutVolume(float fadetime, float individualVolume)
    {
        float startTime = Time.time;
        float rate = 0;

        while (rate < 1)
        {
            float time = Time.time - startTime;
            rate = time / fadetime;
            float volume = Mathf.Lerp(1, 0, rate);
            bgmAudioSource.volume = individualVolume * (soundSetting.BgmVolume * soundSetting.MasterVolume) * volume;
            yield return null;
        }

        // The source is left at volume 0 until PlayBgm or a volume setter sets it again.
        bgmAudioSource.Stop();
        bgmAudioSource.clip = null;
        nowPlayingBgmName = "";
    }

    /// <summary>
    /// 指定したSEを再生する
    /// </summary>
    /// <param name="name">SEの名前</param>
    public void PlaySe(string name)
    {
        if (!seDic.ContainsKey(name))
        {
            Debug.LogError("指定したSE[" + name + "]は存在しません");
            return;
        }
        // The per-call volume scale is the clip's own volume; seAudioSource.volume already holds
        // SE × master.
        seAudioSource.PlayOneShot(seDic[name].clip, seDic[name].volume);
    }

    /// <summary>
    /// 再生しているSEを止める
    /// </summary>
    public void StopSe()
    {
        seAudioSource.Stop();
        seAudioSource.clip = null;
    }

    /// <summary>
    /// 音量を変更したときに変更を反映させる
    /// </summary>
    private void ChangeVolumeUpdate(VolumeMode volumeMode)
    {
        float individualVolume = 1;
        // Uses the recorded BGM's own volume so the product matches PlayBgm; with nothing
        // recorded, the clip's own volume counts as 1.
        if (nowPlayingBgmName != "") individualVolume = bgmDic[nowPlayingBgmName].volume;
        switch (volumeMode)
        {
            // Master updates both sources; BGM or SE updates only its own source.
            case VolumeMode.MASTER:
                bgmAudioSource.volume = individualVolume * (soundSetting.BgmVolume * soundSetting.MasterVolume);
                seAudioSource.volume = soundSetting.SeVolume * soundSetting.MasterVolume;
                break;
            case VolumeMode.BGM:
                bgmAudioSource.volume = individualVolume * (soundSetting.BgmVolume * soundSetting.MasterVolume);
                break;
            case VolumeMode.SE:
                seAudioSource.volume = soundSetting.SeVolume * soundSetting.MasterVolume;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// マスターボリュームを設定
    /// </summary>
    /// <param name="volume">0 ~ 1</param>
    public void SetMasterVolume(float volume)
    {
        // Clamped here and again by the settings property; because the value is stored in the
        // asset, the fades and ChangeVolumeUpdate read the new level.
        soundSetting.MasterVolume = Mathf.Clamp01(volume);
        ChangeVolumeUpdate(VolumeMode.MASTER);
    }

    /// <summary>
    /// Bgmボリュームを設定
    /// </summary>
    /// <param name="volume">0 ~ 1</param>
    public void SetBgmVolume(float volume)
    {
        soundSetting.BgmVolume = Mathf.Clamp01(volume);
        ChangeVolumeUpdate(VolumeMode.BGM);
    }

    /// <summary>
    /// Seボリュームを設定
    /// </summary>
    /// <param name="volume">0 ~ 1</param>
    public void SetSeVolume(float volume)
    {
        soundSetting.SeVolume = Mathf.Clamp01(volume);
        ChangeVolumeUpdate(VolumeMode.SE);
    }

    /// <summary>
    /// 音声ごとにボリュームを設定
    /// 現在流れている音声に即変更は適用されない。
    /// </summary>
    /// <param name="name">音声のファイル名</param>
    /// <param name="volume">音量(0 ~ 1)</param>
    public void SetVolume(string name, float volume)
    {
        if (seDic.ContainsKey(name))
        {
            // An existing indivVolume entry is left as it is and only a new name is added, while
            // the table entry always takes the clamped value. SE is checked first, so a name found
            // in both tables changes only the SE.
            if (!indivVolume.ContainsKey(name)) indivVolume.Add(name, Mathf.Clamp01(volume));
            seDic[name].volume = Mathf.Clamp01(volume);
        } else if (bgmDic.ContainsKey(name))
        {
            if (!indivVolume.ContainsKey(name)) indivVolume.Add(name, Mathf.Clamp01(volume));
            bgmDic[name].volume = Mathf.Clamp01(volume);
        }
        else Debug.LogError("指定したSound[" + name + "]は存在しません");
    }
}
