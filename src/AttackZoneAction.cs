/*
 * Reports whether a collider tagged Player overlaps this trigger; EnemyAction reads IsPlayer to
 * start an attack and to judge whether the attack caught the player.
 */
using UnityEngine;

public class AttackZoneAction : MonoBehaviour
{
    bool IsPlayerFlg;

    void Start()
    {
        IsPlayerFlg = false;
    }

    public bool IsPlayer
    {
        get { return IsPlayerFlg;}
    }
 
    /// <summary>
    /// Set again on every physics step of the overlap, not just on entry.
    /// </summary>
    void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            IsPlayerFlg = true;
        }
        
    }
    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.tag == "Player")
        {
            IsPlayerFlg = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
