/*
 * Reports whether a collider tagged Player is inside this trigger; EnemyAction uses it to start a
 * chase and to give one up.
 */
using UnityEngine;

public class SearchZoneAction : MonoBehaviour
{
    bool IsPlayerFlg;
    void Start()
    {
        IsPlayerFlg = false;
    }

    public bool IsPlayer
    {
        get { return IsPlayerFlg; }
    }

    /// <summary>
    /// Set only on entry, unlike the attack zone, so it holds until the matching exit.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collision)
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
