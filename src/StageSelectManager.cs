/*
 * Builds the stage-select carousel from the stage list, unlocks entries up to the saved progress,
 * and lets horizontal input slide the strip one card at a time. Update sizes each card by its
 * distance from screen centre and starts the chosen scene on confirm. A slide runs as a coroutine
 * that owns stageId, canLoadStage and curveRate until it arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class StageSelectManager : MonoBehaviour
{
    [SerializeField]
    private StageInfoScriptableObject stageInfo;

    [SerializeField]
    private AnimationCurve moveCurve;
    float curveRate = 0;

    [SerializeField]
    private float moveSpeed = 0.005f;

    [SerializeField]
    private GameObject stagePrefab;
    [SerializeField]
    private GameObject objStages;
    [SerializeField]
    private Image imgBackGround;
    [SerializeField]
    private RectTransform rtStages;

    List<SelStageAction> selStageActions = new List<SelStageAction>();
    List<RectTransform> rtSelStages = new List<RectTransform>();

    /// <summary>
    /// Index of the selected card into stageInfo.Info and both lists; it is set at the start of
    /// each slide.
    /// </summary>
    int stageId = 0;

    float input;
    float inputInterval = 0;
    int continueNum = 0;

    bool isStart = false;
    bool canLoadStage = true;

    Coroutine moveCoroutine;


    private void Awake()
    {
        // Cards are created in list order and start locked; Start unlocks them from save data.
        for (int i = 0; i < stageInfo.Info.Length; i++)
        {
            selStageActions.Add(Instantiate(stagePrefab, objStages.transform).GetComponent<SelStageAction>());
            rtSelStages.Add(selStageActions[i].GetComponent<RectTransform>());
            selStageActions[i].SetStageName(stageInfo.Info[i].name);
            selStageActions[i].SetStageImage(stageInfo.Info[i].sprite);
            selStageActions[i].SetLock(true);
        }
        imgBackGround.sprite = stageInfo.Info[stageId].sprite;
    }

    void Start()
    {
        int process = SaveManager.Instance.saveData.process;
        // Unlocks indices 0 through process; process 2 opens the first three stages.
        for (int i = 0; i < process + 1; i++)
        {
            selStageActions[i].SetLock(false);
        }
    }

    void Update()
    {
        SelectInput();

        for(int i = 0; i < rtSelStages.Count; i++)
        {
            float scaleRange = Camera.main.pixelWidth * 0.6f;
            float textRange = Camera.main.pixelWidth * 0.25f;
            // rate is 1 at screen centre and falls to 0 at 60% of the width away. With width 1000
            // and x 650, rate = 1 - 150/600 = 0.75, which gives scale 0.825 and height 75, and
            // textRate = 1 - 150/250 = 0.4.
            float rate = 1 - Mathf.Clamp(Mathf.Abs(Camera.main.pixelWidth / 2 - rtSelStages[i].position.x), 0, scaleRange) / scaleRange;
            float textRate = 1 - Mathf.Clamp(Mathf.Abs(Camera.main.pixelWidth / 2 - rtSelStages[i].position.x), 0, textRange) / textRange;
            rtSelStages[i].localScale = new Vector3(0.6f + 0.3f * rate, 0.6f + 0.3f * rate, 1);
            rtSelStages[i].localPosition = new Vector3(rtSelStages[i].localPosition.x, 100 * rate, rtSelStages[i].localPosition.z);
            selStageActions[i].SetTextAlpha(textRate);
        }

        if (Input.GetButtonDown("BtnA") || Input.GetKeyDown(KeyCode.Return))
        {
            // Confirm is ignored while sliding, on a locked card, once loading has begun, or
            // during a fade.
            if (canLoadStage && !selStageActions[stageId].IsLocked && !isStart && !FadeManager.Instance.FadeNow)
            {
                isStart = true;
                SoundManager.Instance.PlaySe("決定SE");
                SoundManager.Instance.StopBgm(0.3f);
                FadeManager.Instance.TransitionChangeScene("Fade", Color.black, 1.0f, stageInfo.Info[stageId].sceneName);
            }
        }
    }

    void ChangeStage(int stageId)
    {
        // Restarting from the strip's current position lets a new input cut into a running slide.
        if (moveCoroutine != null)
        {
            StopCoroutine(moveCoroutine);
            curveRate = 0;
            moveCoroutine = null;
        }
        moveCoroutine = StartCoroutine(Move(stageId));
    }

    void SelectInput()
    {
        float lastInput = input;
        input = Input.GetAxis("Horizontal");
        // A fresh push past the 0.3 threshold clears the repeat state, so the step happens at
        // once.
        if ((lastInput >= -0.3f && input < -0.3f) || (lastInput <= 0.3f && input > 0.3f))
        {
            inputInterval = 0;
            continueNum = 0;
        }

        if (input > 0.3f && inputInterval <= 0)
        {
            if (stageId < stageInfo.Info.Length-1)
            {
                continueNum++;
                SetInputInterval();
                SoundManager.Instance.PlaySe("カーソルSE");
                ChangeStage(stageId + 1);
            }
        }
        else if (input < -0.3f && inputInterval <= 0)
        {
            if (stageId > 0)
            {
                continueNum++;
                SetInputInterval();
                SoundManager.Instance.PlaySe("カーソルSE");
                ChangeStage(stageId - 1);
            }
        }
        if (inputInterval > 0)
        {
            inputInterval -= Time.deltaTime;
        }
    }

    void SetInputInterval()
    {
        // While the stick is held, the first step is followed by a 0.5 s wait, the second by 0.3
        // s, and each later step by 0.12 s.
        switch (continueNum)
        {
            case 1:
                inputInterval = 0.5f;
                break;
            case 2:
                inputInterval = 0.3f;
                break;
            default:
                inputInterval = 0.12f;
                break;
        }
    }

    IEnumerator Move(int stageId)
    {
        canLoadStage = false;
        Vector3 startPos = rtStages.localPosition;
        // stageId changes at once, but canLoadStage stays false until arrival, so confirm can't
        // load mid-slide.
        this.stageId = stageId;

        for (; ; )
        {
            // Reaches 1 after 1/moveSpeed seconds, e.g. 0.5 s at moveSpeed 2. The clamp lands
            // exactly on 1, so the check below ends the loop.
            curveRate = Mathf.Clamp(curveRate + moveSpeed * Time.deltaTime, 0, 1f);
            rtStages.localPosition = Vector3.Lerp(startPos, new Vector3(-800 * stageId, startPos.y, startPos.z), moveCurve.Evaluate(curveRate));

            if (curveRate == 1)
            {
                curveRate = 0;
                moveCoroutine = null;
                canLoadStage = true;
                imgBackGround.sprite = stageInfo.Info[stageId].sprite;
                yield break;
            }
            yield return null;
        }
    }
}
