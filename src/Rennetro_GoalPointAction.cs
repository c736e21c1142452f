/*
 * When the player touches this trigger, it records stage progress if that moves the save forward,
 * then switches music and fades to the next scene.
 */
using UnityEngine;

public class Rennetro_GoalPointAction : MonoBehaviour
{
    //Playerがゴールに到達したときの処理

    //ゴールしたときの次のステージ名
    [SerializeField, Header("次のステージのステージ名 ないならステージセレクト画面の名前")]
    private string nextSceneName= "Mellazo_StageSelectScene";


    [SerializeField]
    private StageInfoScriptableObject stageInfo;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            // Saves only forward progress and only a valid stage index. StageSelectManager unlocks
            // entries 0 through process, so stageNo 3 over process 2 unlocks entry 3.
            if (SaveManager.Instance.saveData.process < stageNo && stageInfo.Info.Length > stageNo)
            {
                SaveManager.Instance.ProcessDataSave(stageNo);
            }
            SoundManager.Instance.StopBgm(0f);
            SoundManager.Instance.PlayBgm("タイトルBGM", 0f);
            FadeManager.Instance.TransitionChangeScene("Fade", Color.black,1.0f, nextSceneName);
        }
    }

    [SerializeField, Header("StageNo")]
    private int stageNo;
}
