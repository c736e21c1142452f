/*
 * Singleton that hides the cursor when the game starts in fullscreen and toggles fullscreen with
 * F11.
 */
using UnityEngine;

public class SystemCtrl : SingletonMonoBehaviour<SystemCtrl>
{
    #region INSPECT_PROPERTY

    [Header("ウィンドウサイズ")]
    [SerializeField] private ushort width = 1920;
    [SerializeField] private ushort height = 1080;

    #endregion

    private void Awake()
    {
        if (this != Instance)
        {
            Destroy(this.gameObject);
            return;
        }

        if (Screen.fullScreen) 
        { 
            Cursor.visible = false;
        }

    }
    
    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.F11))
        {
            if(Screen.fullScreen)
            {
                // Leaving fullscreen uses the inspector size (1920×1080 by default) and shows the
                // cursor; entering fullscreen keeps the current resolution and hides the cursor.
                Screen.SetResolution(width, height, false);
                Cursor.visible = true;
            }
            else
            {
                Screen.SetResolution(Screen.width, Screen.height, true);
                Cursor.visible = false;
            }
        }
    }
}
