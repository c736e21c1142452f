/*
 * Pauses the game behind an in-game menu. The Menu button or Escape toggles it: opening freezes
 * Time.timeScale and shows menuCanvas, and closing undoes both. While it is open, the vertical
 * stick moves the highlight between two buttons. BackTitle closes the menu and starts a faded
 * change to the title scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Mellazo_MenuManager : MonoBehaviour
{
    #region INSPECT_PROPERTIES

    [SerializeField]
    private SceneNameScriptableObject sceneName;
    [SerializeField]
    private GameObject menuCanvas;
    [SerializeField]
    private Button btnBackGame;
    [SerializeField]
    private Button btnBackTitle;

    [SerializeField]
    private EventSystem eventSystem;

    #endregion

    /// <summary>
    /// Open state of the menu; Menu() flips it, and Update only moves the button highlight while it
    /// is true.
    /// </summary>
    private bool openMenu;
    private bool backTitle;

    /// <summary> どっちのボタンを触れてるかの処理 </summary>
    int sel;
    /// <summary> スティック入力間隔 </summary>
    float inputInterval;
    /// <summary> スティック入力値 </summary>
    Vector2 input;

    // Update is called once per frame
    void Update()
    {
        if(Input.GetButtonDown("Menu") || Input.GetKeyDown(KeyCode.Escape)) { Menu(); }

        // スティック操作

        float preInput = input.y;
        input.y = Input.GetAxis("Vertical");

        // The interval is cleared only when the stick newly crosses ±0.3, so a fresh push always
        // moves the highlight; e.g. a previous 0.1 and a current 0.6 clear it.
        if(preInput <= 0.3f && input.y > 0.3f) { inputInterval = 0.0f; }        // 一つ前の上入力の値が0.3f以下で今の入力値が0.3f以上の場合、初期化
        else if(preInput >= -0.3f && input.y < -0.3f) { inputInterval = 0.0f; } // 一つ前の下入力の値が-0.3f以上で今の入力値が-0.3f以下の場合、初期化

        if(openMenu)
        {
            if(input.y > 0.3f && inputInterval <= 0.0f)
            {
                inputInterval = 0.3f;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("カーソルSE");
                // With two entries the highlight wraps: up from 0 goes to 1, and down from 1 goes
                // to 0.
                if(sel > 0) { sel--; }
                else { sel = 1; }
            }
            else if(input.y < -0.3f && inputInterval <= 0.0f)
            {
                inputInterval = 0.3f;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("カーソルSE");
                if(sel < 1) { sel++; }
                else { sel = 0; }
            }

            // The selection is set from sel every frame, so the highlighted button always follows
            // the index.
            switch(sel)
            {
                case 0:
                    eventSystem.SetSelectedGameObject(btnBackGame.gameObject);
                    break;
                case 1:
                    eventSystem.SetSelectedGameObject(btnBackTitle.gameObject);
                    break;
            }
        }
    }

    public void Menu()
    {
        openMenu = !openMenu;

        if(openMenu)
        {
            eventSystem.SetSelectedGameObject(btnBackGame.gameObject);
            sel = 0;
            // Opening always starts on the back-to-game button with time frozen; closing sets
            // timeScale back to 1.
            Time.timeScale = 0.0f;
        }
        else
        {
            Time.timeScale = 1.0f;
        }

        menuCanvas.SetActive(openMenu);
    }

    public void BackTitle()
    {
        // backTitle is never cleared here, so repeated presses start only one transition; Menu()
        // runs first to close the open menu and set timeScale back to 1.
        if(!backTitle)
        {
            Menu();
            backTitle = true;
            SingletonMonoBehaviour<FadeManager>.Instance.TransitionChangeScene("Fade", Color.black, 1.0f, sceneName.TitleScene);
        }
    }
}
