/*
 * Holds the sound settings that SoundManager reads and writes: three group volumes, the BGM and SE
 * clip arrays, and per-clip volumes listed by name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SoundSetting", menuName = "ScriptableObjects/CreateSoundSetting")]
[System.Serializable]
public class SoundScriptableObject : ScriptableObject
{
    [System.Serializable]
    public struct IndividualVolume
    {
        /// <summary>
        /// name is matched against AudioClip.name when SoundManager builds its tables, and it must
        /// be unique within the list.
        /// </summary>
        [Header("名前")]
        public string name;
        [Range(0, 1)]
        [Header("音量")]
        public float volume;
    }

    #region INSPECT_PROPERTY

    #region SET_VOLUME

    /// <summary> 全体の音量 </summary>
    [SerializeField, Range(0.0f,1.0f), Header("マスタ音量")]
    private float master_Volume = 1.0f;
    /// <summary> bgm音量 </summary>
    [SerializeField,Range(0.0f, 1.0f), Header("BGM音量")]
    private float bgm_Volume = 1.0f;
    /// <summary> se音量 </summary>
    [SerializeField, Range(0.0f, 1.0f), Header("SE音量")]
    private float se_Volume = 1.0f;

    #endregion

    /// <summary> 音源たち </summary>
    [Header("Soundを設定")]
    public AudioClip[] bgmClips = new AudioClip[0];
    public AudioClip[] seClips = new AudioClip[0];

    [Header("個別音量設定")]
    [SerializeField]
    private List<IndividualVolume> indivVolume = new List<IndividualVolume>();

    #endregion

    #region PROPERTIES

    /// <summary>
    /// The setters clamp to 0..1; the Range attributes only limit editing in the inspector.
    /// </summary>
    public float MasterVolume
    {
        get { return master_Volume; }
        set { master_Volume = Mathf.Clamp01(value); }
    }
    public float BgmVolume
    {
        get { return bgm_Volume; }
        set { bgm_Volume = Mathf.Clamp01(value); }
    }
    public float SeVolume
    {
        get { return se_Volume; }
        set { se_Volume = Mathf.Clamp01(value); }
    }

    /// <summary>
    /// Returns the list itself, not a copy, so callers share it and can change it.
    /// </summary>
    public List<IndividualVolume> IndivVolume
    {
        get { return indivVolume; }
    }

    #endregion
}
