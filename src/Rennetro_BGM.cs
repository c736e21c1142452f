/*
 * Starts the play BGM through the SoundManager singleton at Start.
 */
using UnityEngine;

public class Rennetro_BGM : MonoBehaviour
{
    void Start()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm("プレイBGM", 0f);
    }

    void Update()
    {
    }
}
