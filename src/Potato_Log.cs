/*
 * Pushes a rolling log once when it appears and kills the player on contact if the log is still
 * moving fast enough.
 */
using UnityEngine;

public class Potato_Log : MonoBehaviour
{
    #region INSPECT_PROPERTY

    // 丸太のGameObject
    [SerializeField] private GameObject logObj;
    // 丸太の初期方向
    [SerializeField] private Vector2 vel;
    // 丸太のRigidbody2D
    [SerializeField] private Rigidbody2D rigLog;

    #endregion

    #region PRIVATE_ARIABLE

    Brimenix_PlayerAction pAction;

    #endregion

    // Start is called before the first frame update
    void Start()
    {
        // 丸太に力を加える
       rigLog.AddForce(vel * 100);
    }

    // 丸太と当たったとき
    void OnCollisionEnter2D(Collision2D collision)
    {
        // ぶつかった相手がプレイヤーかつ丸太の速度が２以上
        if (collision.gameObject.tag == "Player" && Mathf.Abs(rigLog.velocity.x) + Mathf.Abs(rigLog.velocity.y) >= 2)
        {
            // 死亡
            pAction = collision.gameObject.GetComponent<Brimenix_PlayerAction>();
            // Reached only when the log's speed, taken as |vx| + |vy| rather than true length, is
            // at least 2. Velocity (1.5, -0.6) gives 2.1 and kills, while (1.2, 0.7) gives 1.9 and
            // does not.
            pAction.OnDead();
        }
    }

}
