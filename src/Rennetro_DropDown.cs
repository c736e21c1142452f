/*
 * A falling-rock gimmick. While idle (flg false), FixedUpdate box-casts downward; when the player
 * is detected, DownInterval shakes the rock and then calls On to push it down. While falling,
 * elapsed counts down from downiIntelvalMax, and either a hit just below or the timeout starts
 * UpInterval. UpInterval stops the rock, waits coolTime, calls Off to push it up, and sets upflg.
 * Once the rock is back at or above its start height, it snaps into place and both flags reset. A
 * downward-moving rock that hits a non-Slime player destroys itself and calls OnDead.
 */
using System.Collections;
using UnityEngine;

public class Rennetro_DropDown : Rennetro_GimmickBase
{
    /// <summary>
    /// The remaining fall time. When it reaches 0 before landing, the rock returns upward anyway.
    /// </summary>
    private float elapsed;

    private Vector3 startPos;
    [SerializeField,Header("上がっていくスピード")] private float upSpeed;
    [SerializeField,Header("落ちてくるスピード")] private float downSpeed;
    [SerializeField,Header("地面に落ちた時のクールタイム")] private float coolTime;
    [SerializeField,Header("感知してから落ちるまでの時間")]
    private float downInterval;
    [SerializeField,Header("落ちた先に地面がなかった場合何秒後に上に戻るか")]
    private float downiIntelvalMax;
    private Rigidbody2D myRB2;
    private BoxCollider2D myCollider2;
    void Start()
    {
        startPos = transform.position;
        myRB2 = GetComponent<Rigidbody2D>();
        myCollider2 = GetComponent<BoxCollider2D>();
    }

    public override void On()
    {
        // flg doubles as the active flag, so a second call to On while falling does nothing.
        if (flg)
            return;
        flg = true;
        elapsed = downiIntelvalMax;
        // Scaling the impulse by mass makes the change in velocity equal to downSpeed whatever the
        // mass.
        myRB2.AddForce(transform.TransformDirection(Vector2.down) * downSpeed * myRB2.mass, ForceMode2D.Impulse);
    }

    public override void Off()
    {
        // This is not guarded by flg, and the change in velocity equals upSpeed for the same
        // reason as in On.
        myRB2.AddForce(transform.TransformDirection(Vector2.up) * upSpeed * myRB2.mass, ForceMode2D.Impulse);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // Only a rock moving downward faster than 0.1 can crush; for example, a rock resting or
        // rising ignores the player.
        if (myRB2.velocity.y > -0.1f)
            return;

        if(collision.gameObject.tag == "Player")
        {
            Brimenix_PlayerAction player = collision.gameObject.GetComponent<Brimenix_PlayerAction>();
            if(player!=null)
            {
                if (!player.IsSlime)
                {
                    // The rock is removed before the death call, so this gimmick is gone after
                    // killing the player.
                    Destroy(gameObject);
                    player.OnDead();
                }
            }
            else
            {
                Debug.LogWarning("Brimenix_PlayerActionがありません");
            }
        }
    }

    /// <summary>
    /// Set after the upward push, this switches FixedUpdate to waiting for the rock to reach
    /// startPos.
    /// </summary>
    private bool upflg;
    IEnumerator upCoroutine;
    IEnumerator UpInterval()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("岩落下SE");
        myRB2.velocity = Vector2.zero;
        yield return new WaitForSeconds(coolTime);
        Off();
        upCoroutine = null;
        upflg = true;
    }

    IEnumerator downCoroutine;
    IEnumerator DownInterval()
    {
        myRB2.velocity = Vector2.zero;
            Vector2 oldpos=transform.position;
            bool right = false;
        // Both the step and the wait are deltaTime × 5, so the shake lasts roughly downInterval
        // seconds. For example, downInterval 1 at deltaTime 0.02 gives about 10 alternating ±0.1
        // offsets.
        for(float time= downInterval;time>0.0f;time-=Time.deltaTime*5.0f)
        {
            transform.position = oldpos;
            if(right)
            {
                transform.position += transform.TransformDirection(Vector2.right)*0.1f;
            }
            else
            {
                transform.position += transform.TransformDirection(Vector2.left)*0.1f;

            }
            right = !right;
            yield return new WaitForSeconds(Time.deltaTime * 5.0f);
        }
        transform.position = oldpos;
        On();
        downCoroutine = null;
        // On has already set flg; elapsed is then loaded with downiIntelvalMax.
        flg = true;
        elapsed = downiIntelvalMax;
    }

    private void FixedUpdate()
    {
        if (!flg)
        {

            // The rock's own collider is disabled during the cast so the cast does not hit the
            // rock itself.
            myCollider2.enabled = false;
            // The box starts 0.5 below the centre along local down and has no distance limit, so
            // it detects anything anywhere beneath.
            RaycastHit2D hit = Physics2D.BoxCast(transform.position+ transform.TransformDirection(Vector2.down) * 0.5f, myCollider2.size, 0.0f, transform.TransformDirection(Vector2.down));

            myCollider2.enabled = true;

            // The null check keeps a second shake from starting while one is already running.
            if (hit.collider&&hit.collider.tag=="Player"&&downCoroutine==null)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe("岩揺れSE");
                downCoroutine= DownInterval();
                StartCoroutine(downCoroutine);
                return;
            }
        }
        else if(!upflg)
        {
            // Clamping at 0 makes the exact equality test below reliable.
            elapsed = Mathf.Max(elapsed - Time.deltaTime, 0); 
            if (elapsed==0f)
            {
                if(upCoroutine==null)
                {
                    upCoroutine = UpInterval();
                    StartCoroutine(upCoroutine);
                    return;
                }
            }
            else
            {
                myCollider2.enabled = false;
                // A ray of half the collider height reaches just the bottom edge, so it hits only
                // things touching or nearly touching from below.
                RaycastHit2D hit = Physics2D.Raycast(transform.position, transform.TransformDirection(Vector2.down), myCollider2.size.y * 0.5f);

                myCollider2.enabled = true;
                
                if(hit.collider&&upCoroutine==null)
                {
                    upCoroutine = UpInterval();
                    StartCoroutine(upCoroutine);
                    return;
                }
            }
        }
        else if(transform.position!=startPos)
        {
            // Only the height is compared, so any position at or above startPos.y counts as
            // arrived and snaps back to startPos.
            if( startPos.y - transform.position.y <= 0.0f)
            {
                transform.position = startPos;
                myRB2.velocity = Vector2.zero;
                flg = false;
                upflg = false;
            }
        }
    }
}
