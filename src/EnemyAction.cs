/*
 * Patrols left and right, turns at cliff triggers, and uses a forward ray plus two trigger zones
 * to spot, chase and catch the player. FixedUpdate runs a state machine over mySTS, while the
 * trigger callback, Update and FinishAttack switch states from outside it. interval is one
 * countdown shared by Idle, Warning and Stun. enemySpeed is multiplied by acceleration on entering
 * Discover and divided back when the chase is dropped at a cliff, is lost, or ends in a stun.
 */
using UnityEngine;

public class EnemyAction : MonoBehaviour
{
    [Header("敵のスピード")]
    [SerializeField] float enemySpeed;

    [Header("プレイヤーを追う時の敵のスピード倍率")]
    [SerializeField] float acceleration;

    /// <summary>
    /// True moves toward +x with no Y rotation; false moves toward -x with the object turned 180
    /// degrees on Y. It is flipped at cliffs and overwritten while chasing.
    /// </summary>
    [Header("敵の進む向き : T 右　F 左")]
    [SerializeField] bool enemyFrontFlg;

    [Header("崖端についた時に次動くまでの時間")]
    [SerializeField] float IntervalTime;

    [Header("プレイヤーを発見した時に止まる時間")]
    [SerializeField] float DiscoverIntervalTime;

    [Header("Rayの長さ")]
    [SerializeField]float Raydistance;

    [Header("SearchZone : オブジェクト")]
    [SerializeField] GameObject searchZoneObj;

    [Header("AttackZone : オブジェクト")]
    [SerializeField] GameObject attackZoneObj;

    private SearchZoneAction searchZoneScript;
    private Rigidbody2D myRB;

    /// <summary>
    /// Walk patrols, Warning pauses after the ray sees the player, Discover chases, Attack and
    /// Secure hold still, Stun blinks, and Idle waits at a cliff.
    /// </summary>
    private enum State { Idle, Walk, Warning, Discover, Attack, Secure, Stun}
    State mySTS;

    /// <summary>
    /// Countdown in seconds, shared by Idle, Warning and Stun; it works because only one of those
    /// states is active at a time.
    /// </summary>
    float interval = 0f;

    Ray2D rayFront;

    GameObject player;
    private Animator myAnim;

    AttackZoneAction attackZoneScript;
    Brimenix_PlayerAction playerScript;
    SpriteRenderer myRenderer;

    void Start()
    {
        myRB = gameObject.GetComponent<Rigidbody2D>();
        mySTS = State.Walk;
        player = GameObject.FindGameObjectWithTag("Player");
        playerScript = player.GetComponent<Brimenix_PlayerAction>();

        searchZoneScript = searchZoneObj.GetComponent<SearchZoneAction>();
        attackZoneScript = attackZoneObj.GetComponent<AttackZoneAction>();

        myAnim = gameObject.GetComponent<Animator>();
        myRenderer = gameObject.GetComponent<SpriteRenderer>();

        if (enemyFrontFlg == false)
        {
            transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
        }
           
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Flips the direction flag but turns the sprite only when Idle ends, so the enemy waits
        // IntervalTime at the edge. Leaving Discover here undoes the chase speed-up.
        if (collision.tag == "Cliff")
        {
            if (mySTS == State.Discover)
            {
                enemySpeed /= acceleration;
            }
            interval = IntervalTime;
            mySTS = State.Idle;
            myRB.velocity = Vector2.zero;
            if (enemyFrontFlg == true)
            {
                enemyFrontFlg = false;
            }
            else if (enemyFrontFlg == false)
            {
                enemyFrontFlg = true;
            }
        }
    }

    /// <summary>
    /// A player still in the attack zone is caught and held in Secure; otherwise the chase resumes,
    /// and speed stays multiplied.
    /// </summary>
    void FinishAttack()
    {
        if (attackZoneScript.IsPlayer == true)
        {
            playerScript.OnCaught();
            mySTS = State.Secure;
        }
        else mySTS = State.Discover;
    }

    /// <summary>
    /// Ends the Warning pause: with the player in the search zone it chases at enemySpeed times
    /// acceleration, e.g. 2 x 1.5 = 3; otherwise it resumes the patrol.
    /// </summary>
    void ChangeSpeed()
    {
        if (searchZoneScript.IsPlayer == true)
        {
            enemySpeed *= acceleration;
            mySTS = State.Discover;
            myAnim.SetBool("Run", true);
        }
        else mySTS = State.Walk;
    }

    void FixedUpdate()
    {
        myAnim.SetFloat("Speed", myRB.velocity.sqrMagnitude);

        // Starts 1.63 units below the pivot and follows transform.right, which the 180-degree Y
        // turn points toward -x, so the ray looks the way the enemy faces.
        rayFront = new Ray2D(new Vector3(transform.position.x,transform.position.y - 1.63f,transform.position.z),transform.right);

        //レイの発射
        RaycastHit2D raycast = Physics2D.Raycast(rayFront.origin, rayFront.direction, Raydistance);

        if (mySTS == State.Warning) Debug.DrawRay(rayFront.origin, rayFront.direction * Raydistance, Color.yellow);
        else if (mySTS == State.Discover) Debug.DrawRay(rayFront.origin, rayFront.direction * Raydistance, Color.red);
        else Debug.DrawRay(rayFront.origin, rayFront.direction * Raydistance, Color.green);

        if (raycast.collider)
        {
            // Only a patrolling enemy whose countdown has run out reacts, and the player must be
            // the first collider the ray hits.
            if (raycast.collider.tag == "Player" && mySTS == State.Walk && interval <= 0f)
            {
                mySTS = State.Warning;
                interval = DiscoverIntervalTime;
            }
        }

        switch (mySTS)
        {
            default: return;

            // When the cliff pause ends, turn to match the flag flipped on entry and walk on.
            case State.Idle:
                if (interval > 0f)
                {
                    interval -= Time.deltaTime;
                    if (interval <= 0f)
                    {
                        interval = 0;
                        myAnim.SetBool("Run", false);
                        mySTS = State.Walk;
                        if (enemyFrontFlg == true)
                        {
                            transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                        }
                        else
                        {
                            transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
                        }
                    }
                }
                return;

            case State.Walk:
                if (enemyFrontFlg == true)
                {
                    myRB.velocity = new Vector2(enemySpeed, 0);
                }
                else
                {
                    myRB.velocity = new Vector2(-enemySpeed, 0);
                }
                return;

            // Stand still for DiscoverIntervalTime before deciding whether to chase.
            case State.Warning:
                myRB.velocity = Vector2.zero;
                if (interval > 0f)
                {
                    interval -= Time.deltaTime;
                    if (interval <= 0f)
                    {
                        interval = 0;
                        ChangeSpeed();
                    }
                }
                return;

            case State.Discover:
                // Face and run toward the player's side; an equal x counts as right.
                if (((player.transform.position.x - gameObject.transform.position.x) >= 0))
                {
                    myRB.velocity = new Vector2(enemySpeed, 0);
                    transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                    enemyFrontFlg = true;
                }
                else
                {
                    myRB.velocity = new Vector2(-enemySpeed, 0);
                    transform.rotation = Quaternion.Euler(new Vector3(0, 180, 0));
                    enemyFrontFlg = false;
                }

                // A player in the bucket can't be attacked. The chase is dropped, restoring base
                // speed, only once the player leaves the search zone.
                if(attackZoneScript.IsPlayer == true && playerScript.InBucket == false)
                {
                    mySTS = State.Attack;
                    myAnim.SetTrigger("Attack");
                    SoundManager.Instance.PlaySe("バケツSE");
                    myRB.velocity = Vector2.zero;
                }
                else if (searchZoneScript.IsPlayer == false)
                {
                    myAnim.SetBool("Run", false);
                    mySTS = State.Walk;
                    enemySpeed /= acceleration;
                }
                return;

            // Velocity was zeroed on entry; Attack holds until FinishAttack changes state, Secure
            // until Update sees the player leave the bucket.
            case State.Attack:
                return;
            case State.Secure:
                return;
            case State.Stun:
                if(interval > 0f)
                {
                    interval -= Time.deltaTime;
                    // Blinks by hiding the sprite while the fractional part of interval exceeds
                    // 0.8: 2.9 hides it and 2.5 shows it, so it is hidden about 0.2 s of each
                    // second.
                    if( (interval % 1.0f) > 0.8f)
                    {
                        myRenderer.enabled = false;
                    }
                    else
                    {
                        myRenderer.enabled = true;
                    }
                    // Restores base speed, still multiplied from the chase that led to this stun.
                    if (interval <= 0f)
                    {
                        interval = 0;
                        enemySpeed /= acceleration;
                        mySTS = State.Walk;
                    }
                }
                return;
        }
        
    }

    void Update()
    {
        myAnim.SetBool("InBucket", playerScript.InBucket);

        // A caught player leaving the bucket stuns the enemy for 3 seconds.
        if (mySTS == State.Secure && playerScript.InBucket == false)
        {
            interval = 3.0f;
            mySTS = State.Stun;
        }
    }
}
