/*
 * Moves this object each frame to the player's XY position at a fixed Z of cameraPosZ, plus a look
 * offset. Holding the right mouse button builds the offset from mouse motion and clears the stick
 * offset. Otherwise, pushing the right stick past 0.1 on either axis builds it from the stick and
 * clears the mouse offset. Either offset is capped to a circle of radius size, and the active one
 * becomes move.
 */
using UnityEngine;

// カメラアクション
public class Brimenix_CameraAction : MonoBehaviour
{
    #region シリアライズフィルード

    [SerializeField]
    private float mouseSensitivity = 0.1f;

    [SerializeField]
    private float controllerSensitivity = 0.1f;

    [SerializeField]
    private float size = 2f;

    [SerializeField] private GameObject obj_Player;

    [Header("Cameraがどれだけ引くか")] [SerializeField]
    private float cameraPosZ;

    #endregion

    #region プライベート変数

    /// <summary>
    /// This is a running offset that persists across frames while the right button is held. It is
    /// reset to zero on any frame the button is up.
    /// </summary>
    private Vector2 mouse; // マウスの座標
    private Vector2 controller; // コントローラーの座標
    private Vector2 move; // 移動量

    #endregion

    // Update
    private void Update()
    {
        // プレイヤーの場所を取得
        var playerPos = obj_Player.transform.position;
        // camera用のZ値
        playerPos.z = cameraPosZ;
        // The mouse takes priority over the stick. Zeroing the controller here stops a leftover
        // stick offset from coming back when the button is released.
        if (Input.GetMouseButton(1))
        {
            // Controllerのポジションを０に帰します
            controller = Vector2.zero;

            // mouseの感度とDeltaTimeを計算する
            mouse.x += Input.GetAxis("Mouse X") * mouseSensitivity * Time.deltaTime;
            // The cap below scales the vector back onto the circle. For example, with size 2,
            // mouse (3, 4) has magnitude 5, normalizes to (0.6, 0.8) and becomes (1.2, 1.6).
            mouse.y += Input.GetAxis("Mouse Y") * mouseSensitivity * Time.deltaTime;

            // mouseがsizeの値を確認する
            if (mouse.magnitude > size)
            {
                // mouseのベクトルをnomalizeにします
                mouse.Normalize();
                // 上記で計算したBectorに今回のMaxのsizeを掛ける
                mouse *= size;
            }

            // その値を移動の値に代入する
            move = mouse;
        }
        else
        {
            // mouseを０に帰す
            mouse = Vector2.zero;


            // Controllerの入力値を判定する
            if (Mathf.Abs(Input.GetAxis("HorizontalR")) > 0.1f || Mathf.Abs(Input.GetAxis("VerticalR")) > 0.1f)
            {
                // コントローラーの感度とDeltaTimeを計算
                controller.x += Input.GetAxis("HorizontalR") * controllerSensitivity * Time.deltaTime;
                // Both axes use the same 0.1 gate above. Letting go of the stick snaps the offset
                // back to zero instead of easing it.
                controller.y += Input.GetAxis("VerticalR") * controllerSensitivity * Time.deltaTime;

                //　上記で計算したControllerのsizeをチェックする
                if (controller.magnitude > size)
                {
                    // Controllerのベクトルをnomalizeにする
                    controller.Normalize();
                    // 上記で計算したBectorに今回のMaxのsizeを掛ける
                    controller *= size;
                }
            }
            else
            {
                // Controllerを０に帰す
                controller = Vector2.zero;
            }

            // その値を移動の値に代入する
            move = controller;
        }

        // 自分の座標にプレイヤーの座標とプレイヤーのとMouse or Cntrollerの移動量を足す
        gameObject.transform.position = playerPos + (Vector3)move;
    }
}
