/*
 * Shows one stage-selection entry: callers set its name and picture, lock it (which shows an icon
 * and greys the picture), and fade its caption.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelStageAction : MonoBehaviour
{
    [SerializeField]
    private Text txtStageName;
    [SerializeField]
    private Image imgLock;
    [SerializeField]
    private Image imgStage;
    [SerializeField]
    private Image imgTextBack;
    /// <summary>
    /// Starts true, so an entry counts as locked until SetLock(false) is called.
    /// </summary>
    private bool isLocked = true;

    public bool IsLocked
    {
        get
        {
            return isLocked;
        }
    }

    public void SetStageName(string name)
    {
        txtStageName.text = name;
    }

    public void SetStageImage(Sprite spr)
    {
        imgStage.sprite = spr;
    }

    public void SetLock(bool value)
    {
        imgLock.gameObject.SetActive(value);
        isLocked = value;
        // Locking halves the picture's brightness; white restores the sprite's own colours.
        if (value)
            imgStage.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        else
            imgStage.color = Color.white;
    }

    /// <summary>
    /// The caption stays white and its backing black; only their shared alpha changes.
    /// </summary>
    public void SetTextAlpha(float alpha)
    {
        txtStageName.color = new Color(1.0f, 1.0f, 1.0f, alpha);
        imgTextBack.color = new Color(0.0f, 0.0f, 0.0f, alpha);
    }
}
