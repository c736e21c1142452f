/*
 * A floor the player can pass through for a while. ChangeTrigger turns the collider into a trigger
 * and restarts the timer. FixedUpdate makes it solid again once slipTime passes with no player
 * inside, and the player leaving makes it solid at once. Only objects tagged Player count.
 */
using UnityEngine;

// すり抜け床クラス
public class Brimenix_SlipFloorAction : MonoBehaviour
{
    #region シリアライズフィールド

    [SerializeField, Header("プレイヤーが入ってこない時にすり抜けられる時間(S)")]
    private float slipTime = 0.5f;

    #endregion

    #region プライベート変数

    private Collider2D myCol; // 自分のCollider
    private bool isInside; // プレイヤーが床の中にいるか
    private float elapsed; // すり抜けられるようにしてからの経過時間

    #endregion

    // Awake
    private void Awake()
    {
        myCol = GetComponent<Collider2D>();
    }

    // 一時的にすり抜けられるようにTriggerをオンにする
    public void ChangeTrigger()
    {
        myCol.isTrigger = true;
        elapsed = 0;
    }

    // FixedUpdate
    private void FixedUpdate()
    {
        // プレイヤーが入ってこないまま時間が過ぎたら元に戻す
        if (myCol.isTrigger && !isInside)
        {
            // Inside FixedUpdate each step adds the fixed step length, so with a 0.02 s step the
            // default 0.5 s lasts 25 steps.
            elapsed += Time.deltaTime;
            if (elapsed >= slipTime)
            {
                myCol.isTrigger = false;
            }
        }
    }

    // プレイヤーが床に入ったとき
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            isInside = true;
        }
    }

    // プレイヤーが床から離れたら元に戻す
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            isInside = false;
            myCol.isTrigger = false;
        }
    }
}
