/*
 * Spawns one log when an object tagged Player enters this trigger, at a point set in the
 * inspector, then disables lTrigger.
 */
using UnityEngine;

public class Potato_LogTrigger : MonoBehaviour
{
    #region INSPECT_PROPERTY

    // 丸太のトリガー
    [SerializeField] private GameObject lTrigger;
    // 丸太のコライダー
    [SerializeField] private Collider2D lTCol;
    // 転がる丸太
    [SerializeField] private GameObject logGimmick;
    /// <summary>
    /// This is a Vector2, so when it is passed to Instantiate the spawned log is placed at z = 0.
    /// </summary>
    [SerializeField] private Vector2 logSpawnPoint;

    #endregion

    //プレイヤーが条件をクリアしたとき
    void OnTriggerEnter2D(Collider2D collision)
    {
        // プレイヤーが封印の間に入ったら
        if (collision.gameObject.tag == "Player")
        {
            // 丸太を生成する
            Instantiate(logGimmick, logSpawnPoint, Quaternion.identity);
            // インスタンス化したのでトリガーはもういらない
            lTrigger.SetActive(false);
        }
    }
}
