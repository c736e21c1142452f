using UnityEngine;

// すり抜け床クラス
public class Brimenix_SlipFloorAction : MonoBehaviour
{
    #region プライベート変数

    private Collider2D myCol; // 自分のCollider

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
    }

    // プレイヤーが床から離れたら元に戻す
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            myCol.isTrigger = false;
        }
    }
}
