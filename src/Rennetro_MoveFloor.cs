/*
 * Moves a gimmick floor back and forth between two transforms, pausing at each end. On and Off
 * start or freeze it, and a player touching it is parented to it so that it rides along.
 */
using UnityEngine;

public class Rennetro_MoveFloor : Rennetro_GimmickBase
{
    [SerializeField, Header("スタート地点")]
    private Transform startTransform;

    [SerializeField, Header("終了地点")]
    private Transform endTransform;

    [SerializeField, Header("動く床のスピード")]
    private float moveSpeed;

    [SerializeField, Header("目的地について何秒待つか")]
    private float interval = 1.5f;

    [SerializeField, Header("最初から動くかどうか")]
    private bool moveFlg = true;

    private float elapsed;

    private Vector3 endDir;
    private Vector3 startDir;

    private void Start()
    {
        // startDir points from the end point toward the start and endDir the reverse; the floor
        // begins at the start point.
        startDir = Vector3.Normalize(startTransform.position - endTransform.position);
        endDir = -startDir;
        transform.position = startTransform.position;
    }

    public override void On()
    {
        moveFlg = true;
    }

    public override void Off()
    {
        moveFlg = false;
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Player")
        {
            col.transform.SetParent(transform);
        }
    }

    private void OnCollisionExit2D(Collision2D col)
    {
        if (col.gameObject.tag == "Player")
        {
            col.transform.SetParent(null);
        }
    }

    private void FixedUpdate()
    {
        if (!moveFlg)
        {
            return;
        }
        // Pause after reaching an end. A false moveFlg freezes this countdown too.
        if (elapsed > 0f)
        {
            elapsed -= Time.deltaTime;
            return;
        }

        // While flg is true, the floor heads toward the end point.
        if (flg)
        {
            transform.position += endDir * moveSpeed * Time.deltaTime;
            // The arrival test aims at a point moveSpeed beyond the target, so it passes once the
            // floor reaches or overshoots it. With speed 2, end (10,0) and heading +x, it checks
            // against (12,0) and is true for x from 10 to 14.
            if (Vector2.Distance(transform.position, endTransform.position + endDir * moveSpeed) <= moveSpeed)
            {
                flg = false;
                elapsed = interval;
            }
        }
        else
        {
            transform.position += startDir * moveSpeed * Time.deltaTime;
            if (Vector2.Distance(transform.position, startTransform.position + startDir * moveSpeed) <= moveSpeed)
            {
                flg = true;
                elapsed = interval;
            }
        }
    }
}
