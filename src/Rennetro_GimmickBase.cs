/*
 * A base for gimmicks that can be switched on and off; subclasses use flg as shared activity
 * state.
 */
using UnityEngine;

public class Rennetro_GimmickBase : MonoBehaviour
{
    protected bool flg;
    public virtual void On()
    {

    }

    public virtual void Off()
    {

    }
}
