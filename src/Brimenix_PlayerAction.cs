/*
 * Drives the player each frame. It casts rays, tracks ground contact and fall height, and handles
 * death, the bucket escape minigame, movement for the current form, and jump and form-change
 * input, then writes the final velocity. The Human and Slime forms differ in collider shape,
 * physics material, ray lengths and movement rules; all of these come from playerInfo arrays
 * indexed by the PlayerMode value. Update sets the jumpStart and toChange triggers, while the jump
 * impulse and the unlocking of form changes happen only when OnJump and FinishAnimation are
 * called. State Dead is terminal: once OnDead has run, isCalled makes every later Update exit
 * early.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// プレイヤークラス
public class Brimenix_PlayerAction : MonoBehaviour
{
    #region enum

    // プレイヤーの現在の状態
    [System.Serializable]
    enum State
    {
        /// <summary>
        /// Dead is reached in three ways: falling to deadHeight or below, landing as Human after a
        /// drop of at least damagedHeight, or the bucket escape timer running out.
        /// </summary>
        Idle, // 待機中
        Walk, // 移動中
        Fall, // 落下中
        Dead, // 死亡
    }

    // プレイヤーのモード
    [System.Serializable]
    enum PlayerMode
    {
        /// <summary>
        /// The numeric value (Human 0, Slime 1) is used as the index into colInfo, rayLength and
        /// toeRayLength.
        /// </summary>
        Human, // 人間
        Slime, // スライム
    }

    #endregion

    #region struct

    private struct Elapsed // 経過時間
    {
        public float escape; // 脱出するのにかかった時間
    }

    /// <summary>
    /// Each flag latches one stick direction so that a held stick adds only one count until it
    /// returns near centre.
    /// </summary>
    private struct IsInputed // 入力判定チェック
    {
        public bool left;
        public bool right;
        public bool up;
        public bool down;
    }

    #endregion

    #region シリアライズフィールド

    [Header("☑ = デバッグモード")] [SerializeField]
    private bool isDebugMode; // デバッグモード
    /// <summary>
    /// escape holds the seconds spent in the bucket and is compared against escapeGraceTime.
    /// </summary>
    private Elapsed elapsed; // 経過時間
    private IsInputed isInputed; // 入力判定チェック
    [SerializeField] private State state; // プレイヤーの状態
    [SerializeField] private PlayerMode playerMode; // プレイヤーの状態

    // スクリプタブルオブジェクト
    [SerializeField] private PlayerScriptable playerInfo;

    [Header("つま先のEmpty, 子供にある")]
    public GameObject obj_ToeEmpty;

    // UI
    [SerializeField, Header("現在の形態を表すテキスト, 子供にある")]
    private Text txt_Mode;

    #endregion

    #region プライベート変数

    // 上のRaycast
    private RaycastHit2D[] upRay = new RaycastHit2D[3];

    // 足から前のRaycast先端情報
    private RaycastHit2D toeRay;

    // 下のRaycast
    private RaycastHit2D[] downRay = new RaycastHit2D[3];
    /// <summary>
    /// This counts the distinct presses made while in the bucket and is reset after a successful
    /// escape.
    /// </summary>
    private int inputCount; // 入力した数
    /// <summary>
    /// This is refreshed every grounded frame and raised while the player is airborne and rising,
    /// so it holds the peak height of the current airborne phase. For example, jumping from y 0 to
    /// a peak of 3 and landing at y -2 measures a drop of 5.
    /// </summary>
    private float savePosY; // 最後に地面にいたときのY座標
    private bool onGround; // 地面に触れていたのか
    /// <summary>
    /// Once true, Update skips everything except zeroing horizontal speed, so OnDead runs only
    /// once.
    /// </summary>
    private bool isCalled; // 一回だけ呼びたいときのフラグ
    private bool isJump; // Jump中かのフラグ
    /// <summary>
    /// While false, ChangeForm does nothing. It is set false when a change starts and set true
    /// again only through FinishAnimation.
    /// </summary>
    private bool isAnimFinish; // アニメーションの終了
    private bool inBucket; //バケツの中にいるかのフラグ
    private Rigidbody2D myRb; // 自分のRigidbody
    private CapsuleCollider2D myCol; // 自分のCollider
    private SpriteRenderer mySprRenderer; // 自分のSpriteRenderer
    private Animator myAnim; // 自分のAnimator
    /// <summary>
    /// The x component carries over between frames. Slime mode relies on this to decay the last
    /// Human speed instead of reading input.
    /// </summary>
    private Vector2 dir; // 入力を判定するための変数

    #endregion

    #region プロパティ

    // スライム状態かどうかのプロパティ
    public bool IsSlime
    {
        get
        {
            // Equivalent to playerMode == Slime.
            if (playerMode != PlayerMode.Slime)
                return false;
            else
                return true;
        }
    }

    // バケツに入っているかどうかのプロパティ
    public bool InBucket
    {
        get { return inBucket; }
    }

    #endregion

    // Start
    private void Start()
    {
        // playerMode is not reset here, so the starting form is whatever the Inspector sets.
        inputCount = 0;
        elapsed.escape = 0;
        onGround = true;
        isJump = false;
        isCalled = false;
        inBucket = false;
        isAnimFinish = true;
        state = State.Idle;
        savePosY = transform.position.y;
        myRb = GetComponent<Rigidbody2D>();
        myCol = GetComponent<CapsuleCollider2D>();
        mySprRenderer = GetComponent<SpriteRenderer>();
        myAnim = GetComponent<Animator>();
        // The mode label is always updated but is visible only in debug mode.
        txt_Mode.text = playerMode.ToString();
        if (!isDebugMode)
            txt_Mode.gameObject.SetActive(false);
    }

    // 真下にRayを飛ばして地面に触れているかを判定する
    private bool CheckGround()
    {
        // Raycastで3つチェックをする
        for (int i = 0; i < downRay.Length; i++)
        {
            // A hit from any one of the three downward rays (left edge, centre or right edge)
            // counts as grounded.
            if (downRay[i].collider != null)
                return true;
        }

        return false;
    }

    // ゲームオブジェクトの形態変更
    private void ChangeForm()
    {
        // アニメーション処理中に重複を防ぐ
        if (isAnimFinish)
        {
            // SE
            if (playerMode == PlayerMode.Human)
            {
                // Toggles the form. Going to Slime sets pMat_Slime, and going to Human clears the
                // material back to null.
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("スライム化SE");
                // 人間からスライムに変化
                playerMode = PlayerMode.Slime;
                // 摩擦を消す
                myRb.sharedMaterial = playerInfo.pMat_Slime;
            }
            else
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ヒト化SE");
                // スライムから人間に変化
                playerMode = PlayerMode.Human;
                // 摩擦をつける
                myRb.sharedMaterial = null;
            }

            #region Colliderの情報を変える

            // Offsetの変更
            myCol.offset = playerInfo.colInfo[(int) playerMode].offset;
            // Sizeの変更
            myCol.size = playerInfo.colInfo[(int) playerMode].size;
            // Directonの変更
            myCol.direction = playerInfo.colInfo[(int) playerMode].dir;

            #endregion

            // UIを最新の状態にする
            txt_Mode.text = playerMode.ToString();
            // アニメーションの変更処理
            myAnim.SetTrigger("toChange");
            // This blocks further form changes until FinishAnimation sets the flag again.
            isAnimFinish = false;
        }
    }

    #region キャラクター挙動

    // バケツに捕まった時
    public void OnCaught()
    {
        // Being caught hides the sprite and cancels the jump flag. Update then switches to the
        // bucket escape branch on the next frame.
        inBucket = true;
        mySprRenderer.enabled = false;
        isJump = false;
        // アニメーションの変更処理
        myAnim.SetTrigger("setSlime");
        // A Human is forced into Slime collider settings, but the material is set to null rather
        // than pMat_Slime. A player who is already Slime keeps their current material.
        if (playerMode == PlayerMode.Human)
        {
            // 人間からスライムに変化
            playerMode = PlayerMode.Slime;
            // PhysicsMaterialを外す
            myRb.sharedMaterial = null;

            #region Colliderの情報を変える

            // Offsetの変更
            myCol.offset = playerInfo.colInfo[(int) playerMode].offset;
            // Sizeの変更
            myCol.size = playerInfo.colInfo[(int) playerMode].size;
            // Directonの変更
            myCol.direction = playerInfo.colInfo[(int) playerMode].dir;

            #endregion
        }
    }

    // アニメーションが終了したとき
    public void FinishAnimation()
    {
        isAnimFinish = true;
    }

    // ジャンプする時
    public void OnJump()
    {
        if (playerMode == PlayerMode.Human)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ジャンプSE");
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("スライムジャンプ");
        }
        // The impulse follows transform.up, which tilts with slope alignment, so the jump is
        // perpendicular to the surface the player is standing on.
        myRb.AddForce(transform.up * playerInfo.jumpPower, ForceMode2D.Impulse);
        isJump = true;
    }

    // Jumpが終わったとき
    public void FinishJump()
    {
        // This clears the jump flag, which the airborne logic in Update uses to fire the isFall
        // trigger only once per descent.
        isJump = false;
    }

    // 全Rayの更新処理
    private void RayUpdate()
    {
        // 足元から下の地面をチェックするRayの処理

        // 左足のRayを飛ばす
        downRay[0] = Physics2D.Raycast(
            new Vector2(myCol.bounds.min.x, myCol.bounds.center.y),
            -transform.up,
            playerInfo.rayLength[(int) playerMode],
            playerInfo.layerMask
        );
        // 中心のRayを飛ばす
        downRay[1] = Physics2D.Raycast(myCol.bounds.center, -transform.up, playerInfo.rayLength[(int) playerMode],
            playerInfo.layerMask);
        // 右足のRayを飛ばす
        downRay[2] = Physics2D.Raycast(
            new Vector2(myCol.bounds.max.x, myCol.bounds.center.y),
            -transform.up,
            playerInfo.rayLength[(int) playerMode],
            playerInfo.layerMask
        );


        // つま先から前の地面をチェックするためのRayの処理

        // プレイヤーが右に向いている時
        if (mySprRenderer.flipX)
        {
            // つま先からRayを飛ばす
            toeRay = Physics2D.Raycast(
                obj_ToeEmpty.transform.position,
                obj_ToeEmpty.transform.right,
                playerInfo.toeRayLength[(int) playerMode],
                playerInfo.layerMask
            );
            // When flipX is true the player faces right, so the toe ray points along the toe
            // object's right axis. Otherwise it points the opposite way.
            Debug.DrawRay(obj_ToeEmpty.transform.position, obj_ToeEmpty.transform.right *
                                                           playerInfo.toeRayLength[(int) playerMode]);
        }
        // プレイヤーが左に向いている時
        else
        {
            // つま先からRayを飛ばす
            toeRay = Physics2D.Raycast(
                obj_ToeEmpty.transform.position,
                -obj_ToeEmpty.transform.right,
                playerInfo.toeRayLength[(int) playerMode],
                playerInfo.layerMask
            );
            Debug.DrawRay(obj_ToeEmpty.transform.position, -obj_ToeEmpty.transform.right *
                                                           playerInfo.toeRayLength[(int) playerMode]
            );
        }

        // 頭上から上の地面をチェックするRayの処理

        // 頭上の左からRayを飛ばす
        upRay[0] = Physics2D.Raycast(
            new Vector2(myCol.bounds.min.x, myCol.bounds.center.y),
            transform.up,
            playerInfo.rayLength[(int) playerMode],
            playerInfo.layerMask
        );
        // 頭上の中心からRayを飛ばす
        upRay[1] = Physics2D.Raycast(myCol.bounds.center, transform.up, playerInfo.rayLength[(int) playerMode],
            playerInfo.layerMask);
        // 頭上の右からRayを飛ばす
        upRay[2] = Physics2D.Raycast(
            new Vector2(myCol.bounds.max.x, myCol.bounds.center.y),
            transform.up,
            playerInfo.rayLength[(int) playerMode],
            playerInfo.layerMask
        );

        // 下のRayの可視化
        Debug.DrawRay(new Vector2(myCol.bounds.min.x, myCol.bounds.center.y), -transform.up *
                                                                              playerInfo.rayLength[(int) playerMode]);
        // These calls only draw the down rays in the editor and have no effect on detection.
        Debug.DrawRay(myCol.bounds.center, -transform.up * playerInfo.rayLength[(int) playerMode]);
        Debug.DrawRay(new Vector2(myCol.bounds.max.x, myCol.bounds.center.y), -transform.up *
                                                                              playerInfo.rayLength[(int) playerMode]);
    }


    /// <summary>
    /// Plays the game-over sound and asks FadeManager for a black fade with the active scene's own
    /// name as the target. Rennetro_DropDown calls this directly, bypassing the Dead state.
    /// </summary>
    public void OnDead()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ゲームオーバーSE");
        // フェード
        SingletonMonoBehaviour<FadeManager>.Instance.TransitionChangeScene("Fade",
            Color.black, 1, SceneManager.GetActiveScene().name);
    }

    #endregion

    // Update
    private void Update()
    {
        // Update関数内が一回呼ばれていたら、入力を受付けない
        if (isCalled)
        {
            // dir.y is not refreshed on these frames, so the vertical velocity written here stays
            // at the value stored on the last full Update.
            dir.x = 0;
            myRb.velocity = dir;
            return;
        }

        // 全Rayを更新する
        RayUpdate();

        // 指定した高さを越えたら死ぬ
        if (transform.position.y <= playerInfo.deadHeight)
        {
            // The death flag is only set here; it is acted on after the ground and fall checks
            // below, further down in Update.
            state = State.Dead;
        }

        // CheckGround()で地面に触れているかどうかを判定する
        if (CheckGround())
        {
            // 状態が落下中だった場合
            if (state == State.Fall)
            {
                // その落下された距離が指定した値より来ていたら
                if (savePosY - transform.position.y >= playerInfo.damagedHeight)
                {
                    // 今のプレイヤー情報が人間だった場合
                    if (playerMode == PlayerMode.Human)
                    {
                        // 死ぬ
                        state = State.Dead;
                    }
                    else
                    {
                        // 待機状態にもどす
                        state = State.Idle;
                    }
                }

                // 空中にいた時
                if (!onGround)
                {
                    // onGround still holds the previous frame's value, so the landing sound and
                    // fallFinish trigger play only on the first grounded frame after being
                    // airborne. After a short drop, state stays Fall; the drop check repeats while
                    // grounded, but savePosY is reset each grounded frame, so later drops measure
                    // near zero.
                    if (playerMode == PlayerMode.Human)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("ジャンプ着地SE");
                    }
                    else
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("スライムジャンプ");
                    }

                    myAnim.SetTrigger("fallFinish");
                }
            }

            // ジャンプ状態を解
            isJump = false;
            // 常にプレイヤーのY座標を保存
            savePosY = transform.position.y;
        }
        // 地面に触れていない時
        else
        {
            // 落下中でも死亡中でもない場合
            if (state != State.Dead && state != State.Fall)
            {
                // 落下中に変更
                state = State.Fall;
            }

            // 空中にいる際、上へジャンプしている場合
            if (transform.position.y > savePosY)
            {
                // 今のプレイヤーのY座標を記録する
                savePosY = transform.position.y;
            }
            // 空中にいる際に、落ちていく時の処理
            else if (transform.position.y < savePosY && !CheckGround())
            {
                // ジャンプしていない判定の場合
                if (!isJump)
                {
                    // 落下アニメーションへ変更
                    myAnim.SetTrigger("isFall");
                    // Setting isJump here makes isFall fire once per descent rather than every
                    // frame.
                    isJump = true;
                }
            }
            // 同じ位置にいる時
            else
            {
                // ジャンプ状態を解除する
                isJump = false;
            }
        }

        // 地面に触れているかを保存しておく
        onGround = CheckGround();

        // プレイヤーが落ちていく時(キャラクター挙動後で作成オブジェクトがあれば作成)
        if (state == State.Dead)
        {
            // まだ呼ばれていない場合
            if (!isCalled)
            {
                // OnDead runs once. All later frames are caught by the isCalled check at the top
                // of Update.
                OnDead();
                isCalled = true;
            }

            // Returning here skips movement, input and the velocity write for this frame.
            return;
        }


        // バケツに入っている時の処理
        if (inBucket)
        {
            // The player is held still, and the escape timer runs until either the press count is
            // reached or escapeGraceTime passes.
            elapsed.escape += Time.deltaTime;
            myRb.velocity = Vector2.zero;
            dir = Vector2.zero;
            // キーボードだったら
            if (Input.GetKeyDown(KeyCode.D))
            {
                // Each new key press of D counts once. Holding D counts only once, because
                // GetKeyDown is true for a single frame.
                inputCount++;
            }
            // コントローラーだったら
            else if (Input.GetAxis("Horizontal") >= playerInfo.valueObRequests)
            {
                // 今右に入力判定が無い場合
                if (!isInputed.right)
                {
                    // The stick adds one count on crossing valueObRequests. It must fall to 0.3 or
                    // below, with D not held, before it can count again.
                    inputCount++;
                    isInputed.right = true;
                }
            }
            // 離したとき
            else if (Input.GetAxis("Horizontal") <= 0.3f && !Input.GetKey(KeyCode.D))
            {
                // This re-arms the right latch for the next stick push.
                isInputed.right = false;
            }

            // キーボードだったら
            if (Input.GetKeyDown(KeyCode.A))
            {
                // A mirror of the right-hand check. The A key and the left stick add to the same
                // counter.
                inputCount++;
            }
            // コントローラーだったら
            else if (Input.GetAxis("Horizontal") <= -playerInfo.valueObRequests)
            {
                // 今左に入力判定が無い場合
                if (!isInputed.left)
                {
                    // The left latch, which blocks repeat counts while the stick is held left.
                    inputCount++;
                    isInputed.left = true;
                }
            }
            // 離したとき
            else if (Input.GetAxis("Horizontal") >= -0.3f && !Input.GetKey(KeyCode.A))
            {
                // The left latch re-arms only when the stick is at -0.3 or above and A is up.
                isInputed.left = false;
            }

            // コントローラーだったら
            if (Input.GetAxis("Vertical") >= playerInfo.valueObRequests)
            {
                // 今上に入力判定が無い場合
                if (!isInputed.up)
                {
                    // Vertical input has no keyboard alternative here; only the stick counts.
                    inputCount++;
                    isInputed.up = true;
                }
            }
            // 離したとき
            else if (Input.GetAxis("Vertical") <= 0.3f)
            {
                // This re-arms the up latch.
                isInputed.up = false;
            }


            // コントローラーだったら
            if (Input.GetAxis("Vertical") <= -playerInfo.valueObRequests)
            {
                // 今下に入力判定が無い場合
                if (!isInputed.down)
                {
                    // The down latch works the same way as up, but with the sign reversed.
                    inputCount++;
                    isInputed.down = true;
                }
            }
            // 離したとき
            else if (Input.GetAxis("Vertical") >= -0.3f)
            {
                // This re-arms the down latch.
                isInputed.down = false;
            }


            // 脱出成功
            if (inputCount >= playerInfo.numberOfRequests)
            {
                // A successful escape clears the counters and latches so the next capture starts
                // fresh, then shows the sprite again.
                inputCount = 0;
                elapsed.escape = 0;
                isInputed.right = false;
                isInputed.left = false;
                isInputed.up = false;
                isInputed.down = false;
                inBucket = false;
                mySprRenderer.enabled = true;
            }
            else if (elapsed.escape >= playerInfo.escapeGraceTime)
            {
                // Timing out kills the player. Returning skips the rest of this frame, and the
                // next frame's Dead handling calls OnDead.
                state = State.Dead;
                return;
            }
        }
        // バケツに入ってない時
        else
        {
            #region プレイヤー挙動

            // プレイヤーのモードによって処理が変化
            switch (playerMode)
            {
                // The stick gives a proportional speed once its magnitude reaches deadZone; for
                // example, moveSpeed 5 and a stick value of 0.5 give 2.5. The A and D keys then
                // override it with full speed, and because D is checked last, it wins when both
                // are held.
                case PlayerMode.Human: // 人間の時

                    // 入力値をリセットする
                    dir.x = 0;
                    // 左スティック値にデッドゾーンを指定しない場合
                    if (Mathf.Abs(Input.GetAxis("Horizontal")) >= playerInfo.deadZone)
                    {
                        // 右を押されていたら
                        if (Input.GetAxis("Horizontal") > 0)
                        {
                            mySprRenderer.flipX = true;
                        }
                        // 左を押されていたら
                        else
                        {
                            mySprRenderer.flipX = false;
                        }

                        // 移動値を入力値を掛けて求める
                        dir.x = Input.GetAxis("Horizontal") * playerInfo.moveSpeed;
                    }


                    // 左へ移動する
                    if (Input.GetKey(KeyCode.A))
                    {
                        // The key sets a full-speed value, replacing any stick value from above.
                        dir.x = -playerInfo.moveSpeed;
                        mySprRenderer.flipX = false;
                    }

                    // 右へ移動する
                    if (Input.GetKey(KeyCode.D))
                    {
                        // This runs after the A check, so pressing D and A together moves right.
                        dir.x = playerInfo.moveSpeed;
                        mySprRenderer.flipX = true;
                    }

                    // 移動に制限を掛ける
                    dir.x = Mathf.Clamp(dir.x, -playerInfo.moveSpeed, playerInfo.moveSpeed);

                    // The clamp keeps stick input from ever going above moveSpeed.
                    break;
                // Slime reads no horizontal input. The previous dir.x decays toward zero by
                // stopPower each frame, not scaled by time. For example, 2.5 with stopPower 0.1
                // stops after 25 frames.
                case PlayerMode.Slime: // スライムの時

                    // 少しずつ速度を緩める
                    // 右に進んでいた時
                    if (dir.x > 0)
                    {
                        // Subtracting can overshoot past zero, so the value is clamped to stop
                        // exactly at zero.
                        dir.x -= playerInfo.stopPower;
                        if (dir.x <= 0)
                        {
                            dir.x = 0;
                        }
                    }
                    // 左に行ってた時
                    else
                    {
                        // When dir.x is already 0 this branch runs and immediately clamps it back
                        // to 0.
                        dir.x += playerInfo.stopPower;
                        if (dir.x >= 0)
                        {
                            dir.x = 0;
                        }
                    }

                    // 地面に触れていて
                    if (CheckGround())
                    {
                        // スライム化の入力をしたとき、下方向に入力されたとき
                        if (Input.GetKey(KeyCode.S) ||
                            Mathf.Abs(Input.GetAxis("Vertical")) >= playerInfo.slipedValue)
                        {
                            // 下の全Rayをチェック
                            for (int i = 0; i < downRay.Length; i++)
                            {
                                // ないしTag名がSlipではなかったら
                                if (!downRay[i].collider || downRay[i].collider.gameObject.tag != "Slip")
                                {
                                    // The slip-through happens only if all three down rays hit
                                    // Slip-tagged objects. Any miss or other tag stops the check.
                                    // Because the vertical value is taken as an absolute value,
                                    // pushing the stick up also triggers it.
                                    break;
                                }

                                // 最後までSlipだったら
                                if (i == downRay.Length - 1)
                                {
                                    // 一時的にすり抜けられるように
                                    for (int j = 0; j < downRay.Length; j++)
                                    {
                                        // 各地面にスクリプトのTriggerをオンに切り替える
                                        downRay[j]
                                            .collider.gameObject.GetComponent<Brimenix_SlipFloorAction>()
                                            .ChangeTrigger();
                                    }
                                }
                            }
                        }
                    }

                    // 上の全Rayをチェック
                    for (int i = 0; i < upRay.Length; i++)
                    {
                        // ないしTag名がSlipではなかったら
                        if (!upRay[i].collider || upRay[i].collider.gameObject.tag != "Slip")
                        {
                            // Ceilings need no input. While in Slime form, all three up rays
                            // hitting Slip-tagged objects is enough to call ChangeTrigger on each
                            // hit.
                            break;
                        }

                        // 最後までSlipだったら
                        if (i == upRay.Length - 1)
                        {
                            // 一時的にすり抜けられるように
                            for (int j = 0; j < upRay.Length; j++)
                            {
                                // 各地面にスクリプトのTriggerをオンに切り替える
                                upRay[j]
                                    .collider.gameObject.GetComponent<Brimenix_SlipFloorAction>()
                                    .ChangeTrigger();
                            }
                        }
                    }

                    // dir.x keeps its decayed value for the next frame's decay.
                    break;
            }

            #endregion
        }

        #region 各アクション

        // Jumping and form changes are locked while the player is in the bucket.
        if (!inBucket)
        {
            // ジャンプしていないかつ空中にいない時
            if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.W) || Input.GetButtonDown("BtnA"))
            {
                // Only the jumpStart animation trigger is set here; the upward force is applied
                // later in OnJump.
                if (CheckGround())
                {
                    // ジャンプモーションに変更
                    myAnim.SetTrigger("jumpStart");
                }
            }

            // 人間とスライムの変化
            if (Input.GetMouseButtonDown(0) || Input.GetButtonDown("BtnB"))
            {
                // ChangeForm ignores this press if the previous change animation has not finished.
                ChangeForm();
            }
        }

        #endregion

        #region つま先から前に出ているRayの角度を取得する処理

        // This aligns the player to the surface in front of the toe when that surface's Z tilt,
        // read through DeltaAngle, is under maxInclination. For example, a Z angle of 350 reads as
        // -10, so its magnitude is 10. The quaternion's y component, not the Euler Y angle, is
        // copied from the player's current rotation.
        Quaternion q = new Quaternion();
        // Rayが何かに触れている場合
        if (toeRay.collider)
        {
            // 触れているオブジェクトのrot情報を取得
            q = toeRay.collider.gameObject.transform.rotation;

            // 触れているオブジェクトの角度が最大傾斜より小さい時
            if (Mathf.Abs(Mathf.DeltaAngle(0, q.eulerAngles.z)) < playerInfo.maxInclination)
            {
                // RayへYの値を現在のYに固定する
                q.y = transform.rotation.y;
                // プレイヤーのRotに代入
                transform.rotation = q;
            }
        }

        #endregion

        // アニメーションに使われるパラメータを設定
        myAnim.SetFloat("speed", Mathf.Abs(dir.x));
        // ベクトル値のYにはRigidBodyにある上下移動の値を代入しておく
        dir.y = myRb.velocity.y;
        // プレイヤーの移動値を今出している移動値に代入する
        myRb.velocity = dir;
    }
}
