/*
 * Holds the player's tuning values as an asset that Brimenix_PlayerAction reads through
 * playerInfo. colInfo, rayLength and toeRayLength are indexed by the PlayerMode value (0 Human, 1
 * Slime), so each needs at least two entries.
 */
using UnityEngine;

// ScriptableObject用

[CreateAssetMenu(menuName = "ScriptableObjects/CreatePlayerInfo", fileName = "PlayerInfo")]
public class PlayerScriptable : ScriptableObject
{
    /// <summary>
    /// This is copied into the CapsuleCollider2D whenever the form changes.
    /// </summary>
    [System.Serializable]
    public struct ColliderInfo
    {
        public Vector2 offset;
        public Vector2 size;
        public CapsuleDirection2D dir;
    }

    [Header("移動速度")] public float moveSpeed;
    [Header("当たってもいいLayer")] public LayerMask layerMask;
    [Header("各状態でのColliderの情報")] public ColliderInfo[] colInfo;
    [Header("スライム時に速度を停止するために与える値, 小さめで")] public float stopPower;
    [Header("ジャンプ力")] public float jumpPower;
    [Header("左スティックの入力を受け付ける値")] public float deadZone;
    [Header("ダメージを受ける高さ")] public float damagedHeight;
    [Header("これ以下の座標に行くと死ぬ高さ")] public float deadHeight;
    /// <summary>
    /// Measured in seconds and compared against time accumulated with deltaTime.
    /// </summary>
    [Header("レバガチャの猶予時間(S)")] public float escapeGraceTime;
    [Header("バケツから抜けるのに必要な入力回数")] public int numberOfRequests;

    /// <summary>
    /// Used as the minimum vertical stick magnitude, in either direction, for a Slime standing on
    /// Slip floors to pass through them.
    /// </summary>
    [Header("バケツから抜けるときに必要な左スティックの入力値"), Range(0.5f, 1.0f)]
    public float slipedValue;

    /// <summary>
    /// Compared against the absolute DeltaAngle of the toe-hit object's Z rotation, in degrees.
    /// </summary>
    [Header("これ以上の角度の坂には沿わない")] public float maxInclination;

    /// <summary>
    /// Used as the stick deflection that counts as one directional press during the bucket escape.
    /// </summary>
    [Header("すり抜け入力するときに必要な左スティックの入力値"), Range(0.5f, 1.0f)]
    public float valueObRequests;

    [Header("スライム時のPhysicsMaterial")] public PhysicsMaterial2D pMat_Slime;
    /// <summary>
    /// This is the actual cast length for both the down and up rays, not only for drawing them.
    /// </summary>
    [Header("Rayの長さ(Debug用)")] public float[] rayLength = new float[2];
    public float[] toeRayLength = new float[2];
}
