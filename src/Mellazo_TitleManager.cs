/*
 * Drives the title screen. In Start it loads the saved volumes into three sliders, applies them to
 * SoundManager, selects the start button and plays the title music. Update turns vertical stick
 * input into a highlight. The highlight steps through the three title buttons, or, while the
 * settings canvas is open, through the three sliders and the save button. Slider changes reach
 * SoundManager at once, while SaveSettings writes them through SaveManager and closes the panel.
 * StartGame starts a single faded scene change, and QuitGame ends the application.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Mellazo_TitleManager : MonoBehaviour
{
    #region  INSPECT_PROPERTIES

    [SerializeField]
    private SceneNameScriptableObject sceneName;

    [SerializeField]
    private EventSystem eventSystem;

    [SerializeField]
    private GameObject settingCanvas;

    [System.Serializable]
    private struct TitleUIs
    {
        public Button btnStart;
        public Button btnSetting;
        public Button btnQuit;
    }
    [SerializeField]
    private TitleUIs titleUIs;

    [System.Serializable]
    private struct SettingUIs
    {
        public Slider sliderMaster;
        public Slider sliderBgm;
        public Slider sliderSe;
        public Button btnSave;
    }
    [SerializeField]
    private SettingUIs settingUIs;

    #endregion

    /// <summary> スティック入力値 </summary>
    private Vector2 input;
    /// <summary> スティック入力間隔 </summary>
    private float inputInterval;

    /// <summary> 設定どこ入力しているかの処理 </summary>
    private int selVolume;
    /// <summary> メニュー選択の処理 </summary>
    private int selTitle;

    /// <summary> シーン遷移済みか </summary>
    private bool startGame;

    /// <summary> 設定を開いているか </summary>
    private bool openSettings;

    // Start is called before the first frame update
    void Start()
    {
        // openSettings is false at start, so the settings canvas begins hidden.
        settingCanvas.SetActive(openSettings);

        // 音量設定反映

        settingUIs.sliderMaster.value = SingletonMonoBehaviour<SaveManager>.Instance.saveData.mastorVolume;
        settingUIs.sliderBgm.value = SingletonMonoBehaviour<SaveManager>.Instance.saveData.bgmVolume;
        settingUIs.sliderSe.value = SingletonMonoBehaviour<SaveManager>.Instance.saveData.seVolume;

        // Volumes are applied from the slider values rather than from the save data, so a saved
        // value outside a slider's range reaches SoundManager clamped to that range.
        SingletonMonoBehaviour<SoundManager>.Instance.SetMasterVolume(settingUIs.sliderMaster.value);
        SingletonMonoBehaviour<SoundManager>.Instance.SetBgmVolume(settingUIs.sliderBgm.value);
        SingletonMonoBehaviour<SoundManager>.Instance.SetSeVolume(settingUIs.sliderSe.value);

        // EventSystemの設定

        eventSystem.SetSelectedGameObject(titleUIs.btnStart.gameObject);

        // BGM読み込み

        SingletonMonoBehaviour<SoundManager>.Instance.PlayBgm("タイトルBGM");
    }

    /// <summary>
    /// 音量を設定する
    /// </summary>
    public void OpenSettings()
    {
        // Opening always puts the highlight on the master slider and resets selVolume to match;
        // Update reads openSettings to choose which list the stick walks.
        openSettings = true;

        // 音声再生
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定SE");

        // 画像設定
        settingCanvas.SetActive(openSettings);

        // ターゲットを一番上のスライダー
        selVolume = 0;
        eventSystem.SetSelectedGameObject(settingUIs.sliderMaster.gameObject);
    }

    /// <summary>
    /// 音量を保存する
    /// </summary>
    public void SaveSettings()
    {
        // Closing leaves selTitle as it was, so after saving, the title highlight returns to the
        // entry it was on before.
        openSettings = false;

        // 音声再生
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定SE");

        // 画像設定
        settingCanvas.SetActive(openSettings);

        // Only this call persists the volumes; VolumeSliderValueChanged changes just the live
        // SoundManager levels.
        SingletonMonoBehaviour<SaveManager>.Instance.VolumeDataSave(settingUIs.sliderMaster.value, settingUIs.sliderBgm.value, settingUIs.sliderSe.value);
    }

    void Update()
    {
        float preInput = input.y;
        input.y = Input.GetAxis("Vertical");

        // The interval is cleared when the stick newly crosses ±0.3, so each fresh push moves at
        // once. While the stick is held, the countdown at the end of Update lets the move repeat
        // about every 0.3 s. For example, holding up for 0.7 s moves on the first frame, then near
        // 0.3 s and near 0.6 s.
        if(preInput <= 0.3f && input.y > 0.3f) { inputInterval = 0.0f; }        // 一つ前の上入力の値が0.3f以下で今の入力値が0.3f以上の場合、初期化
        else if(preInput >= -0.3f && input.y < -0.3f) { inputInterval = 0.0f; } // 一つ前の下入力の値が-0.3f以上で今の入力値が-0.3f以下の場合、初期化

        // 音量変更
        if(openSettings)
        {
            // playerOperate 上下操作
            if(input.y > 0.3f && inputInterval <= 0.0f)
            {
                inputInterval = 0.3f;

                // カーソル移動SEを再生
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("カーソルSE");

                // The four settings entries wrap: up from 0 goes to 3 (the save button), and down
                // from 3 goes to 0.
                if(selVolume > 0)
                {
                    selVolume--;
                }
                else
                {
                    selVolume = 3;
                }
            }
            else if(input.y < -0.3f && inputInterval <= 0.0f)
            {
                inputInterval = 0.3f;

                // カーソル移動SEを再生
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("カーソルSE");

                if(selVolume < 3)
                {
                    selVolume++;
                }
                else
                {
                    selVolume = 0;
                }
            }

            // The EventSystem selection is set from the index every frame, so it always matches
            // selVolume.
            switch(selVolume)
            {
                case 0:
                    eventSystem.SetSelectedGameObject(settingUIs.sliderMaster.gameObject);
                    break;
                case 1:
                    eventSystem.SetSelectedGameObject(settingUIs.sliderBgm.gameObject);
                    break;
                case 2:
                    eventSystem.SetSelectedGameObject(settingUIs.sliderSe.gameObject);
                    break;
                case 3:
                    eventSystem.SetSelectedGameObject(settingUIs.btnSave.gameObject);
                    break;
            }
        }
        else
        {
            // playerOperate 上下操作
            if(input.y > 0.3f && inputInterval <= 0.0f)
            {
                inputInterval = 0.3f;

                // カーソル移動SEを再生
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("カーソルSE");

                // The three title entries wrap the same way between 0 and 2.
                if(selTitle > 0)
                {
                    selTitle--;
                }
                else
                {
                    selTitle = 2;
                }
            }
            else if(input.y < -0.3f && inputInterval <= 0.0f)
            {
                inputInterval = 0.3f;

                // カーソル移動SEを再生
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("カーソルSE");

                if(selTitle < 2)
                {
                    selTitle++;
                }
                else
                {
                    selTitle = 0;
                }
            }

            switch(selTitle)
            {
                case 0:
                    eventSystem.SetSelectedGameObject(titleUIs.btnStart.gameObject);
                    break;
                case 1:
                    eventSystem.SetSelectedGameObject(titleUIs.btnSetting.gameObject);
                    break;
                case 2:
                    eventSystem.SetSelectedGameObject(titleUIs.btnQuit.gameObject);
                    break;
            }
        }

        // The countdown runs in scaled time and only while it is positive; it stops at zero or
        // just below, which the <= 0 checks accept.
        if(inputInterval > 0.0f)
        {
            inputInterval -= Time.deltaTime;
        }
    }

    /// <summary>
    /// 設定のスライダーの値が変化したら
    /// 設定を変更
    /// </summary>
    /// <param name="id">
    /// [ 0 ] Mastor
    /// [ 1 ] BGM
    /// [ 2 ] SE</param>
    public void VolumeSliderValueChanged(int id)
    {
        // id picks which SoundManager setter gets the matching slider's value; any other id does
        // nothing.
        switch(id)
        {
            case 0:
                SingletonMonoBehaviour<SoundManager>.Instance.SetMasterVolume(settingUIs.sliderMaster.value);
                break;
            case 1:
                SingletonMonoBehaviour<SoundManager>.Instance.SetBgmVolume(settingUIs.sliderBgm.value);
                break;
            case 2:
                SingletonMonoBehaviour<SoundManager>.Instance.SetSeVolume(settingUIs.sliderSe.value);
                break;
        }
    }

    /// <summary>
    /// ゲーム開始
    /// </summary>
    public void StartGame()
    {
        // The startGame flag, never cleared here, and FadeNow together keep a second press from
        // starting another transition.
        if(!startGame && !SingletonMonoBehaviour<FadeManager>.Instance.FadeNow)
        {
            // カーソル決定SEを再生
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("決定SE");

            startGame = true;

            SingletonMonoBehaviour<FadeManager>.Instance.TransitionChangeScene("Fade", Color.black, 1.0f, sceneName.StageSelectScene);
        }
    }

    /// <summary>
    /// ゲーム終了
    /// </summary>
    public void QuitGame()
    {
        // Application.Quit has no effect when running inside the Unity Editor.
        Application.Quit();
    }
}
